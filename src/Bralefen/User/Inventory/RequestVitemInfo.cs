/*
 * Names an account with a begin index and an end index, and passes the three to a
 * SerializationInfo in that order. The three-argument constructor fills all of them at once.
 */
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.User.Inventory {
    public class RequestVitemInfo :  Serializable {
        public RequestVitemInfo() {
            accountId = AccountId.INVALID;
            beginIndex = 0;
            endIndex = 0;
        }

        /// <summary>
        /// Stores the values as given, with no check that beginIdx is no greater than endIdx. For
        /// example, (id, 10, 5) is kept unchanged.
        /// </summary>
        public RequestVitemInfo(AccountId accountId, uint beginIdx, uint endIdx) {
            this.accountId = accountId;
            this.beginIndex = beginIdx;
            this.endIndex = endIdx;
        }

        public AccountId accountId { get; set; }
        public uint beginIndex { get; set; }
        public uint endIndex { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => accountId);
            info.AddValue(() => beginIndex);
            info.AddValue(() => endIndex);
        }
    }
}

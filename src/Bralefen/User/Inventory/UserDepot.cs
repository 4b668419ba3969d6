/*
 * Pairs an account id with a byte count, so the count ranges from 0 to 255. GetObjectData passes
 * both to a SerializationInfo.
 */
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.User.Inventory {
    public class UserDepot : Serializable {
        public UserDepot() {
            accountId = AccountId.INVALID;
            count = 0;
        }

        public AccountId accountId { get; set; }
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => accountId);
            info.AddValue(() => count);
        }
    }
}

/*
 * Holds an account id and a list of VitemData entries and passes both to a SerializationInfo. A
 * new instance has AccountId.INVALID and an empty list.
 */
using System.Collections.Generic;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.User.Inventory {
    public class UserVitemsData : Serializable {
        public UserVitemsData() {
            accountId = AccountId.INVALID;
            vitems = new List<VitemData>();
        }

        public AccountId accountId { get; set; }
        public List<VitemData> vitems { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => accountId);
            info.AddValue(() => vitems);
        }
    }
}

/*
 * Carries, for one account, a begin slot index, an end slot index and a list of VitemData entries.
 * GetObjectData passes these four members to a SerializationInfo in that order.
 */
using System.Collections.Generic;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.User.Inventory {
    public class ReplyChestVitemInfo : Serializable {
        public ReplyChestVitemInfo() {
            // The account starts as AccountId.INVALID and both indexes start at 0. The list starts
            // empty, not null. Neither index is checked against the other or against the list
            // length.
            accountId = AccountId.INVALID;
            beginSlotIndex = 0;
            endSlotIndex = 0;
            vitems = new List<VitemData>();
        }

        public AccountId accountId { get; set; }
        public uint beginSlotIndex { get; set; }
        public uint endSlotIndex { get; set; }
        public List<VitemData> vitems { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => accountId);
            info.AddValue(() => beginSlotIndex);
            info.AddValue(() => endSlotIndex);
            info.AddValue(() => vitems);
        }
    }
}

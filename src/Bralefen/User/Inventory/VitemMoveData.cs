/*
 * Gives an item id, a slot index and a byte count, and passes them to a SerializationInfo in that
 * order. VitemMovedResult holds two of these, as from and to.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemMoveData : Serializable {
        public VitemMoveData() {
            vitemId = 0;
            slotIndex = 0;
            count = 0;
        }

        public uint vitemId { get; set; }
        public uint slotIndex { get; set; }
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => vitemId);
            info.AddValue(() => slotIndex);
            info.AddValue(() => count);
        }
    }
}

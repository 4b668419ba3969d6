/*
 * Identifies an item entry by serial number, item id, slot index and byte count, and passes the
 * four to a SerializationInfo in that order. A new instance holds all zeros.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemData : Serializable {
        public VitemData() {
            serialNumber = 0;
            vitemId = 0;
            slotIndex = 0;
            count = 0;
        }

        public uint serialNumber { get; set; }
        public uint vitemId { get; set; }
        public uint slotIndex { get; set; }
        /// <summary>
        /// The byte type caps count at 255 per entry.
        /// </summary>
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => serialNumber);
            info.AddValue(() => vitemId);
            info.AddValue(() => slotIndex);
            info.AddValue(() => count);
        }
    }
}

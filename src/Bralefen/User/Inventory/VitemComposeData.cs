/*
 * Describes one item by index, item id, slot index and byte count, and passes them to a
 * SerializationInfo in that order. All four members start at 0.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemComposeData : Serializable {
        public VitemComposeData() {
            index = 0;
            vitemId = 0;
            slotIndex = 0;
            count = 0;
        }

        public uint index { get; set; }
        public uint vitemId { get; set; }
        public uint slotIndex { get; set; }
        /// <summary>
        /// As a byte, the count cannot exceed 255.
        /// </summary>
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => index);
            info.AddValue(() => vitemId);
            info.AddValue(() => slotIndex);
            info.AddValue(() => count);
        }
    }
}

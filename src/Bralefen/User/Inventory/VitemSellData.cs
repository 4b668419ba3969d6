/*
 * Describes an item by slot index, item id, serial number and byte count, and passes them to a
 * SerializationInfo in that order. That order puts the slot first, while VitemData puts the serial
 * number first.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemSellData : Serializable {
        public VitemSellData() {
            slotIndex = 0;
            vitemId = 0;
            serialNumber = 0;
            count = 0;
        }

        /// <summary>
        /// Copies the arguments unchanged. Because count is a byte, a caller holding an int must
        /// cast it, which narrows values above 255.
        /// </summary>
        public VitemSellData(uint slotIndex, uint vitemId, uint serialNumber, byte count) {
            this.slotIndex = slotIndex;
            this.vitemId = vitemId;
            this.serialNumber = serialNumber;
            this.count = count;
        }

        public uint slotIndex { get; set; }
        public uint vitemId { get; set; }
        public uint serialNumber { get; set; }
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => slotIndex);
            info.AddValue(() => vitemId);
            info.AddValue(() => serialNumber);
            info.AddValue(() => count);
        }
    }
}

/*
 * Holds a success flag with an item id, a slot index and a byte count, and passes them to a
 * SerializationInfo in that order. A new instance starts unsuccessful, with every number at 0.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemSoldResult : Serializable{
        public VitemSoldResult() {
            succeeded = false;
            vitemId = 0;
            slotIndex = 0;
            count = 0;
        }

        public bool succeeded { get; set; }
        public uint vitemId { get; set; }
        public uint slotIndex { get; set; }
        public byte count { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => succeeded);
            info.AddValue(() => vitemId);
            info.AddValue(() => slotIndex);
            info.AddValue(() => count);
        }
    }
}

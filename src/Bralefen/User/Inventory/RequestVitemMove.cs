/*
 * Describes a move from one slot and item id to another slot and item id. GetObjectData passes the
 * four uint members to a SerializationInfo, the from pair before the to pair.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class RequestVitemMove : Serializable {
        public RequestVitemMove() {
            fromSlotIndex = 0;
            // Item ids start at uint.MaxValue (4294967295), while the slot indexes start at 0. A
            // default-built request therefore differs from one built with (0, 0, 0, 0).
            fromVitemId = uint.MaxValue;
            toSlotIndex = 0;
            toVitemId = uint.MaxValue;
        }

        /// <summary>
        /// Copies all four arguments unchanged. To match the parameterless defaults for an item id,
        /// pass uint.MaxValue explicitly.
        /// </summary>
        public RequestVitemMove(uint fromSlotIndex, uint fromVitemId, uint toSlotIndex, uint toVitemId) {
            this.fromSlotIndex = fromSlotIndex;
            this.fromVitemId = fromVitemId;
            this.toSlotIndex = toSlotIndex;
            this.toVitemId = toVitemId;
        }

        public uint fromSlotIndex { get; set; }
        public uint fromVitemId { get; set; }

        public uint toSlotIndex { get; set; }
        public uint toVitemId { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => fromSlotIndex);
            info.AddValue(() => fromVitemId);
            info.AddValue(() => toSlotIndex);
            info.AddValue(() => toVitemId);
        }
    }
}

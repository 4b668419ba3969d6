/*
 * Holds a success flag, a move kind from the nested enum, and from and to VitemMoveData objects.
 * GetObjectData passes them to a SerializationInfo in that order.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemMovedResult : Serializable {
        /// <summary>
        /// The values start at 1, so default(Type), which is 0, matches no named member. The
        /// constructor sets UNKNOWN (0xFF) explicitly.
        /// </summary>
        public enum Type : byte {
            CHANGE = 1,
            SWAP = 2,
            COMBINE = 3,
            UNKNOWN = 0xFF
        }

        public VitemMovedResult() {
            succeeded = false;
            type = Type.UNKNOWN;
            from = new VitemMoveData();
            to = new VitemMoveData();
        }

        public bool succeeded { get; set; }
        public Type type { get; set; }
        public VitemMoveData from { get; set; }
        public VitemMoveData to { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => succeeded);
            info.AddValue(() => type);
            info.AddValue(() => from);
            info.AddValue(() => to);
        }
    }
}

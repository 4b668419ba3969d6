/*
 * Pairs a status code from the nested byte enum with a VitemComposeData and a recipe id.
 * GetObjectData passes the three to a SerializationInfo in that order.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemComposedResult : Serializable {
        /// <summary>
        /// SUCCESS is 0, so default(Type) is SUCCESS. UNKNOWN is 0xFF (255).
        /// </summary>
        public enum Type : byte {
            SUCCESS = 0,
            FAILED = 1,
            USER_DONT_HAVE_SPACE = 2,
            RECIPE_EXPIRED = 3,
            MATERIAL_NOT_ENOUGH = 4,
            INDEX_INVALID = 5,
            DB_FAILED = 6,
            UNKNOWN = 0xFF
        }

        public VitemComposedResult() {
            // Without this assignment the property would start as SUCCESS. The nested item is
            // created here so that it is not null.
            type = Type.UNKNOWN;
            composedVitem = new VitemComposeData();
            recipeId = 0;
        }

        public Type type { get; set; }
        public VitemComposeData composedVitem { get; set; }
        public uint recipeId { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => type);
            info.AddValue(() => composedVitem);
            info.AddValue(() => recipeId);
        }
    }
}

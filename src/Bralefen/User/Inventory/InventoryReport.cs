/*
 * Pairs a file name with a status code from the nested Type enum and passes both to a
 * SerializationInfo.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class InventoryReport : Serializable {
        /// <summary>
        /// The enum is backed by uint. UNDEFINE is 0xFF (255), set apart from the consecutive codes
        /// 0 to 5.
        /// </summary>
        public enum Type : uint {
            IMAGE_OK = 0,
            IMAGE_ID_NOT_FOUND = 1,
            INVALID_FILE_FORMAT = 2,
            FILE_NAME_NOT_SPECIFIC = 3,
            REQUEST_TIMEOUT = 4,
            RECIPE_IMAGE_ID_NOT_FOUND = 5,
            UNDEFINE = 0xFF
        }

        public InventoryReport() {
            fileName = string.Empty;
            // Without this line the property would start at 0, which is IMAGE_OK, so a fresh
            // report would read as a success.
            type = Type.UNDEFINE;
        }

        public string fileName { get; set; }
        public Type type { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => fileName, StringType.NARROW);
            info.AddValue(() => type);
        }
    }
}

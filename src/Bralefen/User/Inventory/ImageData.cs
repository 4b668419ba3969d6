/*
 * Holds one image record: ids, a type, a file name, a byte serial number, a final-piece flag, raw
 * bytes and an update time. GetObjectData passes these members to a SerializationInfo. The
 * constructor gives every member a value, so a new instance has an empty string and an empty list
 * rather than nulls.
 */
using System;
using System.Collections.Generic;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class ImageData : Serializable {
        public ImageData() {
            id = 0;
            type = ImageType.UNKNOWN;
            authenSerialNumber = 0;
            imageLength = 0;
            fileName = string.Empty;
            serialNumber = DEFAULT_SERIAL_NUMBER;
            isFinalPiece = false;
            data = new List<byte>();
            updateTime = DateTime.MinValue;
        }

        /// <summary>
        /// This is the starting value for serialNumber, which is a byte, so serial numbers here
        /// range from 0 to 255.
        /// </summary>
        public const byte DEFAULT_SERIAL_NUMBER = 0;

        public uint id { get; set; }
        public ImageType type { get; set; }
        public uint authenSerialNumber { get; set; }
        public uint imageLength { get; set; }
        public string fileName { get; set; }
        public byte serialNumber { get; set; }
        public bool isFinalPiece { get; set; }
        public List<byte> data { get; set; }
        public DateTime updateTime { get; set; }

        /// <summary>
        /// The members are passed in a different order from their declarations: authenSerialNumber
        /// and imageLength come first and id comes fifth. Reordering these calls changes the
        /// sequence that info receives. fileName carries the StringType.NARROW flag.
        /// </summary>
        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => authenSerialNumber);
            info.AddValue(() => imageLength);
            info.AddValue(() => fileName, StringType.NARROW);
            info.AddValue(() => type);
            info.AddValue(() => id);
            info.AddValue(() => serialNumber);
            info.AddValue(() => isFinalPiece);
            info.AddValue(() => data);
            info.AddValue(() => updateTime);
        }
    }
}

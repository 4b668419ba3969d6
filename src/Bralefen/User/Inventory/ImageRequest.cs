/*
 * Describes a request for an image by item id, image type, a uint serial number and a file name,
 * plus a time stamp. GetObjectData passes all five members, in declaration order, to a
 * SerializationInfo.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class ImageRequest : Serializable {
        public ImageRequest() {
            vitemId = 0;
            imageType = ImageType.UNKNOWN;
            imageSerialNumber = 0;
            fileName = string.Empty;
            dateTime = DateTime.MinValue;
        }

        /// <summary>
        /// dateTime is never assigned here, so it keeps default(DateTime), which equals
        /// DateTime.MinValue. Both constructors therefore end with the same time stamp.
        /// serialNumber is a uint here, unlike ImageData's byte.
        /// </summary>
        public ImageRequest(uint id, ImageType type, uint serialNumber, string fileName) {
            vitemId = id;
            imageType = type;
            imageSerialNumber = serialNumber;
            this.fileName = fileName;
        }

        public uint vitemId { get; set; }
        public ImageType imageType { get; set; }
        public uint imageSerialNumber { get; set; }
        public string fileName { get; set; }
        public DateTime dateTime { get; set; }

        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => vitemId);
            info.AddValue(() => imageType);
            info.AddValue(() => imageSerialNumber);
            info.AddValue(() => fileName, StringType.NARROW);
            info.AddValue(() => dateTime);
        }
    }
}

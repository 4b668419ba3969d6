/*
 * Describes an item attribute: a numeric id, a signed value, three byte fields, three text fields
 * and a valid date. GetObjectData passes them to a SerializationInfo in declaration order. The
 * constructor sets every string to empty, so none reaches GetObjectData as null unless a setter
 * assigns null.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Inventory {
    public class VitemAttribute : Serializable {
        public VitemAttribute() {
            id = 0;
            value = 0;
            kind = 0;
            tradable = 0;
            stack = 0;
            name = string.Empty;
            desc = string.Empty;
            source = string.Empty;
            validDate = DateTime.MinValue;
        }

        public uint id {
            get;
            set;
        }

        /// <summary>
        /// This is the only signed number in the class, so it can hold negatives down to
        /// int.MinValue.
        /// </summary>
        public int value {
            get;
            set;
        }

        public byte kind {
            get;
            set;
        }

        /// <summary>
        /// tradable and stack are bytes, not bools, so each holds any value from 0 to 255.
        /// </summary>
        public byte tradable {
            get;
            set;
        }

        public byte stack {
            get;
            set;
        }

        public string name {
            get;
            set;
        }

        public string desc {
            get;
            set;
        }

        public string source {
            get;
            set;
        }

        public DateTime validDate {
            get;
            set;
        }

        /// <summary>
        /// name, desc and source carry StringType.WIDE, whereas the file-name strings in the image
        /// and report types carry NARROW.
        /// </summary>
        public void GetObjectData(SerializationInfo info) {
            info.AddValue(() => id);
            info.AddValue(() => value);
            info.AddValue(() => kind);
            info.AddValue(() => tradable);
            info.AddValue(() => stack);
            info.AddValue(() => name, StringType.WIDE);
            info.AddValue(() => desc, StringType.WIDE);
            info.AddValue(() => source, StringType.WIDE);
            info.AddValue(() => validDate);
        }
    }
}

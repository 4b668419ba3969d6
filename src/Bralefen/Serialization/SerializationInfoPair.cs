/*
 * Describes one member for binary serialization by its name, type, length and StringType. Each
 * public constructor fills the parts it does not take with 0 and StringType.NONE.
 */
namespace Bralefen.Serialization
{
    using System;

    public class SerializationInfoPair
    {
        private SerializationInfoPair(string name, Type type, short length, StringType stringType)
        {
            this.name = name;
            this.type = type;
            this.length = length;
            this.stringType = stringType;
        }

        public SerializationInfoPair(string name, Type type)
            :this(name, type, 0, StringType.NONE)
        { }

        /// <summary>
        /// The length is cast to short without a check, so values outside -32768 to 32767 wrap; for
        /// example, 40000 becomes -25536.
        /// </summary>
        public SerializationInfoPair(string name, Type type, long length)
            : this(name, type, (short)length, StringType.NONE)
        { }

        public SerializationInfoPair(string name, Type type, StringType stringType)
            : this(name, type, 0, stringType)
        { }

        public SerializationInfoPair(string name, short length, StringType stringType)
            : this(name, typeof(string), length, stringType)
        { }

        public string info
        {
            // Only the name and type appear in this text; the length and string kind are left out.
            get { return string.Format("({0}:{1})", name, type); }
        }

        public string name { get; set; }
        public Type type { get; set; }
        public short length { get; set; }
        public StringType stringType { get; set; }
    }
}

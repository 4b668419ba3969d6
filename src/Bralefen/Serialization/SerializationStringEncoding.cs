namespace Bralefen.Serialization {
    /// <summary>
    /// What encoding is used to encode strings?
    /// </summary>
    public enum SerializationStringEncoding : int {
        /// <summary>
        ///  assumed ANSCII code
        /// </summary>
        NONE = 0,

        /// <summary>
        /// simplified Chinese encoding CP936
        /// </summary>
        GB2312 = 936,

        /// <summary>
        /// traditional Chinese encoding CP950 | Number and Letter unique to BIG5
        /// </summary>
        BIG5 = 950,

        /// <summary>
        /// Unicode 16-bit Little-endian [since revision 3]
        /// </summary>
        UNICODE = 1200,

        /// <summary>
        /// Unicode UTF8 [since revision 7]
        /// </summary>
        UTF8 = 65001,
    }
}

namespace Bralefen.Serialization
{
    /// <summary>
    /// How a string goes on the wire: NARROW in the default string encoding, WIDE as UTF-16,
    /// WIDE_UTF8 as UTF-8, CHAR_ARRAY one byte a character. NONE is no string.
    /// </summary>
    public enum StringType
    {
        NONE = 0,
        NARROW,
        WIDE,
        WIDE_UTF8,
        CHAR_ARRAY,
    }
}

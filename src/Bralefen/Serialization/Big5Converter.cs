/*
 * Converts strings to and from Big5 bytes through one encoding that is built once, when the class
 * is first used; registering the code-page provider first lets GetEncoding find a code page the
 * platform does not build in.
 */
using System.Text;

namespace Bralefen.Serialization
{
    /// <summary>
    /// Traditional Chinese code page 950, from the platform's code-page encodings.
    /// </summary>
    public static class Big5Converter
    {
        private static readonly Encoding s_big5 = CreateBig5();

        private static Encoding CreateBig5()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding((int)SerializationStringEncoding.BIG5);
        }

        public static byte[] ToBig5(string input)
        {
            return s_big5.GetBytes(input);
        }

        public static string ToUnicode(byte[] input)
        {
            return s_big5.GetString(input);
        }
    }
}

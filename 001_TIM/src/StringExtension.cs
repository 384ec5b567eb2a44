/*
 * String re-encoding helpers: GetUTF8String reads the platform default encoding's bytes back as
 * UTF-8, and the others round-trip or encode text through a UTF-8 encoder without a byte order
 * mark.
 */
using System;
using System.Text;

namespace TIM
{
    public static class StringExtension
    {
        /// <summary>
        /// 把字符串转成String
        /// </summary>
        public static string GetUTF8String(this string str)
        {
            // The text comes back unchanged only when Encoding.Default is UTF-8; under a
            // single-byte code page, non-ASCII characters turn into different characters.
            byte[] ss = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(ss);
        }

        public static string ToUTF8String(this string unicodeString)
        {
            var encoding = new UTF8Encoding();
            Byte[] encodedBytes = encoding.GetBytes(unicodeString);
            var decodedString = encoding.GetString(encodedBytes);
            return decodedString;
        }
        public static byte[] ToUTF8Bytes(this string unicodeString)
        {
            var encoding = new UTF8Encoding();
            Byte[] encodedBytes = encoding.GetBytes(unicodeString);
            return encodedBytes;
        }
    }
}

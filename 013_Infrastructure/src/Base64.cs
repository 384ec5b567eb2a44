using System;
using System.Text;

namespace Infrastructure
{
    /// <summary>
    /// Base64编码/解码
    /// </summary>
    public static class Base64
    {
        public static string Base64Code(string source) => Convert.ToBase64String(Encoding.UTF8.GetBytes(source));

        public static string Base64Decode(string result) => Encoding.UTF8.GetString(Convert.FromBase64String(result));
    }
}

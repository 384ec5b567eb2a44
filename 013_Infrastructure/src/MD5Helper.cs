using System;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure
{
    /// <summary>
    /// MD5签名
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 字符串的MD5值(32位小写十六进制)
        /// </summary>
        public static string MakeSign(string source) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(source)));
    }
}

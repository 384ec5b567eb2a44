/*
 * Turns raw response strings into typed objects. When the APIConst.ApiNeedDecrypt switch is on, it
 * first decrypts the data field with SM4. The switch is parsed once, when the class initializes.
 * Decrypt is internal, so other code in the assembly can share it. Any parse or decrypt failure is
 * written to the console and yields default(T).
 */
using System;
using Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenTool.Crypto.Enum;
using OpenTool.Crypto.Symmetric;

namespace RepositoryService
{
    /// <summary>
    /// 数据返回结果解密扩展方法
    /// </summary>
    public static class RepositoryExtensions
    {
        /// <summary>
        /// The key and the IV are passed as strings to the SM4 constructor in Decrypt.
        /// </summary>
        internal const string _sm4Key = "YOUR_SM4_KEY_16B";
        internal const string _sm4IV = "0000000000000000";

        // 接口响应消息是否加密了
        private static readonly bool _needDecrypt = bool.Parse(APIConst.ApiNeedDecrypt);

        /// <summary>
        /// 返回结果解密扩展方法
        /// </summary>
        public static T ToResponseEntity<T>(this string data)
        {
            try
            {
                // When decryption is on, only the data field is decrypted. It holds Base64 text
                // that decrypts to JSON, and that JSON replaces the string before the whole object
                // is deserialized. For example, {"data":"<base64>"} becomes {"data":{...}}.
                if (_needDecrypt)
                {
                    JToken resJson = JToken.Parse(data);
                    // A missing data field, or one that is JSON null, skips decryption and falls
                    // through to plain deserialization, so replies without data still parse.
                    if (resJson != null && resJson["data"]!= null && resJson["data"].Type != JTokenType.Null)
                    {
                        JToken decryptData = JToken.Parse(Decrypt(resJson["data"].ToString()));
                        resJson["data"] = decryptData;
                        return resJson.ToObject<T>();
                    }
                }

                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteError("ToResponseEntity:Exception--" + ex.Message + "---data:" + data);
            }
            // Reached only after an exception. For reference types this is null, which is why
            // results built by this method can be null.
            return default(T);
        }

        internal static string Decrypt(string data)
        {
            // Expects Base64 ciphertext with PKCS7 padding. A malformed input throws, and inside
            // ToResponseEntity that exception is caught.
            var crypto = new SM4(_sm4Key, _sm4IV, Padding.PKCS7);
            return crypto.DecryptFromBase64(data);
        }
    }
}

/*
 * Loads a JSON file into a typed object and converts between C# strings and UTF-8 bytes.
 * GetConfigSetting reads the file through GetJsonString and deserializes it with Json.NET, writing
 * problems to the console and returning null instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
namespace TIM
{
    /// <summary>
    /// 帮助tools
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <param name="jsonPath"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetConfigSetting<T>(string jsonPath) where T : class
        {
            try
            {
                var jsondata = GetJsonString(jsonPath);

                // A missing file and an empty file both arrive here as an empty string, so both
                // print the not-found message and return null.
                if (!string.IsNullOrEmpty(jsondata))
                {
                    return JsonConvert.DeserializeObject<T>(jsondata);
                }
                else
                {
                    Console.Write("Tools.GetConfigSetting 地址:" + jsonPath + "不存在.....");
                    return null;

                }
            }
            catch (Exception ex)
            {
                // Read errors and deserialization errors, such as malformed JSON, are swallowed
                // here, and callers see only null.
                Console.Write("GetSdkConfig:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取json字符串
        /// </summary>
        static string GetJsonString(string jsonPath)
        {
            var jsondata = "";
            if (File.Exists(jsonPath))
            {
                // StreamReader decodes as UTF-8 unless a byte order mark says otherwise.
                using (StreamReader sr = new StreamReader(jsonPath))
                {
                    jsondata = sr.ReadToEnd();
                }
            }
            else
            {
                Console.Write("Tools.GetJsonString 地址:" + jsonPath + "不存在.....");
                return "";
            }
            return jsondata;
        }
		
        #region 编码方式转换
        /// <summary>
        /// C#字符串 转 UTF8编码Byte[] 
        /// </summary>
        public static byte[] DefaultStringToUtf8Byte(string strUnicode)
        {
            // Null gives null rather than throwing; the encoder is built without a byte order
            // mark.
            if (strUnicode == null) { return null; }
            UTF8Encoding utf8 = new UTF8Encoding(false);
            return utf8.GetBytes(strUnicode);
        }

        public static string GetUTF8String(string str)
        {
            byte[] ss = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(ss);
        }

        /// <summary>
        /// UTF8编码Byte[] 转 C#字符串
        /// </summary>
        public static string Utf8ByteToDefaultString(byte[] byteUtf8)
        {
            //缓冲区长度
            int lenMax = byteUtf8.Length;
            //遍历Byte[] 寻找结尾的 ‘\0’ /0/byte 就是 0 
            for (int i = 0; i < byteUtf8.Length; i++)
            {
                // Treats the buffer as zero-terminated: e.g. bytes 41 42 00 43 give lenMax 2 and
                // the text AB, and with no zero byte the whole array is used. A null array throws
                // on its Length before this loop.
                if (byteUtf8[i] == 0)
                {
                    //记住这个结尾的位置
                    lenMax = i++;
                    //停止遍历
                    break;
                }
            }
            //shell包接受的Byte[] 是UTF-8 C#的string 是 系统默认编码 
            byte[] byteDefault = Encoding.Convert(Encoding.UTF8, Encoding.Default, byteUtf8, 0, lenMax);
            // Converts the UTF-8 bytes to the platform default encoding and decodes them with it;
            // where Default is UTF-8, as on .NET Core, this is a plain decode.
            return Encoding.Default.GetString(byteDefault, 0, byteDefault.Length);
        }
        #endregion
    }
}

/*
 * Reads and writes text files whose contents pass through the Infrastructure Base64 helpers. Save
 * encodes before writing and ReadFile decodes after reading, so the two work as a pair.
 */
using Infrastructure;
using System.IO;

namespace CybeLix.RenbeNor
{
    public static class FileHelper
    {
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static string ReadFile(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                // A missing file reads as an empty string rather than an error, while read or
                // decode failures still throw.
                return "";
            }
            string content = Infrastructure.Base64.Base64Decode(System.IO.File.ReadAllText(filePath));
            return content;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public static bool Save(string filePath, string content)
        {
            //Base64位加密
            string cacheStr = Infrastructure.Base64.Base64Code(content);
            // The encoding step sits outside the try, so its exceptions reach the caller, whereas
            // file errors are logged and turned into false.
            byte[] data = System.Text.Encoding.Default.GetBytes(cacheStr);

            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                using (FileStream fs = System.IO.File.Create(filePath))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteDebug("Save:" + ex.Message);
                return false;
            }
            return true;
        }
    }
}

/*
 * Wraps the kernel32 private profile functions to read and write single keys of an INI file, and
 * deletes whole files. Each call names its section, key and path, and no state is kept between
 * calls.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace CybeLix.RenbeNor
{
    public class FileIni
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(
            string section, // 段名
            string key, // 键名
            string val, // 值
            string filePath); // 路径

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section, // 段名
            string key, // 键名
            string def, // 缺省值
            System.Text.StringBuilder retVal, // 返回值
            int size, // 字节的大小
            string filePath); // 路径

        public static void INIWrite(string section, string key, string value, string path)
        {
            FileIni.WritePrivateProfileString(section, key, value, path);
        }

        public static string INIRead(string section, string key, string path)
        {

            // The buffer holds 254 characters plus the terminator, so longer values come back cut
            // short; a missing key yields the empty default.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", temp, 255, path);
            return temp.ToString();
        }
        public static void INIDelete(string filePath)
        {
            System.IO.File.Delete(filePath);
        }
    }
}

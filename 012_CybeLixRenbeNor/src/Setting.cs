/*
 * Holds the user's application settings as one lazily created, process-wide instance, stored on
 * disk as text produced by ToJsonString and Base64-encoded. SettingConfig loads it from PATH on
 * first access, or creates and saves defaults when the file is missing or deserialization gives
 * null. Later accesses return the cached instance. Save serializes that shared instance, not the
 * object it is called on, and rewrites the whole file.
 */
using Infrastructure;
using System.IO;
using System.Text;

namespace CybeLix.RenbeNor
{
    public class Setting
    {
        /// <summary>
        /// Resolved once at type initialization as
        /// ApplicationData\RenbeNorImage.GetConfigKey\Setting.dll, and the file holds the encoded
        /// settings text.
        /// </summary>
        public static string PATH = DecodePathFromBytes(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + RenbeNorImage.GetConfigKey + "\\Setting.dll", Encoding.UTF8);
        public bool isCheckDepend;// 检查依赖
        /// <summary>
        /// 照片保存路径
        /// </summary>
        public string photoSaveDir { get; set; }
        /// <summary>
        /// 视频保存路径
        /// </summary>
        public string videoSaveDir { get; set; }
        /// <summary>
        /// 录音设备
        /// </summary>
        public string InputAudioDeviceName { get; set; }
        /// <summary>
        /// 声音输出
        /// </summary>
        public string OutputAudioDeviceName { get; set; }
        /// <summary>
        /// 打开隐私保护
        /// </summary>
        public bool EnablePrivacyProtection { get; set; }
        /// <summary>
        /// 录屏可见
        /// </summary>
        public ScreenRecordMode RecordMode { get; set; }

        public bool IsScreenRecordAudioEnable { get; set; }
        public int recordScreenType; // 1窗口 2全屏
        /// <summary>
        /// 针对发送端，
        /// 1：自动
        /// 2：标清
        /// 3：高清
        /// 4：超清
        /// </summary>
        public int ScreenType { get; set; }

        /// <summary>
        /// 操作端
        /// 2：标清
        /// 3：高清
        /// 4：超清
        /// </summary>
        public int DefinitionType { get; set; }
        public int RenderWay;// 0 UI,1 Alpha,2 ptr
        public bool HasSaveRenderWay;
        public string BindCatheterAccount { get; set; }

        public bool IsNewSpeaker = true;

        public int AddPermission = 3;  // 允许加入会议(0:所有人  3:手机号 4:员工号)

        private static Setting _setting;
        public static Setting SettingConfig
        {
        get
            {
            if (_setting == null)
                {
                if (File.Exists(PATH))
                {
                    // Decoding and deserialization exceptions are not caught here, so they reach
                    // whoever first reads SettingConfig.
                    Setting setting = Base64.Base64Decode(File.ReadAllText(PATH)).ToEntityData<Setting>();
                    if (setting == null)
                    {
                        setting = new Setting();
                        // _setting is assigned before Save because Save reads SettingConfig.
                        // Saving first would re-enter this getter with _setting still null and
                        // recurse without end.
                        _setting = setting;
                        setting.Save();
                    }
                    _setting = setting;
                    return setting;
                }
                else
                {
                    Setting setting = new Setting();
                    _setting = setting;
                    setting.Save();
                    return setting;
                }
            }
            return _setting;
            }
        }

        /// <summary>
        /// 保存设置到本地
        /// </summary>
        /// <param name="saveRenderWay"></param>
        /// <returns></returns>
        public bool Save(bool saveRenderWay = false)
        {
            if (saveRenderWay)
            {
                // The flag is set on the shared instance before serializing so that it is written
                // in this same save.
                SettingConfig.HasSaveRenderWay = true;
            }
            //Base64位加密
            string cacheStr = Base64.Base64Code(SettingConfig.ToJsonString());
            byte[] data = Encoding.Default.GetBytes(cacheStr);

            try
            {
                // The folder is found by stripping \Setting.dll from PATH and is created when
                // missing. File.Create then creates or truncates the file, and any IO error gives
                // false.
                string filePath = PATH.Replace("\\Setting.dll", "");
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                using (FileStream fs = File.Create(PATH))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        public bool isSavePassword = true;
        public string markColor { get; set; }
        /// <summary>
        /// 解码字符
        /// </summary>
        /// <param name="encoding">编码方式</param>
        /// <returns>解码后字符串</returns>
        private static string DecodePathFromBytes(string path, Encoding encoding)
        {
            // Encodes the path with Encoding.Default and decodes it with the given encoding. Where
            // Encoding.Default is UTF-8, as on .NET Core and later, and UTF-8 is passed in, the
            // string comes back unchanged.
            byte[] beforeEncode = Encoding.Default.GetBytes(path);
            string afterEncode = encoding.GetString(beforeEncode);
            return afterEncode;
        }
    }
}

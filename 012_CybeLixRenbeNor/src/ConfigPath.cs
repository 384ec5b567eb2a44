/*
 * Keeps the application's file locations as static strings under the roaming ApplicationData
 * folder. Per-account paths build on BasePath, which carries a {0} placeholder. They stay
 * templates until SetBasePath fills in the account and creates each folder. The shared paths under
 * BasePublicPath and the fixed file paths have no placeholder.
 */
using System;
using System.IO;

namespace CybeLix.RenbeNor
{
    public class ConfigPath
    {
        public static string BasePublicPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor";
        public static string WebViewCachePublicPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor.WebView2";
        /// <summary>
        /// SetBasePath replaces {0} with the account, and every per-account path below inherits the
        /// placeholder.
        /// </summary>
        public static string BasePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor\\{0}";
        public static string HistoryFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor\\HistoryLogins.dll";
        public static string LocalSignalPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor\\LocalSignals.dll";
        public static string NewLocalSignalPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor\\NewLocalSignals.dll";
        public static string LocalScenePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RenbeNor\\LocalScene.dll";
        
        /// <summary>
        /// For account "demo", SetBasePath turns this into
        /// &lt;ApplicationData&gt;\RenbeNor\demo\screenshot.
        /// </summary>
        public static string ScreenShot = BasePath + "\\screenshot";
        public static string ScreenRecord = BasePath + "\\screenrecored";
        public static string AvatarPath = BasePath + "\\avatar";
        public static string ImagePath = BasePath + "\\image";
        public static string FilePath = BasePath + "\\file";
        public static string VoicePath = BasePath + "\\voice";
        public static string ComparedPath = BasePath + "\\compared";

        /// <summary>
        /// These hang off BasePublicPath with no placeholder, so all accounts share them.
        /// </summary>
        public static string QrCode = BasePublicPath + "\\QrCode";
        public static string ActionPath = BasePublicPath + "\\action";
        public static string ActionFileName = "action.txt";

        /// <summary>
        /// Call this before using any per-account path, because until then each one still contains
        /// {0}. Each field is overwritten with its formatted value, so only the first call fills
        /// the placeholder; a later call with another account finds none left and keeps the first
        /// account's folders. Directory.CreateDirectory also creates missing parents, such as the
        /// account folder.
        /// </summary>
        public static void SetBasePath(string account)
        {
            if (!Directory.Exists(BasePublicPath))
            {
                Directory.CreateDirectory(BasePublicPath);
                // The access rule is added only when this call creates the folder, not when the
                // folder already exists.
                FileAccessHelper.AddSecurityControllFolder(BasePublicPath);
            }
            ScreenShot = string.Format(ScreenShot, account);
            if (!Directory.Exists(ScreenShot))
            {
                Directory.CreateDirectory(ScreenShot);
            }

            ScreenRecord = string.Format(ScreenRecord, account);
            if (!Directory.Exists(ScreenRecord))
            {
                Directory.CreateDirectory(ScreenRecord);
            }

            AvatarPath = string.Format(AvatarPath, account);
            // AvatarPath is already formatted, so formatting it again here gives the same path.
            if (!Directory.Exists(string.Format(AvatarPath, account)))
            {
                Directory.CreateDirectory(string.Format(AvatarPath, account));
            }

            ImagePath = string.Format(ImagePath, account);
            if (!Directory.Exists(string.Format(ImagePath, account)))
            {
                Directory.CreateDirectory(string.Format(ImagePath, account));
            }

            FilePath = string.Format(FilePath, account);
            if (!Directory.Exists(string.Format(FilePath, account)))
            {
                Directory.CreateDirectory(string.Format(FilePath, account));
            }

            VoicePath = string.Format(VoicePath, account);
            if (!Directory.Exists(string.Format(VoicePath, account)))
            {
                Directory.CreateDirectory(string.Format(VoicePath, account));
            }


            ComparedPath = string.Format(ComparedPath, account);
            if (!Directory.Exists(ComparedPath))
            {
                Directory.CreateDirectory(ComparedPath);
            }

            if (!Directory.Exists(ActionPath))
            {
                Directory.CreateDirectory(ActionPath);
                FileAccessHelper.AddSecurityControllFolder(ActionPath);
            }
        }
    }
}

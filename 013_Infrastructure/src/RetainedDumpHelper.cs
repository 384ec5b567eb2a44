using System;
using System.IO;
using Microsoft.Win32;

namespace Infrastructure
{
    /// <summary>
    /// 程序崩溃时保留Dump文件(Windows错误报告 LocalDumps 注册表项)
    /// </summary>
    public static class RetainedDumpHelper
    {
        private const string LocalDumpsKey = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps";

        private static string AppKey => $@"{LocalDumpsKey}\{Path.GetFileName(Environment.ProcessPath)}";

        private static string DumpFolder => Path.Combine(AppContext.BaseDirectory, "Dump");

        /// <summary>
        /// 当前程序的Dump注册表项是否存在
        /// </summary>
        public static bool IsDumpRegistryExist()
        {
            using var key = Registry.LocalMachine.OpenSubKey(AppKey);
            return key != null;
        }

        /// <summary>
        /// 写入当前程序的Dump注册表项(完整Dump，保留10个)
        /// </summary>
        public static void SetRegistryData()
        {
            Directory.CreateDirectory(DumpFolder);
            using var key = Registry.LocalMachine.CreateSubKey(AppKey);
            key.SetValue("DumpFolder", DumpFolder, RegistryValueKind.ExpandString);
            key.SetValue("DumpCount", 10, RegistryValueKind.DWord);
            key.SetValue("DumpType", 2, RegistryValueKind.DWord);
        }
    }
}

/*
 * Forces a full garbage collection and runs pending finalizers, then on Windows NT asks the OS to
 * trim the process working set.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CybeLix.RenbeNor
{
    public class NativeHelper
    {
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        /// <summary>
        /// 调用系统来清理进程的内存
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to drop as many pages as possible from
                // the working set.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }
    }
}

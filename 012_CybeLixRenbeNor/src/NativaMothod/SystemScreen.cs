using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace NativaMothod
{
    /// <summary>
    /// 系统屏幕的 DPI、缩放比例和工作区
    /// </summary>
    public static class SystemScreen
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// 100% 缩放时的 DPI
        /// </summary>
        public const double DefaultDpi = 96.0;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static int DpiX { get; } = ReadDpi(LOGPIXELSX);

        public static int DpiY { get; } = ReadDpi(LOGPIXELSY);

        /// <summary>
        /// 水平缩放比例（设备像素 / WPF 单位）
        /// </summary>
        public static double ScaleX2 => DpiX / DefaultDpi;

        /// <summary>
        /// 垂直缩放比例（设备像素 / WPF 单位）
        /// </summary>
        public static double ScaleY2 => DpiY / DefaultDpi;

        /// <summary>
        /// 工作区（不含任务栏）的右下角，WPF 单位
        /// </summary>
        public static Point WorkArea()
        {
            var area = SystemParameters.WorkArea;
            return new Point(area.Right, area.Bottom);
        }

        private static int ReadDpi(int index)
        {
            var hdc = User32.GetDC(IntPtr.Zero);
            try
            {
                var dpi = GetDeviceCaps(hdc, index);
                return dpi > 0 ? dpi : (int)DefaultDpi;
            }
            finally
            {
                User32.ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}

/*
 * Returns a window's DPI as an (x, y) pair, picking the query by Windows version: per-window on 10
 * or later, per-monitor on 6.3, otherwise a fixed 96.
 */
using System;
using System.Runtime.InteropServices;

namespace ETouch.Player
{
    public static class DpiHelper
    {

        private enum MonitorDpiType
        {
            EffectiveDpi = 0,
            AngularDpi = 1,
            RawDpi = 2
        }


        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hwnd);
        [DllImport("Shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, MonitorDpiType dpiType, out uint dpiX, out uint dpiY);
        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);
 
        public static (uint DpiX, uint DpiY) GetDpiFromHwnd(IntPtr hwnd){
            if (Environment.OSVersion.Version.Major >= 10)
            {
                uint dpi = GetDpiForWindow(hwnd);
                // The per-window query yields one value, so it fills both axes.
                return (dpi, dpi);
            }
            if (Environment.OSVersion.Version.Major == 6 &&
            Environment.OSVersion.Version.Minor >= 3)
            {
                // Flag 2 picks the nearest monitor, so a window off every display still maps to
                // one.
                IntPtr monitor = MonitorFromWindow(hwnd, 2);
                if (monitor != IntPtr.Zero)
                {
                    GetDpiForMonitor(monitor, MonitorDpiType.EffectiveDpi,
                    out uint x, out uint y);
                    return (x, y);
                }
            }
            // Reached on older versions or when no monitor handle came back; 96 is the default
            // 100% scale.
            return (96, 96);
        }
    }
}

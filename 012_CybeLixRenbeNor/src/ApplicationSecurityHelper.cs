/*
 * Three independent static helpers. One toggles whether the main window can appear in screen
 * captures, through the Win32 SetWindowDisplayAffinity call. One tiles a translucent, rotated text
 * watermark over an image and saves it as a JPEG. One reads the operating system's caption and
 * version through WMI. Their only shared state is DefaultWatermark.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using System.Windows.Interop;
using System.Management;
using System.Drawing;

namespace CybeLix.RenbeNor
{
    public class ApplicationSecurityHelper
    {
        /// <summary>
        /// Text that ImageAddWatermark draws; it is read on each call, so set it before calling.
        /// </summary>
        public static string DefaultWatermark = "";
        private const uint WDA_NONE = 0;
        private const uint WDA_MONITOR = 1;
        private const uint WDA_EXCLUDEFROMCAPTURE = 0x00000011;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern uint SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

        /// <summary>
        /// Acts on Application.Current.MainWindow's handle, so that window must exist with its
        /// native handle created. True passes WDA_NONE and false passes WDA_EXCLUDEFROMCAPTURE.
        /// </summary>
        public static void AllowScreenshot(bool allow)
        {
            if (allow)
            {
                SetWindowDisplayAffinity(new WindowInteropHelper(Application.Current.MainWindow).Handle, WDA_NONE);
            }
            else
            {
                SetWindowDisplayAffinity(new WindowInteropHelper(Application.Current.MainWindow).Handle, WDA_EXCLUDEFROMCAPTURE);
            }
        }

        /// <summary>
        /// 给图片打水印
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="outputPath"></param>
        public static void ImageAddWatermark(string imagePath, string outputPath)
        {
            using (Image image = Image.FromFile(imagePath))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    //字体
                    Font font = new Font("微软雅黑", 14, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);

                    //半透明白色
                    SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(32, 255, 255, 255));

                    //文字大小
                    var textSize = graphics.MeasureString(DefaultWatermark, font);

                    //横向重复数量
                    var xCount = (int)Math.Ceiling(image.Width / (textSize.Width + 100));

                    //纵向重复数量
                    var yCount = (int)Math.Ceiling(image.Height / (textSize.Height + 150));

                    // Cells step by the text size plus a 100-pixel horizontal and 150-pixel
                    // vertical gap, and the counts round up so edge cells are still drawn. A
                    // 1000-pixel width with 150-pixel text gives ceil(1000 / 250) = 4 columns.
                    for (int x = 0; x < xCount; x++)
                    {
                        for (int y = 0; y < yCount; y++)
                        {
                            //需要绘制的左边和上边
                            var left = x * (textSize.Width + 100);
                            var top = y * (textSize.Height + 150);

                            // Moves the origin to the cell's text centre and rotates there, so
                            // drawing at minus half the size centres the text on that point.
                            // ResetTransform stops each cell's transform from stacking onto the
                            // next.
                            graphics.TranslateTransform(left + textSize.Width / 2, top + textSize.Height / 2);
                            graphics.RotateTransform(-30);

                            graphics.DrawString(DefaultWatermark, font, brush, -textSize.Width / 2, -textSize.Height / 2);
                            graphics.ResetTransform();
                        }
                    }
                }
                // Always saved as JPEG, whatever extension outputPath has.
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }


        /// <summary>
        /// 获取当前操作系统的版本
        /// </summary>
        /// <returns></returns>
        public static string GetWindowsVersion()
        {
            string windowsVersion = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem");
            foreach (ManagementObject os in searcher.Get())
            {
                // Each row overwrites the result, so the last row wins; with no rows, an empty
                // string is returned.
                windowsVersion = os["Caption"].ToString() + " " + os["Version"].ToString();
            }
            return windowsVersion;
        }

    }
}

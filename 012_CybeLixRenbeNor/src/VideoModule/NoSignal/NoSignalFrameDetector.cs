using System;

namespace CybeLix.RenbeNor.VideoModule.NoSignal
{
    /// <summary>
    /// 无信号画面检测：无信号时设备输出纯色画面（黑屏/蓝屏），亮度和色度几乎没有起伏
    /// </summary>
    public class NoSignalFrameDetector
    {
        /// <summary>
        /// 采样点间隔（像素）
        /// </summary>
        private const int SampleStep = 8;

        /// <summary>
        /// 亮度标准差小于此值视为平坦
        /// </summary>
        private const double LumaStdDevThreshold = 3.0;

        /// <summary>
        /// 色度标准差小于此值视为平坦
        /// </summary>
        private const double ChromaStdDevThreshold = 2.0;

        /// <summary>
        /// YV12 数据（Y 平面 width*height，之后 V、U 平面各 width/2*height/2）是否为无信号纯色画面
        /// </summary>
        public bool IsNoSignalYv12(ReadOnlySpan<byte> yv12, int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            int ySize = width * height;
            int cWidth = width / 2, cHeight = height / 2;
            int cSize = cWidth * cHeight;
            if (yv12.Length < ySize + 2 * cSize)
            {
                return false;
            }
            if (StdDev(yv12.Slice(0, ySize), width, height) >= LumaStdDevThreshold)
            {
                return false;
            }
            if (cSize == 0)
            {
                return true;
            }
            return StdDev(yv12.Slice(ySize, cSize), cWidth, cHeight) < ChromaStdDevThreshold
                && StdDev(yv12.Slice(ySize + cSize, cSize), cWidth, cHeight) < ChromaStdDevThreshold;
        }

        private static double StdDev(ReadOnlySpan<byte> plane, int width, int height)
        {
            long sum = 0, sumSq = 0, count = 0;
            for (int y = 0; y < height; y += SampleStep)
            {
                int row = y * width;
                for (int x = 0; x < width; x += SampleStep)
                {
                    int v = plane[row + x];
                    sum += v;
                    sumSq += v * v;
                    count++;
                }
            }
            if (count == 0)
            {
                return 0;
            }
            double mean = (double)sum / count;
            return Math.Sqrt(Math.Max(0, (double)sumSq / count - mean * mean));
        }
    }
}

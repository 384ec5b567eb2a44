/*
 * Holds a read-only pixel width and height: the constructor stores both values without checks, and
 * the properties only return them, so a default instance reads as zero by zero.
 */
namespace Albevan.FFMPEG
{
    /// <summary>
    /// 分辨率
    /// </summary>
    public struct AVPixelSize
    {
        public AVPixelSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        private int width;
        private int height;

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return height; }
        }
    }
}

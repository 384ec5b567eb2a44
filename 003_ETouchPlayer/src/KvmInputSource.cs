namespace ETouch.Player
{
    /// <summary>
    /// 输入源
    /// </summary>
    public class KvmInputSource
    {
        /// <summary>
        /// 是否主屏
        /// </summary>
        public bool PrimaryScreen { get; set; }

        /// <summary>
        /// 屏幕宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 屏幕高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// x 缩放比
        /// </summary>
        public double? RateX { get; set; } = 1D;

        /// <summary>
        /// y 缩放比
        /// </summary>
        public double? RateY { get; set; } = 1D;

        /// <summary>
        /// 滚轮速度
        /// </summary>
        public double Wheel { get; set; } = 1D;

        /// <summary>
        /// 输入间隔
        /// </summary>
        public int TimeInterval { get; set; } = 20;
    }
}

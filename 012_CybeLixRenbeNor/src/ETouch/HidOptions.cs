namespace CybeLix.RenbeNor.ETouch
{
    /// <summary>
    /// KVM 触控输入校准参数（conf.ini 的 [HidOptions] 节）
    /// </summary>
    public class HidOptions
    {
        /// <summary>
        /// X 方向比例
        /// </summary>
        public float RateX { get; set; }

        /// <summary>
        /// Y 方向比例
        /// </summary>
        public float RateY { get; set; }

        /// <summary>
        /// 输入发送间隔（毫秒）
        /// </summary>
        public int TimeInterval { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        /// <summary>
        /// 目标坐标宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 目标坐标高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 滚轮比例
        /// </summary>
        public double Wheel { get; set; }
    }
}

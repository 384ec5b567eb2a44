namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 四分屏样式
    /// </summary>
    public enum FourScreenType
    {
        /// <summary>
        /// 四宫格均分
        /// </summary>
        Normal,
        /// <summary>
        /// 左侧小画面
        /// </summary>
        SmallLeft,
        /// <summary>
        /// 左侧大画面
        /// </summary>
        BigLeft
    }
}

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 清晰度（Setting.DefinitionType 的取值）
    /// </summary>
    public enum VideoStreamType
    {
        /// <summary>
        /// 流畅（子码流）
        /// </summary>
        Smooth = 2
    }
}

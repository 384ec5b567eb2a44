namespace ETouch.Player
{
    /// <summary>
    /// 鼠标键指令基类
    /// </summary>
    public record MouseCommandPack : CommandPack
    {
        /// <summary>
        /// 鼠标按键
        /// </summary>
        public byte? MouseClick { get; set; }
        /// <summary>
        /// 滚轮
        /// </summary>
        public byte? Wheel { get; set; }
    }
}

namespace ETouch.Player
{
    /// <summary>
    /// 鼠标单击类型
    /// </summary>
    public enum MouseClickType
    {
        /// <summary>
        /// 悬浮
        /// </summary>
        Up = 0b0000_0000,

        /// <summary>
        /// 左键
        /// </summary>
        LeftDown = 0b0000_0001,

        /// <summary>
        /// 右键
        /// </summary>
        RightDown = 0b0000_0010,

        /// <summary>
        /// 中键
        /// </summary>
        MidDown = 0b0000_0100,
    }

    /// <summary>
    /// 命令包
    /// </summary>
    /// <remarks>
    /// 所有报文必须以 57AB 开头
    /// </remarks>
    public record CommandPack
    {
        /// <summary>
        /// 帧头
        /// </summary>
        public byte First { get; set; } = 0x57;

        /// <summary>
        /// 帧头
        /// </summary>
        public byte Second { get; set; } = 0xAB;

        /// <summary>
        /// 命令
        /// </summary>
        public virtual byte Command { get => (byte)CommandType.CMD_SEND_KB_GENERAL_DATA; }

        /// <summary>
        /// 转命令数组
        /// </summary>
        /// <returns></returns>
        public virtual byte[] ToCommand() => [First, Second, Command];
    }
}

namespace ETouch.Player
{
    /// <summary>
    /// 相对鼠标指令
    /// </summary>
    public record RelMouseCommandPack : MouseCommandPack
    {
        /// <summary>
        /// 类型
        /// </summary>
        public override byte Command { get => (byte)CommandType.CMD_SEND_MS_REL_DATA; }

        /// <summary>
        /// Signed deltas stored as two's-complement bytes, e.g. -1 is 0xFF and -64 is 0xC0.
        /// </summary>
        public byte RelX { get; set; }

        public byte RelY { get; set; }

        /// <summary>
        /// Seven-byte frame: header, command, buttons, X delta, Y delta, wheel.
        /// </summary>
        public override byte[] ToCommand()
        {
            byte[] bytes =
            [
                First,
                Second,
                Command,
                MouseClick.GetValueOrDefault(),
                RelX,       //相对值，-127~»+127，工程转换时，用 两字节相加立转为16进制。
                RelY,       // Y轴：83H=-125  85H=-123 C0H=-64   C1H=-63  FFH=-1  00H=0  01H=1  7DH=125 7FH你127，C7H=-57（不推荐使用，功能是为了兼容OTG相反功能）
                Wheel.GetValueOrDefault()  // 滚轮:支持上下滚动，数值为正表示往后滚动，数值为负表示往前滚动，数值为0表示不滚动。W的取值范围: 01H –7FH（1--127） 或者 FFH --81H（-1 至 -127)
            ];
            return bytes;
        }
    }
}

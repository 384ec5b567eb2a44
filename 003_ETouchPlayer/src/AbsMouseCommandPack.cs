/*
 * Builds the nine-byte absolute-mouse frame: the 57 AB header, the command byte, the button byte,
 * AbsLowX, AbsHeightX, AbsLowY, AbsHeightY and the wheel byte.
 */
namespace ETouch.Player
{
    /// <summary>
    /// 绝对鼠标指令
    /// </summary>
    public record AbsMouseCommandPack : MouseCommandPack
    {
        /// <summary>
        /// 类型
        /// </summary>
        public override byte Command { get => (byte)CommandType.CMD_SEND_MS_ABS_DATA; }

        public byte AbsLowX { get; set; }

        public byte AbsHeightX { get; set; }

        public byte AbsLowY { get; set; }

        public byte AbsHeightY { get; set; }

        public override byte[] ToCommand()
        {
            // A null MouseClick or Wheel is sent as zero, so the frame always has nine bytes.
            byte[] bytes =
            [
                First,
                Second,
                Command,
                MouseClick.GetValueOrDefault(),
                AbsLowX,
                AbsHeightX,
                AbsLowY,
                AbsHeightY,
                Wheel.GetValueOrDefault(),
            ];
            return bytes;
        }
    }
}

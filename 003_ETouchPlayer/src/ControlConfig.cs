using LorvaVel;

namespace ETouch.Player
{
    /// <summary>
    /// 命令状态
    /// </summary>
    public enum CommandType : byte
    {
        /// <summary>
        /// 键盘数据
        /// </summary>
        CMD_SEND_KB_GENERAL_DATA = 0X01,

        /// <summary>
        /// 相对鼠标数据
        /// </summary>
        CMD_SEND_MS_REL_DATA,

        /// <summary>
        /// 键盘媒体数据
        /// </summary>
        CMD_SEND_KB_MEDIA_DATA,

        /// <summary>
        /// 绝对鼠标数据
        /// </summary>
        CMD_SEND_MS_ABS_DATA,

        /// <summary>
        /// 重置状态
        /// </summary>
        CMD_RESET = 0x0f,
    }

    /// <summary>
    /// Whether the remote machine is currently being driven from this client.
    /// </summary>
    public enum ControlStatus
    {
        /// <summary>
        /// 未控制
        /// </summary>
        Uncontrolled = 0,

        /// <summary>
        /// 正在被控制
        /// </summary>
        UnderControl = 1
    }

    public enum PlayStatus
    {
        /// <summary>
        /// 无播放
        /// </summary>
        None = 0,

        /// <summary>
        /// 播放中
        /// </summary>
        Playing = 1,

        /// <summary>
        /// 关闭播放
        /// </summary>
        Closed = 2,
    }

    /// <summary>
    /// Pointer positioning mode; Abs selects absolute packets, Rel selects relative ones.
    /// </summary>
    public enum ControlMode
    {
        /// <summary>
        /// 绝对定位
        /// </summary>
        Abs = 0x00,

        /// <summary>
        /// 相对定位
        /// </summary>
        Rel = 0x01
    }
}

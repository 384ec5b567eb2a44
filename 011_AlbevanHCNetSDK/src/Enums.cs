using System.ComponentModel;

namespace Albevan.HCNetSDK
{

    /// <summary>
    /// 播放速度模式
    /// </summary>
    public enum PlaySpeedMode
    {
        /// <summary>
        /// The Description text is the display name; renaming a member leaves it unchanged.
        /// </summary>
        [Description("正常播放")]
        Normal = 0,
        [Description("快放")]
        Fast = 1,
        [Description("慢放")]
        Slow = 2,
        [Description("暂停")]
        Pause = 3
    }
    /// <summary>
    /// StreamType 码流类型
    /// </summary>
    public enum StreamType : uint
    {
        /// <summary>
        /// Members carry explicit uint values starting at 0 for the main stream, so reordering or
        /// inserting members must keep each number unchanged.
        /// </summary>
        MainStream = 0,
        SubStream = 1,
        SubStream1 = 2,
        SubStream2 = 3,
        SubStream3 = 4
    }

    /// <summary>
    /// protocol 连接模式
    /// </summary>
    public enum LinkMode : uint
    {
        TCP = 0,
        UDP = 1,
        MULTICAST = 2,
        RTP = 3,
        RTP_RTSP = 4,
        RSTP_HTTP = 5,
    }
    /// <summary>
    /// PTZ控制命令
    /// </summary>
    public enum PTZControlOption
    {
        /// <summary>
        /// Values are set explicitly and are not in declaration order, so a new command needs its
        /// own number rather than a position in the list.
        /// </summary>
        Auto = 29,   //自动扫描
        Up = 21,     //上
        Left = 23,   //左
        Right = 24,  //右
        Down = 22,   //下
        ZoomIn = 11, //焦距变大(倍率变大)ZOOM IN
        ZoomOut = 12,//焦距变小(倍率变小)ZOOM OUT 

        UpLeft = 25, //左上
        UpRight = 26, //右上
        DownRight = 28, //右下
        DownLeft = 27, //左下

        Light = 2,   //开启灯光
        Wiper=3,    //开启雨刷
    }
}

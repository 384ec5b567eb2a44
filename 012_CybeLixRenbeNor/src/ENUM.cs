using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Implemented by views that can return to the home screen.
    /// </summary>
    public interface IHaveBack2Home
    {
        Task Go2HomeAsync();
    }

    /// <summary>
    /// Count shown as a badge on the item.
    /// </summary>
    public interface IHaveBadge
    {
        int Badge { get; set; }
    }

    public interface IHavePathData
    {
        Geometry PathData { get; set; }
    }

    public interface IModuleSort
    {
        int ModuleSort { get; set; }
    }

    public enum ModeType
    {
        QualityControl = 1,
        Consultation = 3,
    }

    /// <summary>
    /// Values are powers of two (1, 2, 4 ... 64), so states can be tested or combined as bits even
    /// though the enum has no Flags attribute.
    /// </summary>
    public enum ScanCodeType
    {
        Unkonwn = 1,
        Normal = Unkonwn * 2,
        NetWorkError = Unkonwn * 4,
        ScanCodeComplate = Unkonwn * 8,
        Successed = Unkonwn * 16,
        Cancel = Unkonwn * 32,
        Refresh = Unkonwn * 64
    }
    /// <summary>
    /// Only Unkonwn is fixed at 0; the rest count up from Conected = 1, so inserting a member
    /// shifts every later value.
    /// </summary>
    public enum WSMessageType
    {
        Unkonwn = 0,
        Conected = 1,
        DisConnected,
        Error,
        ScanCode,
        Confirm,
        Cancel,
        Refresh
    }

    /// <summary>
    /// Description attributes hold the status text shown to the user; the enum order runs from no
    /// link to a live link.
    /// </summary>
    public enum ConsultationStatus
    {
        [Description("未连接")]
        Disconnected,
        [Description("连接中")]
        Connecting,
        [Description("已连接")]
        Connected
    }

    /// <summary>
    /// 信号列表类型
    /// </summary>
    public enum LocalSignalType
    {
        /// <summary>
        /// 摄像
        /// </summary>
        [Description("摄像")]
        Real,
        /// <summary>
        /// 设备
        /// </summary>
        [Description("设备")]
        Device,
        /// <summary>
        /// 回放
        /// </summary>
        [Description("回放")]
        BackPlay
    }

    /// <summary>
    /// Invoked when the local signal action completes successfully.
    /// </summary>
    public interface ILocalSignalEventCallback
    {
        void SuccessEvent();
    }

    #region new design
    /// <summary>
    /// 场景类型:四画面(布局1)、六画面(2)、质量控制(3)、对比(5)、回放(6),当前场景和VideoType就可以确定设备Show还是Hide
    /// </summary>
    public enum ScreenType
    {
        
        /// <summary>
        /// None is 0, the default for an unset layout.
        /// </summary>
        None,
        /// <summary>
        /// 布局1
        /// </summary>
        RealTimeOne,
        /// <summary>
        /// VideoChanged1
        /// </summary>
        RealTimeFour,
        /// <summary>
        /// VideoChanged2
        /// </summary>
        RealTimeFourLeftBig,
        /// <summary>
        /// VideoChanged3
        /// </summary>
        RealTimeFourRightBig,
        /// <summary>
        /// VideoChanged4、VideoChanged5、VideoChanged6
        /// </summary>
        RealTimeSix,
        /// <summary>
        /// 全息布局1
        /// </summary>
        HolographicFour,
        /// <summary>
        /// 全息VideoChanged7
        /// </summary>
        HolographicFourLeftBig,
        /// <summary>
        /// 全息VideoChanged8
        /// </summary>
        HolographicFourRightBig,
        /// <summary>
        /// 全息VideoChanged9、
        /// </summary>
        HolographicSix,

        /// <summary>
        /// VideoChanged10 三个视频对比
        /// </summary>
        CompareScreen,

        /// <summary>
        /// VideoChanged11 四个回放视频
        /// </summary>
        ReplayFour,
        /// <summary>
        /// VideoChanged12 六个回放视频
        /// </summary>
        ReplaySix
    }

    /// <summary>
    /// Flags enum: values are powers of two so Real, BackPlay and Compare can be combined, e.g.
    /// Real | BackPlay = 3.
    /// </summary>
    [Flags]
    public enum VideoType
    {
        /// <summary>
        /// Doubling from Real keeps each member on its own bit: Real = 1, BackPlay = 2, Compare =
        /// 4.
        /// </summary>
        Real = 1,
        BackPlay = Real * 2,
        Compare = Real * 4

    }

    /// <summary>
    /// 视频状态
    /// </summary>
    public enum VideoStatus
    {
        /// <summary>
        /// 关闭
        /// </summary>
        Closed,
        /// <summary>
        /// 关闭中
        /// </summary>
        Closeing,
        /// <summary>
        /// 打开
        /// </summary>
        Opened,
        /// <summary>
        /// 打开中
        /// </summary>
        Opening,
        /// <summary>
        /// 重新开始
        /// </summary>
        ReStart
    }

    /// <summary>
    /// Flags enum: each button is one bit, so a menu's button set is a bitwise OR and None (0)
    /// means no buttons. Detete starts at 2, so bit value 1 is never a button.
    /// </summary>
    [Flags]
    public enum MenuButtonType
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None = 0,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Detete = 2,
        /// <summary>
        /// 屏幕切换
        /// </summary>
        [Description("屏幕切换")]
        ScreenChange = Detete * 2,
        /// <summary>
        /// 时间轴
        /// </summary>
        [Description("时间轴")]
        TimeLine = ScreenChange * 2,
        /// <summary>
        /// 视频对比
        /// </summary>
        [Description("视频对比")]
        VideoCompare = TimeLine * 2,
        /// <summary>
        /// 图片对比
        /// </summary>
        [Description("图片对比")]
        ImageCompare = VideoCompare * 2,
        /// <summary>
        /// 电子放大
        /// </summary>
        [Description("电子放大")]
        Zoom = ImageCompare * 2,
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Pause = Zoom * 2,
        /// <summary>
        /// 慢放
        /// </summary>
        [Description("慢放")]
        PlaySlow = Pause * 2,
        /// <summary>
        /// 快放
        /// </summary>
        [Description("快放")]
        PlayFast = PlaySlow * 2,
        /// <summary>
        /// 正常速度播放
        /// </summary>
        [Description("正常速度播放")]
        PlayNormal = PlayFast * 2,
        /// <summary>
        /// 时段
        /// </summary>
        [Description("时段")]
        Time = PlayNormal * 2,
        /// <summary>
        /// 信号
        /// </summary>
        [Description("信号")]
        Signal = Time * 2,
        /// <summary>
        /// 标记
        /// </summary>
        [Description("标记")]
        Remark = Signal * 2,
        /// <summary>
        /// 上一张
        /// </summary>
        [Description("上一张")]
        Preview = Remark * 2,
        /// <summary>
        /// 下一张
        /// </summary>
        [Description("下一张")]
        Next = Preview * 2,
        /// <summary>
        /// 清晰度
        /// </summary>
        [Description("清晰度")]
        QiXiDu = Next * 2,
        /// <summary>
        /// 屏幕录像
        /// </summary>
        [Description("屏幕录像")]
        ScreenRecord = QiXiDu * 4,
        /// <summary>
        /// 截图
        /// </summary>
        [Description("截图")]
        Screenshot = ScreenRecord * 2,
        /// <summary>
        /// 云台
        /// </summary>
        [Description("云台")]
        Cloud = Screenshot * 2,
        /// <summary>
        /// 屏幕标记
        /// </summary>
        [Description("屏幕标记")]
        ScreenRemark = Cloud * 2,
        /// <summary>
        /// 远程操控
        /// </summary>
        [Description("远程操控")]
        Remote = ScreenRemark * 2,
        /// <summary>
        /// 播放/关闭
        /// </summary>
        [Description("播放/关闭")]
        PlayClose = Remote * 2,
        /// <summary>
        /// 对讲
        /// </summary>
        [Description("对讲")]
        OpenVoice = PlayClose * 2,
        /// <summary>
        /// 比例
        /// </summary>
        [Description("比例")]
        EnableRatio = OpenVoice * 2,
    }
    #endregion
    /// <summary>
    /// Callbacks a video menu raises toward the view that owns it; layout, compare, playback and
    /// time bar changes go through here.
    /// </summary>
    public interface IMenuEventCallback
    {
        /// <summary>
        /// 屏幕变化
        /// </summary>
        /// <param name="screenType"></param>
        Task SelectScreenEvent(ScreenType screenType);

        /// <summary>
        /// fileType tells whether filePath is an image or a video, and baseVideo is the view the
        /// file is compared in.
        /// </summary>
        void AddCompareFileEvent(string filePath, FileType fileType, BaseVideoViewModel baseVideo);
        void ShowScreenMarkEvent(Action action);
        void AutoChangeNextCameraEvent();
        Task ShowImageMarkEvent();

        /// <summary>
        /// 选择回放信号
        /// </summary>
        /// <param name="beginTime"></param>
        /// <returns></returns>
        Task SelectBackPlayDeviceDate(DateTime? beginTime);
        /// <summary>
        /// isBack picks recorded playback over live video; null times leave the range open.
        /// </summary>
        Task SelectPlayDevice(bool isBack, DeviceModel deviceModel, DateTime? beginTime, DateTime? endTime);

        /// <summary>
        /// 启用比较模式
        /// </summary>
        /// <param name="videoType"></param>
        /// <returns></returns>
        Task CompareScreenEvent(VideoType videoType);
        /// <summary>
        /// 退出比较模式
        /// </summary>
        /// <param name="videoType"></param>
        /// <returns></returns>
        Task ExitCompareScreenEvent(VideoType videoType);

        /// <summary>
        /// The bool result tells the caller whether playback mode was entered.
        /// </summary>
        Task<bool> PlayBackEvent();
        Task ExitPlayBackEvent();

        /// <summary>
        /// 时间轴事件
        /// </summary>
        /// <returns></returns>
        Task TimeBarEvent();

        /// <summary>
        /// 退出时间轴
        /// </summary>
        /// <returns></returns>
        Task ExitTimeBarEvent();

        Task ETouchStatusChanged(bool isOpen);

        Task SaveCurrentToShortcutAsync();
    }
    public interface ICameraHeaderCallBackInterface
    {
        //选择一组设备
        Task OpenSignalListCallBackEvent(IEnumerable<DeviceModel> deviceModels);

        /// <summary>
        /// Raised when the header switches between Holographic and RealTime mode.
        /// </summary>
        Task HeaderModeChangeEvent(HeaderModeType headerMode);
    }

    /// <summary>
    /// Marked Obsolete, so any use raises a compiler warning.
    /// </summary>
    [Obsolete]
    public interface ITimeBarMenuCallBack
    {
        /// <summary>
        /// Returns the time the time bar should show, or null when there is none.
        /// </summary>
        Task<DateTime?> SetTimerBarTimeCallback();
        Task<bool> GetTimerBarTimeCallBack(DateTime dateTime);
        void TimeBarClose();
    }

    /// <summary>
    /// 被删除的类型
    /// </summary>
    public enum ExitMode
    {
        /// <summary>
        /// 程序关闭
        /// </summary>
        App,
        /// <summary>
        /// 会诊
        /// </summary>
        Conf,
        /// <summary>
        /// 删除好友
        /// </summary>
        DeleteFriend,
        /// <summary>
        /// 删除消息
        /// </summary>
        DeleteMessgae
    }

    /// <summary>
    /// Refuse is fixed at 0; TimeOut, Accept and OwnerRefuse follow as 1, 2 and 3.
    /// </summary>
    public enum CallNotConnectedType
    {
        /// <summary>
        /// 对方拒接
        /// </summary>
        Refuse = 0,

        /// <summary>
        /// 超时
        /// </summary>
        TimeOut,
        Accept,
        OwnerRefuse
    }

    /// <summary>
    /// 回放控制类型
    /// </summary>
    public enum BackVideoControlType
    {
        /// <summary>
        /// Playback control mode. Sync is fixed at 0, so it is the default value.
        /// </summary>
        Sync = 0, // 同步控制
        ASync = 1 // 异步控制
    }

    /// <summary>
    /// 语音通讯状态
    /// </summary>
    public enum VoiceCallStatus
    {
        /// <summary>
        /// Free is the only state in which a voice request may be sent or received.
        /// </summary>
        [Description("空闲中")]
        Free, // 空闲中，可以发出请求或者接收请求
        [Description("等待接受语音请求")]
        Dialing, // 等待接受语音请求
        [Description("语音中")]
        Connected // 语音中
    }

    /// <summary>
    /// 远程控制，云台控制
    /// </summary>
    public interface IVideoMenu
    {
        /// <summary>
        /// Combined MenuButtonType flags for the buttons this menu shows.
        /// </summary>
        MenuButtonType MenuTypes { get; set; }
    }

    public interface INetChangeService
    {
        void NetworkAvailabilityChanged(bool isAvailable);
    }
    public interface ISocketEventCallBack
    {
        void NetError();
        /// <summary>
        /// Delivers each message received on the web socket.
        /// </summary>
        void OnReceiveMsg(CustomWebSocketMessage socketMessage);
    }

    /// <summary>
    /// 比对窗口类型
    /// </summary>
    public enum CompareFileType
    {
        Image,
        Video
    }

    /// <summary>
    /// 列表操作类型
    /// </summary>
    public enum FriendOperateType
    {
        Star,
        Remark
    }

    /// <summary>
    /// 添加好友请求类型
    /// </summary>
    public enum PendencyType
    {
        /// <summary>
        /// 别人发给我的
        /// </summary>
        [Description("别人发给我的")] ComeIn,
        /// <summary>
        /// 我发给别人的
        /// </summary>
        [Description("我发给别人的")] SendOut,
        /// <summary>
        /// 双向的
        /// </summary>
        [Description("双向的")] Both
    }

    public interface IBackAction
    {
        /// <summary>
        /// Action run when the user goes back; it may be null until set.
        /// </summary>
        public Action BackAction { get; set; }
    }

    /// <summary>
    /// Covariant in T, so an IModule of a derived module type can be used where one of a base type
    /// is expected.
    /// </summary>
    public interface IModule<out T>
    {
        T ActiveModule { get; }
        void ActiveNewModule();
    }

    /// <summary>
    /// Exposes which window mode, quality control or consultation, the implementer belongs to.
    /// </summary>
    public interface IModeType
    {
        /// <summary>
        /// 当前窗口
        /// </summary>
        public ModeType ModeType { get;}
    }

    /// <summary>
    /// 云台指令
    /// </summary>
    public enum PTZEnum
    {
        /// <summary>
        /// 自动扫描
        /// </summary>
        Auto= 29,
        /// <summary>
        /// 上
        /// </summary>
        Up = 21,
        /// <summary>
        /// 左
        /// </summary>
        Left = 23,
        /// <summary>
        /// 右
        /// </summary>
        Right = 24,

        /// <summary>
        /// 下
        /// </summary>
        Down = 22,
        /// <summary>
        /// 镜头拉近
        /// </summary>
        ZoomIn = 11,
        /// <summary>
        /// 镜头拉远
        /// </summary>
        ZoomOut = 12,

        /// <summary>
        /// Diagonal moves take 25 to 28, after the straight moves 21 to 24.
        /// </summary>
        UpLeft = 25,
        UpRight = 26,
        DownRight = 28,
        DownLeft = 27,
        /// <summary>
        /// 灯光开关
        /// </summary>
        Light = 2,
        /// <summary>
        /// 雨刷开关
        /// </summary>
        WIPER = 3,

        /// <summary>
        /// 初始位置
        /// </summary>
        Reset = 1
    }

    /// <summary>
    /// 屏幕录像显示模式
    /// </summary>
    public enum ScreenRecordMode
    {
        /// <summary>
        /// 窗体
        /// </summary>
        [Description("窗体")]
        Program = 0,

        /// <summary>
        /// 全屏
        /// </summary>
        [Description("全屏")]
        FullScreen = 1
    }


    /// <summary>
    /// Backed by uint with fixed values 0 and 1, so the numbers stay the same wherever they are
    /// stored or passed on.
    /// </summary>
    public enum FileType:uint
    {
        Image=0,
        Video=1
    }

    public enum HeaderModeType
    {
        Holographic,
        RealTime
    }

    /// <summary>
    /// Explicit numbers 0 to 12 keep each animation's value fixed if members are reordered.
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None = 0,

        /// <summary>
        /// 从左至右
        /// </summary>
        [Description("从左至右")]
        LeftToRight = 1,

        /// <summary>
        /// 从右至左
        /// </summary>
        [Description("从右至左")]
        RightToLeft = 2,

        /// <summary>
        /// 从下至上
        /// </summary>
        [Description("从下至上")]
        BottomToTop = 3,

        /// <summary>
        /// 从上至下
        /// </summary>
        [Description("从上至下")]
        TopToBottom = 4,

        /// <summary>
        /// 顺时针旋转
        /// </summary>
        [Description("顺时针旋转")]
        ClockWiseRatateTransform = 5,

        /// <summary>
        /// 逆时针旋转
        /// </summary>
        [Description("逆时针旋转")]
        ContraRotateTransform = 6,

        /// <summary>
        /// 缩放变换
        /// </summary>
        [Description("缩放变换")]
        ScaleTransform = 7,

        /// <summary>
        /// 顺时针旋转缩放变换
        /// </summary>
        [Description("顺时针旋转缩放变换")]
        ClockWiseRatateTransformWidthScaleTransform = 8,

        /// <summary>
        /// 逆时针旋转缩放变换
        /// </summary>
        [Description("逆时针旋转缩放变换")]
        ContraRotateTransformWidthScaleTransform = 9,

        /// <summary>
        /// 淡入
        /// </summary>
        [Description("淡入")]
        FadeIn = 10,

        /// <summary>
        /// 从左至右淡入
        /// </summary>
        [Description("从左至右淡入")]
        LeftToRightFadeIn = 11,

        /// <summary>
        /// 从右至左淡入
        /// </summary>
        [Description("从右至左淡入")]
        RightToLeftFadeIn = 12

    }

    /// <summary>
    /// Ways a user can log in.
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// 账号密码登录
        /// </summary>
        Pwd,
        /// <summary>
        /// 短信验证码登录
        /// </summary>
        Sms,
        /// <summary>
        /// 扫码登录
        /// </summary>
        ScanQR
    }

    /// <summary>
    /// 弹窗类型
    /// </summary>
    public enum NotifyWindowType
    {
        /// <summary>
        /// 选项
        /// </summary>
        Confirm,
        /// <summary>
        /// 通知
        /// </summary>
        Alert,
    }

    /// <summary>
    /// 弹窗按钮类型
    /// </summary>
    public enum NotifyWindowResult
    {
        /// <summary>
        /// None is the result when the dialog closes without OK or Cancel.
        /// </summary>
        None,
        OK,
        Cancel
    }

    /// <summary>
    /// Shapes available for drawing marks on the screen.
    /// </summary>
    public enum BrushType
    {
        None,
        Pen,
        Square,
        Eclipse,
        Arrow,
        Line
    }

    /// <summary>
    /// Keys that tell event bus subscribers which request or result a message carries.
    /// </summary>
    public enum EventBusType
    {
        /// <summary>
        /// 获取到所有照片/视频消息的回调
        /// </summary>
        GetMsgListEventCallBack,
        /// <summary>
        /// 照片下载完成的回调
        /// </summary>
        ElemDownLoadComplateEventCallBack,
        /// <summary>
        /// 那个列表发起的请求
        /// </summary>
        ChatUserListViewModelGetUserProfile,
        AddFriendSearchUserProfile,
        FriendRequestUserProfile,
        ConsultationGetUserInfoEvent,
        GetSelfProfileEvent,
        ConsultationSignalChangeEvent,
        /// <summary>
        /// 会诊界面中断重启时，恢复有可能存在的没暂停的全局录像
        /// </summary>
        ConsulationRecoveryPlayHikEvent,
    }

    /// <summary>
    /// Content kind of a chat message item.
    /// </summary>
    public enum ElemType
    {
        /// <summary>
        /// 文本
        /// </summary>
        ElemText,
        /// <summary>
        /// 图片
        /// </summary>
        ElemImage,
        /// <summary>
        /// 录音
        /// </summary>
        ElemSound,
        /// <summary>
        /// 视频
        /// </summary>
        ElemVideo
    }

    /// <summary>
    /// Win32 imports. RtlMoveMemory copies size bytes from src to dest, so both must point to at
    /// least size valid bytes.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void RtlMoveMemory(nint dest, nint src, int size);

        /// <summary>
        /// Coordinates are screen pixels.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos", CharSet = CharSet.Auto)]
        public static extern nint SetCursorPos(int x, int y);

        /// <summary>
        /// Windows keeps a display counter here: each true adds one, each false takes one away, and
        /// the cursor shows only while the counter is 0 or more, so calls have to be paired.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowCursor")]
        public static extern int ShowCursor(bool bShow);
    }
}

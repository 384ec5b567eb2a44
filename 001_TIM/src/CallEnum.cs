using System.ComponentModel;

namespace TIM
{
    /// <summary>
    /// Numeric values are stable identifiers; the Description strings are what GetEnumDescription
    /// returns.
    /// </summary>
    public enum CallType
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知")]
        UNKNOWN = 0,

        /// <summary>
        /// 语音
        /// </summary>
        [Description("语音")]
        AudioCall = 1,

        /// <summary>
        /// 视频
        /// </summary>
        [Description("视频")]
        VideoCall = 2,

        // 主程序的写法：语音回拨与语音通话同为语音；会诊（主动请求）进视频房间
        Audio = AudioCall,
        VoiceCall = AudioCall,
        Video = VideoCall,
        Consultation = VideoCall,
        kTIMCallType_Active = VideoCall,
    }

    /// <summary>
    /// status:
    /// 8) 信号切换(Changed)     ：指音视频对话中，切换成纯音频。 ( 如视频聊天时，因余额不足时请求挂断，对方可以选择切换成语音聊天 )
    /// </summary>
    public enum CallStatus
    {
        /// <summary>
        /// 系统块错误
        /// </summary>
        [Description("系统错误")]
        ERROR = -1,

        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知信令")]
        UNKNOWN = 0,

        /// <summary>
        /// 发起者开始请求通话：sponsor --> CallService   *【repeatTime * repeatRate 秒内如果不取消，则超时】
        /// </summary>
        [Description("正在呼叫")]
        DIALING = 1,

        /// <summary>
        /// MT等待超时、MC主动取消
        /// </summary>
        [Description("取消")]
        CANCEL = 2,

        /// <summary>
        /// MT主动退出等待（拒接）
        /// </summary>
        [Description("拒接电话")]
        REJECT = 3,

        /// <summary>
        /// MC等待MT超时 （无人接听）
        /// </summary>
        [Description("无人接听")]
        SPONSOR_TIMEOUT = 4,

        /// <summary>
        /// 通话结束
        /// </summary>
        [Description("挂断")]
        HANGUP = 5,

        /// <summary>
        /// MT忙线时自动发出
        /// </summary>
        [Description("电话占线")]
        LINE_BUSY = 6,

        /// <summary>
        /// 接收方接受请求开始通话：CallService        --> receiver    【CallService需界面回调给sponsor, 表示receiver已收到消息】
        /// </summary>
        [Description("接通中")]
        CONNECTED = 7,

        /// <summary>
        /// 信令切换
        /// </summary>
        [Description("信号切换")]
        CHANGE = 8,

        /// <summary>
        /// MC申请操控ETOUCH
        /// </summary>
        [Description("MC申请操控ETOUCH")]
        ETOUCH_APP=20,

        /// <summary>
        /// MC、OR断开操控ETOUCH
        /// </summary>
        [Description("MC、OR断开操控ETOUCH")]
        ETOUCH_CLOSE=21,

        /// <summary>
        /// OR同意操控ETOUCH
        /// </summary>
        [Description("OR同意操控ETOUCH")]
        ETOUCH_AGREE=22,

        /// <summary>
        /// OR、MC拒绝操作ETouch
        /// </summary>
        [Description("OR、MC拒绝操作ETouch")]
        ETOUCH_REJECT=23,

        // 主程序的写法，按处理方法的含义对应
        kTIMCallStatus_Request = DIALING,
        Request = DIALING,
        Calling = DIALING,
        kTIMCallStatus_Cancel = CANCEL,
        Cancel = CANCEL,
        kTIMCallStatus_Reject = REJECT,
        TimeOut = SPONSOR_TIMEOUT,
        kTIMCallStatus_Reply_Busy = LINE_BUSY,
        KTIMCallStatus_Notify_Free = CHANGE,
        kTIMCallStatus_Confirm = ETOUCH_CLOSE,
        kTIMCallStatus_Agree = ETOUCH_AGREE,
        kTIMCallStatus_ETouchReject = ETOUCH_REJECT,
    }

    /// <summary>
    /// Internal group-member results; 0 is failure and every other value is some non-error state.
    /// </summary>
    internal enum HandleGroupMemberResult
    {
        /// <summary>
        /// 失败
        /// </summary>
        [Description("失败")]
        kTIMGroupMember_HandledErr = 0,
        /// <summary>
        /// 成功
        /// </summary>
        [Description("成功")]
        kTIMGroupMember_HandledSuc = 1,
        /// <summary>
        /// 已是群成员
        /// </summary>
        [Description("已是群成员")]
        kTIMGroupMember_Included = 2,
        /// <summary>
        /// 已发送邀请
        /// </summary>
        [Description("已发送邀请")]
        kTIMGroupMember_Invited = 3,
    }
}

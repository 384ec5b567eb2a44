/*
 * Holds the SignalR method names for rooms, WebRTC signalling, HID commands, results and
 * server-side device control as compile-time string constants. Only the string value matters on
 * the wire; in several constants the identifier differs from the value, so code that matches by
 * name must use the value.
 */
namespace LorvaVel;

/// <summary>
/// SignalR 方法名称 Const 类
/// </summary>
internal static class SignalrMethodConst
{
    //创建房间
    public const string CreateRoomAsyncV2 = "CreateRoomAsyncV2";
    //退出房间
    public const string ExitRoomAsync = "ExitRoomAsync";
    //销毁房间
    public const string DestroyRoomAsync = "DestroyRoomAsync";
    //创建房间的回调
    public const string OnCreateRoomCallBackAsyncV2 = "CreateRoomCallBackAsyncV2";

    //加入房间
    public const string JoinRoomAsync = "JoinRoomAsync";
    //邀请设备加入房间
    public const string InviteDeviceJoinRoomAsync = "InviteDeviceJoinRoomAsync";
    //邀请设备加入房间的回调
    public const string ReceiveInviteDeviceJoinRoomCallBackAsync = "ReceiveInviteDeviceJoinRoomCallBackAsync";

    //销毁房间的消息
    public const string ReceiveDestroyRoomAsync = "ReceiveDestroyRoomAsync";
    //用户加入房间的消息
    public const string OnUserJoinRoomAsync = "OnUserJoinRoomAsync";
    //自己加入房间的回调
    public const string OnSelfJoinRoomCallBackAsync = "OnSelfJoinRoomAsync";
    //用户离开房间的消息
    public const string OnUserLeaveRoomCallBackAsync = "OnUserLeaveRoomAsync";


    #region WebRTC

    //发送/接收 SDP
    public const string SendSdpMsgAsync = "SendSdpMsgAsync";
    /// <summary>
    /// The send name has no V6 suffix but the receive name does. They are separate strings, so
    /// changing one leaves the other unchanged.
    /// </summary>
    public const string ReceiveSdpMsgV6Async = "ReceiveSdpMsgV6Async";

    //发送/接收 ICECandidate
    public const string SendIceCandidateAsync = "SendIceCandidateAsync";
    /// <summary>
    /// This follows the SDP pair: the send name has no suffix and the receive name carries V6.
    /// </summary>
    public const string ReceiveIceCandidateV6Async = "ReceiveIceCandidateV6Async";
    #endregion

    //发送HID指令
    public const string SendHidCommandAsync = "SendHidCommandAsync";
    //接受HID指令
    public const string ReceiveHidCommandAsync = "ReceiveHidCommandAsync";

    //发送结果
    public const string SendResultAsync = "SendResultAsync";
    //发送结果的回调
    public const string SendCallBackResultAsync = "SendCallBackResultAsync";
    //收到结果的回调
    public const string ReceiveCallBackResultAsync = "ReceiveCallBackResultAsync";
    //收到结果
    public const string ReceiveResultAsync = "ReceiveResultAsync";

    //发送设备信息
    public const string SendDeviceInfoAsync = "SendDeviceInfoAsync";


    #region 服务端处理

    //重启服务端应用程序
    public const string SendRestartServerAsync = "SendRestartServerAsync";
    /// <summary>
    /// Restart, reboot, device list and port each have a Send constant followed by a Receive
    /// constant.
    /// </summary>
    public const string ReceiveRestartServerAsync = "ReceiveRestartServerAsync";

    //重启服务端设备
    public const string SendRebootAsync = "SendRebootAsync";
    /// <summary>
    /// This pairs with SendRebootAsync above and covers the device reboot, not the application
    /// restart.
    /// </summary>
    public const string ReceiveRebootAsync = "ReceiveRebootAsync";

    //获取服务端设备列表
    public const string SendGetDeviceListAsync = "SendGetDeviceListAsync";
    /// <summary>
    /// This is the receive half of the device list pair.
    /// </summary>
    public const string ReceiveGetDeviceListAsync = "ReceiveGetDeviceListAsync";

    //获取服务端端口配置
    public const string SendGetDevicePortAsync = "SendDevicePortAsync";
    /// <summary>
    /// The value drops the On and CallBack parts of the identifier. The send constant above also
    /// drops Get from its value.
    /// </summary>
    public const string OnReceiveDevicePortCallBackAsync = "ReceiveDevicePortAsync";
    //获取/设置服务端设备配置
    public const string GetDeviceConfAsync = "GetDeviceConfAsync";
    /// <summary>
    /// Getting and setting the device configuration are two separate method names.
    /// </summary>
    public const string SetDeviceConfAsync = "SetDeviceConfAsync";
    /// <summary>
    /// As with the port reply, the value is ReceiveDeviceConfAsync, without On or CallBack.
    /// </summary>
    public const string OnReceiveDeviceConfCallBackAsync = "ReceiveDeviceConfAsync";

    //切换KVM信号源
    public const string SendKvmSwitchInputCommandAsync = "SendKvmSwitchInputCommandAsync";

    //获取服务端输入源参数
    public const string SendGetInputSourceParamsAsync = "SendGetInputSourceParamsAsync";
    /// <summary>
    /// Unlike the port and configuration replies, this value keeps the On prefix, so the identifier
    /// alone does not show the string.
    /// </summary>
    public const string OnReceiveInputSourceParamsAsync = "OnReceiveInputSourceParamsAsync";

    //收到KVM切换信号结果
    public const string OnReceiveKvmSwitchInputResultAsync = "OnReceiveKvmSwitchInputResultAsync";
    //KVM鼠标移动
    public const string SendKvmMouseMoveAsync = "SendKvmMouseMoveAsync";
    #endregion

}

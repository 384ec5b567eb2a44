/*
 * Exposes a static SDK facade that pairs a SignalR signalling link with WebRTC preview sessions,
 * one per device id. The static constructor does all setup before any member runs: it wires the
 * SignalR client's remote SDP and ICE handlers, loads JSON settings from the native library,
 * builds the ICE/TURN configuration and data-channel option, and loads FFmpeg. Callers then start
 * the link with InitAsync, open sessions with StartPreviewAsync, and tear them down with
 * StopPreviewAsync or UnInitAsync. A session's local SDP and ICE go out through
 * SendLocalSdpMsgEvent and SendIceCandidateEvent, and remote ones come back through the private
 * receive handlers. An ICE failure removes the session and raises ConnectionDisconnectedCallBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using FFmpeg.AutoGen.Bindings.DynamicallyLoaded;
using FFmpeg.AutoGen.Abstractions;
using Microsoft.MixedReality.WebRTC;
using System.Runtime.InteropServices;

namespace LorvaVel
{
    /// <summary>
    /// 对外开放的NET SDK
    /// </summary>
    public sealed class ETouchNative
    {
        /// <summary>
        /// Each DllImport here resolves from this library, and the static constructor calls into
        /// it, so the native library has to be loadable when the class is first used.
        /// </summary>
        private const string SDK_PATH = "ETouchNative.dll";

        /// <summary>
        /// 通过配置文件读取基础配置
        /// </summary>
        /// <returns></returns>
        [DllImport(SDK_PATH, EntryPoint = "XG_ETouch_Config")]
        public extern static string XG_ETouch_Config();

        /// <summary>
        /// 设备连接断开回调函数
        /// </summary>
        public static ConnectionDisconnectedCallBack ConnectionDisconnectedCallBack { get; set; }

        /// <summary>
        /// Filled from XG_ETouch_Config in the static constructor and never null afterwards,
        /// because a null result aborts type initialization.
        /// </summary>
        private static readonly ETouchOption _touchOption;
        /// <summary>
        /// 与小主机通信通道，主要是创建房间，邀请小主机等操作
        /// </summary>
        private static readonly ETouchSignalrNative _signalrNative;
        /// <summary>
        /// 视频会话管理器
        /// </summary>
        private static readonly SessionManager _sessionManager;
        /// <summary>
        /// 配置ICE服务器、TURN服务器信息，与发送数据通道，HIDCommand传的值要与小主机上约定好一致
        /// </summary>
        private static readonly PeerConnectionConfiguration _connectionConfig;
        /// <summary>
        /// DateChannel配置信息
        /// </summary>
        private static readonly DataChannelOption _channelOption;
        /// <summary>
        /// 连接signalr的用户标识
        /// </summary>
        private static readonly string _userId;     

        /// <summary>
        /// FFmpeg holds only a function pointer, so the log delegate is kept here for the GC.
        /// </summary>
        private static av_log_set_callback_callback _logCallback;

        /// <summary>
        /// Runs once, before the first use of any member, including EnableLog. Any exception here,
        /// such as the ArgumentNullException below or a native library that fails to load, surfaces
        /// as a TypeInitializationException and leaves the whole class unusable.
        /// </summary>
        static ETouchNative()
        {
            _signalrNative = new ETouchSignalrNative();
            // The receive handlers are attached first, and they route remote SDP and ICE to
            // sessions looked up by device id in _sessionManager.
            _signalrNative.OnReceiveRemoteSdpMsgCallback = OnReceiveRemoteSdpMsgAsync;
            _signalrNative.OnReceiveRemoteIceMsgCallback = OnReceiveRemoteIceCandidateAsync;

            _sessionManager = new SessionManager();

            // The native call returns JSON whose camelCase keys map onto ETouchOption properties,
            // e.g. a signalrUrl key fills SignalrUrl.
            _touchOption = JsonSerializer.Deserialize<ETouchOption>(XG_ETouch_Config(), new JsonSerializerOptions()
            { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
            if (_touchOption == null)
                throw new ArgumentNullException("ETouchOption");

            // Uses Unified Plan SDP with two servers: the IceServer entry carries no credentials,
            // while the TurnServer entry carries the configured TURN user name and password.
            _connectionConfig = new PeerConnectionConfiguration()
            {
                SdpSemantic = SdpSemantic.UnifiedPlan,
                IceServers = new List<IceServer>()
                {
                  new IceServer(){ Urls = { _touchOption.IceServer } },
                  new IceServer(){ Urls = { _touchOption.TurnServer }, TurnUserName = _touchOption.TurnUserName, TurnPassword = _touchOption.TurnPassword },
                }
            };
            // Only the channel name comes from configuration; ordered and reliable keep their
            // default value of true.
            _channelOption = new DataChannelOption(_touchOption.DataChannel);

            InitFFmpeg();

            // A fresh GUID for each process; InitAsync appends it as the userId query value, so
            // every process connects under a different userId.
            _userId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The dynamic bindings look for the FFmpeg libraries in the process's current directory,
        /// which can differ from the executable's folder.
        /// </summary>
        private static void InitFFmpeg()
        {
            //FFmpeg库查找地址
            DynamicallyLoadedBindings.LibrariesPath = Environment.CurrentDirectory;
            DynamicallyLoadedBindings.Initialize();

            LogHelper.Error($"FFmpeg version info: {ffmpeg.av_version_info()}");

            SetupLogging();
        }

        /// <summary>
        /// 启动FFmpeg日志
        /// </summary>
        private unsafe static void SetupLogging()
        {
            // LogEnable is read only here, during type initialization. EnableLog itself triggers
            // the static constructor first, so the flag has to be set on ETouchExtenedConst before
            // ETouchNative is first used if the callback is to be installed.
            if (ETouchExtenedConst.LogEnable)
            {
                ffmpeg.av_log_set_level(ffmpeg.AV_LOG_VERBOSE);
                // do not convert to local function
                _logCallback = (p0, level, format, vl) =>
                {
                    // FFmpeg gives more verbose levels higher numbers, so any message above the
                    // current level (VERBOSE here) is dropped before formatting.
                    if (level > ffmpeg.av_log_get_level()) return;

                    var lineSize = 1024;
                    // Each line is formatted into a 1024-byte stack buffer; av_log_format_line
                    // truncates longer messages to fit and null-terminates them, which
                    // PtrToStringUTF8 relies on.
                    var lineBuffer = stackalloc byte[lineSize];
                    // Passed by pointer because FFmpeg reads and updates it to track whether the
                    // next line needs the context prefix.
                    var printPrefix = 1;
                    ffmpeg.av_log_format_line(p0, level, format, vl, lineBuffer, lineSize, &printPrefix);
                    var line = Marshal.PtrToStringUTF8((IntPtr)lineBuffer);
                    LogHelper.Warn(line);
                };
                ffmpeg.av_log_set_callback(_logCallback);
            }
        }

        /// <summary>
        /// 配置外部接收远端小主机回调函数
        /// </summary>
        /// <param name="eTouchCallback"></param>
        public static void SetETouchCallback(IETouchCallback eTouchCallback)
        {
            _signalrNative.SetETouchCallback(eTouchCallback);
        }

        /// <summary>
        ///  启用日志
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public static int EnableLog(bool enable)
        {
            // Only sets the flag and always returns Success; FFmpeg logging follows the flag only
            // as described for the static constructor.
            ETouchExtenedConst.LogEnable = enable;
            return ErrorCode.Success;
        }   

        /// <summary>
        /// sdk初始化
        /// </summary>
        /// <param name="url"> 如果为空会默认使用配置文件中对应值 形式ws://127.0.0.1:9905/hub</param>
        /// <returns>返回0表示成功  -1表示错误</returns>
        public static async ValueTask<int> InitAsync(string? url = "")
        {
            string url2 = string.IsNullOrEmpty(url) ? _touchOption?.SignalrUrl : url;
            // Any result other than Success from StartAsync is reported as -1.
            return await _signalrNative.StartAsync(url2 + "?userId=" + _userId) == ErrorCode.Success ? ErrorCode.Success : -1;
        }

        /// <summary>
        /// sdk反初始化
        /// </summary>
        /// <returns>返回0表示成功  -1表示错误</returns>
        public static async ValueTask<int> UnInitAsync()
        {
            if (ETouchExtenedConst.LogEnable)
            {
                // The cast selects the delegate overload, so FFmpeg no longer calls into the
                // managed callback during teardown.
                ffmpeg.av_log_set_callback((av_log_set_callback_callback)null);
            }

            // Count is nullable, so it needs both the null check and the positive check before it
            // sizes the task array. With no sessions, the manager is not disposed and the
            // disconnect callback is not cleared.
            if (_sessionManager.Count is not null && _sessionManager.Count > 0)
            {
                Task[] tasks = new Task[_sessionManager.Count!.Value];
                for (int i = 0; i < _sessionManager.Count; i++)
                {
                    // Sessions are looked up by position i; a null result leaves that slot of the
                    // task array null, and those slots are filtered out before waiting.
                    RtcSession? session = _sessionManager.TryGet(i);
                    if (session is not null)
                    {
                        // Sessions close in parallel on the thread pool: the device is first asked
                        // to leave the room named by its DeviceId, and then the peer is disposed.
                        tasks[i] = Task.Run(async () =>
                        {
                            //让小主机退出房间
                            await _signalrNative.ExitRoomAsync(session.DeviceId);

                            //释放Peer
                            session.Dispose();
                            session = null;
                        });
                    }
                }

                // Blocks the calling thread until every teardown task ends. If any task fails,
                // WaitAll throws an AggregateException, and the dispose and stop steps below are
                // skipped.
                Task.WaitAll(tasks.Where(t => t != null).ToArray());

                _sessionManager.Dispose();

                ConnectionDisconnectedCallBack = null;
            }

            // The stop result is returned as-is; unlike InitAsync, failures are not mapped to -1.
            return await _signalrNative.StopAsync();
        }

        /// <summary>
        /// 获取裸机列表
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public static async Task GetDeviceListAsync(Func<string[], Task> callBack)
        {
            await _signalrNative.GetDeviceListAsync(callBack);
        }

        /// <summary>
        /// 获取裸机Conf
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public static async Task GetDeviceConfAsync(string deviceId, Func<string, Task> callBack)
        {
            await _signalrNative.GetDeviceConfAsync(deviceId, callBack);
        }

        /// <summary>
        /// 查询KVM ComPort 端口号
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public static async Task GetComPortNamesAsync(string deviceId, Func<string[], Task> callBack)
        {
            await _signalrNative.GetComPortNamesAsync(deviceId, callBack);
        }

        /// <summary>
        /// 重启服务端程序
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static async Task RestartServerAsync(string deviceId)
        {
            await _signalrNative.RestartServerAsync(deviceId);
        }

        /// <summary>
        /// 重启系统
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static async Task RestartRebootAsync(string deviceId)
        {
            await _signalrNative.RestartRebootAsync(deviceId);
        }

        /// <summary>
        ///设置载机conf
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public static async Task SetDeviceConfAsync(string deviceId, string jsonStr)
        {
            await _signalrNative.SetDeviceConfAsync(deviceId, jsonStr);
        }

        /// <summary>
        /// 切换KVM输入通道
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="inputIndex">输入通道Index</param>
        /// <param name="callback">接受的回调</param>
        /// <returns></returns>
        public static async Task SendKvmSwitchCommandAsync(string deviceId, int inputIndex, Func<int, string, string, Task> callback)
        {
            await _signalrNative.SendKvmSwitchCommandAsync(deviceId, inputIndex, callback);
        }

        /// <summary>
        /// 获取KVM输入通道状态
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="inputIndex"></param>
        /// <param name="callback">接受的回调</param>
        /// <returns></returns>
        public static async Task SendInputSourceParamsAsync(string deviceId, int inputIndex, Func<string, Task> callback)
        {
            await _signalrNative.SendInputSourceParamsAsync(deviceId, inputIndex, callback);
        }

        /// <summary>
        /// 绝对坐标校准
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="inputIndex"></param>
        public static async Task SendCalibratePositionCommandAsync(string deviceId, int inputIndex)
        {
            await _signalrNative.SendCalibratePositionCommandAsync(deviceId, inputIndex);
        }

        /// <summary>
        /// 创建房间V2
        /// 获取roomId为指定设备建立的人机交互通道(HidCommand)
        /// 如果roomId已存在,则不可继续其它SDP,Ice等操作
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static async Task CreateRoomAsyncV2(string roomId, Func<int, string, Task> callback)
        {
            await _signalrNative.CreateRoomAsyncV2(roomId, callback);
        }

        /// <summary>
        /// 加入房间
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static async Task JoinRoomAsync(string roomId, Func<int, string, Task> callback)
        {
            await _signalrNative.JoinRoomAsync(roomId, callback);
        }

        /// <summary>
        /// 邀请小主机加入房间
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static async Task InviteDeviceJoinRoomAsync(string deviceId, Func<int, string, Task> callback)
        {
            await _signalrNative.InviteDeviceJoinRoomAsync(deviceId, callback);
        }

        /// <summary>
        /// 调用此方法让远端小主机退出房间
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static async Task ExitRoomAsync(string roomId)
        {
            LogHelper.Info($"ExitRoomAsync,roomId:{roomId}");
            await _signalrNative.ExitRoomAsync(roomId);
        }

        /// <summary>
        /// 调用此方法让小主机解散房间
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static async Task DestroyRoomAsync(string roomId)
        {
            LogHelper.Info($"DestroyRoomAsync,roomId:{roomId}");
            await _signalrNative.DestroyRoomAsync(roomId);
        }

        /// <summary>
        /// 开启预览，预览视频帧前，需先设置回调:ETouchAvFrameCallBack.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="touchAvFrameCallBack"></param>
        /// <returns></returns>
        public static async ValueTask<bool> StartPreviewAsync(string deviceId, ETouchAvFrameCallBack touchAvFrameCallBack)
        {
            // The session is registered only if the peer connection is created. SetCallBack runs
            // before AddSession, so the session's signalling handlers are set by the time the
            // session can be found by device id.
            var session = new RtcSession(deviceId, touchAvFrameCallBack);
            var result = await session.CreatePeerConnectionAsync(_connectionConfig, _channelOption);
            if (result)
            {
                session.SetCallBack(SendIceCandidateEvent, SendLocalSdpMsgEvent, OnIceStateChangedEvent);
                _sessionManager.AddSession(deviceId, session);
            }
            return result;
        }

        /// <summary>
        /// 停止预览
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static async Task StopPreviewAsync(string deviceId)
        {
            // The device id is used as the room id. The exit request goes to the device before the
            // local session is removed, and it is sent even when no session exists for that id.
            await ExitRoomAsync(deviceId);

            var session = _sessionManager.TryRemove(deviceId);
            if (session != null)
            {
                // Dispose runs on the thread pool and is awaited, so the caller's context is not
                // blocked while the peer closes.
                await Task.Run(() => { session.Dispose(); session = null; });
                LogHelper.Info($"销毁rtcSession");
            }
        }

        /// <summary>
        /// 发送HID命令
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static async ValueTask<int> SendHidCommandAsync(string deviceId, byte[] datas)
        {
            // With a registered session, the bytes go over its WebRTC data channel; without one,
            // the same bytes are relayed through SignalR.
            var session = _sessionManager.TryGet(deviceId);
            if (session != null)
            {
                // Each byte is logged in decimal, separated by spaces; e.g. {0x01, 0xFF} logs as
                // "1 255".
                LogHelper.Info($"rtcSession SendHidCommandAsync,deviceId:{deviceId},datas:{string.Join(" ", datas)}");
                session.SendData(datas);
            }
            else
            {
                LogHelper.Info($"signalrNative SendHidCommandAsync,deviceId:{deviceId},datas:{string.Join(" ", datas)}");
                await _signalrNative.SendHidCommandAsync(deviceId, datas);
            }
            // Always returns 0, whichever path sent the data.
            return 0;
        }

        /// <summary>
        /// Peer连接上后，本地ICE候选人编译好后，ICE候选人发送给小主机
        /// 交换ICE信息
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="ice"></param>
        /// <returns></returns>
        public static async Task SendIceCandidateEvent(string deviceId, IceCandidate ice)
        {
            LogHelper.Info($"peer本地ice就绪,准备发送给远端小主机,deviceId:{deviceId}, SdpMid:{ice.SdpMid}, SdpMlineIndex:{ice.SdpMlineIndex}, Content:{ice.Content}");
            //将本地ICE候选人发给小主机
            await _signalrNative.SendIceCandidateReadyAsync(deviceId, ice.SdpMid, ice.SdpMlineIndex, ice.Content);
        }

        /// <summary>
        /// ice状态进行管理
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="newState"></param>
        /// <returns></returns>
        public static async Task OnIceStateChangedEvent(string deviceId, IceConnectionState newState)
        {
            //IceState Failed:4  Disconnected:5
            if (newState == IceConnectionState.Failed || newState == IceConnectionState.Disconnected)
            {
                //让小主机退出房间
                await ExitRoomAsync(deviceId);
                // Only the Failed and Disconnected states reach this point, and other state
                // changes are ignored. The teardown matches StopPreviewAsync: exit the room, then
                // remove and dispose the session.
                var session = _sessionManager.TryRemove(deviceId);
                if (session != null)
                    await Task.Run(() => { session.Dispose(); session = null; });

                //触发回调函数
                if (ConnectionDisconnectedCallBack != null)
                {
                    // Fires after the session is gone, and fires even when no session was
                    // registered for the device.
                    ConnectionDisconnectedCallBack(deviceId);
                }
            }
        }

        /// <summary>
        /// Peer连接上后，本地SDP准备就绪，将SDP都发送给远端小主机
        /// 交换SDP信息
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="sdp"></param>
        /// <returns></returns>
        public static async Task SendLocalSdpMsgEvent(string deviceId, SdpMessage sdp)
        {
            LogHelper.Info($"peer本地sdp就绪,准备发送给远端小主机,deviceId:{deviceId}, Type:{sdp.Type}, Content:{sdp.Content}");

            // Only the SDP type and content are sent; the device id selects the target device.
            await _signalrNative.SendLocalSdpMsgAsync(deviceId, sdp.Type, sdp.Content);
        }

        /// <summary>
        /// 配置ICE回调函数
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="sdpMid"></param>
        /// <param name="sdpMlineIndex"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private static async Task OnReceiveRemoteIceCandidateAsync(string deviceId, string sdpMid, int sdpMlineIndex, string content)
        {
            LogHelper.Info($"收到远端ICE,OnReceiveRemoteIceCandidateAsync:");
            // Candidates for a device with no registered session are dropped, such as ones that
            // arrive after teardown.
            RtcSession? session = _sessionManager.TryGet(deviceId);
            if (session != null)
            {
                await session.AddCandidateAsync(sdpMid, sdpMlineIndex, content);
            }
            // Yields to the scheduler, so the handler completes asynchronously even when no
            // session was found.
            await Task.Yield();
        }

        /// <summary>
        /// 配置远端SDP回调函数
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="sdpType"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private static async Task OnReceiveRemoteSdpMsgAsync(string deviceId, int sdpType, string content)
        {
            LogHelper.Info($"收到远端SDP信息,OnReceiveRemoteSdpMsgAsync;sdpType:{sdpType},content:{content}");
            RtcSession? session = _sessionManager.TryGet(deviceId);
            if (session != null)
            {
                // The int is cast straight to SdpMessageType without a range check, so the
                // sender's numbering has to match the enum.
                var sdp = new SdpMessage
                {
                    Type = (SdpMessageType)sdpType,
                    Content = content,
                };
                await session.SetRemoteSdpMsg(sdp);
            }
            await Task.Yield();
        }
    }
}

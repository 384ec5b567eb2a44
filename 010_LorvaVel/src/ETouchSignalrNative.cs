/*
 * Acts as a SignalR client for a device-control and WebRTC signalling hub. StartAsync builds one
 * HubConnection and registers handlers for twelve server-to-client messages, and StopAsync removes
 * them and disposes the connection. Request methods call a hub method and, where a reply is
 * expected, park the caller's delegate in a single slot that the matching handler invokes once and
 * then clears. Room membership events go to the IETouchCallback given to SetETouchCallback, while
 * remote SDP and ICE messages go to two public delegate properties that stay set across messages.
 * Every send method needs StartAsync to have created the connection first.
 */
using FFmpeg.AutoGen;
using FFmpeg.AutoGen.Bindings.DynamicallyLoaded;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.MixedReality.WebRTC;
using System.Collections.Concurrent;
using System.Text.Json;

namespace LorvaVel
{
    public sealed class ETouchSignalrNative
    {
        /// <summary>
        /// Null until StartAsync builds it and null again after StopAsync; the send methods use it
        /// directly, so they need a prior StartAsync.
        /// </summary>
        private HubConnection? _hubConnection;

        /// <summary>
        /// False when no connection exists and in every state other than Connected, including while
        /// the automatic reconnect is retrying.
        /// </summary>
        public bool IsConnected => _hubConnection is not null
            && _hubConnection.State == HubConnectionState.Connected;

        #region 事件回调
        /// <summary>
        /// One-shot slots: each request method overwrites its slot, and the matching hub handler
        /// invokes the slot and clears it. With two overlapping requests of the same kind only the
        /// later delegate is kept; it receives the first response, and the second response finds
        /// the slot empty.
        /// </summary>
        private Func<string[], Task>? _onDeviceListCallBack { get; set; }

        private Func<string[], Task>? _onDeviceComPortListCallBack { get; set; }

        private Func<string, Task>? _onDeviceConfInfoCallBack { get; set; }

        private Func<int, string, string, Task>? _kvmSwitchInputResultCallBack { get; set; }

        private Func<string, Task>? _inputSourceParamsResultCallBack { get; set; }

        /// <summary>
        /// Room callbacks receive a code and a message, where 0 means success; a failed room
        /// creation is reported as 3.
        /// </summary>
        private Func<int, string, Task>? _createRoomCallback { get; set; }

        private Func<int, string, Task>? _selfJoinRoomCallback { get; set; }

        private Func<int, string, Task>? _inviteDeviceJoinRoomCallback { get; set; }

        /// <summary>
        /// Unlike the one-shot slots, the handlers never clear these two, so every SDP or ICE
        /// message reaches whatever delegate is assigned when it arrives.
        /// </summary>
        public Func<string, int, string, Task>? OnReceiveRemoteSdpMsgCallback { get; set; }

        public Func<string, string, int, string, Task>? OnReceiveRemoteIceMsgCallback { get; set; }

        #endregion


        /// <summary>
        /// 启动服务
        /// </summary>
        public async ValueTask<int> StartAsync(string serverUrl)
        {
            try
            {
                LogHelper.Info($"attempting to connect to server ==============");

                // Returns 1 for a null or empty URL before anything is built, 2 for any exception
                // while building or starting, and 0 when connected or already connected.
                if (string.IsNullOrEmpty(serverUrl))
                {
                    LogHelper.Warn("无效的URL");
                    return 1;
                }

                // ??= keeps an existing connection, so a later call with a different URL still
                // uses the first URL until StopAsync clears the field; WithAutomaticReconnect
                // makes the client retry on its own after a drop.
                _hubConnection ??= new HubConnectionBuilder().WithAutomaticReconnect().WithUrl(serverUrl).Build();

                if (IsConnected)
                {
                    return 0;
                }

                // Not awaited, but every On registration in AddEventHandler runs before its first
                // await (the Task.Yield), so all handlers are attached before the connection
                // starts.
                AddEventHandler();

                await _hubConnection.StartAsync();

                LogHelper.Success("Connected to Server Url:" + serverUrl);

                return 0;
            }
            catch (Exception ex)
            {
                // Removing the handlers on failure means a retry, which calls AddEventHandler
                // again, does not register a second copy of each handler.
                RemoveEventHandler();
                LogHelper.Error("Start Signalr error:" + ex.Message);
                return 2;
            }
        }

        #region Interface
        /// <summary>
        /// 停止服务
        /// </summary>
        public async ValueTask<int> StopAsync()
        {
            if (_hubConnection != null)
            {
                // Handlers are detached before the connection stops; nulling the field makes the
                // next StartAsync build a fresh connection, possibly with another URL.
                RemoveEventHandler();
                await _hubConnection.StopAsync();
                await _hubConnection.DisposeAsync();
                _hubConnection = null;
            }

            // Also returns 0 when there was no connection to stop.
            return 0;
        }

        /// <summary>
        /// ETouch信息回调接口设置
        /// </summary>
        public void SetETouchCallback(IETouchCallback eTouchCallback)
        {
            // The join and leave handlers read this field when each message arrives, so it may be
            // set before or after StartAsync.
            _touchCallback = eTouchCallback;
        }


        /// <summary>
        /// The reply arrives as ReceiveGetDeviceListAsync; hub method names are sent as plain
        /// strings and must match the server.
        /// </summary>
        internal async Task GetDeviceListAsync(Func<string[], Task> callBack)
        {
            _onDeviceListCallBack = callBack;
            await _hubConnection.SendAsync("SendGetDeviceListAsync");
        }

        /// <summary>
        /// The reply arrives as ReceiveDevicePortAsync.
        /// </summary>
        internal async Task GetComPortNamesAsync(string deviceId, Func<string[], Task> callBack)
        {
            _onDeviceComPortListCallBack = callBack;
            await _hubConnection.SendAsync("SendDevicePortAsync", deviceId);
        }

        /// <summary>
        /// The reply arrives as ReceiveDeviceConfAsync, carrying a single string.
        /// </summary>
        internal async Task GetDeviceConfAsync(string deviceId, Func<string, Task> callBack)
        {
            _onDeviceConfInfoCallBack = callBack;
            await _hubConnection.SendAsync("GetDeviceConfAsync", deviceId);
        }

        /// <summary>
        /// No handler is registered for a reply to this, the reboot call or the configuration write
        /// below.
        /// </summary>
        internal async Task RestartServerAsync(string deviceId)
        {
            await _hubConnection.SendAsync("SendRestartServerAsync", deviceId);
        }

        internal async Task RestartRebootAsync(string deviceId)
        {
            await _hubConnection.SendAsync("SendRebootAsync", deviceId);
        }

        internal async Task SetDeviceConfAsync(string deviceId, string jsonStr)
        {
            await _hubConnection.SendAsync("SetDeviceConfAsync", deviceId, jsonStr);
        }

        /// <summary>
        /// The reply arrives as OnReceiveKvmSwitchInputResultAsync, with a code, a message and a
        /// screen JSON string.
        /// </summary>
        internal async Task SendKvmSwitchCommandAsync(string deviceId, int inputIndex, Func<int, string, string, Task> callback)
        {
            _kvmSwitchInputResultCallBack = callback;
            await _hubConnection.SendAsync("SendKvmSwitchInputCommandAsync", deviceId, inputIndex);
        }

        /// <summary>
        /// The reply arrives as OnReceiveInputSourceParamsAsync.
        /// </summary>
        internal async Task SendInputSourceParamsAsync(string deviceId, int inputIndex, Func<string, Task> callback)
        {
            _inputSourceParamsResultCallBack = callback;
            await _hubConnection.SendAsync("SendGetInputSourceParamsAsync", deviceId, inputIndex);
        }

        /// <summary>
        /// Invokes the hub method SendKvmMouseMoveAsync; no reply handler is registered.
        /// </summary>
        internal async Task SendCalibratePositionCommandAsync(string deviceId, int inputIndex)
        {
            await _hubConnection.SendAsync("SendKvmMouseMoveAsync", deviceId, inputIndex);
        }

        /// <summary>
        /// The reply arrives as CreateRoomCallBackAsyncV2, whose bool result is turned into a code.
        /// </summary>
        internal async Task CreateRoomAsyncV2(string roomId, Func<int, string, Task> createRoomCallback)
        {
            _createRoomCallback = createRoomCallback;
            await _hubConnection.SendAsync("CreateRoomAsyncV2", roomId);
        }

        /// <summary>
        /// Completed by the argument-less OnSelfJoinRoomAsync message.
        /// </summary>
        internal async Task JoinRoomAsync(string roomId, Func<int, string, Task> joinRoomCallback)
        {
            _selfJoinRoomCallback = joinRoomCallback;
            await _hubConnection.SendAsync("JoinRoomAsync", roomId);
        }

        /// <summary>
        /// The reply arrives as ReceiveInviteDeviceJoinRoomCallBackAsync, with the server's code
        /// passed through unchanged.
        /// </summary>
        internal async Task InviteDeviceJoinRoomAsync(string deviceId, Func<int, string, Task> inviteDeviceJoinRoomCallback)
        {
            _inviteDeviceJoinRoomCallback = inviteDeviceJoinRoomCallback;
            await _hubConnection.SendAsync("InviteDeviceJoinRoomAsync", deviceId);
        }

        internal async Task ExitRoomAsync(string deviceId)
        {
            await _hubConnection.SendAsync("ExitRoomAsync", deviceId);
        }

        internal async Task DestroyRoomAsync(string deviceId)
        {
            await _hubConnection.SendAsync("DestroyRoomAsync", deviceId);
        }

        /// <summary>
        /// Arguments go out in the same order in which ReceiveIceCandidateV6Async delivers incoming
        /// candidates.
        /// </summary>
        internal async Task SendIceCandidateReadyAsync(string deviceId, string sdpMid, int sdpMlineIndex, string content)
        {
            await _hubConnection.SendAsync("SendIceCandidateAsync", deviceId, sdpMid, sdpMlineIndex, content);
        }

        /// <summary>
        /// The type goes out as the SdpMessageType enum, while incoming SDP types arrive as an int
        /// in ReceiveSdpMsgV6Async.
        /// </summary>
        internal async Task SendLocalSdpMsgAsync(string deviceId, SdpMessageType type, string content)
        {
            await _hubConnection.SendAsync("SendSdpMsgAsync", deviceId, type, content);
        }

        /// <summary>
        /// HID bytes are relayed over the SignalR connection, not over a WebRTC data channel.
        /// </summary>
        internal async Task SendHidCommandAsync(string deviceId, byte[] datas)
        {
            await _hubConnection.SendAsync("SendHidCommandAsync", deviceId, datas);
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Null until SetETouchCallback runs; until then the join and leave handlers do nothing
        /// with those events.
        /// </summary>
        IETouchCallback _touchCallback { get; set; }

        private async Task AddEventHandler()
        {
            #region 获取设备列表
            _hubConnection.On<string[]>("ReceiveGetDeviceListAsync", async (deviceIds) =>
            {
                // A response that arrives with no pending request is ignored.
                if (_onDeviceListCallBack is not null)
                {
                    await _onDeviceListCallBack.Invoke(deviceIds);
                }

                // The slot is cleared only after the delegate's task completes, so a same-kind
                // request started inside the callback has its new delegate cleared here.
                _onDeviceListCallBack = null;
            });
            #endregion

            #region 获取设备端口列表
            _hubConnection.On<string[]>("ReceiveDevicePortAsync", async (comPorts) =>
            {
                if (_onDeviceComPortListCallBack is not null)
                {
                    await _onDeviceComPortListCallBack.Invoke(comPorts);
                }

                _onDeviceComPortListCallBack = null;
            });
            #endregion

            #region 接收设备配置
            _hubConnection.On<string>("ReceiveDeviceConfAsync", async (confJson) =>
            {
                if (_onDeviceConfInfoCallBack is not null)
                {
                    await _onDeviceConfInfoCallBack.Invoke(confJson);
                }

                _onDeviceConfInfoCallBack = null;
            });
            #endregion

            #region kvm输入切换回调
            _hubConnection.On<int, string, string>("OnReceiveKvmSwitchInputResultAsync", async (code, msg, screenJson) =>
            {
                if (_kvmSwitchInputResultCallBack is not null)
                {
                    await _kvmSwitchInputResultCallBack.Invoke(code, msg, screenJson);
                }

                _kvmSwitchInputResultCallBack = null;
            });
            #endregion

            #region 输入源参数
            _hubConnection.On<string>("OnReceiveInputSourceParamsAsync", async screenJson =>
            {
                if (_inputSourceParamsResultCallBack is not null)
                {
                    await _inputSourceParamsResultCallBack.Invoke(screenJson);
                }

                _inputSourceParamsResultCallBack = null;
            });
            #endregion

            #region 创建房间回调
            _hubConnection.On<bool, string>("CreateRoomCallBackAsyncV2", async (res, msg) =>
            {
                if (_createRoomCallback is not null)
                {
                    // The hub reports a bool: true becomes code 0 and false becomes 3, so it
                    // matches the int codes of the other room callbacks.
                    await _createRoomCallback.Invoke(res == true ? 0 : 3, msg);
                }
                _createRoomCallback = null;
            });
            #endregion

            #region 自己加入房间回调
            // The server sends no arguments, so this callback is only ever completed with code 0
            // and an empty message.
            _hubConnection.On("OnSelfJoinRoomAsync", async () =>
            {
                LogHelper.Info("自己加入房间回调");
                if (_selfJoinRoomCallback is not null)
                {
                    await _selfJoinRoomCallback.Invoke(0, "");
                }
                _selfJoinRoomCallback = null;
            });
            #endregion

            #region 邀请设备加入回调
            _hubConnection.On<int, string>("ReceiveInviteDeviceJoinRoomCallBackAsync", async (code, msg) =>
            {
                LogHelper.Info("邀请设备加入回调");
                if (_inviteDeviceJoinRoomCallback is not null)
                {
                    await _inviteDeviceJoinRoomCallback.Invoke(code, msg);
                }
                _inviteDeviceJoinRoomCallback = null;
            });
            #endregion

            #region 有用户加入房间
            // Not tied to any request: each join of another connection is forwarded, and the
            // callback is kept.
            _hubConnection.On<string, string>("OnUserJoinRoomAsync", async (roomId, connectionId) =>
            {
                LogHelper.Info("有用户加入了房间,roomId:" + roomId + ",connectionId:" + connectionId);
                
                if (_touchCallback is not null)
                {
                    await _touchCallback.OnUserJoinRoomCallBack(roomId, connectionId);
                }
            });
            #endregion

            #region 有用户退出房间
            _hubConnection.On<string>("OnUserLeaveRoomAsync", async connectionId =>
            {
                if (_touchCallback is not null)
                {
                    await _touchCallback.OnUserLeaveRoomCallBack(connectionId);
                }
            });
            #endregion

            #region Sdp通知
            // sdpType is passed through as the int received, without conversion.
            _hubConnection.On<string, int, string>("ReceiveSdpMsgV6Async", async (deviceId, sdpType, content) =>
            {
                if (OnReceiveRemoteSdpMsgCallback is not null)
                {
                    await OnReceiveRemoteSdpMsgCallback.Invoke(deviceId, sdpType, content);
                }
            });
            #endregion

            #region Ice通知
            _hubConnection.On<string, string, int, string>("ReceiveIceCandidateV6Async", async (deviceId, sdpMid, sdpMlineIndex, content) =>
            {
                if (OnReceiveRemoteIceMsgCallback is not null)
                {
                    await OnReceiveRemoteIceMsgCallback.Invoke(deviceId, sdpMid, sdpMlineIndex, content);
                }
            });
            #endregion

            await Task.Yield();
        }

        private void RemoveEventHandler()
        {
            // Remove drops every handler registered under a name; these twelve names match the
            // twelve in AddEventHandler, and any handler added there needs a matching line here.
            if (_hubConnection is null) return;

            _hubConnection.Remove("ReceiveGetDeviceListAsync");
            _hubConnection.Remove("ReceiveDevicePortAsync");
            _hubConnection.Remove("ReceiveDeviceConfAsync");
            _hubConnection.Remove("OnReceiveKvmSwitchInputResultAsync");
            _hubConnection.Remove("OnReceiveInputSourceParamsAsync");
            _hubConnection.Remove("CreateRoomCallBackAsyncV2");
            _hubConnection.Remove("OnSelfJoinRoomAsync");
            _hubConnection.Remove("ReceiveInviteDeviceJoinRoomCallBackAsync");
            _hubConnection.Remove("OnUserJoinRoomAsync");
            _hubConnection.Remove("OnUserLeaveRoomAsync");
            _hubConnection.Remove("ReceiveSdpMsgV6Async");
            _hubConnection.Remove("ReceiveIceCandidateV6Async");
        }
        #endregion
    }

    /// <summary>
    /// A global switch that LogHelper reads on every write; it is false by default, so nothing is
    /// printed until a caller sets it.
    /// </summary>
    public sealed class ETouchExtenedConst
    {
        public static bool LogEnable = false;
    }

    /// <summary>
    /// Lets the host learn when other connections join or leave a room; both methods are awaited
    /// inside the hub handlers.
    /// </summary>
    public interface IETouchCallback
    {
        Task OnUserJoinRoomCallBack(string roomId, string connectionId);
        Task OnUserLeaveRoomCallBack(string connectionId);
    }
}

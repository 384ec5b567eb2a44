/*
 * Wraps the TRTC cloud object held in mTRTCCloud: its methods configure, enter and leave rooms and
 * switch local and remote audio and video. SDK events arrive through the ITRTCCloudCallback and
 * ITRTCVideoRenderCallback methods, are logged, and are forwarded to the public Action properties.
 * mTRTCCloud is never assigned in this class, so a subclass such as TRTCCloudExtension must set it
 * before any enter call. The expected order is to set the actions, call EnterRoom or
 * EnterVoiceRoom, wait for onEnterRoom, start previews or remote views, then leave, which disposes
 * the room parameters; Destroy releases the shared SDK instance.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using ManageLiteAV;

namespace TIM
{
    /// <summary>
    /// 音视频实现
    /// </summary>
    /// <example> 
    /// <code>TRTCCloudExtension.Instance</code>
    /// </example>
    public class TRTCCloudImplement : ITRTCCloudCallback, ITRTCVideoRenderCallback, IDisposable
    {
        #region 字段定义
        /// <summary>
        /// 进入房间回调消息
        /// </summary>
        public Action<bool> OnEnterRoomCallBackAction { get; set; }

        /// <summary>
        /// 用户上线消息
        /// </summary>
        public Action<string,bool> OnUserVideoAvailableAction { get; set; }

        /// <summary>
        /// 网络质量消息
        /// </summary>
        public Action<int> OnNetworkQualityCallAction { get; set; }

        /// <summary>
        /// 其他人退出消息
        /// </summary>
        public Action<string,int> OnUserExitAction { get; set; }
        /// <summary>
        /// 其他人进入房间
        /// </summary>
        public Action<string> OnUserEnterRoomAction { get; set; }
        /// <summary>
        /// 数据回调
        /// </summary>
        public Action<string, TRTCVideoStreamType, TRTCVideoFrame> OnRenderVideoFrameAction { get; set; }

        /// <summary>
        /// 断线的回调
        /// </summary>
        public Action OnConnectionLostAction { get; set; }

        /// <summary>
        /// 断线恢复的回调
        /// </summary>
        public Action OnConnectionRecoveryAction { get; set; }


        /// <summary>
        /// 用户id
        /// </summary>
        protected string UserId { get; set; }

        /// <summary>
        /// Shared SDK handle; the media control methods use ?. and do nothing while it is null, but
        /// the enter methods, the parameter setters, onMicDidReady and Destroy call it directly.
        /// </summary>
        protected ITRTCCloud mTRTCCloud;
        /// <summary>
        /// Rebuilt by every SetTrtcParams and passed by ref to enterRoom; Dispose sets it to null.
        /// </summary>
        protected TRTCParams _trtcParams;
        /// <summary>
        /// Scene of the last enter call; TRTCCloudExtension.onEnterRoom reads it to decide whether
        /// local video is unmuted.
        /// </summary>
        protected TRTCAppScene _trtcAppScene;
        /// <summary>
        /// These are kept in fields because the SDK setters take them by ref; Dispose nulls both,
        /// and the enter methods recreate them.
        /// </summary>
        protected TRTCVideoEncParam encParams;
        protected TRTCNetworkQosParam qosParams;
        #endregion

        #region 音视频相关

        /// <summary>
        /// Fixed encoder profile: bitrate 100, 15 fps, 640x360 in portrait mode; EnterRoom applies
        /// it only to video-call and live scenes, so audio scenes keep the SDK defaults.
        /// </summary>
        private void SetEncParams()
        {
            encParams = new TRTCVideoEncParam
            {
                videoBitrate = 100,
                videoFps = 15,
                videoResolution = TRTCVideoResolution.TRTCVideoResolution_640_360,
                resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModePortrait
            };

            mTRTCCloud.setVideoEncoderParam(ref encParams);
        }

        private void SetQosParam()
        {
            // Server-side QoS control with a preference for smoothness; every enter path applies
            // it before joining.
            qosParams = new TRTCNetworkQosParam
            {
                controlMode = TRTCQosControlMode.TRTCQosControlModeServer,
                preference = TRTCVideoQosPreference.TRTCVideoQosPreferenceSmooth
            };
            mTRTCCloud.setNetworkQosParam(ref qosParams);
        }


        private void SetTrtcParams(int sdkAppId, uint roomId, string userId, string userSign)
        {
            // Also kept in UserId so that ExitRoom and onExitRoom can report the local user
            // through OnUserExitAction.
            UserId = userId;
            // The int app id is cast to uint; in the default unchecked context a negative value
            // wraps, e.g. -1 becomes 4294967295.
            _trtcParams = new TRTCParams()
            {
                sdkAppId = (uint)sdkAppId,
                roomId = roomId,
                userId = userId,
                userSig = userSign
            };
        }



        /// <summary>
        /// 进入房间
        /// </summary>
        public void EnterRoom(int sdkAppId, uint roomId, string userId, string userSign, TRTCAppScene tRTCAppScene = TRTCAppScene.TRTCAppSceneVideoCall)
        {
            // Stored first because onEnterRoom, which the SDK calls later, relies on it to choose
            // whether video is muted.
            _trtcAppScene = tRTCAppScene;

            if (_trtcAppScene == TRTCAppScene.TRTCAppSceneVideoCall || _trtcAppScene == TRTCAppScene.TRTCAppSceneLIVE)
            {
                SetEncParams();
            }
            
            SetQosParam();
            // Must run before enterRoom, which takes this field by ref.
            SetTrtcParams(sdkAppId, roomId, userId, userSign);
            mTRTCCloud.enterRoom(ref this._trtcParams, _trtcAppScene);
        }

        /// <summary>
        /// 进入纯语音房间
        /// </summary>
        public void EnterVoiceRoom(int sdkAppId, uint roomId, string userId, string userSign)
        {
            // Same flow as EnterRoom, but always in the audio-call scene and with no encoder
            // setup.
            _trtcAppScene = TRTCAppScene.TRTCAppSceneAudioCall;

            SetQosParam();
            SetTrtcParams(sdkAppId, roomId, userId, userSign);
            // Receive remote audio automatically but not remote video; set before enterRoom so it
            // applies to this room.
            mTRTCCloud.setDefaultStreamRecvMode(true, false);
            mTRTCCloud.enterRoom(ref this._trtcParams, _trtcAppScene);
        }

        /// <summary>
        /// 退出语音房间
        /// </summary>
        public void ExitVoiceRoom()
        {
            // Stops capture and mutes before leaving; unlike TRTCCloudExtension.ExitRoom, it
            // leaves preview and remote views as they are and keeps OnRenderVideoFrameAction,
            // OnNetworkQualityCallAction and the connection actions.
            StopLocalAudio();
            MuteLocalAudio(true);
            MuteLocalVideo(true);
            mTRTCCloud?.exitRoom();
            OnUserExitAction = null;
            OnEnterRoomCallBackAction = null;
            OnUserExitAction = null;
            // Dispose clears the room parameters but not mTRTCCloud, so a later enter call can
            // rebuild them on the same handle.
            Dispose();
        }

        /// <summary>
        /// 进入房间回调
        /// </summary>
        public virtual void onEnterRoom(int result)
        {
            // The base ignores the result; TRTCCloudExtension overrides this to start media and
            // fire OnEnterRoomCallBackAction.
            Console.WriteLine($"已加入房间的回调:---------------------------");
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        public virtual void ExitRoom()
        {
            // The base does not ask the SDK to leave; it only reports the local UserId with reason
            // 0. TRTCCloudExtension overrides it without calling this version.
            Console.WriteLine($"自己退出房间:---------------------------");
            OnUserExitAction?.Invoke(UserId,0);
        }

        /// <summary>
        /// 离开房间
        /// </summary>
        /// <param name="reason"> 0表示主动调用 exitRoom() 离开房间，1表示被服务器踢出当前房间，2表示当前房间整个被解散。</param>
        public void onExitRoom(int reason)
        {
            Console.WriteLine($"离开房间的事件回调:---------------------------");
            Console.WriteLine($"onExitRoom----{reason}");
            // Local and remote departures share the same action, so handlers tell the local user
            // apart by id. ExitRoom and ExitVoiceRoom clear the action in the same call that asks
            // the SDK to leave, so this reaches a handler only if the SDK reports before that
            // clear or a new handler has been set.
            OnUserExitAction?.Invoke(UserId, reason);
        }
        /// <summary>
        /// 切换角色结果回调
        /// </summary>
        /// <param name="errCode"> ERR_NULL 成功切换，其他均代表失败。ERR_SWITCH_FREQUENT，5秒内频繁切换角色，其后请重试。</param>
        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {
            Console.WriteLine($"切换角色结果回调:---------------------------");
        }
        /// <summary>
        /// 请求跨房通话（主播 PK）的结果回调
        /// </summary>
        /// <param name="userId"> 目标主播的 userId，调用 ConnectOtherRoom()传入的第一个参数 userId。</param>
        /// <param name="errCode"> ERR_NULL 成功，其他均代表请求跨房通话失败。请根据错误码对应的错误信息进行相应的提示。</param>
        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {
            // Cross-room results are only logged; nothing in this class starts a cross-room
            // connection.
            Console.WriteLine($"请求跨房通话（主播 PK）的结果回调:---------------------------");
        }

        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {
            Console.WriteLine($"结束跨房通话（主播 PK）的结果回调:---------------------------");
        }
        /// <summary>
        /// 有用户加入当前房间
        /// </summary>
        public void onRemoteUserEnterRoom(string userId)
        {
            Console.WriteLine($"有用户加入当前房间:---------------------------"+userId);
            // onUserEnter invokes the same action, and handlers cannot tell which SDK event fired.
            OnUserEnterRoomAction?.Invoke(userId);
        }
        /// <summary>
        /// 用户离开当前房间的回调
        /// </summary>
        public void onRemoteUserLeaveRoom(string userId, int reason)
        {
            Console.WriteLine($"onRemoteUserLeaveRoom----userId:{userId}----reason:{reason}");
            // Remote departures share OnUserExitAction with the local exit and pass the SDK's
            // reason unchanged.
            OnUserExitAction?.Invoke(userId,reason);
        }
        /// <summary>
        /// 首帧本地音频数据已经被送出
        /// </summary>
        public void onSendFirstLocalAudioFrame()
        {
            Console.WriteLine($"首帧本地音频数据已经被送出:---------------------------");
        }
        /// <summary>
        /// 首帧本地视频数据已经被送出
        /// </summary>
        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {
            Console.WriteLine($"首帧本地视频数据已经被送出:---------------------------");
        }


        public void onFirstAudioFrame(string userId)
        {
            // First-frame events are only logged.
            Console.WriteLine($"开始播放远程用户的首帧音频:---------------------------");
        }
        /// <summary>
        /// 开始渲染本地或远程用户的首帧画面
        /// </summary>
        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
            Console.WriteLine($"开始渲染本地或远程用户的首帧画面----userId:"+ userId);
        }
        /// <summary>
        /// 远端用户是否存在可播放的音频数据
        /// </summary>
        public void onUserAudioAvailable(string userId, bool available)
        {
            // Audio availability is only logged; no action is raised for it.
            Console.WriteLine($"远端用户是否存在可播放的音频数据----userId:"+userId);            
        }

        /// <summary>
        /// 有主播加入当前房间。该回调仅在直播场景下生效
        /// </summary>
        public void onUserEnter(string userId)
        {
            Console.WriteLine($"有主播加入当前房间----userId:" + userId);
            // Shares OnUserEnterRoomAction with onRemoteUserEnterRoom.
            OnUserEnterRoomAction?.Invoke(userId);
        }
        /// <summary>
        /// 有用户（主播）离开当前房间
        /// </summary>
        public void onUserExit(string userId, int reason)
        {
            // Only logged, whereas onUserEnter forwards to OnUserEnterRoomAction.
            Console.WriteLine($"有用户（主播）离开当前房间----userId:"+ userId);
        }
        /// <summary>
        /// 远端用户是否存在可播放的辅路画面（一般用于屏幕分享）
        /// </summary>
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            Console.WriteLine($"远端用户是否存在可播放的辅路画面（一般用于屏幕分享）----userId:" + userId);
        }
        /// <summary>
        /// 远端用户是否存在可播放的主路画面（一般用于摄像头）
        /// </summary>
        public void onUserVideoAvailable(string userId, bool available)
        {
            Console.WriteLine($"远端用户是否存在可播放的主路画面（一般用于摄像头）----userId:" + userId);

            // The handler is notified first; the subscription then follows the flag: true
            // subscribes to the user's main stream and routes its frames to onRenderVideoFrame,
            // and false unsubscribes.
            OnUserVideoAvailableAction?.Invoke(userId, available);
            if (available)
            {
                StartRemoteView(userId);
            }
            else
            {
                StopRemoteView(userId);
            }
        }

        #endregion

        #region 频道、转推管理相关
        /// <param name="errCode"> 错误码，0表示成功，其他的值表示失败。</param>
        /// <param name="errMsg"> 错误信息。</param>
        public void onStartPublishing(int errCode, string errMsg)
        {

        }
        /// <param name="errCode"> 错误码，0表示成功，其他的值表示失败。</param>
        /// <param name="errMsg"> 错误信息。</param>
        public void onStopPublishing(int errCode, string errMsg)
        {

        }
        /// <param name="errCode"> 错误码，0表示成功，其他的值表示失败。</param>
        /// <param name="errMsg"> 错误信息。</param>
        public void onStartPublishCDNStream(int errCode, string errMsg)
        {

        }
        /// <param name="errCode"> 错误码，0表示成功，其他的值表示失败。</param>
        /// <param name="errMsg"> 错误信息。</param>
        public void onStopPublishCDNStream(int errCode, string errMsg)
        {

        }
        /// <param name="errCode"> 错误码，0表示成功，其他的值表示失败。</param>
        /// <param name="errMsg"> 错误信息。</param>
        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {

        }

        #endregion

        #region 声音效果
        /// <summary>
        /// 当 SDK 完成一段音频的播放后，会抛出这个事件（停止事件仍会返回 errCode）。
        /// </summary>
        /// <param name="effectId"> 音效 ID。</param>
        /// <param name="code"> 错误码，0表示成功。。</param>
        public void onAudioEffectFinished(int effectId, int code)
        {

        }

        #endregion

        #region 屏幕分享
        /// <summary>
        /// 代表屏幕分享停止，可能是被其他全屏应用遮挡导致
        /// </summary>
        public void onScreenCaptureCovered()
        {

        }
        /// <summary>
        /// 代表屏幕分享已经开始
        /// </summary>
        public void onScreenCaptureStarted()
        {

        }
        /// <summary>
        /// 代表发生了错误导致屏幕分享停止了，可能是因为被其它 App 抢占或手机进入休眠状态导致
        /// </summary>
        /// <param name="reason">1表示屏幕分享由于不明原因被暂停。例如，屏幕分享的窗口被关闭，或 windows 设备的屏幕休眠。具体原因取决于您传入的 SDK 对象。 2表示屏幕分享被移动端 App 挂起。例如，移动设备的屏幕休眠。</param>
        public void onScreenCapturePaused(int reason)
        {

        }
        /// <summary>
        /// 代表屏幕分享从暂停恢复
        /// </summary>
        /// <param name="reason">1表示屏幕分享由于不明原因被暂停。例如，屏幕分享的窗口被关闭，或 windows 设备的屏幕休眠。具体原因取决于您传入的 SDK 对象。 2表示屏幕分享被移动端 App 挂起。例如，移动设备的屏幕休眠。</param>
        public void onScreenCaptureResumed(int reason)
        {

        }
        /// <summary>
        /// 代表屏幕分享已经停止
        /// </summary>
        /// <param name="reason">0表示屏幕分享正常停止 1表示屏幕分享由于不明原因被停止。例如，屏幕分享的窗口被关闭，或 windows 设备的屏幕休眠。具体原因取决于您传入的 SDK 对象...</param>
        public void onScreenCaptureStoped(int reason)
        {

        }

        #endregion

        #region 背景音乐
        /// <summary>
        /// 开始播放音乐文件（该事件在 v8.7 及以上版本不再抛出）
        /// </summary>
        /// <param name="errCode"> 播放状态，0: 开始播放。非0: 播放失败。</param>
        public void onPlayBGMBegin(TXLiteAVError errCode)
        {

        }
        /// <summary>
        /// 播放音乐文件结束（该事件在 v8.7 及以上版本不再抛出）
        /// </summary>
        /// <param name="errCode"> 播放状态，0: 播放已经结束。es: 播放过程中出错，目前支持的 err 类型：ERR_BGM_OPEN_FAIL、ERR_BGM_LAUNCH_FAILE、ERR_BGM_DECODE_FAILE。</param>
        public void onPlayBGMComplete(TXLiteAVError errCode)
        {

        }
        /// <summary>
        /// 播放进度（单位：毫秒）（该事件在 v8.7 及以上版本不再抛出）
        /// </summary>
        /// <param name="progressMS"> 当前播放进度，单位毫秒。</param>
        /// <param name="durationMS"> 文件总时长，单位毫秒。</param>
        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {

        }
        #endregion

        #region 消息回调
        /// <summary>
        /// 与服务器的连接已断开
        /// </summary>
        public void onConnectionLost()
        {
            // Only forwards; onTryToReconnect is empty, so handlers get no notice between loss and
            // recovery.
            OnConnectionLostAction?.Invoke();
        }
        /// <summary>
        /// 与服务器的连接已恢复
        /// </summary>
        public void onConnectionRecovery()
        {
            OnConnectionRecoveryAction?.Invoke();
        }

        public void onTryToReconnect()
        {

        }
        /// <summary>
        /// SDK 可用服务器列表测速结果回调
        /// </summary>
        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {

        }
        /// <summary>
        /// 摄像机准备就绪
        /// </summary>
        public void onCameraDidReady()
        {
            Console.WriteLine("摄像头准备就绪......................");
        }
        /// <summary>
        /// 麦克风准备就绪
        /// </summary>
        public void onMicDidReady()
        {
            // Calls mTRTCCloud without a null check to log the speaker volume.
            Console.WriteLine($"speakerVolume : {mTRTCCloud.getCurrentSpeakerVolume()}");

            Console.WriteLine($"麦克风准备就绪......................");
        }
        /// <summary>
        /// 用户说话的音量，取值范围（0 - 100）
        /// </summary>
        /// <param name="userVolumes"> 目前会返回20个最大的TRTCVolumeInfo音量回调。TRTCVolumeInfo是一个结构体，内含userId和音量大小</param>
        /// <param name="userVolumesCount"> 有数据返回的 TRTCVolumeInfo 数组的大小。这个数值将会用户内存分配，SDK 将在第一次调用时</param>
        /// <param name="totalVolume"> 当前端内所有用户混音后的总音量，最大值为100</param>
        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
            // Serializes the whole volume array with Json.NET on each report, only for logging.
            Console.WriteLine($"onUserVoiceVolume:{JsonConvert.SerializeObject(userVolumes)}:userVolumesCount:{userVolumesCount}:totalVolume:{totalVolume}");

        }
        /// <summary>
        /// 本地设备通断回调
        /// </summary>
        /// <param name="deviceId"> 设备 ID</param>
        /// <param name="type"> 设备类型</param>
        /// <param name="state"> 设备状态</param>
        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            // Device plug and unplug events are only logged.
            Console.WriteLine($"本地设备通断回调......deviceId:"+deviceId+"....TRTCDeviceState:"+state+"...........TRTCDeviceType:"+type);

        }
        /// <summary>
        /// 麦克风测试音量回调
        /// </summary>
        /// <param name="volume"> 采集音量值，取值范围0 - 100</param>
        public void onTestMicVolume(uint volume)
        {
            Console.WriteLine($"麦克风测试音量回调......................volume{ volume}");

        }
        /// <summary>
        /// 扬声器测试音量回调
        /// </summary>
        /// <param name="volume"> 采集音量值，取值范围0 - 100</param>
        public void onTestSpeakerVolume(uint volume)
        {
            Console.WriteLine($"扬声器测试音量回调......................volume{volume}");

        }
        /// <summary>
        /// 收到对方通过 TIMSendCustomCmdMsg发来的自定义消息
        /// </summary>
        /// <param name="userId"> 对方 userId</param>
        /// <param name="cmdID"> 自定义命令字，与 TIMSendCustomCmdMsg保持一致</param>
        /// <param name="seq"> 消息序号，与 TIMSendCustomCmdMsg保持一致</param>
        /// <param name="msg"> 消息内容</param>
        /// <param name="msgSize"> 消息内容大小</param>
        public void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize)
        {

        }
        /// <summary>
        /// 自定义消息丢失回调
        /// </summary>
        /// <param name="userId"> 对方 userId</param>
        /// <param name="cmdId"> 自定义命令字</param>
        /// <param name="errCode"> 消息丢失的错误码</param>
        /// <param name="missed"> 丢失的消息数</param>
        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {

        }
        /// <summary>
        /// 收到对方通过TIMSendSEIMsg发来的 SEI 消息
        /// </summary>
        /// <param name="userId">SEI消息来源用户ID。0表示来自本地设备。</param>
        /// <param name="message">消息的随机负载。</param>
        /// <param name="msgSize">消息负载的长度</param>
        public void onRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {

        }

        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            // Errors and warnings only go to the console; no action carries them to callers.
            Console.WriteLine($"errCode : {errCode}, errMsg : {errMsg}, arg = {arg}");
        }

        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {
            Console.WriteLine($"warningCode : {warningCode}, warningMsg : {warningMsg}, arg = {arg}");
        }

        /// <summary>
        /// Maps only the local quality to three levels: Bad, Vbad and Down give 0, Poor gives 1,
        /// and Good and Excellent give 2. Any other value raises nothing; e.g. Network_Poor calls
        /// the handler with 1. remoteQuality is ignored.
        /// </summary>
        public async virtual void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {
            // Task.Run puts the handler on a thread-pool thread, off the SDK callback thread, so a
            // UI handler must marshal its own work. Being async void, the method returns to the
            // SDK before the handler finishes.
            await Task.Run(() =>
            {
                switch (localQuality.quality)
                {
                    case TRTCQuality.Network_Bad:
                    case TRTCQuality.Network_Vbad:
                    case TRTCQuality.Network_Down:
                        OnNetworkQualityCallAction?.Invoke(0);
                        break;
                    case TRTCQuality.Network_Poor:
                        OnNetworkQualityCallAction?.Invoke(1);
                        break;
                    case TRTCQuality.Network_Excellent:
                    case TRTCQuality.Network_Good:
                        OnNetworkQualityCallAction?.Invoke(2);
                        break;
                    default:
                        // This return only ends the task, so unlisted quality values call no
                        // handler.
                        return;
                }

            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Statistics are discarded.
        /// </summary>
        public void onStatistics(TRTCStatistics statis)
        {

        }

        /// <summary>
        /// Only disposing=true does any work: it drops the user id and the three parameter objects
        /// and forces a collection. mTRTCCloud and the actions stay, so a later enter call still
        /// works.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UserId = null;
                _trtcParams = null;
                encParams = null;
                qosParams = null;
                GC.Collect();
            }
        }

        public virtual void Dispose()
        {
            // 不要更改此代码。将清理代码放入上面的 Dispose(bool disposing) 中。
            Dispose(true);
            // The class declares no finalizer, so this matters only if a subclass adds one.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes, unregisters this object, then destroys the shared SDK instance.
        /// </summary>
        public void Destroy()
        {
            // Disposes first, then unregisters from the shared instance before destroying it, so
            // the SDK holds no reference to this object while it is torn down.
            Dispose();
            this.mTRTCCloud.removeCallback(this);
            ITRTCCloud.destroyTRTCShareInstance();
        }

        /// <summary>
        /// 自定义视频渲染
        /// </summary>
        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            // Frames for every subscribed stream arrive here, because StartLocalPreview and
            // StartRemoteView register this object as the render callback; userId and streamType
            // tell the streams apart.
            OnRenderVideoFrameAction?.Invoke(userId, streamType, frame);
        }
        #endregion

        #region 播放 / 静音控制
        /// <summary>
        /// 静音操作
        /// </summary>
        public void MuteLocalAudio(bool mute)
        {
            // True stops sending microphone audio; with mTRTCCloud null, only the log line runs.
            Console.WriteLine($"MuteLocalAudio:---------------------------" + (mute ? "静音" : "取消静音"));
            mTRTCCloud?.muteLocalAudio(mute);
        }
        /// <summary>
        /// 隐藏视频
        /// </summary>
        public void MuteLocalVideo(bool showVideo)
        {
            Console.WriteLine($"MuteLocalVideo:---------------------------");
            // The flag goes straight to muteLocalVideo, so true stops sending camera video and
            // false resumes it.
            mTRTCCloud?.muteLocalVideo(showVideo);
        }
        /// <summary>
        /// 所有的音频听不到
        /// </summary>
        public void MuteAllAudio(bool flag)
        {
            // True silences every remote user locally.
            mTRTCCloud?.muteAllRemoteAudio(flag);
        }


        /// <summary>
        /// 开启本地声音采集并上行
        /// </summary>
        public void StartLocalAudio()
        {
            Console.WriteLine($"StartLocalAudio:---------------------------");
            // Starts microphone capture and upstream; TRTCCloudExtension.onEnterRoom calls it
            // after a successful join.
            mTRTCCloud?.startLocalAudio();
        }

        /// <summary>
        /// 停止本地语音采集和上行
        /// </summary>
        public void StopLocalAudio()
        {
            Console.WriteLine($"StopLocalAudio:---------------------------");
            mTRTCCloud?.stopLocalAudio();
        }

        /// <summary>
        /// 停止订阅所有远程视频流
        /// </summary>
        public void StopAllRemoteView()
        {
            Console.WriteLine($"StopAllRemoteView:---------------------------");
            // Unsubscribes every remote video stream in one call; TRTCCloudExtension.ExitRoom uses
            // it before leaving.
            mTRTCCloud?.stopAllRemoteView();
        }

        /// <summary>
        /// 停止远端视频
        /// </summary>
        public void StopRemoteView(string userId)
        {
            Console.WriteLine($"StopLocalPreview:---------------------------" + userId);
            mTRTCCloud?.stopRemoteView(userId);
            // Unregisters the user's render callback with Unknown formats and null, so no more
            // frames for this user reach onRenderVideoFrame.
            mTRTCCloud?.setRemoteVideoRenderCallback(userId, TRTCVideoPixelFormat.TRTCVideoPixelFormat_Unknown, TRTCVideoBufferType.TRTCVideoBufferType_Unknown, null);
        }
        /// <summary>
        /// 显示远端视频
        /// </summary>
        public void StartRemoteView(string userId)
        {

            Console.WriteLine($"StartRemoteView:---------------------------" + userId);

            // No window handle is passed, so frames are used through the BGRA32 buffer callback
            // registered next rather than drawn by the SDK.
            mTRTCCloud?.startRemoteView(userId,IntPtr.Zero);
            mTRTCCloud?.setRemoteVideoRenderCallback(userId, TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32, TRTCVideoBufferType.TRTCVideoBufferType_Buffer, this);
        }

        /// <summary>
        /// 停止本地预览
        /// </summary>
        public void StopLocalPreview()
        {
            Console.WriteLine($"StopLocalPreview:---------------------------");
            mTRTCCloud?.stopLocalPreview();
            // Unregisters the local render callback, then mutes local video, so stopping the
            // preview also stops sending the camera stream.
            mTRTCCloud?.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_Unknown, TRTCVideoBufferType.TRTCVideoBufferType_Unknown, null);
            MuteLocalVideo(true);

        }
        /// <summary>
        /// 开启本地预览
        /// </summary>
        public void StartLocalPreview()
        {
            // Reverse of StopLocalPreview: video is unmuted first, then capture starts and local
            // frames go as BGRA32 buffers to onRenderVideoFrame.
            MuteLocalVideo(false);
            mTRTCCloud?.startLocalPreview(IntPtr.Zero);
            mTRTCCloud?.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32, TRTCVideoBufferType.TRTCVideoBufferType_Buffer, this);
        }



        #endregion

        #region 自动Mr官方提供，不建议使用
        /// <summary>
        /// 进入纯语音房间
        /// </summary>
        public void EnterVoiceRoomMR(int sdkAppId, uint roomId, string userId, string userSign)
        {
            // Variant of EnterVoiceRoom that skips setDefaultStreamRecvMode and turns off echo
            // cancellation (AEC), noise suppression (ANS) and automatic gain control (AGC) through
            // experimental API calls before joining.
            _trtcAppScene = TRTCAppScene.TRTCAppSceneAudioCall;
            SetQosParam();
            SetTrtcParams(sdkAppId, roomId, userId, userSign);
            //蓝牙耳机
            string value = "{\"api\":\"enableAudioAEC\",\"params\":{\"enable\":0}}";
            // Each call sends a JSON command with enable 0, and all three are issued before
            // enterRoom.
            mTRTCCloud.callExperimentalAPI(value);
            string value1 = "{\"api\":\"enableAudioANS\",\"params\":{\"enable\":0}}";
            mTRTCCloud.callExperimentalAPI(value1);
            string value2 = "{\"api\":\"enableAudioAGC\",\"params\":{\"enable\":0}}";
            mTRTCCloud.callExperimentalAPI(value2);

            mTRTCCloud.enterRoom(ref this._trtcParams, TRTCAppScene.TRTCAppSceneAudioCall);

        }
        #endregion
    }
}

/*
 * Runs a push-to-talk voice intercom screen for one device. InitDevice mutes the microphones, then
 * either logs into the device and opens talk through the voice module (Dahua) or joins a SignalR
 * hub and a TRTC voice room (Trtc), and starts a once-a-second duration display. Space key-ups
 * from the keyboard hook, and key messages from the event aggregator, switch the local TRTC audio
 * and the system microphone mute. Closing the screen exits the room, closes the hub and calls
 * Dispose, which restores mute states and clears all session state. OnAudioCaptured and the
 * StartRecordVoice loop share a byte buffer under a static lock; the loop sends it in fixed-size
 * packets.
 */
using AudioCore;
using Autofac;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using Infrastructure;
using Microsoft.AspNetCore.SignalR.Client;
using NAudio.CoreAudioApi;
using NativaMothod;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Implementing IHandle lets the subscription made in the constructor route VoiceAnyKeyMsg
    /// events to HandleAsync.
    /// </summary>
    public class RebroadcastVoiceViewModel : Screen, IHandle<EventBus.VoiceAnyKeyMsg>
    {
        private readonly KeyboardHook _keyboardHook;
        private IHikAccountService hikAccountService;
        private readonly IEventAggregator eventAggregator;
        private IParamsConfigModule paramsConfigModule;
        private ILifetimeScope lifetimeScope;
        public string StatusText
        {
            get => _statusText;
            set
            {
                if (string.Equals(_statusText, value, StringComparison.Ordinal)) return;
                _statusText = value;
                NotifyOfPropertyChange(() => StatusText);
            }
        }
        private IErrorService errorService;
        private readonly IVoiceModule _voiceModule;
        private readonly AudioCore.AudioDevice _audioDevice;
        private string _statusText = "空格键说话";
        private TimConfig timConfig;

        private const int TrtcSdkAppId = 0;

        /// <summary>
        /// Calls CalcDuration once a second on the dispatcher of the thread that built this view
        /// model.
        /// </summary>
        private DispatcherTimer _timer;
        private User _user;
        private EbsConfig _config;
        /// <summary>
        /// Static, so the lock is shared by every instance; it guards SendVoiceData between the
        /// capture callback and the sender loop.
        /// </summary>
        private static object sendlock = new object();
        private int bitsPerSample = 16;
        private int channel = 1;
        /// <summary>
        /// Packet size in bytes for each SendDataToDvr call; short tails are padded with zeros up
        /// to this size.
        /// </summary>
        private int bufSize = 1280;
        private int sampleRate;
        /// <summary>
        /// Set when talk starts and cleared only by Dispose; while false the StartRecordVoice loop
        /// exits.
        /// </summary>
        private bool _isTalking;
        public RebroadcastVoiceViewModel(ILifetimeScope lifetimeScope,
            IEventAggregator eventAggregator, IHikAccountService hikAccountService, IParamsConfigModule paramsConfigModule, KeyboardHook keyboardHook, IErrorService errorService, IVoiceModule voiceModule, AudioCore.AudioDevice audioDevice, User user, EbsConfig config, TimConfig timConfig)
        {
            this.lifetimeScope = lifetimeScope;
            this.eventAggregator = eventAggregator;
            this.hikAccountService = hikAccountService;
            this.paramsConfigModule = paramsConfigModule;
            _keyboardHook = keyboardHook;
            this.errorService = errorService;
            this.timConfig = timConfig;
            _audioDevice = audioDevice;

            _user = user;
            _config = config;
            _voiceModule = voiceModule;
            //启动键盘钩子
            _keyboardHook.SetHook();
            // HandleAsync runs on whichever thread publishes the message, not on the UI thread.
            eventAggregator.SubscribeOnPublishedThread(this);

            _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.ApplicationIdle, CalcDuration,
                Dispatcher.CurrentDispatcher);
            // This DispatcherTimer constructor starts the timer itself, so it is stopped here and
            // started only by StartDuration.
            _timer.Stop();
        }
        /// <summary>
        /// Seconds elapsed since StartDuration; StopDuration sets it back to 0.
        /// </summary>
        public int talktimecount;

        private string _myDuration = "00:00";
        public string MrDuration
        {
            get => _myDuration;
            set
            {
                if (string.Equals(_myDuration, value, StringComparison.Ordinal)) return;
                _myDuration = value;
                NotifyOfPropertyChange(() => MrDuration);
            }
        }

        /// <summary>
        /// Turns the second count into text, using hours only when there are any: 9 gives "00:09",
        /// 75 gives "01:15", 3725 gives "01:02:05". The three conditions below exclude each other,
        /// so exactly one branch sets the text.
        /// </summary>
        private void CalcDuration(object sender, EventArgs e)
        {
            talktimecount++;
            TimeSpan span = new TimeSpan(0, 0, Convert.ToInt32(talktimecount));
            string myDuration = "";
            if (span.Hours > 0)
            {
                myDuration = span.Hours.ToString().PadLeft(2, '0') + ":" + span.Minutes.ToString().PadLeft(2, '0') + ":" + span.Seconds.ToString().PadLeft(2, '0');
            }
            if (span.Hours == 0 && span.Minutes > 0)
            {
                myDuration = span.Minutes.ToString().PadLeft(2, '0') + ":" + span.Seconds.ToString().PadLeft(2, '0');
            }
            if (span.Hours == 0 && span.Minutes == 0)
            {
                myDuration = "00:" + span.Seconds.ToString().PadLeft(2, '0');
            }
            MrDuration = myDuration;
        }

        /// <summary>
        /// CloseConnectionAsync is async void, so it runs until its first await and returns;
        /// Dispose calls it again before unhooking the keyboard.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            TIM.TRTCCloudExtension.Instance.ExitVoiceRoom();
            CloseConnectionAsync();

            await Dispose();
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// 请求启动
        /// </summary>
        /// <returns></returns>
        public async Task<(bool, string)> RequestVoiceMr()
        {
            try
            {
                // Runs on the thread pool and reads _deviceModel, so InitDevice must set it first.
                // It returns at the first failed step with that step's message; exceptions, such
                // as a missing VoiceChannel, become (false, message).
                return await Task.Run<(bool, string)>(async () =>
                {
                    //第一步相机先登录
                    var loginResult = await hikAccountService.TryLoginAsync(_deviceModel.VoiceChannel.IPAddress, _deviceModel.VoiceChannel.Port, _deviceModel.VoiceChannel.UserName, _deviceModel.VoiceChannel.Password);
                    if (!loginResult.Success) return (loginResult.Success, loginResult.Message);

                    // The login result's Data is cast to int and kept as the handle that OpenVoice
                    // needs.
                    loginHandle = (int)loginResult.Data;
                    //开启对讲
                    var openResult = await _voiceModule.OpenVoice(loginHandle, (uint)_deviceModel.VoiceChannel.Channel);
                    if (!openResult.Success)
                        return (false, openResult.Message);

                    return (true, "");
                });
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }
        /// <summary>
        /// This mutes or unmutes every active capture endpoint, meaning the microphones.
        /// </summary>
        private void SetMicrophoneMute(bool isMute = false)
        {
            using (var enumerator = new MMDeviceEnumerator())
            {
                foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
                {
                    device.AudioEndpointVolume.Mute = isMute; //静音
                }
            }
        }
        /// <summary>
        /// Same as SetMicrophoneMute but over active render endpoints, the speakers; the default
        /// false unmutes them.
        /// </summary>
        private void SetVoiceMute(bool isMute = false)
        {
            using (var enumerator = new MMDeviceEnumerator())
            {
                foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
                {
                    device.AudioEndpointVolume.Mute = isMute; //静音
                }
            }
        }
        /// <summary>
        /// 通过键盘按键启动听说对话
        ///  </summary>
        /// <param name="key"></param>
        private void SpeakOnByAnyKey(Key key)
        {
            // Only Space, and only while not already talking. Because SpeakOffByAnyKey leaves
            // _isTalking set, later Space key-downs from messages are ignored until Dispose.
            if (key == Key.Space && !_isTalking)
            {
                Console.WriteLine("1111");
                TIM.TRTCCloudExtension.Instance.MuteLocalAudio(false);
                _isTalking = true;
                StatusText = "正在通话中...";
            }
        }
        /// <summary>
        /// Starts true to match InitDevice muting the microphones before the call begins.
        /// </summary>
        private bool _mute = true;
        public bool mute
        {
            get { return _mute; }
            set
            {
                if (_mute == value)
                {
                    return;
                }
                _mute = value;
                this.NotifyOfPropertyChange(ConstMember.mute);
            }
        }

        /// <summary>
        /// Keeps the system microphone mute and the TRTC local mute in step with the toggle;
        /// IsChecked.Value throws if the button is in its null third state.
        /// </summary>
        public void MuteEvent(ToggleButton toggleButton)
        {
            mute = toggleButton.IsChecked.Value;
            SetMicrophoneMute(mute);
            TIM.TRTCCloudExtension.Instance.MuteLocalAudio(mute);
        }
        /// <summary>
        /// 通过键盘按键关闭听说对话
        /// </summary>
        /// <param name="key"></param>
        private void SpeakOffByAnyKey(Key key)
        {
            // Each Space key-up flips the mute rather than setting it: true becomes false
            // (talking), the next key-up makes it true again, so the key works as a toggle.
            if (key == Key.Space)
            {
                mute = !mute;
                //语音禁音
                SetMicrophoneMute(mute);
                TIM.TRTCCloudExtension.Instance.MuteLocalAudio(mute);
            }
        }
        /// <summary>
        /// Cleared when the hub's ReceiveClientMessage handler gets 7 or 8.
        /// </summary>
        public bool IsOnline = true;
        /// <summary>
        /// 初始化对讲设备
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public async Task<bool> InitDevice(DeviceModel deviceModel)
        {
            IsOnline = true;
            //静音
            SetMicrophoneMute(true);
            _deviceModel = deviceModel;
            if (_deviceModel.VoiceChannelType == VoicChannelType.Dahua)
            {
                //开启对讲
                var voiceResult = await RequestVoiceMr();
                if (!voiceResult.Item1)
                {
                    // Only this exact message text is replaced before the toast; any other failure
                    // text is shown as it came.
                    if (voiceResult.Item2 == "未发现设备")
                        voiceResult.Item2 = "本地未发现耳机设备";
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(voiceResult.Item2));
                    // Closing the screen deactivates it, which runs OnDeactivateAsync and so
                    // Dispose.
                    await TryCloseAsync();
                    return await Task.FromResult(false);
                }
                StartDuration();
            }
            else if (_deviceModel.VoiceChannelType == VoicChannelType.Trtc)
            {
                // ConnectAsync already shows its own toast on failure, so this path just returns
                // false.
                if (await ConnectAsync() == false)
                    return false;
                StartDuration();
            }
            // Set for every channel type; a type that is neither Dahua nor Trtc reaches here,
            // returns true and never starts the timer.
            _keyboardHook.OnKeyUpEvent = SpeakOffByAnyKey;

            return true;
        }
        /// <summary>
        /// Reads the first active render endpoint's master level, a 0 to 1 scalar, times 100, so
        /// 0.5 gives 50; with no active endpoint the result is 0.
        /// </summary>
        private int GetCurrentSpeakerVolume()
        {
            int speakerVolume = 0;
            var enumerator = new MMDeviceEnumerator();
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).ToArray();
            if (devices.Count() > 0)
            {
                speakerVolume = Convert.ToInt16(devices.ToList()[0].AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }
            return speakerVolume;
        }
        /// <summary>
        /// This overload sets rather than reads: volume 30 sets the first active render endpoint to
        /// 0.3; with no active endpoint nothing changes.
        /// </summary>
        private void GetCurrentSpeakerVolume(int volume)
        {
            var enumerator = new MMDeviceEnumerator();
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).ToArray();
            if (devices.Count() > 0)
            {
                devices.ToList()[0].AudioEndpointVolume.MasterVolumeLevelScalar = (volume / 100f);
            }
        }
        /// <summary>
        /// Tears the session down: close the hub, remove the keyboard hook, close talk, unmute all
        /// microphones and speakers, then reset state. StopDuration also puts the display back to
        /// "00:00".
        /// </summary>
        public async Task Dispose()
        {
            CloseConnectionAsync();


            _keyboardHook.UnHook();
            await _voiceModule.CloseVoice();
            SetMicrophoneMute(false);
            SetVoiceMute(false);
            _deviceModel = null;
            // Clearing this, with voiceModule set to null below, ends the StartRecordVoice loop at
            // its next check.
            _isTalking = false;
            IsVoiceMr = false;
            StopDuration();
            // This VoiceModule field is separate from the injected _voiceModule closed above; it
            // is the one the sender loop uses.
            if (voiceModule != null)
            {
                await voiceModule?.CloseVoice();
                voiceModule?.Dispose();
                voiceModule = null;
            }
            voiceRecord?.StopRecord();
            voiceRecord = null;
            SendVoiceData?.Clear();
            // With the buffer null, OnAudioCaptured drops incoming audio.
            SendVoiceData = null;
        }
        /// <summary>
        /// Starts a background sender. While IsVoiceMr is true or data is buffered, it sends full
        /// packets as they fill; once IsVoiceMr is false, a short tail is padded and flushed, so
        /// 500 bytes left gives 780 zero bytes appended and one 1280-byte packet. When IsVoiceMr is
        /// false and the buffer is empty, a silent packet goes out every 100 ms. When IsVoiceMr is
        /// true and fewer than 1280 bytes wait, nothing is sent and the loop runs again without
        /// sleeping.
        /// </summary>
        private void StartRecordVoice()
        {
            _isTalking = true;
            // A fresh buffer starts each run; OnAudioCaptured only appends while this is not null.
            SendVoiceData = new List<byte>();
            Task.Run(() =>//创建线程
                {
                    while (_isTalking && voiceModule != null)
                    {
                        if (IsVoiceMr || SendVoiceData.Count > 0)
                        {
                            lock (sendlock)
                            {


                                if (SendVoiceData.Count >= bufSize)
                                {
                                    voiceModule.SendDataToDvr(SendVoiceData.Take(bufSize).ToArray());
                                    SendVoiceData.RemoveRange(0, bufSize);
                                }
                                else if (IsVoiceMr == false)
                                {
                                    //不足部分使用0x00补足，否则有可能导致对讲无声音
                                    Span<byte> span = new Span<byte>(new byte[bufSize - SendVoiceData.Count]);
                                    SendVoiceData.AddRange(span.ToArray());
                                    voiceModule.SendDataToDvr(SendVoiceData.Take(bufSize).ToArray());
                                    SendVoiceData.Clear();
                                }
                            }
                        }
                        else
                        {
                            //不足部分使用0x00补足，否则有可能导致对讲无声音
                            Span<byte> span = new Span<byte>(new byte[bufSize]);
                            voiceModule.SendDataToDvr(span.ToArray());
                            Thread.Sleep(100);
                        }

                    }

                }).ConfigureAwait(false);

        }

        private void StartDuration()
        {
            _timer.Start();
        }

        /// <summary>
        /// Resets the display and the count together, so the next StartDuration counts from 00:01.
        /// </summary>
        private void StopDuration()
        {
            MrDuration = "00:00";
            _timer.Stop();
            talktimecount = 0;
        }


        private bool _isVoiceMr;
        private List<byte> _sendVoiceData;
        private AudioCore.VoiceRecord voiceRecord;
        private VoiceModule voiceModule;
        private const Key DefaultTalkKey = Key.Space;

        /// <summary>
        /// Equals on a List compares references, so assigning the same list raises no notification.
        /// </summary>
        private List<byte> SendVoiceData
        {
            get => _sendVoiceData;
            set
            {
                if (Equals(_sendVoiceData, value)) return;
                _sendVoiceData = value;
                NotifyOfPropertyChange(ConstMember.SendVoiceData);
            }
        }

        private bool IsVoiceMr
        {
            get => _isVoiceMr;
            set
            {
                if (_isVoiceMr == value) return;
                _isVoiceMr = value;
                NotifyOfPropertyChange(ConstMember.IsVoiceMr);
            }
        }
        /// <summary>
        /// Set by InitDevice and nulled by Dispose; the TRTC callbacks read its TrtcChannel.RoomId.
        /// </summary>
        private DeviceModel _deviceModel;


        private int loginHandle = -1;
        /// <summary>
        /// Guards StartMR against repeated key-downs while Space is held; StopMR clears it.
        /// </summary>
        private bool _isKeyDown = false;
        /// <summary>
        /// 开始讲话
        /// </summary>
        /// <param name="keyEventArgs"></param>
        /// <returns></returns>
        public async void StartMR(Key keyEventArgs)
        {
            if (keyEventArgs != DefaultTalkKey) return;
            if (_isKeyDown)
                return;
            SetMicVolumn(100);
            Trace.TraceInformation($"111111");
            StatusText = "正在讲话...";
            _isKeyDown = true;

        }
        /// <summary>
        /// Appends the whole datas array under sendlock so the sender loop never reads a
        /// half-updated list; data arriving while the buffer is null is discarded.
        /// </summary>
        public virtual void OnAudioCaptured(byte[] datas, int length)
        {
            lock (sendlock)
            {
                var sendData = SendVoiceData;
                if (sendData is null) return;
                sendData.AddRange(datas);
            }
        }
        public async void StopMR(Key keyEventArgs)
        {
            try
            {
                if (keyEventArgs == Key.Space)
                {
                    Infrastructure.ConsoleManager.WriteDebug($"StopMR============{keyEventArgs}");
                    StatusText = "正在收听...";
                    _isKeyDown = false;
                    SetMicVolumn(0);
                }
            }
            catch (Exception ex)
            {
                Infrastructure.ConsoleManager.WriteError($"StopMR============{ex.Message}");
            }



        }

        /// <summary>
        /// Applies the same level to each microphone name the audio device reports; a null or empty
        /// list changes nothing.
        /// </summary>
        public void SetMicVolumn(int value)
        {
            string[] m_microphoneDevices = _audioDevice.GetMicDevices();
            if (m_microphoneDevices != null && m_microphoneDevices.Length > 0)
            {
                for (int i = 0; i < m_microphoneDevices.Length; i++)
                {
                    _audioDevice.SetMicDeviceVolume(m_microphoneDevices[i], value);
                }
            }
        }

        /// <summary>
        /// A remote close re-installs the keyboard hook and the key-up handler; otherwise
        /// RemoteKeyDown picks between the talk-on and talk-off paths for the given key.
        /// </summary>
        public async Task HandleAsync(EventBus.VoiceAnyKeyMsg message, CancellationToken cancellationToken)
        {
            if (message.IsRemoteClose)
            {
                _keyboardHook.UnHook();
                //启动键盘钩子
                _keyboardHook.SetHook();
                _keyboardHook.OnKeyUpEvent = SpeakOffByAnyKey;
            }
            else
            {
                if (message.RemoteKeyDown)
                {
                    SpeakOnByAnyKey(message.Key);
                }
                else
                {
                    SpeakOffByAnyKey(message.Key);
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// 连接对讲服务器
        /// </summary>
        private async Task<bool> ConnectAsync()
        {
            // With no hub URL configured, the screen shows a toast and closes itself without
            // connecting.
            if (_config == null || string.IsNullOrEmpty(_config.TrtcVoiceChannelUrl))
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("没有配置地址"));
                await TryCloseAsync();
                return false;
            }
            try
            {
                // The user's mobile number goes in the trtc_user query value; automatic reconnect
                // is enabled on the connection.
                _connection = new HubConnectionBuilder()
                    .WithUrl(_config.TrtcVoiceChannelUrl + "?trtc_user=" + _user.Mobile)
                    .WithAutomaticReconnect()
                    .Build();

                // On message 2 the handler replies SendToHost with the user's mobile and 2u; on 7
                // or 8 it marks the device offline, shows a toast and closes the screen.
                _connection.On<string, uint>("ReceiveClientMessage",
                    async (userId, message) =>
                    {
                        if (message == 2 && _connection != null)
                            await _connection.InvokeAsync("SendToHost", _user.Mobile, 2u);
                        if (message == 7 || message == 8)
                        {
                            //小主机退出了
                            IsOnline = false;
                            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("小主机" + userId + "不在线"));
                            await TryCloseAsync();
                        }

                    });
                // The hub must be started before entering the room, because OnEnterRoomEvent sends
                // through this connection.
                await _connection.StartAsync();
                TIM.TRTCCloudExtension.Instance.OnUserExitAction = UserExitEvent;
                TIM.TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = OnEnterRoomEvent;
                // RoomId must convert to uint; a non-numeric id throws and ends in the failure
                // toast with false.
                TIM.TRTCCloudExtension.Instance.EnterVoiceRoomMR(timConfig.SdkAppId, Convert.ToUInt32(_deviceModel.TrtcChannel.RoomId), _user.Mobile, timConfig.UserSign);
                return true;
            }
            catch (Exception e)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("连接语音对讲失败"));
                return false;
            }
        }
        /// <summary>
        /// After a successful room entry, tells the host the room id with message 1u; nothing is
        /// sent on failure or with no connection.
        /// </summary>
        private async void OnEnterRoomEvent(bool suc)
        {
            if (suc && _connection != null)
            {
                await _connection.InvokeAsync("SendToHost", _deviceModel.TrtcChannel.RoomId, 1u);
            }
        }
        /// <summary>
        /// Reacts only when the exiting user id equals the room id; other users leaving, and the
        /// reason code, are ignored.
        /// </summary>
        private async void UserExitEvent(string userId, int reason)
        {
            if (userId == _deviceModel.TrtcChannel.RoomId)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("小主机" + userId + "退出房间"));
                await TryCloseAsync();
            }
        }
        /// <summary>
        /// Stops the hub unless it is already disconnected, then disposes it.
        /// </summary>
        private async void CloseConnectionAsync()
        {
            if (_connection != null)
            {
                if (_connection.State != HubConnectionState.Disconnected)
                    await _connection.StopAsync();
                await _connection.DisposeAsync();
            }
        }


        #region 唱呼对讲
        /// <summary>
        /// Null until ConnectAsync builds the hub connection.
        /// </summary>
        private HubConnection? _connection;
        #endregion
    }
}

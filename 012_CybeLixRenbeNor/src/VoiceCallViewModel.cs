/*
 * Runs one outgoing voice call in a TRTC room as a Caliburn.Micro screen that moves through
 * Dialing, Connected and Free. Init supplies the room and consultation, activation hooks the shell
 * window's Closed event, the event aggregator and the TRTC callbacks, and loading the view enters
 * the room and starts the answer timeout. When the other party enters, the call becomes Connected
 * and a talk clock starts. Their exit, the timeout, a busy or reject message, or the shell closing
 * each lead to HangupVoiceCallAsync, which leaves the room and closes the screen.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using TIM;

namespace CybeLix.RenbeNor
{
    public class VoiceCallViewModel : Screen, IHandle<LineBusyMsg>, IHandle<VoiceRejectMsg>
    {
        /// <summary>
        /// Invoked with the new status after each change this class makes: Dialing, Connected and
        /// Free.
        /// </summary>
        public Action<VoiceCallStatus> VoiceCallStatusChangedCalback;
        private VoiceCallStatus voiceCallStatus;
        public VoiceCallStatus VoiceCallStatus
        {
            get { return voiceCallStatus; }
            set
            {
                if (voiceCallStatus == value)
                {
                    return;
                }

                voiceCallStatus = value;
                NotifyOfPropertyChange(nameof(VoiceCallStatus));
            }
        }


        private string _groupId;
        private uint _roomId;

        private string _voiceCallCatheterPhone;
        private DeviceModel _voiceCallDevice;
        private CustomConsultationInfo _customConsultationInfo;
        private Window _shellView;

        private readonly TimMessageWorkerThread _timMessageWorkerThread;
        private readonly IEventAggregator _eventAggregator;
        private readonly IConduitRepository _conduitRepository;
        private readonly User _user;
        private readonly TimConfig _timConfig;


        private string txtTalkTime = "00:00:00";
        public string TxtTalkTime
        {
            get { return txtTalkTime; }
            set
            {
                if (string.Equals(txtTalkTime, value, StringComparison.Ordinal))
                {
                    return;
                }

                txtTalkTime = value;
                NotifyOfPropertyChange(nameof(TxtTalkTime));
            }
        }
        private System.Timers.Timer _talkTimer;
        /// <summary>
        /// Seconds since the call connected; the timer thread increments it and StopComputeTalkTime
        /// resets it.
        /// </summary>
        public int talktimecount = 0;

        private System.Timers.Timer _waitAcceptTimer;
        /// <summary>
        /// Seconds spent waiting for an answer; reset to zero whenever the wait timer stops.
        /// </summary>
        public int _waitAcceptTimerCount = 0;

        public VoiceCallViewModel(
            IEventAggregator eventAggregator, 
            IConduitRepository conduitRepository,
            TimMessageWorkerThread timMessageWorkerThread,
            User user,
            TimConfig timConfig)
        {
            _eventAggregator = eventAggregator;
            _conduitRepository = conduitRepository;
            _timMessageWorkerThread = timMessageWorkerThread;
            _user = user;
            _timConfig = timConfig;
        }

        /// <summary>
        /// Must run before the view loads, because OnViewLoaded enters the room number copied here
        /// from the consultation.
        /// </summary>
        internal void Init(string groupId,DeviceModel voiceCallDevice, CustomConsultationInfo customConsultationInfo)
        {
            _roomId = customConsultationInfo.Room_Id;
            _groupId = groupId;
            _voiceCallDevice = voiceCallDevice;
            _customConsultationInfo = customConsultationInfo;
        }


        /// <summary>
        /// 当ShellView窗口被关闭是自动挂断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnShellViewClosed(object? sender, EventArgs e)
        {
            // With no call in progress, the screen only closes; otherwise the hang-up path
            // notifies the peer and then closes it.
            if (VoiceCallStatus == VoiceCallStatus.Free)
            {
                await TryCloseAsync();
            }
            else
            {
                await HangupVoiceCallAsync();
            }
        }

        /// <summary>
        /// 当Ui二遍才刷后
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            //界面加载显示拨号界面
            TxtTalkTime = "00:00:00";
            VoiceCallStatus = VoiceCallStatus.Dialing;
            VoiceCallStatusChangedCalback?.Invoke(VoiceCallStatus);
            // The local user joins under their mobile number, the same id that
            // OnUserEnterRoomEvent compares against.
            TRTCCloudExtension.Instance.EnterRoom(_timConfig.SdkAppId, _roomId, _user.Mobile, _timConfig.UserSign);
            StartWaitAcceptTimer();
        }

        protected override Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // 在这里订阅窗体关闭事件（每次激活；失活时取消）
            _shellView = App.Current.Windows.OfType<ShellView>().FirstOrDefault();
            if (_shellView != null)
            {
                _shellView.Closed += OnShellViewClosed;
            }

            //订阅消息
            _eventAggregator.SubscribeOnUIThread(this);

            // These single-slot callbacks replace whatever was set before; OnDeactivateAsync
            // clears the exit and enter ones.
            TRTCCloudExtension.Instance.OnUserExitAction = OnUserExitEvent;
            TRTCCloudExtension.Instance.OnUserEnterRoomAction = OnUserEnterRoomEvent;
            TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = EnterRoomCallBackEvent;

            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            _voiceCallCatheterPhone = null;
            // _shellView is taken in OnActivateAsync and may be null if no ShellView was open
            // then.
            if (_shellView != null)
            {
                _shellView.Closed -= OnShellViewClosed;
            }
            _eventAggregator.Unsubscribe(this);
            TRTCCloudExtension.Instance.OnUserExitAction = null;
            TRTCCloudExtension.Instance.OnUserEnterRoomAction = null;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void EnterRoomCallBackEvent(bool isSuccess)
        {
       

        }

        private async void OnUserEnterRoomEvent(string userId)
        {
            // Only another user's entry counts as an answer; the local user's own entry, reported
            // under their mobile number, is ignored.
            if (!_user.Mobile.Equals(userId))
            {
                Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!进入房间:" + userId+"!!!!!!!!!!!!!!!!!!!!!");
                VoiceCallStatus = VoiceCallStatus.Connected;
                VoiceCallStatusChangedCalback?.Invoke(VoiceCallStatus);

                StopWaitAcceptTimer();

                StartComputeTalkTime();
            }
            await Task.CompletedTask;
        }

        private async void OnUserExitEvent(string userId,int reason)
        {

            // Reason 0 or 2 shows the "ended" toast and any other value shows the "interrupted"
            // toast; in both cases the call is then hung up.
            if (reason == 0 || reason == 2)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("语音聊天已结束!"));
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("语音聊天中断!"));
            }
         

            await HangupVoiceCallAsync();

        }

        // 当对方接听之后.则用户必须挂断.两侧才算结束


        public async Task HangupVoiceCallAsync()
        {
            // Returning when already Free means that after the first hang-up, later calls from the
            // exit callback, the timeout, the busy or reject handlers or the window close do
            // nothing.
            if (VoiceCallStatus == VoiceCallStatus.Free)
            {
                return;
            }

            // The peer is told first, then the room is left and the answer timer stops. The talk
            // clock only runs after Connected, so it is stopped only in that case.
            _timMessageWorkerThread.ConfBeHandUpBySelf(_customConsultationInfo);
            TRTCCloudExtension.Instance.ExitRoom();

            StopWaitAcceptTimer();
            if (VoiceCallStatus == VoiceCallStatus.Connected)
            {
                StopComputeTalkTime();
            }

            VoiceCallStatus = VoiceCallStatus.Free;

            VoiceCallStatusChangedCalback?.Invoke(VoiceCallStatus);
            await TryCloseAsync();
        }


        public void MuteMicEvent(ToggleButton toggleButton)
        {
            // IsChecked.Value throws InvalidOperationException if the toggle is in its
            // indeterminate (null) state.
            TRTCCloudExtension.Instance.MuteLocalAudio(toggleButton.IsChecked.Value);
        }
        public void MuteAudioEvent(ToggleButton toggleButton)
        {
            TRTCCloudExtension.Instance.MuteAllAudio(toggleButton.IsChecked.Value);
        }


        private async void JoinRoom(string userPhone, uint roomId)
        {
            try
            {
                // Task.Run unwraps the task that JoinRoomAsync returns, so the await covers the
                // whole request; any exception is discarded.
                var response =  await Task.Run(() =>
                {
                    return _conduitRepository.JoinRoomAsync(userPhone, roomId);
                });

                
            }
            catch (Exception)
            {
            }
        }

        private void StartComputeTalkTime()
        {
            // Any previous timer is stopped and disposed before a new one-second timer replaces
            // it. Elapsed fires on a thread-pool thread, so only the increment happens there and
            // the text is set on the UI thread. At 3725 ticks the text shows "01:02:05"; the hh
            // format drops whole days, so 90000 ticks show "01:00:00".
            Task.Run(() =>
            {
                if (_talkTimer != null)
                {
                    _talkTimer?.Stop();
                    _talkTimer?.Dispose();
                }

                _talkTimer = new System.Timers.Timer();
                _talkTimer.Interval = 1000;
                _talkTimer.Elapsed += (object s, ElapsedEventArgs e) =>
                {
                    ++talktimecount;
                    Execute.OnUIThread(() =>
                    {
                        TxtTalkTime = TimeSpan.FromSeconds(talktimecount).ToString(@"hh\:mm\:ss");
                    });
                };
                _talkTimer.Start();

            });
        }

        private void StopComputeTalkTime()
        {
            // Resetting the counter makes the next call's clock show 00:00:01 on its first tick;
            // TxtTalkTime keeps its last value until OnViewLoaded resets it.
            talktimecount = 0;
            _talkTimer?.Stop();
            _talkTimer?.Close();
            _talkTimer?.Dispose();
            _talkTimer = null;
        }

        private void StartWaitAcceptTimer()
        {
            Task.Run(() =>
            {
                if (_waitAcceptTimer != null)
                {
                    _waitAcceptTimer?.Stop();
                    _waitAcceptTimer?.Dispose();
                }

                _waitAcceptTimer = new System.Timers.Timer();
                _waitAcceptTimer.Interval = 1000;
                _waitAcceptTimer.Elapsed += async (object s, ElapsedEventArgs e) =>
                {
                    ++_waitAcceptTimerCount;
                    // The check is count > 70, so the timeout fires on the 71st one-second tick.
                    // The timer is stopped before the toast so later ticks do not repeat it.
                    if (_waitAcceptTimerCount > 70)//70秒等待，还没有接听，则挂断
                    {
                        StopWaitAcceptTimer();
                        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方无应答"));
                        await HangupVoiceCallAsync();
                    }
                };
                _waitAcceptTimer.Start();

            });
        }

        private void StopWaitAcceptTimer()
        {
            // Every member is null-checked, so this does nothing when no timer is running, and
            // resetting the count makes a restarted wait count from zero.
            _waitAcceptTimer?.Stop();
            _waitAcceptTimer?.Close();
            _waitAcceptTimer?.Dispose();
            _waitAcceptTimer = null;
            _waitAcceptTimerCount = 0;
        }

        /// <summary>
        /// A busy line and a rejection each show their own toast and then take the normal hang-up
        /// path.
        /// </summary>
        public async Task HandleAsync(LineBusyMsg message, System.Threading.CancellationToken cancellationToken)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方忙线中..."));
            await HangupVoiceCallAsync();
        }

        public async  Task HandleAsync(VoiceRejectMsg message, System.Threading.CancellationToken cancellationToken)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方拒绝了语音请求..."));
            await HangupVoiceCallAsync();
        }
    }
}

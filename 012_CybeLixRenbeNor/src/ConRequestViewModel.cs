/*
 * Drives an incoming call or help-request window: it rings while shown and records why the window
 * closed. Init fills the title, icon shape and avatar from the consultation info, and OnViewLoaded
 * starts a looping ring and a one-second timer. The window closes when ConRequestResultEvent
 * reports accept or refuse, or when the timer passes 50 ticks and sets TimeOut. Every close goes
 * through OnDeactivateAsync, which stops ring and timer and clears customConsultationInfo, while
 * CallNotConnectedType keeps the outcome for the caller.
 */
using Caliburn.Micro;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TIM;

namespace CybeLix.RenbeNor
{
    public class ConRequestViewModel : Screen
    {
        #region Binding Properties
        private ImageSource _TitleIcon;
        public ImageSource TitleIcon
        {
            get { return _TitleIcon; }
            set
            {
                // Skipping equal values keeps PropertyChanged from firing when the bound value has
                // not changed.
                if (Equals(_TitleIcon, value))
                {
                    return;
                }
                _TitleIcon = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleIcon)));
            }
        }
        private Geometry _RequqestTypePathData;
        public Geometry RequqestTypePathData
        {
            get { return _RequqestTypePathData; }
            set
            {
                if (Equals(_RequqestTypePathData, value))
                {
                    return;
                }
                _RequqestTypePathData = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RequqestTypePathData)));
            }
        }
        string faceUrl;
        public string FaceUrl
        {
            get { return faceUrl; }
            set
            {
                if (string.Equals(faceUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                faceUrl = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(FaceUrl)));
            }
        }
        string nickName;
        public string NickName
        {
            get { return nickName; }
            set
            {
                if (string.Equals(nickName, value, StringComparison.Ordinal))
                {
                    return;
                }
                nickName = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(NickName)));
            }
        }
        #endregion
        public string idenitifer;
        WavSoundPlayThread wavSoundPlayThread;
        /// <summary>
        /// Set by Init and reset to null on deactivation, so callers must read it before the window
        /// closes.
        /// </summary>
        public CustomConsultationInfo customConsultationInfo;
        private CallNotConnectedType _CallNotConnectedType;
        public CallNotConnectedType CallNotConnectedType
        {
            get { return _CallNotConnectedType; }
            set
            {
                if (_CallNotConnectedType == value)
                {
                    return ;
                }
                _CallNotConnectedType = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CallNotConnectedType)));
            }
        }

        public ConRequestViewModel(WavSoundPlayThread wavSoundPlayThread)
        {
            DisplayName = "请求帮助";
            TitleIcon = BitmapFrame.Create(new Uri(ConstValue.Logo_Small));
            this.wavSoundPlayThread = wavSoundPlayThread;
        }
        protected override void OnViewLoaded(object view)
        {
            // Ringing and counting start only once the view is loaded, so the 50-tick limit counts
            // from display.
            StartCallTimer();
            base.OnViewLoaded(view);
        }
        protected override async Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            // Stopping ring and timer here covers every way the window can close, including the
            // timeout and the result event.
            CloseCallTimer();
            customConsultationInfo = null;
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        System.Timers.Timer callTimer;
       public int callTimerCount = 0;
        void StartCallTimer()
        {

            wavSoundPlayThread.PlayLooping(Resource.ring);
            callTimer = new System.Timers.Timer();
            callTimer.Interval = 1000;
            // Elapsed runs on a thread-pool thread each second; because the check is count > 50,
            // TryCloseAsync is first called on the 51st tick, about 51 seconds after loading.
            callTimer.Elapsed += async (s, e) =>
            {
                callTimerCount++;
                if (callTimerCount > 50)
                {
                    this.CallNotConnectedType =  CallNotConnectedType.TimeOut;
                    await this.TryCloseAsync();
                }
            };
            callTimer.Start();
        }
        void CloseCallTimer()
        {
            // The null-conditional calls let this run when the timer was never started or is
            // already disposed, and nulling the field makes a repeat call do nothing.
            wavSoundPlayThread?.Stop();
            callTimer?.Stop();
            callTimer?.Dispose();
            callTimer = null;
            Infrastructure.ConsoleManager.WriteInfo("CloseCallTimer:Close");
        }
        public async Task ConRequestResultEvent(bool isAccept)
        {
            // The result is stored before closing so it is already set when deactivation runs.
            if (isAccept)
            {
                this.CallNotConnectedType = CallNotConnectedType.Accept;
            }
            else
            {
                this.CallNotConnectedType = CallNotConnectedType.Refuse;
            }
            await this.TryCloseAsync();

        }
        public void Init(CustomConsultationInfo customConsultationInfo, string Idenitifer, string faceUrl, string nickName)
        {
            this.customConsultationInfo = customConsultationInfo;
            idenitifer = Idenitifer;
            // The title is the nickname followed by one of two fixed suffixes, chosen by whether
            // Call_Type is Audio; every other call type gets the help-request suffix.
            DisplayName = nickName + (customConsultationInfo.Call_Type == CallType.Audio? "语音通话" : "请求帮助") ;
            if (customConsultationInfo.Call_Type == CallType.Audio) 
            {
                // The icon shape follows the same split: microphone geometry for audio, camera
                // geometry for everything else.
                RequqestTypePathData = ResourceHelper.GetConRequestMicGeometry();
            }
            else
            {
                RequqestTypePathData = ResourceHelper.GetConRequestCameraGeometry();
            }
            // With a null or empty faceUrl, the logo set in the constructor stays as the title
            // icon.
            if (!string.IsNullOrEmpty(faceUrl))
            {
                TitleIcon =BitmapFrame.Create(new Uri(faceUrl));
            }
        }
    }
}

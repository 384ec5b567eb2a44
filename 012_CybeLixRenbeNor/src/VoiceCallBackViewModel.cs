/*
 * Places an outgoing voice call to tarUserPhone and manages it until the window closes. When the
 * view loads, it builds a consultation record with a new call id and a random room number,
 * registers the voice room callbacks and enters the room. On successful entry it sends a Request
 * message to the invitee and starts a one-second timer, which sends TimeOut and closes the window
 * if no one answers. When the remote user enters, the ringback stops and the same timer field is
 * reused to show talk time. Deactivation sends Cancel unless the other side rejected the call,
 * then leaves the room, stops the audio and disposes the timer.
 */
using Caliburn.Micro;
using TIM;
using Message = TIM.Message;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenbeNor.Domain;
using System.IO;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Collections.Generic;
using RenbeNor;
using Infrastructure;
using System.Text.Json;
using System.Timers;
using static System.Net.Mime.MediaTypeNames;

namespace CybeLix.RenbeNor
{
    public class VoiceCallBackViewModel : Screen, IHandle<VoiceRejectMsg>
    {
        private ImageSource titleIcon;

        /// <summary>
        /// 标题栏区域的图标
        /// </summary>
        public ImageSource TitleIcon
        {
            get => titleIcon;
            set
            {
                if (Equals(titleIcon, value))
                {
                    return;
                }

                titleIcon = value;
                NotifyOfPropertyChange(() => TitleIcon);
            }
        }

        private string callStatus;

        /// <summary>
        /// 通话时间或状态
        /// </summary>
        public string CallStatus
        {
            get { return callStatus; }
            set
            {
                if (string.Equals(callStatus, value, StringComparison.Ordinal))
                {
                    return;
                }

                callStatus = value;
                NotifyOfPropertyChange(() => CallStatus);
            }
        }



        private readonly WavSoundPlayThread wavSoundPlayThread;

        private readonly User user;
       
        private CustomConsultationInfo customConsultationInfo;

        private readonly TimConfig _timConfig;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Must be set before the view loads, since CreateConRequestInfo copies it into the invite
        /// list.
        /// </summary>
        public string tarUserPhone;

        /// <summary>
        /// HandleAsync clears this on a remote rejection, so deactivation does not send Cancel
        /// back.
        /// </summary>
        private bool isOwnerExit = true;

        private string closeVoiceCallBackButtonText;
        public string CloseVoiceCallBackButtonText
        {
            get { return closeVoiceCallBackButtonText; }
            set
            {
                if (string.Equals(closeVoiceCallBackButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                closeVoiceCallBackButtonText = value;
                NotifyOfPropertyChange(() => CloseVoiceCallBackButtonText);
            }
        }

        private System.Timers.Timer talktimer;
        /// <summary>
        /// Decremented on each wait-timer tick; the timeout branch runs on the 61st tick, the first
        /// one that takes the count below zero.
        /// </summary>
        private int WaitTimeout = 60;

        /// <summary>
        /// Elapsed talk seconds, incremented on each talk-timer tick and formatted by GetTalkTimer.
        /// </summary>
        public int talktimecount = 0;
        public VoiceCallBackViewModel(User user, TimConfig timConfig, WavSoundPlayThread wavSoundPlayThread, IEventAggregator eventAggregator)
        {
            DisplayName = "语音回拨";
            this.user = user;
            _timConfig = timConfig;
            this.wavSoundPlayThread = wavSoundPlayThread;
            _eventAggregator = eventAggregator;
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _eventAggregator.SubscribeOnBackgroundThread(this);
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _eventAggregator.Unsubscribe(this);
            // Cancel goes to the first invitee whenever this side closes, including after an
            // answered call or after the remote user leaves the room.
            if (isOwnerExit)
            {
                var callMessage = CreateCallMessage(TIM.CallStatus.Cancel);

                TImSdkService.GetInstance.TIMMsgSendNewMsg(customConsultationInfo.inviteList[0],
                    TIMConvType.TIM_C2C,
                    callMessage.ToJsonString(),
                    callMessage.Client_Send_Self_Id);
            }

            TRTCCloudExtension.Instance.ExitVoiceRoom();
            wavSoundPlayThread.Stop();
            DisposeTalktimer();

            // The record is cleared only after the Cancel message, which reads it, has been sent.
            customConsultationInfo = null;
            return base.OnDeactivateAsync(close, cancellationToken);
        }


        protected override void OnViewLoaded(object view)
        {
            TitleIcon = BitmapFrame.Create(new Uri(ConstValue.Logo_Small));


            // The record must exist before DoVoiceCall, which reads its Room_Id to enter the room.
            CreateConRequestInfo();
            DoVoiceCall();

            CloseVoiceCallBackButtonText = "取消";
            base.OnViewLoaded(view);
        }


        private void DoVoiceCall()
        {
            CallStatus = "呼叫中...";
            //开启语音
            TRTCCloudExtension.Instance.OnUserExitAction = UserExitEvent;

            // The handlers are assigned before EnterVoiceRoom so that the entry result and remote
            // joins reach this screen; each assignment replaces any handler set earlier on the
            // shared instance.
            TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = OnEnterVoiceRoomEvent;

            TRTCCloudExtension.Instance.OnUserEnterRoomAction = OnUserEnterRoomEvent;

            // Joins with the app id and user signature from TimConfig, using the user's mobile
            // number as the room user id.
            TRTCCloudExtension.Instance.EnterVoiceRoom(_timConfig.SdkAppId, customConsultationInfo.Room_Id, user.Mobile, _timConfig.UserSign);
        }

        private void CreateConRequestInfo()
        {
            customConsultationInfo = new CustomConsultationInfo();
            customConsultationInfo.Call_Type = CallType.VoiceCall;
            customConsultationInfo.Call_Id = Guid.NewGuid().ToString();
            customConsultationInfo.inviteList = new string[] { tarUserPhone };
            // Next excludes its upper bound, so the room number falls between 11111111 and
            // int.MaxValue - 1 before the cast to uint.
            customConsultationInfo.Room_Id = (uint)new Random().Next(11111111, int.MaxValue);
        }

        private void OnUserEnterRoomEvent(string userId)
        {
            //远端进入房间
            if (userId != user.Mobile)
            {
                // Only a user other than the signed-in one counts as an answer: the button changes
                // to hang up, and Talktimer replaces the wait timer.
                CloseVoiceCallBackButtonText = "挂断";
                Talktimer();
            }
        }

        private async void UserExitEvent(string userId, int reason)
        {
            // Any user leaving the room closes the window, whatever the id or reason.
            await TryCloseAsync();
        }

        private void OnEnterVoiceRoomEvent(bool isSuccess)
        {
            if (isSuccess)
            {
                // The Request message carries the call id and room number to the invitee; only a
                // TIM_SUCCESS send result starts the wait timer.
                Message msgModel = CreateCallMessage(TIM.CallStatus.Request);

                if (TImSdkService.GetInstance.TIMMsgSendNewMsg(customConsultationInfo.inviteList?.First(),
                        TIMConvType.TIM_C2C,
                        msgModel.ToJsonString(),
                        msgModel.Client_Send_Self_Id)
                    .Code == TIM.COMMON_ERROR.TIM_SUCCESS)
                {
                    CallWaitTimer(); //60s等待方式
                    return;
                }
                else
                {
                    // When sending fails, the status is set on the UI thread and no wait timer
                    // starts.
                    Execute.OnUIThread(() => CallStatus = $"回呼失败...");
                }
            }
            else
            {
                CallStatus = "回拨失败...";
            }
        }

        private void DisposeTalktimer()
        {
            if (talktimer != null)
            {
                talktimer.Stop();
                talktimer.Close();
                talktimer.Dispose();
                talktimer = null;
            }
        }

        /// <summary>
        /// 等待对方通讯计时
        /// </summary>
        private void CallWaitTimer()
        {
            // The timer is created and the looping ringback started on a thread-pool task; this
            // method returns without waiting for them.
            _ = Task.Run(() =>
            {
                talktimer = new System.Timers.Timer();
                talktimer.Interval = 1000;
                talktimer.Elapsed += (object sender, ElapsedEventArgs obj) =>
                {
                    WaitTimeout--;

                    // On timeout the ringback and timer are stopped and TimeOut is sent to the
                    // invitee; the UI then shows the status for three seconds before closing.
                    if (WaitTimeout < 0)
                    {
                        wavSoundPlayThread.Stop();
                        talktimer.Stop();
                        talktimer.Dispose();
                        talktimer = null;
                        //发送自定义消息通知
                        Message msgModel = CreateCallMessage(TIM.CallStatus.TimeOut);
                        TImSdkService.GetInstance.TIMMsgSendNewMsg(customConsultationInfo.inviteList[0],
                            TIMConvType.TIM_C2C,
                            msgModel.ToJsonString(),
                            msgModel.Client_Send_Self_Id);

                        Execute.OnUIThread(async () =>
                        {
                            CallStatus = "未接通...";
                            await Task.Delay(3000);
                            CloseVoiceCallBack();
                        });
                    }
                };
                talktimer.Start();

                //播放回铃音
                wavSoundPlayThread.PlayLooping(Resource.ringback);
            }).ConfigureAwait(false);
        }


        /// <summary>
        /// 开启计时器：用来显示通话时长
        /// </summary>
        private void Talktimer()
        {
            wavSoundPlayThread.Stop();

            _ = Task.Run(() =>
            {
                // Any existing timer, normally the wait timer, is stopped and disposed before the
                // talk timer takes over the same field.
                if (talktimer != null)
                {
                    talktimer.Stop();
                    talktimer.Dispose();
                }

                talktimer = new System.Timers.Timer();
                talktimer.Interval = 1000;
                talktimer.Elapsed += Talktimer_Elapsed;
                talktimer.Start();
            }).ConfigureAwait(false);
        }

        private void Talktimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            talktimecount++;
            GetTalkTimer();
        }

        /// <summary>
        /// 获取音视频通话计时
        /// </summary>
        private void GetTalkTimer()
        {
            _ = Task.Run(() =>
                {
                    // Examples: 9 gives "00:09", 75 gives "01:15" and 3725 gives "01:02:05". The
                    // three conditions exclude one another, so exactly one format applies.
                    TimeSpan t = new TimeSpan(0, 0, System.Convert.ToInt32(talktimecount));
                    string LengthTime = "";

                    if (t.Hours > 0)
                    {
                        LengthTime = t.Hours.ToString().PadLeft(2, '0') + ":" + t.Minutes.ToString().PadLeft(2, '0') + ":" + t.Seconds.ToString().PadLeft(2, '0');
                    }

                    if (t.Hours == 0 && t.Minutes > 0)
                    {
                        LengthTime = t.Minutes.ToString().PadLeft(2, '0') + ":" + t.Seconds.ToString().PadLeft(2, '0');
                    }

                    if (t.Hours == 0 && t.Minutes == 0)
                    {
                        LengthTime = "00:" + t.Seconds.ToString().PadLeft(2, '0');
                    }

                    Execute.OnUIThread(() => CallStatus = LengthTime );
                }).ConfigureAwait(false);
        }

        private Message CreateCallMessage(CallStatus actionType)
        {
            Message message = new Message();

            // The status is written into the shared record, so Call_Status always reflects the
            // last message built.
            customConsultationInfo.Call_Status = actionType;

            message.Message_Elem_Array = new List<Elem>
            {
                new CustomElem()
                {
                    Elem_Type = TIMElemType.TIM_ELEM_TYPE_CUSTOM,
                    Custom_Elem_Desc = "呼叫",
                    Custom_Elem_Ext = "",
                    Custom_Elem_Sound = "",
                    Custom_Elem_Data = customConsultationInfo.ToJsonString()
                }
            };
            message.Client_Send_Self_Id = DateTimeCore.GetTimeStamp();
            return message;
        }

        public async void CloseVoiceCallBack()
        {
            await TryCloseAsync();
        }

        public async Task HandleAsync(VoiceRejectMsg message, CancellationToken cancellationToken)
        {
            // Cleared before closing so that OnDeactivateAsync does not send Cancel to the side
            // that rejected; the toast is published on the UI thread.
            isOwnerExit = false;
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方已挂断"));

            await TryCloseAsync();
        }
    }
}

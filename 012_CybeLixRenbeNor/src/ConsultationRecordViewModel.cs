/*
 * Lists the current user's consultation records and lets them rejoin one by voice callback. Each
 * activation reloads the list from the conduit repository, keeps only entries with a sponsor name,
 * sorts them newest BeginTime first, and toggles the empty-list tip. VoiceCallBack asks the
 * repository for the meeting's status. If callback is disallowed it shows a toast. If the sender
 * type is New, it signals the host over a SignalR hub and opens the consultation window once the
 * host answers. Otherwise it opens the VoiceCallBackViewModel dialog with the sender's phone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using RenbeNor.Domain;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using TIM;
using Caliburn.Micro;


namespace CybeLix.RenbeNor
{
    public class ConsultationRecordViewModel : BasePersonCenterViewModel
    {
        private readonly IConduitRepository conduitRepository;
        public User userInfo;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IWindowManager windowManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly EbsConfig _config;
        private HubConnection _clientHub;


        private BindableCollection<ConsultationInfo> consultationInfos = new BindableCollection<ConsultationInfo>();
        public BindableCollection<ConsultationInfo> ConsultationInfos
        {
            get { return consultationInfos; }
            set
            {
                if (Equals(consultationInfos, value)) return;
                consultationInfos = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConsultationInfos)));
            }
        }


        private string processText;

        public string ProcessText
        {
            get { return processText; }
            set
            {
                if (string.Equals(processText, value, StringComparison.Ordinal))
                {
                    return;
                }

                processText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProcessText)));
            }
        }

        private Visibility noItemTipVisibility;

        /// <summary>
        /// 没有会议的提示
        /// </summary>
        public Visibility NoItemTipVisibility
        {
            get { return noItemTipVisibility; }
            set
            {
                if (noItemTipVisibility == value) return;
                noItemTipVisibility = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NoItemTipVisibility)));
            }
        }

        /// <summary>
        /// This is the list the view shows. Each load replaces it with a new collection instead of
        /// editing it, so the setter raises the change notification.
        /// </summary>
        private BindableCollection<ConsultationInfoEx> consultationInfoExes = new BindableCollection<ConsultationInfoEx>();
        public BindableCollection<ConsultationInfoEx> ConsultationInfoExes
        {
            get { return consultationInfoExes; }
            set
            {
                if (Equals(consultationInfoExes, value)) return;
                consultationInfoExes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConsultationInfoExes)));
            }
        }

        public ConsultationRecordViewModel(IConduitRepository conduitRepository, User user,
            ILifetimeScope lifetimeScope, IWindowManager windowManager, IEventAggregator eventAggregator,EbsConfig config)
        {
            DisplayName = "会诊记录";
            PathData = ResourceHelper.GetMenuPersonConGeometry();
            this.conduitRepository = conduitRepository;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
            this._eventAggregator = eventAggregator;
            this._config = config;
            userInfo = user;
        }

        protected override async  void OnViewLoaded(object view) {
            base.OnViewLoaded(view);
        }
        
        /// <summary>
        /// The load starts inside Task.Run. Because GetConsultationList returns void, the base
        /// activation waits only for that start, not for the repository call to finish.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken) {
            await Task.Run(() =>
            {
                GetConsultationList();
            }).ConfigureAwait(false);

            await base.OnActivateAsync(cancellationToken);
        }

        private async void GetConsultationList()
        {
            // The progress text is cleared as soon as the repository call returns, whatever the
            // result.
            ProcessText = "数据加载中....";
            var response = await conduitRepository.GetConsultationInfoExListAsync();
            ProcessText = "";
            if (response != null && response.StatusCode == "000000") {
                if (response?.Data!=null)
                {
                    // Example: entries with sponsor names A, empty and B and begin times 9:00,
                    // 10:00 and 11:00 become B at 11:00, then A at 9:00.
                    var items = response.Data.Items.Where(t=>!string.IsNullOrEmpty(t.SponsorName)).OrderByDescending(t => t.BeginTime);
                    ConsultationInfoExes = new BindableCollection<ConsultationInfoEx>(items);
                }
            }

            // The tip is checked even when the request fails. A failed first load finds the
            // initial empty collection and shows the tip, while a failed reload keeps the previous
            // list and hides the tip if that list has entries.
            if (ConsultationInfoExes != null && ConsultationInfoExes.Count > 0)
            {
                NoItemTipVisibility = Visibility.Collapsed;
            }
            else
            {
                NoItemTipVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 会诊列表捏回调语音
        /// </summary>
        /// <param name="consultationInfoEx"></param>
        public async Task VoiceCallBack(ConsultationInfoEx consultationInfoEx)
        {
            // A null response, a non-matching status or missing Data ends the method without any
            // feedback.
            var response = await conduitRepository.GetConsulationStatusInfoAsync(consultationInfoEx.VideoMeetingId);
            if (response != null && response.StatusCode == "000000")
            {
                if (response?.Data != null)
                {
                    var consulationStatusInfo = response.Data;
                    //用户被标记不允许回拨
                    if (!consulationStatusInfo.AllowCallBack.GetValueOrDefault())
                    {
                        await _eventAggregator.PublishOnBackgroundThreadAsync(new ToastMsg("当前会诊不允许回拨","","",0));
                        return;
                    }

                    
                    //会诊在进行中发送信号给接收端
                    if (consulationStatusInfo.SenderType == ConsultationSenderType.New)
                    {
                        await SendSignalRMessage(consultationInfoEx, consulationStatusInfo);
                    }
                    //回拨
                    else
                    {
                         // The dialog gets the record's Sender as its target phone, and the call
                         // waits until the dialog closes.
                         var backViewModel = lifetimeScope.Resolve<VoiceCallBackViewModel>();
                         backViewModel.tarUserPhone = consultationInfoEx.Sender;
                        await windowManager.ShowDialogAsync(backViewModel);
                    }

                  
                }
            }
        }

        private async Task SendSignalRMessage(ConsultationInfoEx consultationInfoEx,
            ConsulationStatusInfo consulationStatusInfo)
        {
            // Each call replaces the field with a new connection; the handler below acts on the
            // connection created by this call.
            var hub = new HubConnectionBuilder().WithUrl($"{_config.TrtcVoiceChannelUrl}?trtc_user={userInfo.Mobile}").WithAutomaticReconnect().Build();
            _clientHub = hub;
       
            // The handler runs when the host replies. It first stops and disposes this connection,
            // then shows the reject toast or builds the call info and opens the consultation
            // window.
            _clientHub.On<string,uint>( "ReceiveClientMessage",  async (userId, message) =>
            {
                if (hub != null)
                {
                    if (hub.State != HubConnectionState.Disconnected)
                    {
                        await hub.StopAsync();
                    }
                    await hub.DisposeAsync();
                }
                
                //假如医生忙禁止入会
                if (message == (uint)WebsocketAction.Reject)
                {
                    await _eventAggregator.PublishOnBackgroundThreadAsync(new ToastMsg("当前会诊不允许回拨","","",0));
                    return;
                }
                // Room, signals, receivers, group, sponsor and catheter come from the list entry,
                // while the sender identity comes from the status response's TrtcChannel. Call_Id
                // is a new GUID on every call.
                var videoInfo = new CustomConsultationInfo
                {
                    Call_Status = CallStatus.Calling,
                    Room_Id = (uint)consultationInfoEx.RoomId,
                    VideoId = consultationInfoEx.Signals.ToArray(),
                    inviteList =consultationInfoEx.Receivers.ToArray(),
                    Call_Id = Guid.NewGuid().ToString(),
                    Groupid =  consultationInfoEx.GroupId,
                    Sender =  consulationStatusInfo.TrtcChannel.TimIdentifier,
                    Call_Type = CallType.Video,
                    Sponsor =  consultationInfoEx.Sponsor,
                    Version = "v0",
                    CatheterId = consultationInfoEx.CatheterId
                };

                var winScreen = lifetimeScope.Resolve<ConsultaionMainViewModel>();
                winScreen.customConsultationInfo = videoInfo;
                winScreen.roomOwner = consultationInfoEx.Sender;
                // The window is opened through Execute.OnUIThread because the SignalR handler may
                // run off the UI thread.
                Execute.OnUIThread(async () =>
                {
                    await windowManager.ShowWindowAsync(winScreen);
                });
            });  

            // The handler is registered before StartAsync, so it is in place before any message
            // can arrive. SendToHost is invoked only if the connection reached Connected;
            // otherwise the method returns without feedback.
            await hub.StartAsync();
            if (hub.State == HubConnectionState.Connected)
            {
                await hub.InvokeAsync("SendToHost", consulationStatusInfo.TrtcChannel.RoomId,(uint)WebsocketAction.Consultation);
            }
        }
    }
}

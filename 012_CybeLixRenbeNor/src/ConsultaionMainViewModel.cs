/*
 * Runs the consultation window, which keeps three child screens active side by side: video, camera
 * views and the group chat. Before activation the caller must set customConsultationInfo and
 * roomOwner. Activation passes them to the video and camera screens, creates a group conversation
 * if none exists, registers mediator listeners and subscribes to the event aggregator.
 * Deactivation removes the same listeners, closes the children and resets ConferenceUtils.
 * Mediator callbacks send group messages, history, member profiles, signal changes and playback
 * recovery to the matching child. Every exit path ends in DisposeAsync, which closes the camera
 * header and footer, leaves the room when needed, shows the main window again and opens the close
 * notice.
 */
using Autofac;
using Caliburn.Micro;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TIM;
using Message = TIM.Message;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 主界面
    /// </summary>

	public class ConsultaionMainViewModel: Conductor<Screen>.Collection.AllActive,
        IHandle<ElemDownloadedEventBus>,
        IHandle<ConSendToIMMsg>
	{
        private string _sendWaitText;

        /// <summary>
        /// Progress text shown while ConvertVideoData runs. It is set to one step label after
        /// another and cleared to an empty string when a step ends or fails. The ordinal comparison
        /// means only an exact text change raises a notification.
        /// </summary>
        public string SendWaitText
        {
            get => _sendWaitText;
            set
            {
                if (string.Equals(_sendWaitText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sendWaitText = value;
                NotifyOfPropertyChange(nameof(SendWaitText));
            }
        }

        /// <summary>
        /// Must be set before the screen is activated. OnActivateAsync reads its room id, invite
        /// list, video ids, sponsor, catheter id and group id without a null check.
        /// </summary>
        internal CustomConsultationInfo customConsultationInfo ;

        private VideoViewModel _videoViewModel;

        public VideoViewModel VideoViewModel
        {
            get => _videoViewModel;
            set
            {
                if (Equals(_videoViewModel, value))
                {
                    return;
                }

                _videoViewModel = value;
                NotifyOfPropertyChange(nameof(VideoViewModel));
            }
        }

        private ConCameraViewModel _conCameraViewModel;

        public ConCameraViewModel ConCameraViewModel
        {
            get => _conCameraViewModel;
            set
            {
                if (Equals(_conCameraViewModel, value))
                {
                    return;
                }

                _conCameraViewModel = value;
                NotifyOfPropertyChange(nameof(ConCameraViewModel));

            }
        }

        private MessageContentViewModel _conMessageContent;

        public MessageContentViewModel ConMessageContent
        {
            get => _conMessageContent;
            set
            {
                if (Equals(_conMessageContent, value))
                {
                    return;
                }

                _conMessageContent = value;
                NotifyOfPropertyChange(nameof(ConMessageContent));

            }
        }

        /// <summary>
        /// Passed to the video screen as the room owner. It also becomes the camera screen's
        /// organizer phone when the consultation has no sponsor.
        /// </summary>
        public string roomOwner;
        private bool isCloseByNoNotify = false;
        /// <summary>
        /// Its customConsultationInfo is reset to null on deactivation.
        /// </summary>
        private TimMessageWorkerThread timMessageWorkerThread;

        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        private readonly ILifetimeScope lifetimeScope;
        private readonly ProCommandCore proCommandCore;
        private WindowState _state;

        /// <summary>
        /// Bound to the window state and changed only through MinApp and MaxApp.
        /// </summary>
        public WindowState State
        {
            get => _state;
            set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                NotifyOfPropertyChange(nameof(State));
            }
        }

        public ConsultaionMainViewModel(VideoViewModel videoViewModel,
            ConCameraViewModel conCameraViewModel,
            MessageContentViewModel conMessageContent,
            TimMessageWorkerThread timMessageWorkerThread,
            IEventAggregator eventAggregator,
            IWindowManager windowManager,ProCommandCore proCommandCore,
            ILifetimeScope lifetimeScope)
        {
            VideoViewModel = videoViewModel;
            ConCameraViewModel = conCameraViewModel;
            ConMessageContent = conMessageContent;
            // Collapses the chat's title row to zero height inside this window.
            ConMessageContent.TitleHeight = new GridLength(0);
            this.eventAggregator = eventAggregator;
            this.timMessageWorkerThread = timMessageWorkerThread;
            this.windowManager = windowManager;
            this.proCommandCore = proCommandCore;
            this.lifetimeScope = lifetimeScope;
        }

        public void MinApp()
        {
            State = WindowState.Minimized;
        }

        /// <summary>
        /// Works as a toggle. Maximized goes back to Normal, and Normal or Minimized both go to
        /// Maximized.
        /// </summary>
        public void MaxApp()
        {
            if (State == WindowState.Maximized)
            {
                State = WindowState.Normal;
            }
            else
            {
                State = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Only a confirmed dialog leads to teardown. DisposeAsync runs before TryCloseAsync
        /// because closing deactivates and removes the children from Items, and DisposeAsync looks
        /// the camera screen up there.
        /// </summary>
        public async Task ExitApp()
        {
            if (await OpenExitDialogAsync())
            {
                await DisposeAsync();
                await TryCloseAsync();
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // OnExitByVideoVM is handed to the video screen as the callback it uses to report how
            // its exit ended.
            VideoViewModel.SetConfVideoViewInfo(customConsultationInfo.Room_Id, roomOwner, customConsultationInfo.inviteList,
                OnExitByVideoVM);
            await ActivateItemAsync(VideoViewModel);

            ConCameraViewModel.VideoIds = customConsultationInfo.VideoId;
            // Falls back to roomOwner when Sponsor is null or empty.
            ConCameraViewModel.OrganizerUserPhone = string.IsNullOrEmpty(customConsultationInfo.Sponsor)?roomOwner:customConsultationInfo.Sponsor;
            ConCameraViewModel.CatheterRoomId=customConsultationInfo.CatheterId;
            await ActivateItemAsync(ConCameraViewModel);

            // An existing conversation is kept on reactivation. Otherwise a new one is created
            // from the consultation's group id.
            if (ConMessageContent.MessageConvInfo == null)
            {
                ConMessageContent.MessageConvInfo = new MessageConvInfo(customConsultationInfo.Groupid);
            }
            ConsoleManager.WriteDebug("默认创建群组会话===ConMessageContent:" + ConMessageContent.MessageConvInfo.ToJsonString());
            await ActivateItemAsync(ConMessageContent);

            //注册会诊室事件
            MessageMediator.AddListener<Message, Elem>(TIMConvType.V2TIM_GROUP, ReceiveGroupMessageEvent);
            // Each listener added here has a matching RemoveListener in OnDeactivateAsync. A
            // listener added here without removing it there stays registered after the window
            // closes.
            MessageMediator.AddListener<List<Message>>(EventBusType.GetMsgListEventCallBack, ReceiveGroupHistoryEvent);
            MessageMediator.AddListener<List<UserProfile>>(EventBusType.ConsultationGetUserInfoEvent, ConsultationGetUserInfoEvent);
            MessageMediator.AddListener<int[]>(EventBusType.ConsultationSignalChangeEvent, ConfSignalsUpdateEvent);
            
            //恢复播放
            MessageMediator.AddListener<string>(EventBusType.ConsulationRecoveryPlayHikEvent, ConsulationRecoveryPlayHikEvent);

            //会诊房间同步事件
            eventAggregator.SubscribeOnUIThread(this);

            await base.OnActivateAsync(cancellationToken);
        }
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {

            MessageMediator.RemoveListener<Message, Elem>(TIMConvType.V2TIM_GROUP, ReceiveGroupMessageEvent);
            MessageMediator.RemoveListener<List<Message>>(EventBusType.GetMsgListEventCallBack, ReceiveGroupHistoryEvent);
            MessageMediator.RemoveListener<List<UserProfile>>(EventBusType.ConsultationGetUserInfoEvent, ConsultationGetUserInfoEvent);
            MessageMediator.RemoveListener<int[]>(EventBusType.ConsultationSignalChangeEvent, ConfSignalsUpdateEvent);
            MessageMediator.RemoveListener<string>(EventBusType.ConsulationRecoveryPlayHikEvent, ConsulationRecoveryPlayHikEvent);

            // Passing true closes each child rather than only deactivating it, which also removes
            // it from Items.
            await DeactivateItemAsync(VideoViewModel, true);
            await DeactivateItemAsync(ConCameraViewModel, true);
            await DeactivateItemAsync(ConMessageContent, true);

            // ConferenceUtils holds shared state, including UserListAvatarDic, which
            // ConsultationGetUserInfoEvent fills and ReceiveGroupMessageEvent reads. It is reset
            // when the consultation ends.
            ConferenceUtils.Clear();
            timMessageWorkerThread.customConsultationInfo = null;

            eventAggregator.Unsubscribe(this);

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        public override Task<bool> CanCloseAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return base.CanCloseAsync(cancellationToken);
        }
        /// <summary>
        /// 视频界面退出的的反馈
        /// </summary>
        /// <param name="flag"></param>
        private async Task OnExitByVideoVM(bool flag)
        {
            // A true flag means the exit was cancelled, so only the main window is shown again. A
            // false flag means the video screen is leaving. The confirmation dialog is skipped
            // only when the room owner's exit dissolved the room.
            if (flag)
            {
                //取消退出
                await eventAggregator.PublishOnUIThreadAsync(new MainWindowVisibilityMsg(true));
            }
            else
            {
                if (VideoViewModel.IsRoomOwnerExit)
                {
                    await DisposeAsync();
                    //房间解散
                    await TryCloseAsync();
                }
                else
                {
                    await ExitApp();
                }
            }
        }
        /// <summary>
        /// Returns true only when the dialog result is OK. Any other result counts as declining the
        /// exit.
        /// </summary>
        public async Task<bool>  OpenExitDialogAsync()
        {
            NotifyWindowViewModel exitComfireWin =  lifetimeScope.Resolve<NotifyWindowViewModel>();
            exitComfireWin.Text = $@"确认退出会诊?";
            exitComfireWin.MessageType = NotifyWindowType.Confirm;

            await windowManager.ShowDialogAsync(exitComfireWin);
            return exitComfireWin.MessageResult == NotifyWindowResult.OK;
            
        }
        /// <summary>
        /// 销毁
        /// </summary>
        public async Task  DisposeAsync()
        {
            // The camera screen is looked up in Items rather than through the ConCameraViewModel
            // property. Once it has been closed and removed, teardown of its header, footer and
            // drawing board is skipped.
            var conCameraViewModel = Items.OfType<ConCameraViewModel>().FirstOrDefault();
            if (conCameraViewModel != null)
            {
                //首先停用头部和底部相应的界面
                await conCameraViewModel.Header.DeactivateAsync(true);
                await conCameraViewModel.Header.TryCloseAsync(null);

                await conCameraViewModel.Footer.DeactivateAsync(true);
                await conCameraViewModel.Footer.TryCloseAsync(null);
                //退出会诊后，画板退出
                conCameraViewModel.MarkMenuModel?.Exit();

                //让播放区域置为背景状态
                await conCameraViewModel.Set2BackgroundAsync(true, true, false, true, true, true);

            }

            // Skipped when IsRoomOwnerExit is set. OnExitByVideoVM uses the same flag to close
            // without confirmation.
            if (!VideoViewModel.IsRoomOwnerExit)
            {
                ((TRTCCloudImplement)TRTCCloudExtension.Instance).ExitRoom();
            }

            //设置该窗口可见
            await eventAggregator.PublishOnUIThreadAsync(new MainWindowVisibilityMsg(true));

            // The close notice opens as a separate non-modal window after the main window has been
            // made visible again.
            var confClose = lifetimeScope.Resolve<ConfCloseNotifyViewModel>();
            await windowManager.ShowWindowAsync(confClose);
        }
        /// <summary>
        /// 恢复播放视图
        /// </summary>
        /// <param name="s"></param>
        private async void ConsulationRecoveryPlayHikEvent(string s)
        {
            // With playback checked, the back-video screens that hold a device are replayed, keyed
            // by their position among the BackVideoViewModel items. For example, devices in slots
            // 0 and 2 give keys 0 and 2, so an empty slot keeps its place.
            if (ConCameraViewModel.Footer.BackIsChecked)
            {
                //开始定时回访数据,区分四六分屏
                var dic = ConCameraViewModel.Items.OfType<BackVideoViewModel>().Select((t, i) => (t, i)).Where(x => x.t.deviceModel != null).ToDictionary(x => x.i, x => x.t.deviceModel);
                // Any CurScreen value other than this exact four-screen label falls through to the
                // six-screen replay.
                if (ConCameraViewModel.Header.CurScreen == "四分屏")
                {
                    await ConCameraViewModel.PlayBackDevice2(ScreenType.ReplayFour, dic);
                }
                else
                {
                    await ConCameraViewModel.PlayBackDevice2(ScreenType.ReplaySix, dic);
                }
            }
            else if (!ConCameraViewModel.Footer.BackIsChecked)
            {
                // Without playback checked, the live views are restarted instead.
                await ConCameraViewModel.PlayRealDevice();
            }
        }

        /// <summary>
        ///  会议信号源发生变化
        /// </summary>
        /// <param name="signalList"></param>
        private async void ConfSignalsUpdateEvent(int[] signalList)
        {
            ConsoleManager.WriteDebug("ConfSignalsUpdateEvent-会诊信号源更新===");
            // VideoIds is replaced with the new signal ids before the device list is fetched
            // again.
            ConCameraViewModel.VideoIds = signalList;
            await ConCameraViewModel.GetConfRealDeviceList();
        }
        /// <summary>
        /// 收到获取会诊列表中人的信息
        /// </summary>
        /// <param name="list"></param>
        private void ConsultationGetUserInfoEvent(List<UserProfile> list)
        {
            ConsoleManager.WriteDebug($"ConsultationGetUserInfoEvent-会诊获取会诊列表人的信息");
            // The avatar map is replaced, not merged, and the member list is then rebuilt.
            // ToDictionary throws on a duplicate User_Profile_Identifier in list.
            ConferenceUtils.UserListAvatarDic = list.ToDictionary(t => t.User_Profile_Identifier, t => t.User_Profile_Face_Url);
            VideoViewModel.InitMemberList();
        }

        private void ReceiveGroupMessageEvent(Message message, Elem elem)
        {

            // Logs the full message as JSON before dispatching it.
            ConsoleManager.WriteDebug("ReceiveGroupMessageEvent-收到群组事件-Messsage;" + message.ToJsonString());
            // A sender missing from the avatar map (or a map not yet filled) keeps the current face.
            if (ConferenceUtils.UserListAvatarDic?.TryGetValue(message.Message_Sender, out var faceUrl) == true) ConMessageContent.MessageConvInfo.ConvFaceUrl = faceUrl;
           
            // An element type with no registered handler (a file, say) is ignored.
            if (ConMessageContent.ElemTypeEventDic.TryGetValue(elem.Elem_Type, out var handler)) handler?.Invoke(message, elem);
        }

        /// <summary>
        /// 会诊群的历史消息（MessageViewModel.GetMsgListHistory 转来）
        /// </summary>
        private void ReceiveGroupHistoryEvent(List<Message> messInfos)
        {
            // Reads messInfos[0], so an empty list throws. History for any conversation other than
            // the current chat is ignored, and a matching list is loaded on the UI thread.
            if (messInfos[0].Message_Conv_Id == ConMessageContent.MessageConvInfo?.ConvId)
            {
                Execute.OnUIThread(() => ConMessageContent.InitHistoryMessageData(messInfos));
            }
        }

        public async Task HandleAsync(ElemDownloadedEventBus message, CancellationToken cancellationToken)
        {
            // Download completion is handled only once a conversation exists. The message is
            // matched by unique id, and an id with no loaded message is ignored.
            if (ConMessageContent.MessageConvInfo != null)
            {
                //消息完成下载
                var messageMsg = ConMessageContent.MessageItems.FirstOrDefault(t => t.Message_Unique_Id == message.MessageId);
                messageMsg?.DownloadComplated();
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Only .jpg, .bmp, .jpeg and .png files are sent, matched case-insensitively through
        /// ToLower. Any other extension is dropped without notice. A null path throws inside the
        /// try, and that error, like any other, is logged instead of rethrown.
        /// </summary>
        public async Task HandleAsync(ConSendToIMMsg msg, CancellationToken cancellationToken)
        {
            try
            {
                string mediaPath = msg.FilePath;
                string fileExtension = Path.GetExtension(mediaPath).ToLower();//文件类型（后缀）
                if (fileExtension == ".jpg" || fileExtension == ".bmp" || fileExtension == ".jpeg" || fileExtension == ".png")
                {
                    ConMessageContent.SendImageMsg(mediaPath);
                }
            }
            catch (System.Exception ex)
            {
                ConsoleManager.WriteError("Handle:ConSendToIMMsg==="+ex.Message);
            }
        }

        /// <summary>
        /// Returns the path of a compressed "_c.mp4" copy, or an empty string on failure. An
        /// existing copy is reused as is. Otherwise the file is converted to a raw .264 stream and
        /// then re-encoded, with SendWaitText naming each step. For example, "a.mp4" uses the
        /// temporary file "a.264" and returns "a_c.mp4".
        /// </summary>
        private async Task<string> ConvertVideoData(string filePath)
        {
            string oldPath = filePath.Replace(".mp4", "_c.mp4");
            if (File.Exists(oldPath))
            {
                return oldPath;
            }
            SendWaitText = $"转码中...";
            string tarTempPathName = filePath.Replace(".mp4", ".264");
            // A failed conversion clears the progress text, shows a toast and returns an empty
            // string without attempting compression.
            if (!await proCommandCore.GetH264Data(filePath, tarTempPathName))
            {
                SendWaitText = "";
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("转码失败....", "", ""));
                return "";
            }

            SendWaitText = $"压缩中...";
            await proCommandCore.ConvertVideoEnCodingFormat(tarTempPathName, oldPath);
            SendWaitText = "";

            // Success is judged by whether the output file exists, not by the compression call.
            // The temporary .264 file is deleted only on success.
            if (File.Exists(oldPath))
            {
                //删除临时文件
                if (File.Exists(tarTempPathName))
                {
                    File.Delete(tarTempPathName);
                }

                return oldPath;
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发送失败", "", ""));
                return "";
            }
        }
    }


    /// <summary>
    /// 选择的人
    /// </summary>
    public class SelectUserProfileItem : PropertyChangedBase
	{
        private UserProfileInfoEntity _userProfile;

        public UserProfileInfoEntity UserProfile
        {
            get => _userProfile;
            set
            {
                if (Equals(_userProfile, value))
                {
                    return;
                }

                _userProfile = value;
                NotifyOfPropertyChange(nameof(UserProfile));
            }
        }

        /// <summary>
        /// Selection flag for one user in a pick list. It raises a notification only when the value
        /// actually changes.
        /// </summary>
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }
    }
}

/*
 * Runs a video consultation room. It holds one UserCameraViewModel tile per participant in Items
 * and keeps the tiles in step with callbacks from the TRTC SDK singleton. SetConfVideoViewInfo
 * must supply the room id, owner, invitees and exit callback before activation. Activation then
 * requests invitee profiles, wires the SDK callbacks, enters the room and arms a sweep that drops
 * tiles still Connecting after a minute. A successful enter callback adds the local tile, reports
 * the join to the server and starts the talk-time clock bound through TxtTalkTime. A lost
 * connection raises a rejoin dialog, and the owner or the local user leaving ends the session
 * through ExitConfNotifyAction.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain;
using Infrastructure;
using ManageLiteAV;
using MethodDecorator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;

using TIM;

using static System.Net.Mime.MediaTypeNames;

namespace CybeLix.RenbeNor
{
    public class VideoViewModel : Conductor<Screen>.Collection.AllActive
    {
        /// <summary>
        /// Backing field for the session-end callback; the bool passed in is true when the user
        /// declines to rejoin after a lost connection and false from HandUp.
        /// </summary>
        Func<bool, Task> exitConfNotifyAction;
        /// <summary>
        /// Change notification is raised only when a different delegate is assigned; deactivation
        /// sets this to null so no later SDK event can end the session again.
        /// </summary>
        public Func<bool, Task> ExitConfNotifyAction
        {
            get { return exitConfNotifyAction; }
            set
            {
                if (Equals(exitConfNotifyAction, value))
                {
                    return;
                }

                exitConfNotifyAction = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExitConfNotifyAction)));
            }
        }

        /// <summary>
        /// Backing field for the elapsed-time text, written once a second from the talk timer
        /// through the UI thread.
        /// </summary>
        string txtTalkTime;
        /// <summary>
        /// Compared ordinally, so an identical string from the next tick raises no PropertyChanged.
        /// </summary>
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TxtTalkTime)));
            }
        }

        /// <summary>
        /// Backing field telling whether the session ended because the room owner left rather than
        /// the local user.
        /// </summary>
        bool isRoomOwnerExit;
        /// <summary>
        /// Set by UserExitEvent just before HandUp, so the value is already in place when the exit
        /// callback runs.
        /// </summary>
        public bool IsRoomOwnerExit
        {
            get { return isRoomOwnerExit; }
            set
            {
                if (isRoomOwnerExit == value)
                {
                    return;
                }
                isRoomOwnerExit = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRoomOwnerExit))); ;
            }
        }

        private readonly Logger logger = NLog.LogManager.GetCurrentClassLogger(); //获取Logger实例
        /// <summary>
        /// 房间ID
        /// </summary>
        public uint roomId;
        /// <summary>
        /// 房主用户id
        /// </summary>
        public string roomOwner;
        /// <summary>
        /// Invitee ids used at activation to request user profiles; null or empty skips the
        /// request.
        /// </summary>
        public string[] inviteList;
        private readonly IConduitRepository conduitRepository;
        private readonly ILifetimeScope lifetimeScope;
        private readonly WindowAccessor windowAccessor;

        private User user;
        private TimConfig timConfig;

        /// <summary>
        /// One-shot sweep timer: it is created on activation with a 60-second due time and disables
        /// itself in its first callback.
        /// </summary>
        private System.Threading.Timer removeUserTimer;
        /// <summary>
        /// Rejoin dialog, resolved on the first lost connection and reused for later ones so only
        /// one instance exists.
        /// </summary>
        private ReConnConsultationViewModel reConnConsultationViewModel;
        /// <summary>
        /// Dependencies are only stored here; no SDK or room work happens until activation.
        /// </summary>
        public VideoViewModel(ILifetimeScope lifetimeScope, IConduitRepository conduitRepository, User user, WindowAccessor windowAccessor, TimConfig timConfig)
        {
            this.lifetimeScope = lifetimeScope;
            this.conduitRepository = conduitRepository;
            this.user = user;
            this.timConfig = timConfig;
            this.windowAccessor = windowAccessor;
        }

        //步骤3. 退出会议页面
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Teardown order: the clock stops and the room is exited first, then every tile is
            // closed, then the callbacks and timer are cleared.
            StopComputeTalkTime();
            Infrastructure.ConsoleManager.WriteDebug("即将退出房间..........");
            TRTCCloudExtension.Instance.ExitRoom();
            Infrastructure.ConsoleManager.WriteDebug("即将退出房间成功");
            // Tiles are copied to a list first, because closing an item through the conductor
            // removes it from Items during the loop.
            List<UserCameraViewModel> lstTest = Items.OfType<UserCameraViewModel>().ToList();
            for (int i = 0; i < lstTest.Count(); i++)
            {
                await this.DeactivateItemAsync(lstTest[i], true);
            }
            this.ExitConfNotifyAction = null;
            // The sweep timer is disabled before disposal so it cannot fire again while the view
            // is gone.
            removeUserTimer?.Change(Timeout.Infinite, 1000);
            removeUserTimer?.Dispose();
            removeUserTimer = null;
            TRTCCloudImplement trtc = TRTCCloudExtension.Instance as TRTCCloudImplement;
            // Only the lost-connection callback is cleared, so a late disconnect cannot open the
            // rejoin dialog over a view that is no longer shown.
            trtc.OnConnectionLostAction = null;
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        //初始化
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Profiles are requested first so nicknames and avatars can be ready by the time
            // members enter.
            GetUserProfiles(this.inviteList);
            // All SDK callbacks are wired before EnterRoom so that the enter-room result and early
            // member events cannot arrive unhandled.
            TRTCCloudImplement trtc = TRTCCloudExtension.Instance as TRTCCloudImplement;
            trtc.OnRenderVideoFrameAction = this.OnRenderVideoFrameEvent;
            trtc.OnNetworkQualityCallAction = this.SetNetworkQualityEvent;
            trtc.OnUserExitAction = this.UserExitEvent;
            trtc.OnEnterRoomCallBackAction = this.EnterRoomCallBackEvent;
            trtc.OnUserEnterRoomAction = this.OnUserEnterRoomEvent;
            trtc.OnUserVideoAvailableAction = this.OnUserVideoAvailableEvent;
            trtc.OnConnectionLostAction = this.OnConnectionLostEvent;
            trtc.OnConnectionRecoveryAction = this.OnConnectionRecoveryEvent;
            // The local user's mobile number serves as the room user id, which is why tiles are
            // matched against user.Mobile throughout.
            TRTCCloudExtension.Instance.EnterRoom(timConfig.SdkAppId, roomId, user.Mobile, timConfig.UserSign, TRTCAppScene.TRTCAppSceneVideoCall);
            await base.OnActivateAsync(cancellationToken);

            // The sweep timer fires 60 s after activation, removes every remote tile still in
            // Connecting, and keeps the local tile even if it is Connecting.
            removeUserTimer = new System.Threading.Timer(o =>
            {
                Execute.OnUIThread(() =>
                {
                    var removeList = Items.OfType<UserCameraViewModel>().Where(t => t.ConsultationStatus == ConsultationStatus.Connecting).ToList();
                    for (int i = 0; i < removeList.Count; i++)
                    {
                        if (removeList[i].UserId != user?.Mobile)
                        {
                            Infrastructure.ConsoleManager.WriteDebug("会诊人员:" + removeList[i].UserId + " 超时自动退出 ==removeUserTimer===");
                            Items.Remove(removeList[i]);
                        }

                    }
                });
                // This makes the timer one-shot, so the sweep runs only once per activation
                // despite the 60 000 ms period.
                removeUserTimer?.Change(Timeout.Infinite, 1000);
            }, null, 60000, 60000);
        }
        /// <summary>
        /// 设备重连成功
        /// </summary>
        private async void OnConnectionRecoveryEvent()
        {
            // Marks the local tile as Connected again, then tells other listeners about the
            // recovery and closes any open rejoin dialog.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == user.Mobile);
            if (item != null)
            {
                item.ConsultationStatus = ConsultationStatus.Connected;
            }
            MessageMediator.DispathMessage(EventBusType.ConsulationRecoveryPlayHikEvent, string.Empty);
            if (reConnConsultationViewModel != null)
            {
                await this.reConnConsultationViewModel.TryCloseAsync(true);
            }
        }
        /// <summary>
        /// 设备断连
        /// </summary>
        private async void OnConnectionLostEvent()
        {
            // Marks the local tile Disconnected before showing the modal rejoin prompt.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == user.Mobile);
            if (item != null)
            {
                item.ConsultationStatus = ConsultationStatus.Disconnected;
            }
            // The dialog is built lazily with the fixed prompt text, and its rejoin action is
            // bound to ReJoinRoomAsync.
            if (reConnConsultationViewModel == null)
            {
                reConnConsultationViewModel = this.lifetimeScope.Resolve<ReConnConsultationViewModel>(new NamedParameter("msg", "系统检测到您此次会诊异常中断，是否重新加入？"));
                reConnConsultationViewModel.ReJoinFunc = ReJoinRoomAsync;
            }
            var result = await windowAccessor.ShowShadeDialogAsync(this.reConnConsultationViewModel, null, this);
            // A false result (the user declined) ends the session through the exit callback with
            // true; a true result leaves recovery to ReJoinRoomAsync.
            if (!result.Value)
            {
                await (ExitConfNotifyAction?.Invoke(true) ?? Task.CompletedTask);
            }
        }
        /// <summary>
        /// 重新进房（重连提示的“确定”）：进房成功按连接恢复处理，恢复处理会关闭重连提示
        /// </summary>
        private async Task<bool> ReJoinRoomAsync()
        {
            // Replaces the normal enter-room callback with a completion source for this attempt,
            // so the usual first-entry work (server join and clock start) is not repeated.
            var entered = new TaskCompletionSource<bool>();
            TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = ok => entered.TrySetResult(ok);
            TRTCCloudExtension.Instance.EnterRoom(timConfig.SdkAppId, roomId, user.Mobile, timConfig.UserSign, TRTCAppScene.TRTCAppSceneVideoCall);
            // Success requires the callback to report true within 10 s. Example: a true result at
            // 3 s gives true; no callback by 10 s gives false even if one arrives later.
            var isSuccess = await Task.WhenAny(entered.Task, Task.Delay(10000)) == entered.Task && entered.Task.Result;
            // The normal callback is restored whatever the outcome, so later entries behave as on
            // first entry.
            TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = this.EnterRoomCallBackEvent;
            if (isSuccess)
            {
                // On success the recovery handler marks the local tile Connected and closes the
                // rejoin dialog.
                OnConnectionRecoveryEvent();
            }
            return isSuccess;
        }
        /// <summary>
        /// Must be called before activation: OnActivateAsync reads roomId and inviteList, and
        /// UserExitEvent compares against roomOwner.
        /// </summary>
        internal void SetConfVideoViewInfo(uint room_Id, string roomOwner, string[] inviteList, Func<bool, Task> task)
        {
            this.roomId = room_Id;
            this.roomOwner = roomOwner;
            this.inviteList = inviteList;
            ExitConfNotifyAction = task;
        }
        /// <summary>
        /// Switches a participant's tile between live rendering and its avatar; users without a
        /// tile are ignored.
        /// </summary>
        private void OnUserVideoAvailableEvent(string userId, bool available)
        {
            Infrastructure.ConsoleManager.WriteDebug($"OnUserVideoAvailableEvent:{userId}==={available}");
            if (available)
            {
                InitD3dCamera(userId);
            }
            else
            {
                Pause(userId);
            }
        }

        /// <summary>
        /// 渲染远端视频
        /// </summary>
        /// <param name="data"></param>
        private void OnRenderVideoFrameEvent(string userId, TRTCVideoStreamType RTCVideoStreamType, TRTCVideoFrame data)
        {
            // An empty user id is treated as the local user, so those frames go to the local tile.
            if (string.IsNullOrEmpty(userId))
            {
                userId = user.Mobile;
            }
            // Frames for users who have no tile yet are dropped.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item != null)
            {
                item.RenderUserCamera(data.data, (int)data.width, (int)data.height);
            }
        }

        private void SetNetworkQualityEvent(int obj)
        {

        }
        /// <summary>
        /// If the owner or the local user leaves, the whole session ends. IsRoomOwnerExit is true
        /// only when the leaver is the owner, including when the local user is the owner.
        /// </summary>
        private void UserExitEvent(string userId, int reason)
        {
            if (userId == roomOwner || userId == user.Mobile)
            {
                IsRoomOwnerExit = (userId == roomOwner);
                this.HandUp();
            }
            else
            {
                // For other users, reasons 0 and 2 remove the tile; any other reason keeps the
                // tile and marks it Disconnected.
                if (reason == 0 || reason == 2)
                {
                    RemoveVideoNumber(userId);
                }
                else
                {
                    var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
                    if (item != null)
                    {
                        item.ConsultationStatus = ConsultationStatus.Disconnected;
                    }
                }

            }
        }
        /// <summary>
        /// An existing tile, such as an invite placeholder, is only switched to Connected;
        /// otherwise a new Connected tile is added.
        /// </summary>
        private void OnUserEnterRoomEvent(string userId)
        {
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item != null)
            {
                item.ConsultationStatus = ConsultationStatus.Connected;
            }
            else
            {
                // The avatar comes from the shared avatar table, falling back to
                // ConstValue.Logo_Big when the entry is missing or empty.
                string ImgPath = "";
                ConferenceUtils.UserListAvatarDic?.TryGetValue(userId, out ImgPath);
                if (string.IsNullOrEmpty(ImgPath))
                {
                    ImgPath = ConstValue.Logo_Big;
                }
                if (userId == item?.UserId)
                {
                    AddVideoMember(userId, ImgPath, item?.NickName ?? userId, ConsultationStatus.Connected);
                }
                else
                {
                    AddVideoMember(userId, ImgPath, ConferenceUtils.GetUserNickName(userId), ConsultationStatus.Connected);
                }

            }
            // The owner is moved to the front after every entry, because new tiles are appended at
            // the end.
            SetRoomOwnerFirst();
        }
        /// <summary>
        /// A failed entry is ignored here. A successful one adds the local tile as Connected,
        /// reports the join and starts the clock.
        /// </summary>
        private void EnterRoomCallBackEvent(bool isSuccess)
        {
            if (isSuccess)
            {
                OnUserEnterRoomEvent(user.Mobile);
                JoinRoom(user.Mobile, roomId);

                StartComputeTalkTime();
            }
        }

        /// <summary>
        /// 进入会议通知服务器
        /// </summary>
        /// <param name="userPhone"></param>
        /// <param name="roomId"></param>
        private async void JoinRoom(string userPhone, uint roomId)
        {
            // Fire-and-forget: the repository call runs on the thread pool, and any failure is
            // only logged, so entering the room is never blocked or undone by the server call.
            try
            {
                var resp = await Task.Run(() => conduitRepository.JoinRoomAsync(userPhone, roomId));

                Infrastructure.ConsoleManager.WriteInfo("JoinRoom result:" + resp.ToJsonString());
                logger.Info("JoinRoom result:" + resp.ToJsonString());
            }
            catch (Exception ex)
            {
                Infrastructure.ConsoleManager.WriteError("JoinRoom Exception:" + ex.Message);
                logger.Info("JoinRoom Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 进入会议添加摄像头
        /// </summary>
        /// <param name="userId"></param>
        public void AddVideoMember(string userId, string ImagePath, string nickName, ConsultationStatus consultationStatus = ConsultationStatus.Connecting)
        {
            // Does nothing if a tile for the id already exists, so duplicate calls neither add a
            // second tile nor change the existing tile's status or name.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item == null)
            {
                // A new tile is resolved from the container, initialised with id and avatar, added
                // to Items, and then given its nickname and status.
                item = this.lifetimeScope.Resolve<UserCameraViewModel>();
                item.Init(userId, ImagePath);
                this.EnsureItem(item);
                item.NickName = nickName;
                item.ConsultationStatus = consultationStatus;

                Infrastructure.ConsoleManager.WriteDebug("AddVideoMember:userId===" + userId + "====ImagePath:" + ImagePath);
            }
        }
        /// <summary>
        /// 退出会议移除摄像头
        /// </summary>
        /// <param name="userId"></param>
        public void RemoveVideoNumber(string userId)
        {
            // Besides removing the tile, this stops the SDK's remote view for that user; unknown
            // ids are ignored.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item != null)
            {
                Items.Remove(item);
                TRTCCloudImplement trtc = TRTCCloudExtension.Instance as TRTCCloudImplement;
                trtc.StopRemoteView(userId);
                Infrastructure.ConsoleManager.WriteDebug("AddVideoMember:userId===" + userId);
            }
        }
        /// <summary>
        /// 更换视频源 暂停视频
        /// </summary>
        /// <param name="userId"></param>
        public void Pause(string userId = "")
        {
            // Reverts the tile to its default avatar; with no matching tile, as with the default
            // empty id, nothing happens.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item != null)
            {
                item.SetDefaultAvatar();
            }
        }
        /// <summary>
        /// 初始化D3d
        /// </summary>
        public void InitD3dCamera(string userId = "")
        {
            // Starts D3D rendering on the matching tile, if there is one.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == userId);
            if (item != null)
            {
                item.InitD3dCamera();
            }
        }
        /// <summary>
        /// 更新已经打开的头像信息
        /// </summary>
        public void UpdateCamerasDefaultAvatar()
        {
            Infrastructure.ConsoleManager.WriteDebug("更新头像信息==UpdateCamerasDefaultAvatar===");
            var userItems = Items.OfType<UserCameraViewModel>();
            // Only tiles that already exist are updated, and entries with an empty avatar path are
            // skipped.
            foreach (var item in ConferenceUtils.UserListAvatarDic)
            {
                var cameraItem = userItems?.FirstOrDefault(t => t.UserId == item.Key);
                if (cameraItem != null && !string.IsNullOrEmpty(item.Value))
                {
                    cameraItem.UpdateAvatar(item.Value);
                }
            }
        }
        /// <summary>
        /// 房主第一顺位
        /// </summary>
        private void SetRoomOwnerFirst()
        {
            // Moves the owner's tile to index 0 by removing and reinserting it; this does nothing
            // if the owner has no tile or is already first.
            var item = Items.OfType<UserCameraViewModel>().FirstOrDefault(t => t.UserId == roomOwner);
            if (item != null)
            {
                if (Items.IndexOf(item) != 0)
                {
                    Items.Remove(item);
                    Items.Insert(0, item);
                }
            }
        }

        /// <summary>
        /// 进入会议添加摄像头
        /// </summary>
        public void InitMemberList()
        {
            // Adds a tile for each entry in the avatar table, using the default Connecting status,
            // so these tiles are placeholders until their users enter.
            Infrastructure.ConsoleManager.WriteDebug("加入所有会诊人员==InitMemberList===");
            string ImgPath = "";
            foreach (var item in ConferenceUtils.UserListAvatarDic)
            {
                // ImgPath is reused across iterations, but TryGetValue overwrites it each time, so
                // no avatar carries over to the next user.
                ConferenceUtils.UserListAvatarDic?.TryGetValue(item.Key, out ImgPath);
                if (string.IsNullOrEmpty(ImgPath))
                {
                    ImgPath = ConstValue.Logo_Big;
                }
                // The local user's tile takes its nickname from the signed-in user, and other
                // tiles take it from ConferenceUtils.
                if (item.Key == user.Mobile)
                {
                    AddVideoMember(item.Key, ImgPath, user?.NickName ?? item.Key);
                }
                else
                {
                    AddVideoMember(item.Key, ImgPath, ConferenceUtils.GetUserNickName(item.Key));
                }
            }
            SetRoomOwnerFirst();
        }
        /// <summary>
        /// The toggle's checked state is passed straight to the SDK as the mute flag.
        /// </summary>
        public void MuteEvent(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            TRTCCloudExtension.Instance.MuteLocalAudio(toggleButton.IsChecked.Value);
        }
        /// <summary>
        /// Ends the session through the exit callback with false; if no callback is set, it does
        /// nothing.
        /// </summary>
        public async void HandUp()
        {
            await (this.ExitConfNotifyAction?.Invoke(false) ?? Task.CompletedTask);
        }
        /// <summary>
        /// A checked toggle means the camera is off: the local preview stops and the local tile
        /// shows its avatar, while unchecking restarts both.
        /// </summary>
        public void CameraEvent(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            if (toggleButton.IsChecked.GetValueOrDefault())
            {
                TRTCCloudExtension.Instance.StopLocalPreview();
                Pause(user.Mobile);
            }
            else
            {
                TRTCCloudExtension.Instance.StartLocalPreview();
                InitD3dCamera(user.Mobile);
            }
        }

        /// <summary>
        /// Adds a Connecting placeholder for each invitee, using the id as the nickname and the
        /// default logo as the avatar.
        /// </summary>
        private void CreateCameraPlaceholder(string[] inviteList)
        {
            if (inviteList != null && inviteList.Count() > 0)
            {
                for (int i = 0; i < inviteList.Count(); i++)
                {
                    AddVideoMember(inviteList[i], ConstValue.Logo_Big, inviteList[i]);
                }
            }
        }

        /// <summary>
        /// Requests profiles only when there are invitees.
        /// </summary>
        private void GetUserProfiles(string[] inviteList)
        {
            if (inviteList != null && inviteList.Count() > 0)
            {
                Infrastructure.ConsoleManager.WriteDebug("GetUserProfiles:" + inviteList.ToJsonString());
                TImSdkService.GetInstance.TIMProfileGetUserProfileList(inviteList, true, 5);
            }
        }
        /// <summary>
        /// Talk-time clock; it is created on a thread-pool task and fires every second on timer
        /// threads.
        /// </summary>
        private System.Timers.Timer talktimer;
        /// <summary>
        /// Elapsed seconds since the clock started; it is reset to zero when the clock stops.
        /// </summary>
        public int talktimecount = 0;
        /// <summary>
        /// Each tick adds one second and formats the total: 9 gives "00:09", 75 gives "01:15", and
        /// 3725 gives "01:02:05".
        /// </summary>
        private void StartComputeTalkTime()
        {
            Task.Run(() =>
            {
                talktimer = new System.Timers.Timer();
                talktimer.Interval = 1000;
                talktimer.Elapsed += (s, e) =>
                {
                    talktimecount++;
                    TimeSpan diff = new TimeSpan(0, 0, Convert.ToInt32(talktimecount));
                    string times = "";
                    if (diff.Hours > 0)
                    {
                        times = diff.Hours.ToString().PadLeft(2, '0') + ":" + diff.Minutes.ToString().PadLeft(2, '0') + ":" + diff.Seconds.ToString().PadLeft(2, '0');
                    }
                    if (diff.Hours == 0 && diff.Minutes > 0)
                    {
                        times = diff.Minutes.ToString().PadLeft(2, '0') + ":" + diff.Seconds.ToString().PadLeft(2, '0');
                    }
                    if (diff.Hours == 0 && diff.Minutes == 0)
                    {
                        times = "00:" + diff.Seconds.ToString().PadLeft(2, '0');
                    }

                    // The formatted text is marshalled to the UI thread because the property is
                    // bound to the view.
                    Execute.OnUIThread(() =>
                    {
                        TxtTalkTime = times;
                    });
                };
                talktimer.Start();
            });
        }

        /// <summary>
        /// Stops and releases the clock and resets the count, so the next session starts again from
        /// "00:01".
        /// </summary>
        private void StopComputeTalkTime()
        {
            talktimer?.Stop();
            talktimer?.Close();
            talktimer?.Dispose();
            talktimer = null;
            talktimecount = 0;
        }
    }
}

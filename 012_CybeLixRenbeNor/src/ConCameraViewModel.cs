/*
 * Drives a consultation screen that fills a four- or six-pane video grid with live signals, and
 * can switch the same panes to recorded playback and back again. OnActivateAsync fetches the live
 * signal list into the shared ConferenceUtils.RealDeviceList. OnViewLoaded builds the layout and
 * plays that list. OnDeactivateAsync clears the list, the request inputs and the fetch flag, so
 * the next visit fetches again. Button messages carry device assignments between live and playback
 * panes in dictionaries keyed by pane position, so pane order is what links a live slot to its
 * playback slot. Players are closed or started together and awaited as a group before panes are
 * activated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CybeLix.RenbeNor.EventBus;
using Caliburn.Micro;
using Autofac;
using Infrastructure;
using RenbeNor.Domain;
using System.Linq;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 会诊大厅
    /// </summary>
    public class ConCameraViewModel : BaseCameraViewModel, IHandle<ConsulationRecoverSceneMsg>
    {

        /// <summary>
        /// Signal ids passed to the consultation signal request; OnViewLoaded also uses its length
        /// to pick the grid size.
        /// </summary>
        public int[] VideoIds
        {
            get { return videoIds;}
            set
            {
                // Arrays are compared by reference here, so assigning the same instance raises no
                // notification, while a new array always does.
                if (Equals(this.videoIds, value)) return;
                this.videoIds = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoIds)));
            }
        }

        public string OrganizerUserPhone
        {
            get { return organizerUserPhone;}
            set
            {
                // Ordinal comparison, so the notification is skipped only for an exact character
                // match or when both values are null.
                if (string.Equals(this.organizerUserPhone, value, StringComparison.Ordinal)) return;
                this.organizerUserPhone = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrganizerUserPhone)));
            }
        }

        /// <summary>
        /// 导管室id
        /// </summary>
        public int CatheterRoomId
        {
            get => catheterRoomId;
            set
            {
                // Skipping equal values avoids redundant PropertyChanged events; -1 is the reset
                // value used by OnDeactivateAsync.
                if (catheterRoomId == value) return;
                catheterRoomId = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CatheterRoomId)));
            }
        }

        private int[] videoIds = null;

        private string organizerUserPhone = null;

        private int catheterRoomId = -1;

        private readonly IDeviceRepository deviceRepository;

        private readonly CacheAccessor _cacheAccessor;

        public ConHeaderViewModel Header
        {
            get;
        }

        public ConCameraButtonViewModel Footer
        {
            get;
        }

        /// <summary>
        /// Gates GetConfRealDeviceList so that the list is requested once. OnDeactivateAsync and
        /// SelectVideoEvent set it back to true to force another request.
        /// </summary>
        private bool _firstLoad = true;

        public ConCameraViewModel(ConHeaderViewModel cameraHeaderViewModel,
            ConCameraButtonViewModel cameraButtomViewModel,
            CacheAccessor cacheAccessor,
            IWindowManager windowManager,
            ILifetimeScope lifetimeScope,
            IEventAggregator eventAggregator,
            IDeviceRepository deviceRepository,
            ScreenMarkViewModel screenMarkModel,
            MarkMenuViewModel menuViewModel)
            : base(cameraHeaderViewModel,
                  cameraButtomViewModel,
                cacheAccessor,
                windowManager,
                lifetimeScope,
                eventAggregator,
                screenMarkModel,
                menuViewModel)
        {
            // The base class and the footer menu both need the consultation mode before any layout
            // or play call runs.
            this.ModeType = ModeType.Consultation;
            this.deviceRepository = deviceRepository;
            CameraButtomMenu.ModeType = ModeType.Consultation;
            // Header and Footer keep the same instances given to the base constructor, so screen
            // labels set here are the ones PlayRealDevice and the button handler read back.
            Header = cameraHeaderViewModel;
            Footer = cameraButtomViewModel;
        }

        /// <summary>
        /// 视图加载
        /// </summary>
        /// <param name="view"></param>
        protected async override void OnViewLoaded(object view)
        {
            ConsoleManager.WriteInfo("OnViewLoaded");
            //屏幕操作视图
            if (view is ConCameraView cameraView)
            {
                // The mark menu draws onto the view's image control, so it is wired before base
                // loading and before any pane starts playing.
                MarkMenuModel.ScreenMarkItemControl = cameraView.ImageMarkItemControl;
            }
            base.OnViewLoaded(view);

            // The default conference layout has to exist before the four- or six-pane grid is
            // created on top of it.
            await CreateVideoCore.InitConfDefaultLayout(lifetimeScope, Items, VideoModels, obj => ActivateItemAsync(obj), ModeType);

            //会诊中的设备默认四分屏 或六分屏（默认给会诊方设备分配一个位置，方便播放器能找到）
            if (VideoIds!=null && VideoIds.Length <= 4)
            {
                // Reached only when VideoIds is set and has at most 4 entries: 3 ids give four
                // panes, while null or 5 ids take the six-pane branch.
                CreateVideoCore.CreateHoFourScreen(Items, VideoModels, obj => ActivateItemAsync(obj));
                await SelectScreenEvent(ScreenType.HolographicFour);
                // PlayRealDevice and the button handler compare against this label text to
                // re-dispatch the same grid, so it must match those literals exactly.
                Header.CurScreen = "四分屏";
            }
            else
            {
                CreateVideoCore.CreateHoSixScreen(Items, VideoModels, obj => ActivateItemAsync(obj));
                await SelectScreenEvent(ScreenType.HolographicSix);
                Header.CurScreen = "六分屏";
            }

            // Any pane still playing from an earlier session is closed before the live list is
            // played into the new grid.
            var menus = Items.OfType<BaseVideoViewModel>().Where(it => it.GetPlayStatus());
            var closeTask = new List<Task>();
            foreach (var item in menus)
            {
                closeTask.Add(item.Close(true));
            }
            // menus is a deferred query, so Count() evaluates GetPlayStatus again. Those panes are
            // already closing, so this check could see fewer of them than were added to closeTask.
            if (menus.Count() > 0)
            {
                // Task.WaitAll blocks, so it runs on a pool thread and the awaiting caller is not
                // held up while all close tasks finish.
                await Task.Factory.StartNew(() => { Task.WaitAll(closeTask.ToArray()); });
            }

            // Plays ConferenceUtils.RealDeviceList; if OnActivateAsync left it null or empty,
            // nothing is played.
            await PlayRealDevice();
        }
        #region 自定义方法

        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ConsoleManager.WriteInfo("OnActivate===准备获取实时信号列表");
            // The signal list is fetched before base activation continues, so it is in place for
            // the later play step.
            await GetConfRealDeviceList();
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// 关闭tab
        /// </summary>
        /// <param name="close"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected async override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Resetting every input and both shared lists, and setting _firstLoad back to true,
            // makes the next activation request fresh data instead of reusing this consultation's
            // devices.
            VideoIds = null;
            ConferenceUtils.RealDeviceList = null;
            _firstLoad = true;
            ConferenceUtils.BackDeviceList = null;
            OrganizerUserPhone = null;
            CatheterRoomId = -1;
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// 获取会诊的实时设备列表
        /// </summary>
        /// <returns></returns>

        public async Task GetConfRealDeviceList()
        {
            if (_firstLoad)
            {
                // The repository call runs on a pool thread. Because of ConfigureAwait(false), the
                // rest of this method may also finish off the UI thread.
                var res = await Task.Run(() => deviceRepository.GetConsultationSignalListAsync(VideoIds)).ConfigureAwait(false);
                // The list is replaced only when the status code equals the checked code;
                // otherwise the previous list, possibly null, is kept.
                if (res?.StatusCode == "000000")
                {
                    ConferenceUtils.RealDeviceList = res.Data;
                }

                // Cleared even when the request fails, so no retry happens until one of the resets
                // sets the flag again.
                _firstLoad = false;
            }
        }

        /// <summary>
        /// 实时播放
        /// </summary>
        /// <returns></returns>

        public async Task PlayRealDevice(Dictionary<int,DeviceModel> dic=null)
        {
            // A null or empty list skips everything, including the layout re-dispatch and the pane
            // activation.
            if (ConferenceUtils.RealDeviceList?.Count > 0)
            {
                // The grid is rebuilt with the live layout that matches the current header label;
                // any other label leaves Items unchanged.
                if (Header.CurScreen == "六分屏")
                {
                    MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicSix, Items, VideoModels, obj => EnsureItem(obj));
                }
                else if (Header.CurScreen == "四分屏")
                {
                    MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicFour, Items, VideoModels, obj => EnsureItem(obj));
                }

                var realTask = new List<Task>();
                // Deferred query over Items. It is evaluated again on each Count() and
                // ElementAtOrDefault, so it sees the panes as rebuilt above.
                var reals = Items.OfType<RealPreViewModel>();
                // With no dictionary, devices are assigned by position. The nth device goes to the
                // nth live pane, and extra devices beyond the pane count are not played: 6 devices
                // on a four-pane grid play only the first 4.
                if (dic == null) //非并/退出比较
                {
                    for (int index = 0; index < ConferenceUtils.RealDeviceList.Count; index++)
                    {
                        var device = ConferenceUtils.RealDeviceList[index];
                        // A null entry leaves its pane idle, but later devices keep their own
                        // positions.
                        if (device != null)
                        {
                            var realModel = reals.ElementAtOrDefault(index);
                            if (realModel != null)
                            {
                                realTask.Add(realModel.RealPlay(device));
                            }
                        }

                    }
                }
                else
                {
                    // 播放并/退出比较之前的信号
                    for (int index = 0; index < reals.Count(); index++)
                    {
                        // Restores each pane's device from the dictionary built when playback or
                        // compare was entered; panes whose index is missing keep whatever device
                        // they already had.
                        var realModel = reals.ElementAtOrDefault(index);
                        if (realModel != null && dic.ContainsKey(index))
                        {
                            // The value can be null when the matching playback pane had no device,
                            // and that pane is then skipped in the loop below.
                            realModel.deviceModel = dic[index];
                        }
                    }

                    // A second pass plays every pane that ends up with a device, so the result
                    // covers both restored and retained assignments.
                    for (int index = 0; index < reals.Count(); index++)
                    {
                        var realModel = reals.ElementAtOrDefault(index);
                        if (realModel != null && realModel.deviceModel != null)
                        {
                            realTask.Add(realModel.RealPlay(realModel.deviceModel));
                        }
                    }
                }

                if (realTask.Count > 0)
                {
                    // Waits for all play calls on a pool thread before focusing a pane.
                    await Task.Factory.StartNew(() => { Task.WaitAll(realTask.ToArray()); });
                }

                ///选择视频-第一个分屏
                var firstOrDefault = Items.FirstOrDefault();
                // Activates the first item, which becomes the selected pane after the grid is
                // rebuilt.
                await ActivateItemAsync(firstOrDefault);
            }
           
        }

        private async Task GetOrganizerBackPlayDeviceList()
        {
            if (!string.IsNullOrEmpty(OrganizerUserPhone))
            {
                if (CatheterRoomId <= 0)
                {
                    var res = await Task.Run(() => deviceRepository.GetDeviceListAsync(OrganizerUserPhone, true)).ConfigureAwait(false);
                    if (res?.StatusCode == "000000")
                    {
                        ConferenceUtils.BackDeviceList = res.Data.SelectMany(it => it.Devices).Where(it => it.BackDevice!=null).ToList();
                        ConsoleManager.WriteInfo("获取发起方的回放信号列表-完成--准备播放第一个回放信息");
                    }
                }
                else
                {
                    var res = await Task.Run(() => deviceRepository.GetDeviceListByCatheterIdAsync(CatheterRoomId, DeviceType.BackDevice)).ConfigureAwait(false);
                    if (res?.StatusCode == "000000")
                    {
                        ConferenceUtils.BackDeviceList = res.Data;
                        ConsoleManager.WriteInfo("获取发起方的回放信号列表-完成--准备播放第一个回放信息");
                    }
                }

            }
        }

        public async override Task SelectVideoEvent(BaseVideoViewModel videoViewModel)
        {
            // A null selection is ignored without fetching anything.
            if (videoViewModel == null)
            {
                return;
            }


            // Forces a new signal list request before the selection change is handled, so the
            // change works with current devices.
            _firstLoad = true;
            await GetConfRealDeviceList();
            await SelectVideoChangeEvent(videoViewModel);
            ConsoleManager.WriteInfo($"SelectVideoEvent:{videoViewModel.GetHashCode()}=====" +
                $"{videoViewModel.CheckedMenus}");
        }

        #endregion

        #region 事件

        public async Task HandleAsync(ConCameraButtonMsg message, CancellationToken cancellationToken)
        {
            // Entering playback records which live panes were playing, by position, then closes
            // them so playback panes can take over those devices.
            if (message.OpenBack)
            {
                //关闭实时信号
                var reals = Items.OfType<RealPreViewModel>();
                var closeReal = new List<Task>();
                var dic = new Dictionary<int, DeviceModel>();
                for (int i = 0; i < reals.Count(); i++)
                {
                    var it = reals.ElementAtOrDefault(i);
                    if (it != null)
                    {
                        // Cleared on every live pane, including ones that are not playing.
                        it.BackVideoSelected = false;
                        if (it.GetPlayStatus())
                        {
                            // Only playing panes are recorded. A pane at index 2 that is playing
                            // device D gives dic[2] = D for the playback pane at index 2.
                            dic.Add(i, it.deviceModel);
                            closeReal.Add(it.Close(true));
                        }
                    }
                }

                if (closeReal.Count > 0)
                {
                    await Task.Factory.StartNew(() => { Task.WaitAll(closeReal.ToArray()); });
                }

                // The header switches to playback before the playback grid is built.
                CameraHeaderMenu.VideoType = VideoType.BackPlay;
                //初始化回放控件
                if (Items.Count > 4)
                {
                    // More than 4 items at this point means the six-pane layout, so the six-pane
                    // replay grid keeps the same slot count.
                    await PlayBackDevice2(ScreenType.ReplaySix, dic);
                }
                else
                {
                    await PlayBackDevice2(ScreenType.ReplayFour, dic);
                }
               
            }

            if (message.ExitBack)
            {
                //关掉时间轴
                if (TimeBarModel != null)
                {
                    // The time bar is hidden, deactivated and closed, then released, so playback
                    // can later resolve a new one.
                    TimeBarModel.TimeVisiblity = Visibility.Collapsed;
                    await TimeBarModel.DeactivateAsync(true);
                    await TimeBarModel.TryCloseAsync(true);
                    TimeBarModel = null;
                }
                //退出书写
                if (MarkMenuModel != null)
                {
                    // Any open drawing on the image is ended before the playback panes are torn
                    // down.
                    MarkMenuModel.Exit();
                }

                //关闭回放信号
                var backs = Items.OfType<BackVideoViewModel>();
                var dic = new Dictionary<int, DeviceModel>();
                var tasks = new List<Task>();
                for (int i = 0; i < backs.Count(); i++)
                {
                    var it = backs.ElementAtOrDefault(i);
                    if (it != null)
                    {
                        // Every non-null playback pane is recorded by position, even when its
                        // device is null, so PlayRealDevice can hand live panes exactly what
                        // playback held.
                        dic.Add(i, it.deviceModel);
                        
                        // Clears the pane's notice and selection so that nothing from playback is
                        // left showing on it.
                        it.NotifyMessage = "";
                        it.BackVideoSelected = false;

                        // Playing panes are closed; idle ones are only cleared.
                        if (it.GetPlayStatus())
                        {
                            tasks.Add(it.Close(true));
                        }
                        else
                        {
                            it.FormatClear();
                        }
                    } 
                   
                }

                if (tasks.Count > 0)
                {
                    await Task.Factory.StartNew(() => { Task.WaitAll(tasks.ToArray()); });
                }

                // The header goes back to live before live play starts from the recorded
                // dictionary.
                CameraHeaderMenu.VideoType = VideoType.Real;
                //播放实时信号
                await PlayRealDevice(dic);
            }

            if (message.OpenCompare)
            {
                var tModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
                if (tModel!=null)
                {
                    // A compare window that was already initialized is shown again instead of
                    // opening a second window.
                    if (tModel.IsInitialized)
                    {
                        tModel.ShowCompareEvent();
                    }
                    else
                    {
                        await windowManager.ShowWindowAsync(tModel);
                    }
                }
            }

            // Any message without ExitCompare takes the else branch, which re-dispatches the
            // replay layout whenever the footer shows playback.
            if (message.ExitCompare)
            {
                //先关掉比较动作
                var tModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
                if (tModel!=null)
                {
                    await tModel.TryCloseAsync();
                }
            }
            else
            {
                // Rebuilds the replay grid that matches the current header label; this also runs
                // right after OnBack has built that grid.
                if (Footer.Show == VideoType.BackPlay)
                {
                    //当前大厅分屏
                    if (Header.CurScreen == "四分屏")
                    {
                        MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplayFour, Items, VideoModels, obj => EnsureItem(obj));
                    }
                    if (Header.CurScreen == "六分屏")
                    {
                        MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplaySix, Items, VideoModels, obj => EnsureItem(obj));

                    }
                }
            }

            //回放界面有时间轴
            if (message.OpenTimeBar && TimeBarModel!=null)
            {
                Footer.TimeBarChecked = true;
                TimeBarModel.TimeVisiblity = Visibility.Visible;
            }

            if (message.ExitTimeBar && TimeBarModel != null)
            {
                Footer.TimeBarChecked = false;
                TimeBarModel.TimeVisiblity = Visibility.Collapsed;
            }

            //退出图像书写
            if (message.SendImageToCompare)
            {
                // Sending an image to compare ends the drawing mode first.
                if (MarkMenuModel != null)
                {
                    MarkMenuModel.Exit();
                }
            }
            //删除比较文件
            if (message.DeleteCompareFile)
            {
                var model = this.VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
                if (model!=null)
                {
                    // Only the first compare model found is asked to delete its file.
                    await model?.DeleteCompareFile();
                }
            }
            
        }

        /// <summary>
        /// 播放回放信息
        /// </summary>
        /// <param name="screenType"></param>
        /// <returns></returns>
        public async Task PlayBackDevice2(ScreenType screenType, Dictionary<int,DeviceModel> dic)
        {
            // A null list does nothing at all, while an empty list shows a toast and stops before
            // the grid is changed.
            if (ConferenceUtils.RealDeviceList != null)
            {
                if (ConferenceUtils.RealDeviceList.Count == 0)
                {
                   await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源"));
                    return;
                }
                // Only the two replay screen types change the grid; any other value keeps the
                // current Items.
                if (screenType == ScreenType.ReplaySix)
                {
                    MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplaySix, Items, VideoModels, obj => EnsureItem(obj));
                }
                else if (screenType == ScreenType.ReplayFour)
                {
                    MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplayFour, Items, VideoModels, obj => EnsureItem(obj));
                }

                var backs = Items.OfType<BackVideoViewModel>();
                for (int i = 0; i < backs.Count(); i++)
                {
                    var it = backs.ElementAtOrDefault(i);
                    if (it != null && dic.ContainsKey(i))
                    {
                        // Each playback pane takes the device recorded for the live pane at the
                        // same position.
                        it.deviceModel = dic[i];
                    }
                }

                // The playback window starts 3 minutes before now and ends at 23:59:59 today: at
                // 14:20:00 that is 14:17:00 to 23:59:59. At 00:01 the start falls on the previous
                // day.
                var now = DateTime.Now;
                //3分钟之前实时回放
                var beginTime = now.AddMinutes(-3);
                var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                // The same deferred query as backs, evaluated again; the time bar also receives
                // this query, not a snapshot.
                var cleanBack = Items.OfType<BackVideoViewModel>();
                var backTask = new List<Task>();
                for (int i = 0; i < cleanBack.Count(); i++)
                {
                    var it = cleanBack.ElementAtOrDefault(i);
                    if (it != null)
                    {
                        // Every playback pane is reset to playback mode with the same control
                        // values before any of them starts.
                        it.BackVideoSelected = false;
                        it.ControlType = 0;
                        it.ControlVideoType = 1;
                        it.VideoType = VideoType.BackPlay;
                        if (it.deviceModel != null)
                        {
                            if (it.deviceModel.BackDevice != null)
                            {
                                // PlayNormal is awaited per pane before that pane's playback is
                                // queued. Panes whose device has no BackDevice stay idle.
                                await it.PlayNormal();
                                backTask.Add(it.BackPlay(it.deviceModel.BackDevice, beginTime, endTime));
                            }

                            // This writes the same dictionary device to the pane again; by this
                            // point it only changes the pane if something altered deviceModel
                            // since the earlier assignment loop.
                            if (dic.ContainsKey(i))
                            {
                                it.deviceModel = dic[i];
                            }

                        }
                    }
                   
                }

                if (backTask.Count > 0)
                {
                    // All playback calls are awaited together on a pool thread before the panes
                    // are activated.
                    await Task.Factory.StartNew(() => { Task.WaitAll(backTask.ToArray()); });
                }

                // Every item is activated, not only the first, so all playback panes are live
                // before the time bar is built.
                foreach (var baseVideoViewModel in this.Items)
                {
                    await this.ActivateItemAsync(baseVideoViewModel);
                }

                // A new time bar is resolved on each entry into playback, which is why ExitBack
                // discards the previous one.
                TimeBarModel = lifetimeScope.Resolve<TimeBar2ViewModel>();
                // The time bar is built from the playback panes, so it must come after those panes
                // have started.
                await TimeBarModel.InitTimeBarData(cleanBack);
                await TimeBarModel.ActivateAsync();
                IsShowTimeBar = true;
                // The footer's time bar toggle is set to on whenever playback starts.
                Footer.TimeBarChecked = true;
            }
        }

        /// <summary>
        /// 会议同步通知-不是发起方
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(ConsulationRecoverSceneMsg message, CancellationToken cancellationToken)
        {
            //切换到实时和回放才有指定通道的行为
            await PlayRealDevice();
        }

        #endregion

    }
}

/*
 * Drives the home camera page. It lays out video panes, switches between four- and six-pane
 * layouts for live or replay viewing, and fills the panes from a device list or a saved shortcut
 * scene. Device choices arrive either through the header menu callback or as SignalShortcutMsg
 * events, and both go through SelectMultDeviceCallbackEvent. That method picks a layout, closes
 * panes that are playing, starts the new streams, reactivates the panes and, for live video, asks
 * for the scene to be saved. When the main window is shown, the saved local scene for the current
 * user is read from disk and replayed through that same message. PredictStatus follows page
 * activation and deactivation whenever the privacy protection setting is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using Infrastructure;
using Newtonsoft.Json;
using CybeLix.RenbeNor.EventBus;
using Albevan.Abp.HCNetSDK;
using Albevan.Privacy.WPF;
using CybeLix.CustomCtlLibrary;
using CybeLix.RenbeNor;
using Point = System.Windows.Point;
using CybeLix.RenbeNor.CameraModule;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 摄像头视图模型
    /// </summary>
    public class CameraViewModel : BaseCameraViewModel,
        IHandle<MainWindowVisibilityMsg>, IHandle<SignalShortcutMsg>

    {
        private readonly CacheAccessor _cacheAccessor;
        /// <summary>
        /// Its UserId must equal the user id stored with the local scene before HandleAsync replays
        /// that scene.
        /// </summary>
        private readonly User _user;
        /// <summary>
        /// Queried in OnViewLoaded only when the locally configured ScreenType is 0, to fetch the
        /// stored layout instead.
        /// </summary>
        private readonly ISettingRepository _settingRepository;

        /// <summary>
        /// 私密保护
        /// </summary>
        public PredictStatus PredictStatus
        {
            get => _predictStatus;
            set
            {
                // Equal values return early so bound controls get no change notification for
                // repeats, such as a second Pause on another deactivation.
                if (_predictStatus == value)
                    return;

                _predictStatus = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(PredictStatus)));
            }
        }
        /// <summary>
        /// 私密保护状态
        /// </summary>
        private PredictStatus _predictStatus = PredictStatus.Stop;
        /// <summary>
        /// Reentrancy flag for SelectVideoEvent: while one selection is being awaited, further
        /// calls return at once instead of running alongside it.
        /// </summary>
        private bool _isOpen;

        /// <summary>
        /// The header menu's callbacks are pointed at this page, so the header opens device lists
        /// and settings through these methods.
        /// </summary>
        public CameraViewModel(CameraHeaderViewModel cameraHeaderView, CameraButtomViewModel cameraButtomViewModel,
            IWindowManager windowManager, ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, ISettingRepository settingRepository,
            ScreenMarkViewModel screenMarkModel, MarkMenuViewModel menuViewModel, CacheAccessor cacheAccessor, User user) : base(
            cameraHeaderView, cameraButtomViewModel, cacheAccessor, windowManager, lifetimeScope, eventAggregator, screenMarkModel,menuViewModel)
        {
            this.DisplayName = "E-Lab";
            this.ToolTip = "首页";
            this.PathData = ResourceHelper.GetGeometry(ConstValue.Path_Geometry_Menu_Home);

            CameraHeaderMenu.OpenSignalListCallBackEvent = SelectMultDeviceCallbackEvent;
            CameraHeaderMenu.OpenSetting = OpenShortSetting;
            // The lambda is evaluated on each call, so the header reads the bottom menu's
            // VideoModel as it is then, not as it was at construction.
            CameraHeaderMenu.GetCurrentVideoFunc = () =>
            {
                return CameraButtomMenu.VideoModel;
            };

            this._cacheAccessor = cacheAccessor;
            this._user = user;
            this._settingRepository = settingRepository;
        }
        /// <summary>
        /// 视图加载时初始化布局
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            // The mark menu is bound to the view's ImageMarkItemControl before the base load runs;
            // a view of any other type leaves it unset.
            if (view is CameraView cameraView)
                this.MarkMenuModel.ScreenMarkItemControl = cameraView.ImageMarkItemControl;


            base.OnViewLoaded(view);

            // The default layout is built first and each created item is activated through the
            // callback; the four- or six-pane choice below is applied after it.
            await CreateVideoCore.InitDefaultLayout(lifetimeScope, Items, VideoModels, (args) =>
            {
                ActivateItemAsync(args);
            }, ModeType.QualityControl);
            {
                if (Setting.SettingConfig.ScreenType == 0)//判断用户是否有保存屏幕布局，若无，则使用默认最后保存
                {
                    // The stored setting is fetched; unless its StatusCode equals the compared
                    // string, no layout call is made and the default layout stays. A stored
                    // ScreenType of 6 selects six panes and any other value four.
                    var result = await this._settingRepository.GetSettingAsync();

                    if (result.StatusCode == "000000")
                    {
                        if (result.Data.ScreenType == 6)
                        {
                            await SelectScreenEvent(ScreenType.RealTimeSix);
                        }
                        else
                        {
                            await SelectScreenEvent(ScreenType.RealTimeFour);

                        }

                    }

                }
                else
                {
                    // A locally saved value of 6 selects RealTimeSix; every other non-zero value,
                    // for example 4, gives RealTimeFour.
                    if (Setting.SettingConfig.ScreenType == 6)
                    {
                        await SelectScreenEvent(ScreenType.RealTimeSix);
                    }
                    else
                    {
                        await SelectScreenEvent(ScreenType.RealTimeFour);

                    }
                }
            }

        }

        /// <summary>
        /// 私密保护激活时
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Privacy states step as follows: a page that was hidden (Pause) comes back as
            // Resume, and a first or any other activation becomes Start. Nothing changes when
            // protection is off.
            if (Setting.SettingConfig.EnablePrivacyProtection)
            {
                if (PredictStatus == PredictStatus.Pause)
                {
                    PredictStatus = PredictStatus.Resume;
                }
                else
                {
                    PredictStatus = PredictStatus.Start;
                }
            }

            return base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// 私密保护失效时
        /// </summary>
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (Setting.SettingConfig.EnablePrivacyProtection)
            {
                // The Pause assignment is run on the UI thread because PredictStatus raises a
                // property change that bound controls observe.
                Execute.OnUIThread(() =>

                {

                    PredictStatus = PredictStatus.Pause;

                });
            }

            return base.OnDeactivateAsync(close, cancellationToken);
        }
        #region 已选中设备操作
        /// <summary>
        /// 选中多个视频设备、预录设备
        /// </summary>
        private async Task SelectMultDeviceCallbackEvent(List<DeviceModel> obj, ShortcutModel shortItem = null, BaseVideoViewModel baseVideo = null, VideoType video = VideoType.Real)
        {
            // The layout is chosen first: more than four devices gives a six-pane screen and
            // otherwise four, each in the live or replay form set by video, so 5 devices with
            // BackPlay gives ReplaySix. Only when the list is null does a shortcut's own type
            // decide: _4SplitScreen gives RealTimeFour and anything else RealTimeSix.
            if (obj != null)
            {
                if (obj.Count() > 4)
                {
                    if (video==VideoType.Real)
                    {
                        await SelectScreenEvent(ScreenType.RealTimeSix);

                    }
                    else
                    {
                        await SelectScreenEvent(ScreenType.ReplaySix);
                    }
                }

                else
                {
                    if (video == VideoType.Real)
                    {
                        await SelectScreenEvent(ScreenType.RealTimeFour);

                    }
                    else
                    {
                        await SelectScreenEvent(ScreenType.ReplayFour);
                    }
                }
            }


            else if (shortItem != null)
            {
                if (shortItem.ScreenType == global::RenbeNor.Domain.ScreenType._4SplitScreen)
                {
                    await SelectScreenEvent(ScreenType.RealTimeFour);
                }
                else
                {
                    await SelectScreenEvent(ScreenType.RealTimeSix);
                }

            }

            // All playing panes are closed only when something was chosen, so each pane is stopped
            // before a new stream is assigned. A video type other than Real or BackPlay closes
            // panes without starting anything.
            if (obj != null || shortItem != null)
            {
                await CloseAllVideo();

                if (video == VideoType.Real)
                {
                    await PlayMuitRealDevice(obj, shortItem);
                }
                else if (video == VideoType.BackPlay)
                {
                    await PlayMuitBackDevice(obj, shortItem);
                }
            }


            #region 激活保持的视频窗口
            // Every item is activated in turn and then the first one again, so the first pane ends
            // as the active item and sets the bottom menu's video type.
            var screen = this.Items.FirstOrDefault();
            foreach (var item in this.Items)
            {
               await ActivateItemAsync(item);
            }

            await ActivateItemAsync(screen);
            #endregion

            await CameraButtomMenu.SetCurVideoTypeMenu(screen as BaseVideoViewModel);

            // SaveLocalSceneMsg is published only for live selections.
            if (video == VideoType.Real)
            {
                await eventAggregator.PublishOnUIThreadAsync(new SaveLocalSceneMsg());

            }
        }

        /// <summary>
        /// Collects one close task for each pane whose GetPlayStatus is true; compare panes leave
        /// compare mode through ExitCompareEvent instead of Close. With nothing playing, it returns
        /// at once.
        /// </summary>
        private async Task CloseAllVideo()
        {
            #region 是否有视频，若存在，则关闭
            var playVideos = VideoModels.OfType<BaseVideoViewModel>().Where(f => f.GetPlayStatus());

            var closeAllTask = new List<Task>();


            foreach (var item in playVideos)
            {
                if (item is CompareVideoViewModel compareVideoViewModel)
                {
                    closeAllTask.Add(compareVideoViewModel.ExitCompareEvent());
                }
                else
                {
                    closeAllTask.Add(item.Close(true));
                }

            }

            if (closeAllTask.Count > 0)
            {
                // Task.WaitAll blocks a thread-pool thread rather than the caller until every
                // close finishes; a failed task surfaces as an AggregateException from the awaited
                // wrapper.
                await Task.Factory.StartNew(() => { Task.WaitAll(closeAllTask.ToArray()); });
            }
            #endregion
        }
        /// <summary>
        /// 播放多个回看视频
        /// </summary>
        private async Task<bool> PlayMuitBackDevice(List<DeviceModel> deviceList, ShortcutModel selected = null)
        {
            // Device i goes to the i-th BackVideoViewModel in item order, so list positions map
            // straight to replay panes.
            var videoItems = Items.OfType<BackVideoViewModel>().ToList();

            var backTask = new List<Task>();
            if (deviceList != null)
            {
                for (int i = 0, length = deviceList.Count(); i < length; i++)
                {
                    var videoViewModel = videoItems[i];
                    var deviceModel = deviceList[i];
                    if (deviceModel.BackDevice != null)
                    {
                        // The replay window runs from three minutes before now to 23:59:59 today,
                        // so at 10:00 it covers 09:57 to 23:59:59. The pane's deviceModel is set
                        // even when the device has no BackDevice and nothing plays.
                        DateTime dateNow = DateTime.Now;
                        backTask.Add(videoViewModel.BackPlay(deviceModel.BackDevice, (DateTime?)dateNow.AddMinutes(-3), new DateTime?(new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, 23, 59, 59))));
                    }
                    videoViewModel.deviceModel = deviceModel;
                }
            }

            // Shortcut entries are placed by list position, not by Number, and an entry with a
            // null Device leaves its pane untouched.
            if (selected != null)
            {
                for (int i = 0, length = selected.Items.Count; i < length; i++)
                {
                    var videoViewModel = videoItems[i];

                    var item = selected.Items[i];
                    if (item.Device != null)
                    {
                        if (item.Device.BackDevice != null)
                        {
                            DateTime dateNow = DateTime.Now;
                            backTask.Add(videoViewModel.BackPlay(item.Device.BackDevice, (DateTime?)dateNow.AddMinutes(-3), new DateTime?(new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, 23, 59, 59))));
                        }

                        videoViewModel.deviceModel = item.Device;
                    }
                }
            }

            if (backTask.Count > 0)
            {
                await Task.Factory.StartNew(() => { Task.WaitAll(backTask.ToArray()); });
            }

            return true;
        }

        /// <summary>
        /// 播放多个实时视频
        /// </summary>
        private async Task PlayMuitRealDevice(List<DeviceModel> deviceList, ShortcutModel selected = null, VideoType video = VideoType.Real)
        {
            // Live panes are the RealPreViewModel items; devices from the list are placed by
            // position, and RealPlay is called with false for each.
            var videoItems = Items.OfType<RealPreViewModel>().ToList();

            var realTask = new List<Task>();
            if (deviceList != null)
            {
                for (int i = 0, length = deviceList.Count(); i < length; i++)
                {
                    RealPreViewModel videoViewModel = videoItems[i];
                    DeviceModel deviceModel = deviceList[i];
                    realTask.Add(videoViewModel.RealPlay(deviceModel, false));
                }
            }

            if (selected != null)
            {
                for (int i = 0, length = selected.Items.Count; i < length; i++)
                {
                    var item = selected.Items[i];

                    #region 判断CH通道是否存在

                    // Shortcut entries use Number as the pane index, and entries whose Number is
                    // null or negative are skipped; for example, Number 2 plays in the third live
                    // pane.
                    if (item.Number is >= 0)
                    {
                        var videoViewModel = videoItems[item.Number.Value];

                        if (item.Device != null)
                        {
                            realTask.Add(videoViewModel.RealPlay(item.Device, false));
                        }

                    }
                    #endregion
                }
            }
            if (realTask.Count > 0)
            {
                await Task.Factory.StartNew(() => { Task.WaitAll(realTask.ToArray()); });
            }


            // The header label follows the total item count: more than four items gets the
            // six-pane text and otherwise the four-pane text.
            if (Items.Count > 4)
            {
                CameraHeaderMenu.CurScreen = "六分屏";
            }
            else
            {
                CameraHeaderMenu.CurScreen = "四分屏";
            }
        }
        #endregion

        #region 菜单事件
        /// <summary>
        /// 选中视频
        /// </summary>
        public override async Task SelectVideoEvent(BaseVideoViewModel videoViewModel)
        {
            // A null selection is ignored.
            if (videoViewModel == null)
                return;

            if (_isOpen) return;

            _isOpen = true;

            // The base change is awaited before the header's screen-type text is updated from the
            // chosen pane's VideoType; the pane's hash code and CheckedMenus are then logged.
            await SelectVideoChangeEvent(videoViewModel);




            await CameraHeaderMenu.SetScreenTypeDesc(videoViewModel.VideoType);

            ConsoleManager.WriteInfo($"SelectVideoEvent:{videoViewModel.GetHashCode()}=====" + (videoViewModel.CheckedMenus.ToString()));
            _isOpen = false;
        }

        public void ContentSizeChanged(BaseVideoViewModel vm)
        {
            // A content size change clears the pane's maximised flag.
            vm.IsMax = false;
        }
        #endregion

        /// <summary>
        /// 主窗口显示时恢复本地场景
        /// </summary>
        public async Task HandleAsync(MainWindowVisibilityMsg message, CancellationToken cancellationToken)
        {
            // Only a show message triggers a restore; hiding does nothing.
            if (message.IsVisibility)
            {
                var localContent = FileHelper.ReadFile(ConfigPath.LocalScenePath);

                if (!string.IsNullOrEmpty(localContent))
                {
                    // The file holds a JSON tuple of user id and ShortcutModel. The scene is
                    // replayed only when the id equals the current user's and a scene is present,
                    // by publishing a live SignalShortcutMsg with no device list.
                    var localScene = JsonConvert.DeserializeObject<Tuple<string, ShortcutModel>>(localContent);
                    if (localScene != null)
                    {
                        if (localScene.Item1 == _user.UserId && localScene.Item2 != null)
                        {
                            await eventAggregator.PublishOnUIThreadAsync(
                                new SignalShortcutMsg(null, localScene.Item2, null, VideoType.Real));
                        }

                    }
                }
            }

        }

        /// <summary>
        /// 订阅场景列表
        /// </summary>
        public async Task HandleAsync(SignalShortcutMsg message, CancellationToken cancellationToken)
        {
             // The message's devices, shortcut, pane and video type are passed unchanged to the
             // shared selection path.
             await SelectMultDeviceCallbackEvent(message.Devices, message.ShortItem, message.BaseVideo,message.Video);
        }
    }
}

/*
 * Drives the bottom toolbar of a video view as a Caliburn.Micro screen, acting on a single
 * selected video view model held in VideoModel. The selection changes when a MenuCheckedEventBus
 * message arrives for a video of the same ModeType; SetCurVideoTypeMenu then copies that video's
 * menu, zoom and signal state into the toolbar's bindable flags. Most click handlers share the
 * CanClick flag: they return while it is false, clear it while their awaited work runs, and
 * restore it in finally, so overlapping clicks are dropped. Each action works on VideoModel
 * directly, opens a dialog through IWindowManager, or forwards to the public menuEventCallback
 * field, which this class never assigns. User feedback goes out as ToastMsg messages on the event
 * aggregator, and the two call windows held in VoiceCallViewModel and voiceMRViewModel are torn
 * down by CloseOpendWindow and TryCloseMrAsync.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain;
using Infrastructure;
using Newtonsoft.Json;
using Serilog;
using static CybeLix.RenbeNor.Setting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TIM;
using CybeLix.CustomCtlLibrary.Controls;
using CybeLix.RenbeNor.EventBus;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Handles two event-bus messages: a menu-checked message that can switch the selected video,
    /// and a no-signal message that updates HasVideoSignal, but only for the video that is
    /// currently selected.
    /// </summary>
    public class CameraButtomViewModel : Screen,
        IHandle<MenuCheckedEventBus>,
        IHandle<NoSignalStateChangeEventBus>
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        private readonly CacheAccessor _cacheAccessor;
        private readonly ILifetimeScope lifetimeScope;
        private readonly ICatheterRepository _catheterRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IETouchRepository _eTouchRepository;
        /// <summary>
        /// Builds the instant-message payload that PrepareVoiceCallAsync sends when a voice call
        /// starts.
        /// </summary>
        private readonly TimMessageWorkerThread _timMessageWorkerThread;
        /// <summary>
        /// Supplies the mobile number used to query E-Touch devices and the user id that a saved
        /// local scene must match before it is restored.
        /// </summary>
        private readonly User _user;

        public CameraButtomViewModel(IEventAggregator aggregator, ILifetimeScope lifetimeScope, SelectScreenNumViewModel selectScreenNumViewModel, SelectDateViewModel selectDateViewModel, SignalViewModel signalViewModel, IWindowManager windowManager, TimMessageWorkerThread timMessageWorkerThread, ICatheterRepository catheterRepository, VoiceCallViewModel voiceCallViewModel, IDeviceRepository deviceRepository, User user, CacheAccessor cacheAccessor, IETouchRepository eTouchRepository)
        {
            eventAggregator = aggregator;
            // Registers this instance for both IHandle messages, with their handlers run on the UI
            // thread.
            eventAggregator.SubscribeOnUIThread(this);
            selectScreenNumModel = selectScreenNumViewModel;
            this.windowManager = windowManager;
            this.lifetimeScope = lifetimeScope;
            DateViewModel = selectDateViewModel;
            this.SignalViewModel = signalViewModel;
            _timMessageWorkerThread = timMessageWorkerThread;
            _catheterRepository = catheterRepository;
            this.VoiceCallViewModel = voiceCallViewModel;
            _deviceRepository = deviceRepository;
            // CurVoiceCallStatus is updated only through this callback, and CloseOpendWindow and
            // TryCloseMrAsync read it to decide whether a call must be hung up first.
            this.VoiceCallViewModel.VoiceCallStatusChangedCalback = new Action<VoiceCallStatus>(OnVoiceCallStatusChanged);
            _user = user;
            _cacheAccessor = cacheAccessor;
            _eTouchRepository = eTouchRepository;
        }

        /// <summary>
        /// Shared busy flag for the toolbar commands. A handler that finds it false returns at
        /// once, so a click made while another awaited action is still running is dropped, not
        /// queued. The setter raises PropertyChanged only when the value really changes.
        /// </summary>
        public bool CanClick { get => canClick; set
            {
                if (canClick == value)
                    return;
                canClick = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanClick)));
            }
        }
        /// <summary>
        /// Starts as true so that the first click is accepted.
        /// </summary>
        private bool canClick = true;

        /// <summary>
        /// 当前设备是否有视频信号（影响按钮是否可用）
        /// </summary>
        public bool HasVideoSignal
        {
            // Set from VideoModel.IsNoSignalVisible on selection and from
            // NoSignalStateChangeEventBus. VideoCompareEvent and AddCompareImageFileEvent refuse
            // to run while it is false.
            get => hasVideoSignal;
            set
            {
                if (hasVideoSignal == value)
                    return;
                hasVideoSignal = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasVideoSignal)));
            }
        }
        /// <summary>
        /// Defaults to true, so features stay usable until a signal loss has been reported.
        /// </summary>
        private bool hasVideoSignal = true;


        bool _recordChecked;
        /// <summary>
        /// Holds the state of the record toggle. RecoredMenuEvent reads it as the state the user
        /// asked for, and the recorder's stop callback clears it.
        /// </summary>
        public bool RecordChecked
        {
            get => _recordChecked;
            set
            {
                if (_recordChecked == value)
                    return;
                _recordChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RecordChecked)));
            }
        }

        bool _videoCompareIsChecked;
        /// <summary>
        /// OpenCloseBackEvent reads this to block playback while a video comparison is running.
        /// Nothing in this class sets it.
        /// </summary>
        public bool VideoCompareIsChecked
        {
            get => _videoCompareIsChecked;
            set
            {
                if (_videoCompareIsChecked == value)
                    return;
                _videoCompareIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoCompareIsChecked)));
            }

        }

        /// <summary>
        /// Timers and callbacks of the comparison started by VideoCompareEvent. It is null when no
        /// comparison has been started, and OpenCloseEvent stops its timers when it belongs to the
        /// selected video.
        /// </summary>
        VideoCompareData videoCompareData;

        /// <summary>
        /// Defaults to QualityControl. The mode filters incoming menu messages and selects the
        /// behaviour of screen selection, the signal list, E-Touch device filtering and scene
        /// restore.
        /// </summary>
        ModeType _modeType = ModeType.QualityControl;

        public ModeType ModeType
        {
            get => _modeType;
            set
            {
                if (_modeType == value)
                    return;
                _modeType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ModeType)));
            }
        }

        /// <summary>
        /// Visible only when Resource.AppKey equals this exact literal; for any other key,
        /// including null, the element is collapsed.
        /// </summary>
        public Visibility Auth => Resource.AppKey == "RenbeNor_Elsatro" ? Visibility.Visible : Visibility.Collapsed;

        bool _realIsChecked;

        /// <summary>
        /// Reflects the last result of OpenCloseEvent: status 1 copies ResultBool into it, and
        /// status 0 clears it.
        /// </summary>
        public bool RealIsChecked
        {
            get => _realIsChecked;
            set
            {
                if (_realIsChecked == value)
                    return;
                _realIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RealIsChecked)));
            }
        }

        /// <summary>
        /// Public callback into the owning screen. Some handlers check it for null first, but
        /// ShowSelectScreenWinEvent, ShowSignalListEvent, ShowRemoteControlView,
        /// OpenRebroadcastAsync and SaveToShortcutAsync use it directly, so it must be set before
        /// they run.
        /// </summary>
        public IMenuEventCallback menuEventCallback;

        VoiceCallViewModel _voiceCallViewModel;
        public VoiceCallViewModel VoiceCallViewModel
        {
            get => _voiceCallViewModel;
            set
            {
                if (Equals(_voiceCallViewModel, value))
                    return;
                _voiceCallViewModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VoiceCallViewModel)));
            }
        }

        MenuButtonType checkedButtons;
        /// <summary>
        /// Copied from the selected video's CheckedMenus in SetCurVideoTypeMenu, after a reset to
        /// None whenever the selected video changes.
        /// </summary>
        public MenuButtonType CheckedButtons
        {
            get => checkedButtons;
            set
            {
                if (checkedButtons == value)
                    return;
                checkedButtons = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CheckedButtons)));
            }
        }

        BaseVideoViewModel _videoModel;
        /// <summary>
        /// The selected video. Nearly every command reads it, and many of them dereference it
        /// without a null check.
        /// </summary>
        public BaseVideoViewModel VideoModel
        {
            get => _videoModel;
            set
            {
                if (Equals(_videoModel, value))
                    return;
                _videoModel = value;
                // Show is computed from VideoModel, so its change has to be announced here as
                // well.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Show)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoModel)));
            }
        }

        VideoType oldVideoType;
        /// <summary>
        /// 上一个视频类型
        /// </summary>
        public VideoType OldVideoType
        {
            get => oldVideoType;
            private set
            {
                if (oldVideoType == value)
                    return;
                oldVideoType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OldVideoType)));
            }
        }

        /// <summary>
        /// Falls back to VideoType.Real while no video is selected.
        /// </summary>
        public VideoType Show => VideoModel?.VideoType ?? VideoType.Real;

        SelectScreenNumViewModel _selectScreenNumModel;
        /// <summary>
        /// Screen-count dialog that ShowSelectScreenWinEvent configures and shows modally on each
        /// use.
        /// </summary>
        public SelectScreenNumViewModel selectScreenNumModel
        {
            get => _selectScreenNumModel;
            set
            {
                if (Equals(_selectScreenNumModel, value))
                    return;
                _selectScreenNumModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(selectScreenNumModel)));
            }
        }

        SelectDateViewModel _dateViewModel;
        /// <summary>
        /// Date-picker dialog. Its SelectDateDelegate is attached only while ShowSelectDateEvent
        /// has it open.
        /// </summary>
        public SelectDateViewModel DateViewModel
        {
            get => _dateViewModel;
            set
            {
                if (Equals(_dateViewModel, value))
                    return;
                _dateViewModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DateViewModel)));
            }
        }

        SignalViewModel _signalViewModel;
        /// <summary>
        /// Shared signal-list dialog, reconfigured by ShowSignalListEvent before each showing.
        /// </summary>
        public SignalViewModel SignalViewModel
        {
            get => _signalViewModel;
            set
            {
                if (Equals(_signalViewModel, value))
                    return;
                _signalViewModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SignalViewModel)));
            }
        }

        CameraHeaderViewModel _cameraHeader;
        public CameraHeaderViewModel CameraHeader
        {
            get => _cameraHeader;
            set
            {
                if (Equals(_cameraHeader, value))
                    return;
                _cameraHeader = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CameraHeader)));
            }
        }

        /// <summary>
        /// 结束由视频功能菜单打开的窗口
        /// </summary>
        /// <returns></returns>
        public async Task CloseOpendWindow()
        {
            // Hangs up the voice call only when its status is not Free, then closes the two-way
            // video window if one is open.
            if (CurVoiceCallStatus != VoiceCallStatus.Free)
                await VoiceCallViewModel.HangupVoiceCallAsync();
            if (voiceMRViewModel != null)
                await voiceMRViewModel.TryCloseAsync();
            // Clearing the reference makes later calls skip the window, because the close has
            // already been done.
            voiceMRViewModel = null;
        }

        /// <summary>
        /// Makes the given video the selected one. The previous video loses its highlight flags and
        /// the new one gains them, and the new video's menu set, zoom and signal state are copied
        /// into the toolbar. A null argument leaves everything unchanged.
        /// </summary>
        internal async Task SetCurVideoTypeMenu(BaseVideoViewModel selectVideoViewModel)
        {
            if (selectVideoViewModel != null)
            {
                // The reset to None on a real switch makes bindings refresh even when both videos
                // share the same menu set. For example, if the old and new videos both have the
                // same CheckedMenus, the setter below would otherwise see no change and raise
                // nothing.
                if (VideoModel != selectVideoViewModel)
                {
                    ConsoleManager.WriteInfo($"SetCurVideoTypeMenu:VideoModel改变");
                    CheckedButtons = MenuButtonType.None;
                }
                // Both flags are cleared on the outgoing video, so that only the selected video
                // shows the border and the selected state.
                if (VideoModel != null) VideoModel.IsVideoReadBorder = VideoModel.BackVideoSelected = false;
                VideoModel = selectVideoViewModel;
                VideoModel.IsVideoReadBorder = VideoModel.BackVideoSelected = true;
                CheckedButtons = selectVideoViewModel.CheckedMenus;
                // ZoomIsChecked mirrors the zoom state of the newly selected video.
                if (VideoModel.IsZoom)
                    ZoomIsChecked = true;
                else
                    ZoomIsChecked = false;
                // The setter stays silent when the value does not change, so the explicit
                // notification that follows forces bindings to refresh even then.
                HasVideoSignal = !VideoModel.IsNoSignalVisible;
                NotifyOfPropertyChange(nameof(HasVideoSignal));
                ConsoleManager.WriteInfo($"SetCurVideoTypeMenu: HasVideoSignal={HasVideoSignal}, IsNoSignalVisible={VideoModel.IsNoSignalVisible}");
            }
            await Task.CompletedTask;
        }

        bool _timeBarChecked;
        public bool TimeBarChecked
        {
            get => _timeBarChecked;
            set
            {
                if (_timeBarChecked == value)
                    return;
                _timeBarChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TimeBarChecked)));
            }
        }

        /// <summary>
        /// Reads TimeBarChecked as the requested state: true enters the time bar through the
        /// callback, and false exits it. With no callback set, only the flag changes.
        /// </summary>
        public async Task OpenTimeBarEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (TimeBarChecked)
                {
                    if (menuEventCallback != null)
                        await menuEventCallback.TimeBarEvent();
                }
                else
                {
                    if (menuEventCallback != null)
                        await menuEventCallback.ExitTimeBarEvent();
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 开关视频
        /// </summary>
        /// <returns></returns>
        [PortraitTrack(EventId = PortaitActionEnum.OpenCloseVedio)]
        public async Task OpenCloseEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                // Comparison timers are stopped only when the comparison was started on the video
                // being toggled, so a comparison on another video keeps running.
                if (videoCompareData != null && videoCompareData.BaseVideoViewModel == VideoModel)
                    videoCompareData?.StopVideoCompareTimers();
                if (VideoModel == null)
                    return;

                // If the video is playing and the open two-way window is bound to this same video,
                // that window is closed before the stream is toggled.
                if (VideoModel.GetPlayStatus() && voiceMRViewModel != null && voiceMRViewModel.videoModel == VideoModel)
                {
                    await voiceMRViewModel.TryCloseAsync();
                    voiceMRViewModel = null;
                }
                // The result's status field chooses the branch below. Status 1 copies ResultBool
                // into RealIsChecked, status 0 clears it and asks the callback to move to the next
                // camera, and any other status leaves RealIsChecked unchanged.
                var Type = await VideoModel.OpenCloseEvent();

                if (Type.status == 1 && !Type.ResultBool)
                    RealIsChecked = false;
                if (Type.status == 1 && Type.ResultBool)
                    RealIsChecked = true;

                if (Type.status == 0)
                {
                    RealIsChecked = false;
                    if (menuEventCallback != null)
                        menuEventCallback.AutoChangeNextCameraEvent();
                }
            }
            finally
            {
                CanClick = true;
            }
        }



        bool _backIsChecked;
        /// <summary>
        /// State of the playback toggle, which OpenCloseBackEvent reads as the requested state.
        /// </summary>
        public bool BackIsChecked
        {
            get => _backIsChecked;
            set
            {
                if (_backIsChecked == value)
                    return;
                _backIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackIsChecked)));
            }
        }

        /// <summary>
        /// 退出回放
        /// </summary>
        public async void ExitPlayBackEvent()
        {
            if (menuEventCallback != null)
                await menuEventCallback.ExitPlayBackEvent();
        }

        /// <summary>
        /// 打开关闭回放界面
        /// </summary>
        public async Task OpenCloseBackEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (BackIsChecked)
                {
                    if (VideoCompareIsChecked)
                    {
                        // The toggle is reverted before the toast, so the button does not stay
                        // checked after the refusal.
                        BackIsChecked = false;
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先结束视频对比"));
                        return;
                    }
                    if (menuEventCallback != null)
                    {
                        var result = await menuEventCallback.PlayBackEvent();
                        if (!result)
                        {
                            BackIsChecked = false;
                            return;
                        }
                    }
                }
                else
                {
                    // Unchecking the toggle leaves playback through the callback without waiting
                    // for it to finish.
                    ExitPlayBackEvent();
                }
            }
            finally
            {
                CanClick = true;
            }
        }


        bool _compareIsChecked;
        public bool CompareIsChecked
        {
            get => _compareIsChecked;
            set
            {
                if (_compareIsChecked == value)
                    return;
                _compareIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompareIsChecked)));
            }

        }

        /// <summary>
        /// 退出其他视频显示
        /// </summary>
        public async void ExitCompareEvent()
        {
            if (menuEventCallback != null)
                await menuEventCallback.ExitCompareScreenEvent(OldVideoType);
        }

        /// <summary>
        /// 打开或关闭其他视频显示
        /// </summary>
        public async Task OpenCloseCompareEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (this.menuEventCallback != null)
                {
                    OldVideoType = VideoModel.VideoType;
                    await this.menuEventCallback?.CompareScreenEvent(OldVideoType);
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 显示选择屏幕窗口
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ShowMultiScreen)]
        public async void ShowSelectScreenWinEvent(ToggleButton toggleButton)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                selectScreenNumModel.IsShowOneScreenButton = this.ModeType == ModeType.QualityControl;
                // Building this delegate dereferences menuEventCallback, so it throws if the
                // callback has not been set.
                selectScreenNumModel.SelectScreenAction = new Func<ScreenType, Task>(menuEventCallback.SelectScreenEvent);
                await windowManager.ShowDialogAsync(selectScreenNumModel);
            }
            finally
            {
                CanClick = true;
            }
        }



        /// <summary>
        /// 视频对比窗口
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ShowVideoCompare)]
        public async void VideoCompareEvent(ToggleButton toggleButton)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                // Either the cached flag or the video's own no-signal indicator is enough to block
                // the feature.
                if (!HasVideoSignal || (VideoModel?.IsNoSignalVisible ?? false))
                {
                    toggleButton.IsChecked = false;
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无数据无法开启此功能"));
                    return;
                }
                if (VideoModel.GetPlayStatus())
                {
                    if (toggleButton.IsChecked ?? false)
                    {
                        // The timestamp pattern gives 16 digits, down to hundredths of a second,
                        // so two starts within the same hundredth of a second would produce the
                        // same path.
                        var path = Path.Combine(ConfigPath.ComparedPath, DateTime.Now.ToString("yyyyMMddHHmmssff") + ".mp4");
                        // The comparison object receives callbacks to register the finished file
                        // as a Video, to update the toggle's content, checked state and enabled
                        // state, to stop recording, and to show an end toast. The lambdas read the
                        // VideoModel property when they run, not the video that was selected at
                        // creation.
                        videoCompareData = new VideoCompareData(
                         VideoModel,
                         path,
                         new Action<string>(path =>
                         {
                             menuEventCallback?.AddCompareFileEvent(path, FileType.Video, VideoModel);
                         }),
                         new Action<string>(content =>
                         {
                             toggleButton.Content = content;
                         }),
                             new Action<bool>(isChecked =>
                             {
                                 toggleButton.IsChecked = isChecked;
                             }),
                             new Action<bool>(enable =>
                             {
                                 toggleButton.IsEnabled = enable;
                             }),
                             new Func<Task>(() => VideoModel.StopVideoCompareEvent()),
                             new Action(() => { eventAggregator.PublishOnUIThreadAsync(new ToastMsg("视频对比结束")); })
                         );
                        // Timers start only after recording has actually begun. On failure the
                        // comparison object is dropped and the toggle is reverted.
                        if ((await VideoModel.VideoCompareEvent(path)).Success)
                        {
                            videoCompareData.StartVideoCompareTimers();
                            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("视频对比开启"));
                        }
                        else
                        {
                            videoCompareData = null;
                            toggleButton.IsChecked = false;
                            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("视频对比失败"));
                        }
                    }
                    else
                    {
                        // Unchecking stops the timers with the flag set to true and then forgets
                        // the comparison.
                        videoCompareData?.StopVideoCompareTimers(true);
                        videoCompareData = null;
                    }
                }
                else
                {
                    toggleButton.IsChecked = false;
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                }
            }
            finally
            {
                CanClick = true;
            }

        }
        /// <summary>
        /// 显示选择日期
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ShowDatePicker)]
        public async Task ShowSelectDateEvent(ToggleButton toggleButton)
        {
            DateViewModel.SelectDateDelegate = new Action<DateTime>(SetDate);
            await windowManager.ShowDialogAsync(DateViewModel);
            DateViewModel.SelectDateDelegate = null;
            toggleButton.IsChecked = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// 显示患者信号列表
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ShowPatientsList)]
        public async Task ShowSignalListEvent(ToggleButton toggleButton)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                SignalViewModel.SelectDeviceAction = menuEventCallback.SelectPlayDevice;
                SignalViewModel.IsBackPlay = true;
                SignalViewModel.IsMult = false;
                SignalViewModel.ModeType = ModeType;
                if (ModeType == ModeType.Consultation)
                {
                    await SignalViewModel.CreateDeviceTreeList(ConferenceUtils.BackDeviceList);
                }

                // The wait message is published before the modal call, because ShowDialogAsync
                // does not return until the dialog closes.
                await eventAggregator.PublishOnUIThreadAsync(new ShowProcessWaitMsg("加载信号列表..."));
                await this.windowManager.ShowDialogAsync(SignalViewModel);
                // The action is detached after the dialog closes, so a later use of the shared
                // dialog cannot call back into a stale selection.
                SignalViewModel.SelectDeviceAction = null;
                toggleButton.IsChecked = false;
            }
            finally
            {
                CanClick = true;
            }
        }


        /// <summary>
        /// 播放正常
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.PlayNormal)]
        public async Task PlayNormal(RadioButton radioButton)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel is BackVideoViewModel backVideoViewModel)
                {
                    await backVideoViewModel.PlayNormal();
                    radioButton.IsChecked = false;
                }
            }
            finally
            {
                CanClick = true;
            }

        }

        /// <summary>
        /// 播放快放
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.PlayFast)]
        public async Task PlayFast()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel is BackVideoViewModel backVideoViewModel)
                    await backVideoViewModel.PlayFast();
            }
            finally
            {
                CanClick = true;
            }

        }

        /// <summary>
        /// 播放慢放
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.PlaySlow)]
        public async Task PlaySlow()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel is BackVideoViewModel backVideoViewModel)
                    await backVideoViewModel.PlaySlow();
            }
            finally
            {
                CanClick = true;
            }

        }

        /// <summary>
        /// 播放暂停
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.PlayPause)]
        public async Task PlayPause(CancelableRadioButton button)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel is BackVideoViewModel backVideoViewModel)
                    await backVideoViewModel.PlayPause(button.FinalChecked ?? false);
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 云台控制窗口
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.CloudControl)]
        public async void CloudControlEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel.IsCamera)
                {
                    if (VideoModel.GetPlayStatus())
                    {
                        var cloudControlView = lifetimeScope.Resolve<CloudControlViewModel>();

                        cloudControlView.BaseVideoViewModel = VideoModel;
                        await this.windowManager.ShowDialogAsync(cloudControlView);
                    }
                    else
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                    }
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("该信号不支持云台"));
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// While this is true, VideoZoomEvent forces zoom off.
        /// </summary>
        bool _screenMarkIsChecked;
        public bool ScreenMarkIsChecked
        {
            get => _screenMarkIsChecked;
            set
            {
                if (_screenMarkIsChecked == value)
                    return;
                _screenMarkIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScreenMarkIsChecked)));
            }
        }

        /// <summary>
        /// 显示屏幕格子
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ShowScreenMarker)]
        public void ShowScreenMarkEvent(ToggleButton toggleButton)
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                this.menuEventCallback?.ShowScreenMarkEvent(
                    new System.Action(() =>
                    {
                        toggleButton.IsChecked = false;
                    }));
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// Does the same teardown as CloseOpendWindow, but as async void, so callers cannot wait
        /// for the window to close.
        /// </summary>
        public async void TryCloseMrAsync()
        {
            if (CurVoiceCallStatus != VoiceCallStatus.Free)
                await VoiceCallViewModel.HangupVoiceCallAsync();
            if (voiceMRViewModel != null)
            {
                await voiceMRViewModel.TryCloseAsync();
                voiceMRViewModel = null;
            }
        }


        bool _voiceIsChecked;
        /// <summary>
        /// State of the two-way video toggle. OpenVoiceEvent reads it as the request, and failures,
        /// a kick-out and a missed online check all clear it.
        /// </summary>
        public bool VoiceIsChecked
        {
            get => _voiceIsChecked;
            set
            {
                if (_voiceIsChecked == value)
                    return;
                _voiceIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VoiceIsChecked)));
            }
        }

        /// <summary>
        /// Time of the last OpenVoiceEvent completion or throttled click, used to debounce the
        /// voice toggle.
        /// </summary>
        DateTime now = DateTime.Now;

        /// <summary>
        /// 双向视频
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.OpenVoice)]
        public async Task OpenVoiceEvent()
        {
            var time = DateTime.Now;
            var t = time.Subtract(now);
            // Only turning the toggle on is throttled. For example, if the previous call finished
            // at 10.0 s, a checking click at 10.6 s is rejected and restarts the clock, while a
            // click at 11.2 s passes.
            if (t.TotalSeconds < 1 && VoiceIsChecked)
            {
                VoiceIsChecked = false;
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("您点击的太快了"));
                now = DateTime.Now;
                return;
            }
            // Without a selected device the toggle is cleared without any toast.
            if (VideoModel == null || VideoModel.deviceModel == null)
            {
                VoiceIsChecked = false;
                return;
            }

            var deviceModel = VideoModel.deviceModel;
            if (!deviceModel.Permission.HasFlag(PermissionType.Speak))
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无权限"));
                return;
            }
            try
            {
                if (!VideoModel.GetPlayStatus())
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                    VoiceIsChecked = false;
                    return;
                }
                // 检查设备是否配置了语音通话通道
                if (deviceModel.VoiceChannelType == VoicChannelType.Dahua)
                {
                    if (deviceModel.VoiceChannel == null)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置语音通道"));
                        VoiceIsChecked = false;
                        return;
                    }
                }
                else if (deviceModel.VoiceChannelType == VoicChannelType.Trtc)
                {
                    if (deviceModel.TrtcChannel == null)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置TRTC语音通道"));
                        VoiceIsChecked = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(deviceModel.TrtcChannel.RoomId))
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置房间号"));
                        VoiceIsChecked = false;
                        return;
                    }
                }
                // Before a new window is created, an existing one is deactivated, closed and
                // disposed, in that order, so that at most one is held.
                if (VoiceIsChecked)
                {
                    if (voiceMRViewModel != null)
                    {
                        await voiceMRViewModel.DeactivateAsync(true);
                        await voiceMRViewModel.TryCloseAsync();
                        await voiceMRViewModel.Dispose();
                        voiceMRViewModel = null;
                    }
                    voiceMRViewModel = lifetimeScope.Resolve<VoiceMRViewModel>();
                    // If the session is taken over elsewhere, the toggle is cleared through this
                    // callback.
                    voiceMRViewModel.OnKickOutAction = () => { VoiceIsChecked = false; }; // 设置被踢出后的回调方法
                    if (await voiceMRViewModel.InitDevice(VideoModel))
                    {
                        // The window is shown non-modally, and a tracking report is then published
                        // with the catheter room's id and name as a single intercom request event.
                        await windowManager.ShowWindowAsync(voiceMRViewModel);

                        var catheterRoomModel = new TrackCatheterRoom()
                        {
                            CatheterRoomId = deviceModel.CatheterRoomId,
                            CatheterRoomName = deviceModel.CatheterRoomName
                        };
                        var intercomDeviceModel = new TrackIntercomDevice()
                        {
                            CatheterRoom = catheterRoomModel
                        };
                        var trackIntercomRequestEvent = new TrackIntercomRequestEvent
                        {
                            EventParam = intercomDeviceModel
                        };
                        
                        await eventAggregator.PublishOnUIThreadAsync(new TrackReportMsg(new() { trackIntercomRequestEvent }));
                    }
                    else
                    {
                        VoiceIsChecked = false;
                    }

                    // This runs whether or not initialisation succeeded. After three seconds, a
                    // window that exists but is not online clears the toggle, and the method,
                    // including the update of now, is held for that time.
                    await Task.Delay(3000);
                    if (voiceMRViewModel != null && !voiceMRViewModel.IsOnline)
                        VoiceIsChecked = false;
                }
                else
                {
                    // 双向视频正在使用先关闭
                    await voiceMRViewModel.DeactivateAsync(true);
                    await voiceMRViewModel.TryCloseAsync();
                    await voiceMRViewModel.Dispose();
                    voiceMRViewModel = null;
                    VoiceIsChecked = false;
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the console and clears the toggle. The finally block
                // then restarts the debounce clock.
                Console.WriteLine(e.Message);
                VoiceIsChecked = false;
            }
            finally
            {
                now = DateTime.Now;
            }
        }



        /// <summary>
        /// 添加到对比文件
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.AddComparedFile)]
        public async void AddCompareImageFileEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;

                if (!HasVideoSignal || (VideoModel?.IsNoSignalVisible ?? false))
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无数据无法开启此功能"));
                    return;
                }

                if (VideoModel?.GetPlayStatus() == true)
                {

                    // The file name joins the device name with a 17-digit timestamp down to
                    // milliseconds.
                    var fileName = VideoModel.GetDeviceName() + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpeg";
                    var path = Path.Combine(ConfigPath.ComparedPath, fileName);
                    var result = await VideoModel.GetVideoScreenshot(path, VideoModel.RatioValue);
                    if (result.Success)
                        menuEventCallback?.AddCompareFileEvent(path, FileType.Image, VideoModel);
                    else
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.Message));
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 清晰模式
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ClarityMenu)]
        public async Task ClarityMenuEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel.GetPlayStatus())
                {
                    var result = await VideoModel.Clarity();
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                }
            }
            finally
            {
                CanClick = true;
            }
        }


        /// <summary>
        /// 截图
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ScreenShot)]
        public async void ScreenshotEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (VideoModel?.GetPlayStatus() == true)
                {
                    string photoSaveDir = SettingConfig.photoSaveDir;
                    var fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
                    var tmpFileName = "tmp_" + fileName;
                    
                    var savePath = Path.Combine(
                        string.IsNullOrEmpty(photoSaveDir) ? ConfigPath.ScreenShot : photoSaveDir,
                        fileName);
                    var savePathTmp = Path.Combine(
                        string.IsNullOrEmpty(photoSaveDir) ? ConfigPath.ScreenShot : photoSaveDir,
                        tmpFileName);

                    // With app security on, the capture is written to a file prefixed with tmp_,
                    // watermarked into the final path, and then deleted. The toast reports only
                    // the capture result, not the watermark step.
                    if (RenbeNorImage.EnableAppSecurity)
                    {

                        var screenshotObj = await VideoModel.GetVideoScreenshot(savePathTmp, VideoModel.RatioValue);
                        //添加水印
                        ApplicationSecurityHelper.ImageAddWatermark(savePathTmp, savePath);
                        File.Delete(savePathTmp);
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg((screenshotObj.Success ? "截图已保存" : screenshotObj.Message)));
                    }
                    else
                    {

                        var screenshotObj = await VideoModel.GetVideoScreenshot(savePath, VideoModel.RatioValue);
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg((screenshotObj.Success ? "截图已保存" : screenshotObj.Message)));

                    }
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 上次对比文件
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ComparedPreviousFile)]
        public async void PreviousCompareFileEvent(Button button)
        {
            if (button.IsEnabled)
            {
                button.IsEnabled = false;
                var isSuccess = await VideoModel.PreviousCompareFile();
                button.IsEnabled = true;
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("等待上次操作完成"));
            }
        }

        /// <summary>
        /// 下一个对比文件
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ComparedNextFile)]
        public async void NextCompareFileEvent(Button button)
        {
            if (button.IsEnabled)
            {
                button.IsEnabled = false;
                var isSuccess = await VideoModel.NextCompareFile();
                button.IsEnabled = true;
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("等待上次操作完成"));
            }
        }

        bool _zoomIsChecked;
        /// <summary>
        /// Copied from the selected video's IsZoom on selection, and written back to it by
        /// VideoZoomEvent.
        /// </summary>
        public bool ZoomIsChecked
        {
            get => _zoomIsChecked;
            set
            {
                if (_zoomIsChecked == value)
                    return;
                _zoomIsChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ZoomIsChecked)));
            }
        }

        /// <summary>
        /// 视频放大
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.VideoZoom)]
        public async Task VideoZoomEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                if (ScreenMarkIsChecked)
                {
                    ZoomIsChecked = false;
                }
                else
                {
                    if (VideoModel.GetPlayStatus())
                    {
                        VideoModel.IsZoom = this.ZoomIsChecked;
                    }
                    else
                    {
                        this.ZoomIsChecked = false;
                        VideoModel.IsZoom = false;
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                    }
                }

            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// 显示截图
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.ScreenShotLook)]
        public async void ShowImageMarkEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                await this.menuEventCallback?.ShowImageMarkEvent();
            }
            finally
            {
                CanClick = true;
            }

        }

        /// <summary>
        /// 录制菜单栏
        /// </summary>
        [PortraitTrack(EventId = PortaitActionEnum.RecordMenu)]
        public async Task RecoredMenuEvent()
        {
            if (!CanClick) return;
            try
            {
                CanClick = false;
                try
                {
                    if (RecordChecked)
                    {
                        _recordService = lifetimeScope.Resolve<ScreenRecorderService>();
                        if (!await _recordService.StartAsync("E-Lab", () =>
                         {
                             Execute.OnUIThread(() =>
                             {
                                 RecordChecked = false;
                             });
                         }))
                        {
                            RecordChecked = false;
                        }
                    }
                    else
                    {
                        // This return sits inside the outer try, so the outer finally still
                        // restores CanClick.
                        if (_recordService == null) return;
                        await _recordService.StopAsync();
                        _recordService = null;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "录制失败");
                    RecordChecked = false;
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// The active recorder, which stays null whenever no recording has been started or after it
        /// has been stopped.
        /// </summary>
        ScreenRecorderService _recordService;

        VoiceCallStatus _curVoiceCallStatus;
        public VoiceCallStatus CurVoiceCallStatus
        {
            get => _curVoiceCallStatus;
            set
            {
                if (_curVoiceCallStatus == value)
                    return;
                _curVoiceCallStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurVoiceCallStatus)));
            }
        }
        /// <summary>
        /// Starts a new call only when no call is in progress, and any other status makes the click
        /// do nothing.
        /// </summary>
        public async Task VoiceCallStatusChange()
        {
            if (!CanClick) return;
            CanClick = false;
            try
            {
                if (CurVoiceCallStatus == VoiceCallStatus.Free)
                {
                    await PrepareVoiceCallAsync();
                }
            }
            finally
            {
                CanClick = true;
            }
        }

        /// <summary>
        /// Looks up the catheter room of the selected device and sends a consultation message to
        /// the phone id of the first returned record through the instant-message SDK. On success it
        /// initialises and shows the voice call window. A null response or any other status code
        /// ends the method without a toast.
        /// </summary>
        private async Task PrepareVoiceCallAsync()
        {
            if (VideoModel?.deviceModel == null)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择需要通话的导管室！"));
                return;
            }
            var respond = await this._catheterRepository.GetCatheterListByIds(new List<int>() { VideoModel.deviceModel.CatheterRoomId });

            if (respond?.StatusCode == "000000")
            {
                var device = VideoModel?.deviceModel;

                var id = respond.Data.First().UserPhone;
                var info = _timMessageWorkerThread.CreateConsultaionMsg(new string[] { id });
                // The call id is a random number from 10 to 999, since Next excludes its upper
                // bound, followed by the nine digits of HHmmssfff. For example, 57 at 14:03:09.123
                // gives the id 57140309123.
                var callid = _random.Next(10, 1000).ToString() + DateTime.Now.ToString("HHmmssfff"); ;

                var ret = TImSdkService.GetInstance.TIMMsgSendConsultationMsg(id, info);

                // A non-zero SDK code stops the method before the call window is initialised or
                // shown.
                if (ret.Code != 0)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发送请求失败!"));
                    return;
                }

                this.VoiceCallViewModel.Init(callid, device, info);
                await windowManager.ShowWindowAsync(this.VoiceCallViewModel);
            }
        }

        /// <summary>
        /// A single generator is reused for every call id.
        /// </summary>
        Random _random = new Random();
        /// <summary>
        /// The open two-way video window, or null when none is open.
        /// </summary>
        VoiceMRViewModel voiceMRViewModel;
        private void OnVoiceCallStatusChanged(VoiceCallStatus voiceCallStatus)
        {
            CurVoiceCallStatus = voiceCallStatus;
        }

        /// <summary>
        /// E-Touch
        /// </summary>
        /// <returns></returns>
        public async Task ShowRemoteControlView()
        {
            if (VideoModel.deviceModel != null)
            {
                try
                {
                    // The wait indicator is shown first, and the finally block clears it with an
                    // empty message on every return path.
                    await eventAggregator.PublishOnUIThreadAsync(new ShowProcessWaitMsg("加载中..."));
                    if (!_cacheAccessor.ETouchInited)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("ETouch服务未加载"));
                        return;
                    }
                    var validateResult = await _eTouchRepository.ETouchValidateAsync(VideoModel.deviceModel.DeviceId);
                    // A null response makes the null-conditional comparison true, so a missing
                    // response counts as a failure here.
                    if (validateResult?.StatusCode != "000000" || !validateResult.Data.HasPermission)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无权限"));
                        return;
                    }
                    var allDevices = await _deviceRepository.GetETouchDeviceListAsync(VideoModel.deviceModel.CatheterRoomId, _user.Mobile);
                    if (allDevices?.Count <= 0)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("获取设备列表失败,请稍后再试！"));
                        return;
                    }
                    //clamp设备数据
                    //(根据医生端上报到设备管理自动批量关联功能需求)
                    //添加 帮扶模式 (操作协同) 的过滤
                    var validControlDevices = this.ModeType switch
                    {
                        ModeType.QualityControl => allDevices,
                        ModeType.Consultation => FilterDevicesByCollaborativeMode(allDevices),
                        _ => allDevices
                    };
                    // At least one controllable device is required, but the whole filtered list,
                    // including uncontrollable devices, is handed to the view.
                    if (validControlDevices == null || validControlDevices.Count(d => d.Controlled) <= 0)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("当前导管室无可控设备,请选择其他导管室！"));
                        return;
                    }

                    var view = lifetimeScope.Resolve<NewEtouchViewModel>(new NamedParameter("curDeviceId", VideoModel.deviceModel.DeviceId));
                    view.AllDevices = validControlDevices;
                    //释放E-TouchMR内存
                    //(切换医生端导管室和信号源重新请求数据)
                    await menuEventCallback.ETouchStatusChanged(true);
                    await windowManager.ShowDialogAsync(view);
                    // Runs after the modal dialog closes, to restore the scene that matches the
                    // current mode.
                    await BindDevicesSceneAsync();
                }
                catch (Exception ex)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(ex.Message));
                }
                finally
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ShowProcessWaitMsg(""));
                }
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择设备"));
            }
        }

        /// <summary>
        /// 打开复播
        /// </summary>
        /// <returns></returns>
        public async Task OpenRebroadcastAsync()
        {
            //释放双向视频
            TryCloseMrAsync();
            //释放E-TouchMR内存
            //(切换医生端导管室和信号源重新请求数据)
            await menuEventCallback.ETouchStatusChanged(true);
            var replayWindow = lifetimeScope.Resolve<RebroadcastMainViewModel>();
            await windowManager.ShowDialogAsync(replayWindow);

        }

        /// <summary>
        /// 保存当前操作到快捷动作
        /// </summary>
        /// <returns></returns>
        public async Task SaveToShortcutAsync()
        {
            await menuEventCallback.SaveCurrentToShortcutAsync();
        }

        /// <summary>
        /// 菜单操作
        /// </summary>
        /// <param name="menuCheckedEventBusParams"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(MenuCheckedEventBus menuCheckedEventBusParams, CancellationToken cancellationToken)
        {
            if (menuCheckedEventBusParams.VideoModel.ModeType == ModeType)
            {
                ConsoleManager.WriteInfo($"Handle:===={menuCheckedEventBusParams.VideoModel.ModeType}==={menuCheckedEventBusParams.VideoModel.CheckedMenus}");
                await SetCurVideoTypeMenu(menuCheckedEventBusParams.VideoModel);
            }
        }

        /// <summary>
        /// Handles the NoSignalStateChangeEventBus.
        /// </summary>
        /// <param name="message">The no signal state change event bus message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task.</returns>
        public async Task HandleAsync(NoSignalStateChangeEventBus message, CancellationToken cancellationToken)
        {
            if (VideoModel != null && VideoModel == message.VideoModel)
            {
                HasVideoSignal = message.HasSignal;
                NotifyOfPropertyChange(nameof(HasVideoSignal));
                ConsoleManager.WriteInfo($"Handle NoSignalStateChange: HasSignal={message.HasSignal}, ModeType={message.VideoModel.ModeType}");
            }
            // Yields so that the method always completes asynchronously.
            await Task.Yield();
        }

        /// <summary>
        /// 设置回放时间
        /// </summary>
        async void SetDate(DateTime date)
        {
            await menuEventCallback?.SelectBackPlayDeviceDate(date);
            await DateViewModel.TryCloseAsync();
        }

        /// <summary>
        /// Clears only VoiceIsChecked. The call in OpenCloseEvent goes to the callback's method of
        /// the same name, not to this one.
        /// </summary>
        void AutoChangeNextCameraEvent()
        {
            VoiceIsChecked = false;
        }

        /// <summary>
        /// Clears RecordChecked on the UI thread, like the stop callback given to the recorder in
        /// RecoredMenuEvent.
        /// </summary>
        void StartDownCallBack()
        {
            Execute.OnUIThread(() => { RecordChecked = false; });
        }

        /// <summary>
        /// Keeps the devices whose DeviceId appears in ConferenceUtils.RealDeviceList and returns
        /// them as a new list. For example, ids 1, 2 and 3 against real ids 2 and 5 give [2], and
        /// no match gives an empty list.
        /// </summary>
        internal static List<ETouchDeviceModel> FilterDevicesByCollaborativeMode(List<ETouchDeviceModel> devices)
        {
            return devices.FindAll(d => ConferenceUtils.RealDeviceList.Any(x => x.DeviceId == d.DeviceId));
        }

        /// <summary>
        /// 绑定设备场景
        /// </summary>
        /// <returns></returns>
        private async Task BindDevicesSceneAsync()
        {
            if (this.ModeType == ModeType.Consultation)
            {
                //触发协同模式数据自动恢复功能
                await eventAggregator.PublishOnUIThreadAsync(new ConsulationRecoverSceneMsg());
            }
            else
            {
                var saveString = FileHelper.ReadFile(ConfigPath.LocalScenePath);
                if (!string.IsNullOrEmpty(saveString))
                {
                    var sceneData = JsonConvert.DeserializeObject<Tuple<string, ShortcutModel>>(saveString);
                    if (sceneData != null && sceneData.Item1 == _user.UserId && sceneData.Item2 != null)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new SignalShortcutMsg(null, sceneData.Item2, null));
                    }
                }
            }
        }
    }

}

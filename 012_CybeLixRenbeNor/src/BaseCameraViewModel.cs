/*
 * Runs a camera page made of video panes: it keeps the inherited Items collection and the
 * VideoModels list, answers callbacks from the header and bottom menus, and rebuilds the pane
 * layout through MessageMediator whenever a layout is chosen. Moving between live and playback
 * mode records each pane's device by its position among panes of one type, closes the playing
 * streams, switches the layout, hands the devices to the new panes and starts their streams. A
 * TimeBar2ViewModel exists only while playback is on, and the mark menu's actions are wired each
 * time marking is opened. Event aggregator messages change playback control settings and save the
 * current live layout to a local file, one save at a time. Groups of pane tasks are awaited by
 * running Task.WaitAll on a pool thread.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using GongSolutions.Wpf.DragDrop;
using Infrastructure;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CybeLix.CustomCtlLibrary.Controls;
using CybeLix.RenbeNor.EventBus;
using CybeLix.RenbeNor;
using Albevan.HCNetSDK;
using Brushes = System.Windows.Media.Brushes;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Acts as drag-and-drop target for its panes, receives menu callbacks through
    /// IMenuEventCallback, and handles TimeBarMsg and SaveLocalSceneMsg from the event aggregator.
    /// </summary>
    public class BaseCameraViewModel : BaseModuleViewModel, IDropTarget, IModeType, IMenuEventCallback,IHandle<TimeBarMsg>,IHandle<SaveLocalSceneMsg> 
    {
        /// <summary>
        /// Set only by the switch in SelectScreenEvent, which maps each four- or six-pane layout to
        /// one of the FourScreenType arrangements.
        /// </summary>
        private FourScreenType selectedFourScreenType;
        /// <summary>
        /// 选中的四分屏布局
        /// </summary>
        public FourScreenType SelectedFourScreenType
        {
            get { return selectedFourScreenType; }
            set
            {
                // Returning on an equal value avoids a property-change notice when the layout is
                // chosen again.
                if (selectedFourScreenType == value) return;
                selectedFourScreenType = value;
                NotifyOfPropertyChange(nameof(SelectedFourScreenType));
            }
        }
        /// <summary>
        /// 存储上次分频方式
        /// </summary>
        public ScreenType screenType;
        private bool isShowScreenMarkView;
        /// <summary>
        /// Stays null until PlayBackEvent resolves a new instance, and is set back to null by
        /// ExitPlayBackEvent and by Set2BackgroundAsync when it closes the timeline.
        /// </summary>
        private TimeBar2ViewModel timebarModel;
        private bool isShowTimeBar;
        /// <summary>
        /// Checked when marking opens, when a mark image is sent to the compare screen, and when
        /// the image mark window is shown; only Consultation mode offers sending to the message
        /// box.
        /// </summary>
        private ModeType modeType = ModeType.QualityControl;


        /// <summary>
        /// 头部菜单栏
        /// </summary>
        public CameraHeaderViewModel CameraHeaderMenu { get; }
        /// <summary>
        /// 底部菜单栏
        /// </summary>
        public CameraButtomViewModel CameraButtomMenu { get; }

        /// <summary>
        /// 标记窗口
        /// </summary>
        public ScreenMarkViewModel ScreenMarkModel { get; }
        /// <summary>
        /// The constructor points this menu's MarkScreen at ScreenMarkModel, so both act on the
        /// same mark surface.
        /// </summary>
        public MarkMenuViewModel MarkMenuModel { get; }
        public bool IsShowScreenMarkView
        {
            get => isShowScreenMarkView;
            set
            {
                if (isShowScreenMarkView == value) return;
                isShowScreenMarkView = value;
                NotifyOfPropertyChange(nameof(IsShowScreenMarkView));
            }
        }
        public TimeBar2ViewModel TimeBarModel
        {
            get { return timebarModel; }
            set
            {
                if (Equals(timebarModel, value)) return;
                timebarModel = value;
                NotifyOfPropertyChange(nameof(TimeBarModel));
            }
        }
        public bool IsShowTimeBar
        {
            get { return isShowTimeBar; }
            set
            {
                if (isShowTimeBar == value) return;
                isShowTimeBar = value;
                NotifyOfPropertyChange(nameof(IsShowTimeBar));
            }
        }

        public ModeType ModeType
        {
            get { return modeType; }
            set
            {
                if (modeType == value) return;
                modeType = value;
                NotifyOfPropertyChange(nameof(ModeType));
            }
        }
        /// <summary>
        /// Filled together with Items by the MessageMediator dispatch in SelectScreenEvent; Drop
        /// swaps entries in place and many methods search it with OfType.
        /// </summary>
        private List<BaseVideoViewModel> videoModels = new List<BaseVideoViewModel>();
        public List<BaseVideoViewModel> VideoModels
        {
            get { return videoModels; }
            set
            {
                if (Equals(videoModels, value)) return;
                videoModels = value;
                NotifyOfPropertyChange(nameof(VideoModels));
            }
        }
        /// <summary>
        /// Supplies CurStreamType, which decides whether a pane coming back from maximised needs
        /// Clarity, and holds CurVideoType, which the playback entry and exit methods update.
        /// </summary>
        private readonly CacheAccessor _cacheAccessor;
        /// <summary>
        /// Starts with one free slot, so at most one local scene save runs at a time.
        /// </summary>
        private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Both menus report back through this object as IMenuEventCallback, and the header's
        /// SwitchRes delegate is pointed at SwitchRes here, so its resolution switch reaches every
        /// playing pane.
        /// </summary>
        public BaseCameraViewModel(CameraHeaderViewModel cameraHeaderViewModel, CameraButtomViewModel cameraButtomViewModel, CacheAccessor cacheAccessor, IWindowManager windowManager, ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, ScreenMarkViewModel screenMarkModel, MarkMenuViewModel menuViewModel) : base(lifetimeScope, eventAggregator, windowManager)
        {
            ModuleSort = 0;
            _cacheAccessor = cacheAccessor;
            CameraHeaderMenu = cameraHeaderViewModel;
            CameraButtomMenu = cameraButtomViewModel;
            ScreenMarkModel = screenMarkModel;
            MarkMenuModel = menuViewModel;
            MarkMenuModel.MarkScreen = ScreenMarkModel;
            CameraHeaderMenu.SwitchRes = SwitchRes;
            CameraHeaderMenu.menuEventCallback=this;
            CameraButtomMenu.menuEventCallback = this;
        }

        /// <summary>
        /// Calls Clarity on every pane that is playing and waits until all of them finish; the type
        /// argument is not read here, so each pane settles its own stream through Clarity. With no
        /// playing pane nothing is started and the method returns at once.
        /// </summary>
        private async Task SwitchRes(StreamType type)
        {
            List<Task> clarityTask = new List<Task>();
            foreach (var child in VideoModels)
            {
                if (child.GetPlayStatus())
                {
                    clarityTask.Add(child.Clarity());
                }
            }
            if (clarityTask.Count > 0)
            {
                // Task.WaitAll blocks, so it runs inside StartNew on a pool thread; if any pane
                // task fails, WaitAll throws an AggregateException and the await here rethrows it.
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(clarityTask.ToArray());
                });
            }
        }
        /// <summary>
        /// Only a real close shuts the windows the bottom menu has opened, and it does so before
        /// the base class deactivates.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if(close)
            {
                await this.CameraButtomMenu.CloseOpendWindow();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// 主视频页的菜单选择
        /// </summary>
        /// <returns></returns>
        public virtual async Task SelectVideoChangeEvent(BaseVideoViewModel videoViewModel)
        {
            // The bottom menu switches to the selected pane's menu first; a pane whose status is
            // Closed then gets ClickEvent.
            await CameraButtomMenu.SetCurVideoTypeMenu(videoViewModel);
            if (videoViewModel.VideoStatus == VideoStatus.Closed)
            {
                await videoViewModel.ClickEvent();
            }
        }
        /// <summary>
        /// 放大按钮
        /// </summary>
        /// <returns></returns>
        public async Task CameraVideoMaxEvent(BaseVideoViewModel vm)
        {
            // Toggles maximise for a playing pane and leaves a zoomed pane as it is. Going to
            // maximised calls Clarity when the pane is on the sub stream; coming back calls
            // Clarity when the pane's stream differs from the cached CurStreamType. For example,
            // with CurStreamType SubStream and a maximised pane showing another stream, restoring
            // calls Clarity before IsMax is flipped.
            if (vm.GetPlayStatus())
            {
                if(vm.IsZoom)
                {
                    return;
                }
                if (vm.IsMax == false)
                {
                    if(vm.CurrentStreamType == StreamType.SubStream)
                    {
                        await vm.Clarity();
                    }
                }
                else
                {
                    if(vm.CurrentStreamType != _cacheAccessor.CurStreamType)
                    {
                        await vm.Clarity();
                    }
                }
                vm.IsMax = !vm.IsMax;
            }
            else
            {
                // A pane that is not playing is not toggled; a toast is published instead.
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
            }
        }

        /// <summary>
        /// 点击选中某一页视频
        /// </summary>
        /// <param name="videoViewModel"></param>
        /// <returns></returns>
        public virtual async Task SelectVideoEvent(BaseVideoViewModel videoViewModel)
        {
            // Does nothing here and is virtual, so derived pages can supply their own reaction.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Sets the highlight and Move effect only when there is dragged data and a target item; in
        /// any other case neither is set here.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data != null && dropInfo.TargetItem != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Is async void because IDropTarget.Drop returns void, so an exception from the await
        /// below is not passed back to the drag-drop library.
        /// </summary>
        public async void Drop(IDropInfo dropInfo)
        {
            //Items
            if (dropInfo.Data is Screen && dropInfo.TargetItem is Screen)
            {
                // Swaps the two entries rather than moving one: dragging the item at index 0 onto
                // the item at index 2 puts the old item 2 at index 0 and the dragged item at index
                // 2, and nothing else moves.
                int itemsOldLoc = Items.IndexOf((Screen)dropInfo.Data);
                int itemsNewLoc = Items.IndexOf((Screen)dropInfo.TargetItem);
                // IndexOf gives -1 for an item not in the collection, and then no swap is made.
                if (itemsOldLoc > -1 && itemsNewLoc > -1)
                {
                    Items[itemsOldLoc] = Items[itemsNewLoc];
                    Items[itemsNewLoc] = ((Screen)dropInfo.Data);
                }

                //vedio
                if (dropInfo.Data is BaseVideoViewModel && dropInfo.TargetItem is BaseVideoViewModel)
                {
                    // Runs only inside the Screen branch, so VideoModels is swapped only when both
                    // objects are Screens and also video panes, keeping the list in step with
                    // Items.
                    int oldLoc = VideoModels.IndexOf((BaseVideoViewModel)dropInfo.Data);
                    int newLoc = VideoModels.IndexOf((BaseVideoViewModel)dropInfo.TargetItem);
                    if (oldLoc > -1 && newLoc > -1)
                    {
                        VideoModels[oldLoc] = VideoModels[newLoc];
                        VideoModels[newLoc] = ((BaseVideoViewModel)dropInfo.Data);
                    }
                }

                // The dragged item is activated whether or not a swap took place.
                await ActivateItemAsync(((Screen)dropInfo.Data));
            }
        }

        /// <summary>
        /// Required by IDropTarget; nothing is done when a drag enters.
        /// </summary>
        public void DragEnter(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Required by IDropTarget; nothing is done when a drag leaves.
        /// </summary>
        public void DragLeave(IDropInfo dropInfo)
        {
        }
        /// <summary>
        /// 尝试关闭材料文件
        /// </summary>
        /// <returns></returns>
        public virtual async Task TryCloseCompareFile()
        {
            // Any exception from closing the compare file is logged with its message and
            // swallowed, so callers go on with their own steps.
            try
            {
                // Only the first compare pane in VideoModels is closed; with none, nothing
                // happens.
                var compareViewModel = VideoModels?.OfType<CompareVideoViewModel>().FirstOrDefault();
                if (compareViewModel != null)
                {
                    ConsoleManager.WriteError("TryCloseCompareFile-------ing");
                    await compareViewModel.TryCloseFile();
                    ConsoleManager.WriteError("TryCloseCompareFile--------end");
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteError("TryCloseCompareFile:" + ex.Message);
            }
        }
        /// <summary>
        /// 画面菜单选择事件
        /// </summary>
        /// <param name="screenType"></param>
        /// <returns></returns>
        public async Task SelectScreenEvent(ScreenType screenType)
        {
            // The last chosen layout is kept in the screenType field, so choosing the same one
            // again does nothing; calling RealTimeFour twice rebuilds the panes only once.
            if (this.screenType == screenType) return;
            this.screenType = screenType;
            // Layouts not listed, such as ReplayFour and ReplaySix, leave SelectedFourScreenType
            // as it was.
            switch (screenType)
            {
                case ScreenType.HolographicFourLeftBig:
                    SelectedFourScreenType = FourScreenType.SmallLeft;
                    break;
                case ScreenType.HolographicFourRightBig:
                    SelectedFourScreenType = FourScreenType.BigLeft;
                    break;
                case ScreenType.HolographicFour:
                    SelectedFourScreenType = FourScreenType.Normal;
                    break;
                case ScreenType.HolographicSix:
                    SelectedFourScreenType = FourScreenType.Normal;
                    break;
                case ScreenType.RealTimeFourLeftBig:
                    SelectedFourScreenType = FourScreenType.SmallLeft;
                    break;
                case ScreenType.RealTimeFourRightBig:
                    SelectedFourScreenType = FourScreenType.BigLeft;
                    break;
                case ScreenType.RealTimeFour:
                    SelectedFourScreenType = FourScreenType.Normal;
                    break;
                case ScreenType.RealTimeSix:
                    SelectedFourScreenType = FourScreenType.Normal;
                    break;
            }
            // Hands the layout, the pane collections and EnsureItem as a callback to
            // MessageMediator, which builds the panes for the chosen layout in Items and
            // VideoModels.
            MessageMediator.DispathMessage<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(screenType,
                Items, VideoModels, (obj) => { EnsureItem(obj); });

            // Every pane is activated, then the first one again so that it ends up as the active
            // item.
            foreach (var item in Items)
            {
                await ActivateItemAsync(item);
            }

            await ActivateItemAsync(Items.FirstOrDefault());
            // The bottom menu is reset to no checked button and bound to the first video model of
            // the new layout.
            CameraButtomMenu.CheckedButtons = MenuButtonType.None;
            CameraButtomMenu.VideoModel = VideoModels[0];
            //刷新显示
            CameraHeaderMenu.RefreshCurScreent(screenType);

            await Task.Delay(10);//等待下面的选中子窗体更新完，要不获取的SelectPosition还是上次选中的子窗体对应的数据
            await CameraButtomMenu.SetCurVideoTypeMenu(Items.FirstOrDefault() as BaseVideoViewModel);
        }

        /// <summary>
        /// 选择回放日期
        /// </summary>
        /// <param name="beginTime"></param>
        /// <returns></returns>
        public async Task SelectBackPlayDeviceDate(DateTime? beginTime)
        {
            // Works only on the first playback pane in Items; without one nothing happens, and a
            // pane that is not playing gets a toast instead of a new start time.
            ConsoleManager.WriteDebug($"SelectBackPlayDeviceDate==={this.GetType()}");
            BackVideoViewModel backScreen = Items
                .OfType<BackVideoViewModel>()?.FirstOrDefault();
            if (backScreen != null)
            {
                if (backScreen.GetPlayStatus())
                {
                    await backScreen.ChangeBackPlayTime(beginTime.Value);                 
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                }
            }
        }

        /// <summary>
        /// 选择回放设备
        /// </summary>
        /// <param name="deviceModel"></param>
        public async Task SelectPlayDevice(bool isBack,DeviceModel deviceModel, DateTime? beginTime, DateTime? endTime)
        {
            // A playing first playback pane is closed before it is given the new device and time
            // range, so the old stream is stopped before the new one is asked for.
            ConsoleManager.WriteDebug($"SelectBackPlayDevice==={this.GetType()}");
            BackVideoViewModel backScreen = Items
                .OfType<BackVideoViewModel>()?.FirstOrDefault();
            if (backScreen != null)
            {
                if (backScreen.GetPlayStatus())
                {
                    await backScreen.Close(true);
                }
                await backScreen.GetSelectDeviceCallBackEvent(isBack, deviceModel, beginTime, endTime);
            }
        }


        /// <summary>
        /// 显示窗口标记和关闭事件
        /// </summary>
        /// <param name="obj"></param>
        public void ShowScreenMarkEvent(Action obj)
        {
            // Toggles marking. Closing detaches both send actions with -= before exiting the mark
            // menu; opening assigns them with =, so one handler each is attached.
            if (IsShowScreenMarkView == true)
            {
                IsShowScreenMarkView = false;
                MarkMenuModel.SendMarkImageToMessgeAction -= SendMarkImageToIMMessageEvent;
                MarkMenuModel.SendMarkImageToCompareScreenAction -= SendMarkImageToCompareScreen;
                MarkMenuModel.Exit();//退出标记窗口
            }
            else
            {
                IsShowScreenMarkView = true;
                // The compare-screen button is offered only for the plain four- and six-pane
                // layouts; a layout such as RealTimeFourLeftBig hides it.
                MarkMenuModel.IsShowSendMarkImageToCompareScreen = screenType == ScreenType.HolographicSix || screenType == ScreenType.HolographicFour || screenType == ScreenType.RealTimeFour || screenType == ScreenType.RealTimeSix;
                if (ModeType == ModeType.Consultation)
                {
                    MarkMenuModel.IsShowSendMarkImageToMessge = true;
                    MarkMenuModel.SendMarkImageToMessgeAction = SendMarkImageToIMMessageEvent;
                }
                MarkMenuModel.SendMarkImageToCompareScreenAction = SendMarkImageToCompareScreen;
                // The exit action runs the caller's callback, hides the mark view and clears the
                // shared mark surface.
                MarkMenuModel.ScreenMarkExitAction = () =>
                {
                    obj?.Invoke();
                    IsShowScreenMarkView = false;
                    MarkMenuModel.MarkScreen.ClearNotNull();
                };
            }
        }
        /// <summary>
        /// 自动切换非Bak的设备直播
        /// </summary>
        public async void AutoChangeNextCameraEvent()
        {
            // The first playing pane in Items becomes active, gets its bottom menu and sends its
            // menu check; with no playing pane this step is skipped.
            var res = Items.OfType<BaseVideoViewModel>().Where(wheres => wheres.GetPlayStatus()).FirstOrDefault();
            if (res != null)
            {
               await ActivateItemAsync(res);
               await SelectVideoChangeEvent(res);
               await res.SendCheckMenuHandlerAsync();
            }
            // Notify messages are cleared on every pane that has one, whether or not a playing
            // pane was found.
            foreach (var child in Items.OfType<BaseVideoViewModel>().Where(wheres => !string.IsNullOrEmpty(wheres.NotifyMessage)))
            {
                child.NotifyMessage = "";
            }
        }
        /// <summary>
        /// 其洨视频添加材料文件,视频文件需先走此方法处理其后再走材料文件的方法
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileType"></param>
        public async void AddCompareFileEvent(string filePath,FileType fileType,BaseVideoViewModel baseVideo)
        {
            // Passes the calling pane's RatioValue, so the file is added to the first compare pane
            // at that pane's ratio.
            await VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault()?.AddCompareFile(filePath, fileType, baseVideo.RatioValue);
        }
        /// <summary>
        /// 发送标记图片到对比屏
        /// </summary>
        /// <param name="filePath"></param>
        private async void SendMarkImageToCompareScreen(string filePath)
        {
            // In QualityControl mode the comparison is opened first and the compare button is
            // checked, then the image is added at ratio 1. In other modes the image is added only
            // when a compare pane exists, and a ConCameraButtonMsg is published.
            if (this.ModeType == ModeType.QualityControl)
            {
                await this.CompareScreenEvent(VideoType.Real);
                this.CameraButtomMenu.CompareIsChecked = true;
                await this.VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault().AddCompareFile(filePath, FileType.Image, 1);
            }
            else
            {
                CompareVideoViewModel compareViewModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
                if (compareViewModel != null)
                {
                    await compareViewModel.AddCompareFile(filePath, FileType.Image, 1);
                }
                await this.eventAggregator.PublishOnUIThreadAsync(new ConCameraButtonMsg() { SendImageToCompare = true });
            }
        }
        /// <summary>
        /// 发送标记图片到聊天框
        /// </summary>
        /// <param name="filePath"></param>
        private async void SendMarkImageToIMMessageEvent(string filePath)
        {
            // The image path is published as a ConSendToIMMsg; the receiver is whatever handles
            // that message.
            await this.eventAggregator.PublishOnUIThreadAsync(new ConSendToIMMsg(filePath));
        }
        /// <summary>
        /// 显示图片标记模块事件
        /// </summary>
        /// <returns></returns>
        public async Task ShowImageMarkEvent()
        {
            // Shows the window only when the compare pane holds a file and CanMark allows it; a
            // fresh ImageMarkWinViewModel is resolved from the lifetime scope on each call.
            CompareVideoViewModel compareViewModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
            if (compareViewModel.HasFile())
            {
                if (!compareViewModel.CanMark())
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("视频暂不支持标记"));
                    return;
                }
                var windowModel = this.lifetimeScope.Resolve<ImageMarkWinViewModel>();
                if (ModeType == ModeType.Consultation)
                {
                    windowModel.MarkMenuModel.IsShowSendMarkImageToMessge = true;
                    windowModel.MarkMenuModel.SendMarkImageToMessgeAction = SendMarkImageToIMMessageEvent;
                }
                windowModel.MarkMenuModel.IsShowSendMarkImageToCompareScreen = true;
                windowModel.MarkMenuModel.SendMarkImageToCompareScreenAction = SendMarkImageToCompareScreen;
                // The tuple's first item is the collection of image files and the second the
                // current number, which the window shows first.
                var promoter = compareViewModel.GetImageFilesCollection();
                windowModel.CompareFileCollections = promoter.Item1;
                windowModel.CurrentNum = promoter.Item2;
                await windowManager.ShowDialogAsync(windowModel);
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂时没有可以标记的素材,请先添加"));
            }
        }
        /// <summary>
        /// 视频对比事件
        /// </summary>
        /// <returns></returns>
        public async Task CompareScreenEvent(VideoType video)
        {
            // Marking is exited before comparison starts so the two views are not open at once.
            // With no open window (first use, or closed by its button) the window manager shows
            // it; a hidden window is only brought back.
            MarkMenuModel?.Exit();
            // The timeline's time display is collapsed while comparing.
            if (TimeBarModel != null)
            {
                TimeBarModel.TimeVisiblity = Visibility.Collapsed;
            }
            var compareViewModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
            if (compareViewModel != null)
            {
                if (compareViewModel.GetView() is Window)
                {
                    compareViewModel.ShowCompareEvent();
                }
                else
                {
                    await windowManager.ShowWindowAsync(compareViewModel);
                }
            }
        }
        /// <summary>
        /// 退出视频对比事件
        /// </summary>
        /// <returns></returns>
        public async Task ExitCompareScreenEvent(VideoType video)
        {
            // Marking is exited before the compare pane leaves comparison; the video argument is
            // not read.
            MarkMenuModel?.Exit();
            var compareViewModel = VideoModels.OfType<CompareVideoViewModel>().FirstOrDefault();
            if (compareViewModel != null)
            {
               await compareViewModel.ExitCompareEvent();
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// 回放，先关闭正在播放的设备（如果没有正在播放的设备则提示选择信号，并退出），
        /// 根据窗口数量切换到四分屏或六分屏回放，默认播放开始时间为当前时间往前移3分钟，结束时间为当天结束
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PlayBackEvent()
        {
            // Returns false only when no live pane is playing; in that case nothing is closed and
            // the layout stays as it was.
            MarkMenuModel?.Exit();
            //保存直播设备
            IEnumerable<RealPreViewModel> realScreens = Items
                .OfType<RealPreViewModel>();
            // Keys are positions among the live panes in Items, not Items indexes. With live panes
            // A, B, C, D the map becomes {0: A's device, 1: B's, 2: C's, 3: D's}; a pane without a
            // device is stored as null.
            Dictionary<int, DeviceModel> dic = new();
            for (int i = 0; i < realScreens.Count(); i++)
            {
                var first = realScreens.ElementAtOrDefault(i);
                if (first != null)
                {
                    first.BackVideoSelected = false;
                    dic.Add(i, first.deviceModel);
                }
            }
            //关闭直播
            List<Task> closeReal = new List<Task>();
            // Play status is read from VideoModels, and isSelect becomes true when at least one
            // live pane is playing, so closeReal is never empty once that check has passed.
            var reals = VideoModels.OfType<RealPreViewModel>();
            bool isSelect = false;
            for (int i = 0; i < reals.Count(); i++)
            {
                var first = reals.ElementAtOrDefault(i);
                if (first.GetPlayStatus())
                {
                    closeReal.Add(first.Close(true));
                    isSelect = true;
                }
            }
            if (isSelect == false)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择信号"));
                return false;
            }
            if (closeReal.Count > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(closeReal.ToArray());
                });
            }
            //切换回放屏
            if (Items.Count > 4)
            {
                // The pane count before the switch picks the replay layout: six panes give
                // ReplaySix, four give ReplayFour.
                await SelectScreenEvent(ScreenType.ReplaySix);
            }
            else
            {
                await SelectScreenEvent(ScreenType.ReplayFour);
            }
            //改变全局 视频类型
            await eventAggregator.PublishOnUIThreadAsync(new VideoTypeChangedEventBus() { NewVideoType = VideoType.BackPlay});
            // The cache is updated after the broadcast, and again after playback starts.
            _cacheAccessor.CurVideoType = VideoType.BackPlay;
            //开启回放
            ///获取子窗体
            IEnumerable<BackVideoViewModel> backs = Items.OfType<BackVideoViewModel>();
           
            // The n-th playback pane gets the device of the n-th live pane, so the second playback
            // pane takes dic[1].
            for (int i = 0; i < backs.Count(); i++)
            {
                var first = backs.ElementAtOrDefault(i);
                if (first != null)
                {
                    if (dic.ContainsKey(i))
                    {
                        first.deviceModel = dic[i];
                    }
                }
            }
            // The range begins three minutes before now and ends at 23:59:59 today. At 14:30:00 it
            // runs from 14:27:00 to 23:59:59; at 00:01:00 it starts at 23:58:00 of the day before.
            DateTime now = DateTime.Now;
            DateTime beginTime = now.AddMinutes(-3);
            DateTime endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);

            // Each pane is reset to BackPlay with ControlType 0 and ControlVideoType 1, the same
            // pair HandleAsync(TimeBarMsg) sets for any name other than 异轴回放. PlayNormal is
            // awaited pane by pane, and only panes whose device has a BackDevice get a BackPlay
            // task.
            IEnumerable<BackVideoViewModel> cleanBack = Items.OfType<BackVideoViewModel>();
            List<Task> backTask = new List<Task>();
            for (int i = 0; i < cleanBack.Count(); i++)
            {
                var first = cleanBack.ElementAtOrDefault(i);
                if (first != null)
                {
                    first.BackVideoSelected = false;
                    first.ControlType = 0;
                    first.ControlVideoType = 1;
                    first.VideoType = VideoType.BackPlay;
                    if (first.deviceModel != null)
                    {
                        if (first.deviceModel.BackDevice != null)
                        {
                            await first.PlayNormal();
                            backTask.Add(first.BackPlay(first.deviceModel.BackDevice, beginTime, endTime)); 
                        }
                        if (dic.ContainsKey(i))
                        {
                            first.deviceModel = dic[i];
                        }
                    }
                }
            }
            if (backTask.Count > 0)
            {
                // All BackPlay tasks are waited on together on a pool thread; a failure in any of
                // them comes back as an AggregateException.
                await Task.Run(() =>
                {
                    Task.WaitAll(backTask.ToArray());
                });
            }
            //改变进度条视频类型,进度条
            _cacheAccessor.CurVideoType = VideoType.BackPlay;
            // A new timeline is resolved on each entry and given the playback panes; backs is a
            // LINQ query over Items, so it is read again whenever the timeline enumerates it.
            TimeBarModel = this.lifetimeScope.Resolve<TimeBar2ViewModel>();
            await TimeBarModel.InitTimeBarData(backs);
            await TimeBarModel.ActivateAsync();
            //开启直接显示
            CameraButtomMenu.TimeBarChecked = true;
            // The bottom menu's timeline button and the timeline view are both switched on before
            // reporting success.
            IsShowTimeBar = true;
            return true;
        }
        /// <summary>
        /// 退出回放事件
        /// </summary>
        /// <returns></returns>
        public async Task ExitPlayBackEvent()
        {
            // The timeline is hidden, cleared, deactivated, closed and dropped first, so none is
            // left when the live layout is built.
            IsShowTimeBar = false;
            if (TimeBarModel != null)
            {
                IsShowTimeBar = false;
                TimeBarModel.Clear();
                await TimeBarModel.DeactivateAsync(true);
                await TimeBarModel.TryCloseAsync();
                TimeBarModel = null;
            }
            MarkMenuModel?.Exit();
            //先保存回放设备
            IEnumerable<BackVideoViewModel> backScreens = Items
                .OfType<BackVideoViewModel>();
            // Keys are positions among the playback panes; the devices are written back to the
            // live panes at the same positions below.
            Dictionary<int, DeviceModel> dic = new();
            for (int i = 0; i < backScreens.Count(); i++)
            {
                var first = backScreens.ElementAtOrDefault(i);
                if (first != null)
                {
                    first.BackVideoSelected = false;
                    dic.Add(i, first.deviceModel);
                }
            }
            //关闭回放正在回放的视频
            List<Task> closeBack = new List<Task>();
            // Unlike PlayBackEvent there is no check for a playing pane, so the exit goes on even
            // when nothing is playing.
            var backs = VideoModels.OfType<BackVideoViewModel>();
            for (int i = 0; i < backs.Count(); i++)
            {
                var first = backs.ElementAtOrDefault(i);
                if (first.GetPlayStatus())
                {
                    closeBack.Add(first.Close(true));
                }
            }
            if (closeBack.Count > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(closeBack.ToArray());
                });
            }
            //过渡屏
            if (Items.Count > 4)
            {
                // The header label text is set here next to the layout, so the header shows the
                // six-pane name.
                await SelectScreenEvent(ScreenType.RealTimeSix);
                this.CameraHeaderMenu.CurScreen = "六分屏";
            }
            else
            {
                await SelectScreenEvent(ScreenType.RealTimeFour);
                this.CameraHeaderMenu.CurScreen = "四分屏";
            }
            //改变直播
            await eventAggregator.PublishOnUIThreadAsync(new VideoTypeChangedEventBus() { NewVideoType = VideoType.Real});
            // Live mode is broadcast first and then stored in the cache, the same order used on
            // entry to playback.
            _cacheAccessor.CurVideoType = VideoType.Real;
            ///获取子窗体
            IEnumerable<RealPreViewModel> movedRealScreens = Items
                .OfType<RealPreViewModel>();
            // A null device saved from a playback pane overwrites the device of the live pane at
            // that position, and that pane is then skipped below.
            for (int i = 0; i < movedRealScreens.Count(); i++)
            {
                var first = movedRealScreens.ElementAtOrDefault(i);
                if (first != null)
                {
                    if (dic.ContainsKey(i))
                    {
                        first.deviceModel = dic[i];
                    }
                }
            }
            IEnumerable<RealPreViewModel> connScreens = Items
                .OfType<RealPreViewModel>();
            List<Task> realTask = new List<Task>();
            for (int i = 0; i < connScreens.Count(); i++)
            {
                var first = connScreens.ElementAtOrDefault(i);
                if (first != null)
                {
                    first.BackVideoSelected = false;
                    if (first.deviceModel != null)
                    {
                        // RealPlay is started for each live pane that has a device, and the tasks
                        // are waited on together.
                        realTask.Add(first.RealPlay(first.deviceModel, true));
                    }
                }
            }
            if (realTask.Count > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(realTask.ToArray());
                });
            }
        }
        /// <summary>
        /// 跳转到设置快捷方式
        /// </summary>
        /// <returns></returns>
        public async Task OpenShortSetting()
        {
            // The shortcut settings page is resolved from the lifetime scope and activated as an
            // item of this page.
            ShortcutManageViewModel shortcutManageViewModel = this.lifetimeScope.Resolve<ShortcutManageViewModel>();
            if (shortcutManageViewModel != null)
            {
                await ActivateItemAsync(shortcutManageViewModel);
            }
        }
        /// <summary>
        /// 异轴回放，正轴回放
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async  Task HandleAsync(TimeBarMsg message, CancellationToken cancellationToken)
        {
            // Pause and play set ToolBarIsPlay on every playback pane, playing or not. Any other
            // name changes the control values only on playing playback panes: 异轴回放 gives
            // ControlType 1 and ControlVideoType 2, and any other name gives 0 and 1.
            if (message.Name == "暂停" || message.Name == "播放")
            {
                foreach (var child in VideoModels.OfType<BackVideoViewModel>())
                {
                    child.ToolBarIsPlay = message.IsPlay;
                }
            }
            else
            {
                // The starting values equal the else branch, so a name not matched above still
                // gets 0 and 1.
                var controlType = 0;
                var controlVideoType = 1;
                if (message.Name =="异轴回放")
                {
                    controlType = 1;
                    controlVideoType = 2;
                }
                else 
                {
                    controlType = 0;
                    controlVideoType = 1;
                }
                foreach (var child in VideoModels.OfType<BackVideoViewModel>())
                {
                    if (child.GetPlayStatus())
                    {
                        child.ControlVideoType = controlVideoType;
                        child.ControlType = controlType;
                        child.BackVideoSelected = false;
                    }
                }
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// 时间条虚拟按钮打开事件
        /// </summary>
        /// <returns></returns>
        public async Task TimeBarEvent()
        {
            // Only the visibility flag changes; the timeline model is kept.
            IsShowTimeBar = true;
            await Task.CompletedTask;
        }
        /// <summary>
        /// 时间条虚拟按键关闭事件
        /// </summary>
        /// <returns></returns>
        public async Task ExitTimeBarEvent()
        {
            // Only hides the timeline; its model stays and can be shown again by TimeBarEvent.
            IsShowTimeBar = false;
            await Task.CompletedTask;
        }
        /// <summary>
        /// Acts only when the touch mode opens, closing the playing panes and the mark view;
        /// closing it does nothing here.
        /// </summary>
        public async Task ETouchStatusChanged(bool isOpen)
        {
            if (isOpen)
            {
                //当打开etouch的时候，将屏幕切换成背景页面，关闭所有已打开的菜单栏子功能页面
                await this.Set2BackgroundAsync(true, true, false, false, false, false);
            }
        }

        /// <summary>
        /// 切换为背景页面
        /// </summary>
        /// <returns></returns>
        public async Task Set2BackgroundAsync(bool closeItems, bool closeMarkModule = false, bool closeVoiceMRModule = false, bool closeCompareModule = false, bool closePlayBackModule = false, bool closeTimeBarModule = false)
        {
            // Each flag acts on its own, in this order: panes, marking, voice, comparison,
            // playback, timeline.
            if (closeItems)
            {
                var screens = VideoModels.Where(f => f.GetPlayStatus());

                List<Task> clostTask = new List<Task>();
                foreach (var child in screens)
                {
                    // A playing compare pane leaves comparison instead of being closed, and every
                    // other playing pane is closed.
                    if (child is CompareVideoViewModel compareScreen)
                    {
                        clostTask.Add(compareScreen.ExitCompareEvent());
                    }
                    else
                    {
                        clostTask.Add(child.Close(true));
                    }
                }
                if (clostTask.Count > 0)
                {
                    await Task.Factory.StartNew(() => { Task.WaitAll(clostTask.ToArray()); });
                }
            }
            //关闭标记窗口
            if (closeMarkModule)
            {
                if (MarkMenuModel != null)
                {
                    // The mark menu is exited only while the mark view is shown.
                    if (IsShowScreenMarkView == true)
                    {
                        MarkMenuModel.Exit();
                    }
                }
            }
            if (closeVoiceMRModule)
            {
                // The call is not awaited, so the steps after it can run before it completes.
                CameraButtomMenu.TryCloseMrAsync();
            }
            if (closeCompareModule)
            {
                // Passes the bottom menu's OldVideoType as the video type.
                await this.ExitCompareScreenEvent(CameraButtomMenu.OldVideoType);
            }
            if (closePlayBackModule)
            {
                // Exiting playback already closes the timeline and sets TimeBarModel to null, so
                // the timeline step below then has nothing to close.
                await this.ExitPlayBackEvent();
            }
            //关闭进度条
            if (closeTimeBarModule)
            {
                if (TimeBarModel != null)
                {
                    // IsTimeBarEnabled is set back to true before the timeline is deactivated and
                    // closed.
                    TimeBarModel.IsTimeBarEnabled = true;
                    await TimeBarModel.DeactivateAsync(true);
                    await TimeBarModel.TryCloseAsync();
                    TimeBarModel = null;
                }
            }
        }

        /// <summary>
        /// 保存当前配置到快捷菜单
        /// </summary>
        /// <returns></returns>
        public async Task SaveCurrentToShortcutAsync()
        {
            // An empty layout gets a toast and no dialog.
            if (Items.Count <= 0)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择信号"));
                return;
            }
            SetShortcutNameViewModel vm = this.lifetimeScope.Resolve<SetShortcutNameViewModel>();
            var result = await windowManager.ShowDialogAsync(vm);
            // The dialog result is a nullable bool; only true saves, so false or null does
            // nothing.
            if (result == true)
            {
                ShortcutModel model = new ShortcutModel();
                model.Name = vm.ShortcutName;
                // Only RealTimeSix maps to the six-pane type; every other layout, the big-pane and
                // replay ones included, is saved as four panes.
                model.ScreenType = screenType switch
                {
                    ScreenType.RealTimeFour => global::RenbeNor.Domain.ScreenType._4SplitScreen,
                    ScreenType.RealTimeSix => global::RenbeNor.Domain.ScreenType._6SplitScreen,
                    _ => global::RenbeNor.Domain.ScreenType._4SplitScreen
                };

                var datas = Items.OfType<RealPreViewModel>().ToList();
                model.Items = new List<ShortcutItemModel>();
                // Only live panes that have a device and are playing are saved.
                foreach (RealPreViewModel child in datas)
                {
                    // Number is the position in the whole Items collection: with Items [compare
                    // pane, live pane A playing], A is saved with Number 1.
                    int index = Items.IndexOf(child);
                    if (child.deviceModel != null && child.GetPlayStatus())
                    {
                        ShortcutItemModel shortcutItemModel = new ShortcutItemModel()
                        {
                            DeviceId = child.deviceModel.DeviceId,
                            Device = child.deviceModel,
                            Number = index
                        };
                        model.Items.Add(shortcutItemModel);
                    }
                }
                var settingRepository = this.lifetimeScope.Resolve<ISettingRepository>();
                if (settingRepository != null)
                {
                    var result1 = await settingRepository.CreateShortcutAsync(model);
                    // A status code equal to this literal publishes the first toast; any other
                    // code publishes the second.
                    if (result1.StatusCode == "000000")
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("保存当前场景成功"));
                    }
                    else
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("保存当前场景失败"));
                    }
                }
            }
        }

        /// <summary>
        /// 保存当前配置到本地，创建快捷菜单后使用
        /// </summary>
        public Task HandleAsync(SaveLocalSceneMsg message, CancellationToken cancellationToken)
        {
            // An empty layout returns a finished task and leaves the file as it is.
            if (Items.Count <= 0)
            {
                return Task.CompletedTask;
            }

            return Task.Run(() =>
            {
                // The semaphore is taken on the pool thread, so saves from several messages run
                // one after another and each writes the whole file; the finally releases it even
                // when serialising or writing throws.
                _locker.Wait();
                try
                {
                    var shortModel = BuildCurrentShortcutModel();
                    // Newtonsoft writes the Tuple as an object with Item1 holding the user id and
                    // Item2 holding the model.
                    var param = new Tuple<string, ShortcutModel>(lifetimeScope.Resolve<User>().UserId, shortModel);
                    var json = JsonConvert.SerializeObject(param);
                    FileHelper.Save(ConfigPath.LocalScenePath, json);
                }
                finally
                {
                    _locker.Release();
                }
            });
        }

        /// <summary>
        /// Builds the scene with the fixed id ConstValue.LocalShortcut_Id and a fixed name, so each
        /// local save describes the same single scene; the layout mapping and the choice of panes
        /// follow SaveCurrentToShortcutAsync.
        /// </summary>
        private ShortcutModel BuildCurrentShortcutModel()
        {
            var shortModel = new ShortcutModel()
            {
                ShortcutId = ConstValue.LocalShortcut_Id,
                Name = "恢复播放",
                ScreenType = screenType switch
                {
                    ScreenType.RealTimeFour => global::RenbeNor.Domain.ScreenType._4SplitScreen,
                    ScreenType.RealTimeSix => global::RenbeNor.Domain.ScreenType._6SplitScreen,
                    _ => global::RenbeNor.Domain.ScreenType._4SplitScreen
                }
            };

            shortModel.Items = new List<ShortcutItemModel>();
            // Only live panes are saved, as in SaveCurrentToShortcutAsync; playback panes are skipped.
            foreach (RealPreViewModel child in Items.OfType<RealPreViewModel>())
            {
                // As in SaveCurrentToShortcutAsync, Number is the pane's index in the whole Items
                // collection.
                int index = Items.IndexOf(child);
                if (child.deviceModel != null && child.GetPlayStatus())
                {
                    ShortcutItemModel shortcutItemModel = new ShortcutItemModel()
                    {
                        DeviceId = child.deviceModel.DeviceId,
                        Device = child.deviceModel,
                        Number = index
                    };
                    shortModel.Items.Add(shortcutItemModel);
                }
            }

            return shortModel;
        }
    }
}

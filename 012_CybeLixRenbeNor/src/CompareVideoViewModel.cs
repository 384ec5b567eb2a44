/*
 * Runs a comparison screen that keeps an ordered list of image and video files and displays one at
 * a time. CompareFileNumCtrlModel.CurrentNum is read as a 1-based position into
 * CompareFileCollections. New files are inserted at that position, deletes remove from it, and
 * Previous/Next move it. Non-video entries become a frozen in-memory bitmap in VideoSource. Videos
 * go through a container-resolved preview module kept in hikModule, which ReleaseVideo closes
 * before the position moves or a file is added. Recording, zoom and the mark overlay share
 * CanClick as a guard against running again while one is busy.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Autofac;
using Caliburn.Micro;
using Infrastructure;
using MethodDecorator.Fody.Interfaces;
using Albevan.HCNetSDK;
using System.Windows.Controls;
using WIN = System.Windows;
using System.Windows.Controls.Primitives;
using RenbeNor.Domain;


namespace CybeLix.RenbeNor;

/// <summary>
/// hikModule, VideoSource, IsZoom, ModeType, SetStatus and FrameDeccbFun come from
/// BaseVideoViewModel, not from this class.
/// </summary>
public class CompareVideoViewModel : BaseVideoViewModel
{
    /// <summary>
    /// Every lookup reads CompareFileCollections at CurrentNum - 1, so this model's position 1 is
    /// list index 0. A CurrentNum of 0 is treated as having nothing to display.
    /// </summary>
    public CompareFileNumViewModel CompareFileNumCtrlModel
    {
        get => _compareFileNumCtrlModel;
        set
        {
            // Reference comparison, so assigning the same instance again raises no notification.
            if (Equals(_compareFileNumCtrlModel, value))
                return;
            _compareFileNumCtrlModel = value;
            NotifyOfPropertyChange();
        }
    }

    public BindableCollection<CompareFileInfo> CompareFileCollections
    {
        get => _compareFileCollections;
        set
        {
            if (Equals(_compareFileCollections, value))
                return;
            _compareFileCollections = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// PlayMp4File makes this Visible. It returns to Hidden when an image is shown, when a delete
    /// begins and when all files are removed.
    /// </summary>
    public Visibility VideoVisiblity
    {
        get => _videoVisiblity;
        set
        {
            // The enum is compared with ==, so assigning the same value again sends no
            // notification.
            if (_videoVisiblity == value)
                return;
            _videoVisiblity = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Aspect ratio of the displayed entry, starting at 4.0 / 3 (about 1.333). It is set only in
    /// this class, from the stored ratio of the entry reached by navigation or from
    /// AddCompareFile's argument.
    /// </summary>
    public double Ratio
    {
        get => _ratio;
        private set
        {
            if (_ratio == value)
                return;
            _ratio = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Busy flag for recording, zoom and marking. Each of those handlers returns immediately while
    /// it is false and restores it to true when it is done.
    /// </summary>
    public bool CanClick
    {
        get => _canClick;
        set
        {
            if (_canClick == value)
                return;
            _canClick = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Mirrors the record toggle. RecoredMenuEvent uses it to choose start or stop, and it is reset
    /// to false after a failed or throwing start, or when the recorder calls its StartAsync
    /// callback.
    /// </summary>
    public bool RecordChecked
    {
        get => _recordChecked;
        set
        {
            if (_recordChecked == value)
                return;
            _recordChecked = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// VideoZoomEvent copies this into IsZoom. Navigating to another entry sets both to false.
    /// </summary>
    public bool ZoomIsChecked
    {
        get => _zoomIsChecked;
        set
        {
            if (_zoomIsChecked == value)
                return;
            _zoomIsChecked = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// While set, VideoZoomEvent turns the zoom toggle back off and leaves IsZoom unchanged.
    /// </summary>
    public bool ScreenMarkIsChecked
    {
        get => _screenMarkIsChecked;
        set
        {
            if (_screenMarkIsChecked == value)
                return;
            _screenMarkIsChecked = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Whether the mark overlay is open. ShowScreenMarkEvent flips it and attaches or detaches the
    /// menu callbacks to match.
    /// </summary>
    public bool IsShowScreenMarkView
    {
        get => _isShowScreenMarkView;
        set
        {
            if (_isShowScreenMarkView == value)
                return;
            _isShowScreenMarkView = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Injected mark surface. The constructor also assigns it to MarkMenuModel.MarkScreen, so both
    /// point to one instance.
    /// </summary>
    public ScreenMarkViewModel ScreenMarkModel { get; }
    #region # 标记批记

    /// <summary>
    /// 菜单视图模型
    /// </summary>
    public MarkMenuViewModel MarkMenuModel { get; }

    #endregion
    private CompareFileNumViewModel _compareFileNumCtrlModel;
    private BindableCollection<CompareFileInfo> _compareFileCollections = new();
    private Visibility _videoVisiblity = Visibility.Hidden;
    private bool _recordChecked;
    private double _ratio = 4.0 / 3;
    private bool _canClick = true;
    private bool _zoomIsChecked;
    private bool _screenMarkIsChecked;
    private bool _isShowScreenMarkView;
    /// <summary>
    /// Holds the decode delegate handed to PlayFile. PlayMp4File sets it and ReleaseVideo sets it
    /// back to null.
    /// </summary>
    protected PlayCtrlSDK.DECCBFUN PlayCtrlSDKDeccbFun;
    /// <summary>
    /// Set when recording starts. While it is non-null, the next toggle-off stops it.
    /// </summary>
    private ScreenRecorderService _recordService;

    public CompareVideoViewModel(IWindowManager windowManager,
        CacheAccessor cacheAccessor,
        ILifetimeScope lifetimeScope,
        IEventAggregator eventAggregator,
        CompareFileNumViewModel compareFileNumViewModel, ProCommandCore proCommandCore,
        IHikAccountService hikAccountService, ScreenMarkViewModel screenMarkModel,
        MarkMenuViewModel menuViewModel) : base(
        windowManager, cacheAccessor, lifetimeScope,
        eventAggregator, hikAccountService)
    {
        CompareFileNumCtrlModel = compareFileNumViewModel;
        VideoType = VideoType.Compare;
        VideoVisiblity = Visibility.Hidden;
        ScreenMarkModel = screenMarkModel;
        MarkMenuModel = menuViewModel;
        // Gives the menu model the same mark surface this class exposes.
        MarkMenuModel.MarkScreen = ScreenMarkModel;
    }
    /// <summary>
    /// After the view loads, its MainGrid becomes the control the menu model marks on. Views of any
    /// other type leave that control unassigned.
    /// </summary>
    protected override void OnViewLoaded(object view)
    {
        base.OnViewLoaded(view);
        if (view is CompareVideoView compareVideoView)
        {
            MarkMenuModel.ScreenMarkItemControl = compareVideoView.MainGrid;
        }
    }
    /// <summary>
    /// Sends the current entry's path in a ConSendToIMMsg. An empty list produces a toast and a
    /// false result instead.
    /// </summary>
    internal override async Task<bool> SendToIMEvent()
    {
        if (CompareFileCollections.Count == 0)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无资源可以发送,请先添加素材", "", "", 0));
            return false;
        }

        var info = CompareFileCollections.ElementAt(CompareFileNumCtrlModel.CurrentNum - 1);
        await eventAggregator.PublishOnUIThreadAsync(new ConSendToIMMsg(info.FilePath));
        return true;
    }

    internal bool HasFile()
    {
        // A null collection gives false through the lifted comparison, and so does a count of
        // zero.
        return CompareFileCollections?.Count > 0;
    }

    public override bool GetPlayStatus()
    {
        return HasFile();
    }

    /// <summary>
    /// Returns false only for a video entry. The method reads the current entry, so at least one
    /// entry must exist.
    /// </summary>
    internal bool CanMark()
    {
        if (GetCurCompareFileInfo().FileType == FileType.Video)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the non-video paths and the current entry's 1-based position in that subset. Example:
    /// [image A, video B, image C] with CurrentNum 3 yields ([A, C], 2). With CurrentNum 2 the
    /// current entry is B, IndexOf returns -1 and the position is 0.
    /// </summary>
    internal (BindableCollection<string>, int) GetImageFilesCollection()
    {
        var files = new BindableCollection<string>(CompareFileCollections
            .Where(t => t.FileType != FileType.Video)
            .Select(t => t.FilePath));
        var index = files.IndexOf(CompareFileCollections.ElementAt(CompareFileNumCtrlModel.CurrentNum - 1)?.FilePath) + 1;
        return (files, index);
    }


    #region 对比屏幕快捷键事件
    public async Task PreviousCompareFileEvent() => await PreviousCompareFile();

    public async Task NextCompareFileEvent() => await NextCompareFile();
    #endregion

    /// <summary>
    /// At the first position this just shows a toast. Otherwise it clears zoom, releases a playing
    /// video, decrements the position and displays the new entry. Both branches return true.
    /// </summary>
    public override async Task<bool> PreviousCompareFile()
    {
        if (CompareFileNumCtrlModel?.IsFirst() ?? false)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已经是第一个资源啦!", "", "", 0));
        }
        else
        {
            // The chained assignment sets IsZoom to false first, then copies that into
            // ZoomIsChecked.
            ZoomIsChecked = IsZoom = false;
            var info = GetCurCompareFileInfo();
            // The release has to run before the decrement, because afterwards the current entry is
            // the one being moved to.
            if (info.FileType == FileType.Video)
            {
                await ReleaseVideo();
            }

            CompareFileNumCtrlModel.CurrentNum--;
            info = GetCurCompareFileInfo();
            // Ratio is taken from the item that becomes current, after the cursor moves.
            Ratio = info.Ratio;
            // Every non-Video type is shown as an image: decoded into VideoSource with the video
            // surface hidden.
            if (info.FileType != FileType.Video)
            {
                VideoSource = PlayImageFile(info.FilePath);
                VideoVisiblity = Visibility.Hidden;
            }
            else
            {
                await PlayMp4File(info.FilePath);
            }
        }

        return true;
    }

    /// <summary>
    /// Closes and disposes the preview module, nulls it and the callback field, then calls this
    /// object's Dispose. Without a module only Dispose runs. Exceptions from any step are caught
    /// here, so navigation and deletion carry on.
    /// </summary>
    private async Task ReleaseVideo()
    {
        try
        {
            if (hikModule != null)
            {
                await hikModule?.ClosePreviewAsync();
                ((IDisposable)hikModule)?.Dispose();
                hikModule = null;
                PlayCtrlSDKDeccbFun = null;
            }

            Dispose();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Same steps as PreviousCompareFile, but moving forward. The last position only shows a toast,
    /// and both branches return true.
    /// </summary>
    public override async Task<bool> NextCompareFile()
    {
        if (CompareFileNumCtrlModel?.IsLast() ?? false)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已经是最后一个资源啦!", "", "", 0));
        }
        else
        {
            ZoomIsChecked = IsZoom = false;
            var info = GetCurCompareFileInfo();
            if (info.FileType == FileType.Video)
            {
                await ReleaseVideo();
            }

            // Because the increment follows the release, the video that is closed is the entry
            // being left.
            CompareFileNumCtrlModel.CurrentNum++;
            info = GetCurCompareFileInfo();
            // Ratio is read from the item that becomes current, as in PreviousCompareFile.
            Ratio = info.Ratio;
            if (info.FileType != FileType.Video)
            {
                VideoSource = PlayImageFile(info.FilePath);
                VideoVisiblity = Visibility.Hidden;
            }
            else
            {
                await PlayMp4File(info.FilePath);
            }
        }

        return true;
    }

    /// <summary>
    /// Converts the 1-based CurrentNum into an index, so CurrentNum 2 reads element 1. ElementAt on
    /// this list throws ArgumentOutOfRangeException when CurrentNum is 0 or larger than the count.
    /// </summary>
    private CompareFileInfo GetCurCompareFileInfo()
    {
        return CompareFileCollections.ElementAt(CompareFileNumCtrlModel.CurrentNum - 1);
    }

    /// <summary>
    /// 删除对比屏幕指定对比文件
    /// </summary>
    /// <param name="compareFileInfo"></param>
    /// <returns></returns>
    public async Task<bool> DeleteFile(CompareFileInfo compareFileInfo)
    {
        // A null or empty path skips both the release and the delete.
        if (!string.IsNullOrEmpty(compareFileInfo.FilePath))
        {
            var info = new FileInfo(compareFileInfo.FilePath);
            // Only the exact ".mp4" extension releases playback before the delete, and it releases
            // whatever video is current, not necessarily this file.
            if (info.Extension == ".mp4")
            {
                Console.WriteLine("正在关闭");
                await ReleaseVideo();
            }

            try
            {
                Console.WriteLine("正在删除......");
                // A file that no longer exists is skipped, and an IO exception from Delete is
                // caught. Every path returns true.
                if (System.IO.File.Exists(compareFileInfo.FilePath))
                {
                    System.IO.File.Delete(compareFileInfo.FilePath);
                }
            }
            catch
            {
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// 对比删除对比屏幕中素材
    /// </summary>
    /// <returns></returns>
    [PortraitTrack(EventId = PortaitActionEnum.对比删除对比屏幕中素材)]
    public async Task DeleteCompareFileEvent(Button button)
    {
        // IsEnabled on the clicked button marks a delete in progress. DeleteCompareFile catches
        // its own exceptions, so the button is always re-enabled afterwards.
        if (!button.IsEnabled)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("等待上次操作完成", "", "", 0));
            return;
        }

        button.IsEnabled = false;
        await DeleteCompareFile();
        button.IsEnabled = true;
    }

    public override async Task<bool> DeleteCompareFile()
    {
        // Hidden at the start. Below, only a video entry makes it visible again.
        VideoVisiblity = Visibility.Hidden;
        try
        {
            if (CompareFileCollections.Count > 0)
            {
                var info = GetCurCompareFileInfo();
                // The entry leaves the list before its file is deleted, so the lookup after
                // RemoveIndex works on the shortened list.
                CompareFileCollections.RemoveAt(
                    CompareFileNumCtrlModel.CurrentNum - 1);
                CompareFileNumCtrlModel.RemoveIndex();
                ConsoleManager.WriteDebug("DeleteCompareFile===准备删除素材==" + info.FilePath);
                await DeleteFile(info);
                ConsoleManager.WriteDebug("DeleteCompareFile===素材已删除==" + info.FilePath);
                // RemoveIndex decides the new position. Above 0 that entry is displayed. At 0 the
                // list is empty, the status is closed and zoom is turned off.
                if (CompareFileNumCtrlModel.CurrentNum > 0)
                {
                    info = GetCurCompareFileInfo();
                    if (info.FileType == FileType.Video)
                    {
                        await PlayMp4File(info.FilePath);
                    }
                    else
                    {
                        VideoSource = PlayImageFile(info.FilePath);
                    }
                }
                else
                {
                    SetStatus(VideoStatus.Closed);
                    if (IsZoom)
                    {
                        IsZoom = false;
                    }
                }
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("没有可删除的资源!", "", "", 0));
            }

            return true;
        }
        catch (Exception e)
        {
            // The exception message is shown as a toast, and the result is still true.
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(e.Message, "", "", 0));
            return true;
        }
    }

    /// <summary>
    /// Closes only when the current entry is a video, and returns the Success flag of that close.
    /// An empty list or an image entry returns true.
    /// </summary>
    public override async Task<bool> TryCloseFile()
    {
        ConsoleManager.WriteDebug("尝试关闭对比屏幕播放的文件");
        if (CompareFileCollections.Count > 0)
        {
            var info = GetCurCompareFileInfo();
            if (info.FileType == FileType.Video)
            {
                ConsoleManager.WriteDebug("尝试关闭对比屏幕播放的文件==" + info.FilePath);
                // With no open preview module there is nothing to close.
                if (hikModule == null)
                {
                    return true;
                }
                var res = await hikModule.ClosePreviewAsync();
                ConsoleManager.WriteDebug($"尝试关闭对比屏幕播放的文件==结果=={res}");
                return res.Success;
            }
        }

        ConsoleManager.WriteDebug("尝试关闭对比屏幕播放的文件================操作完成");
        return true;
    }

    /// <summary>
    /// 添加对比屏幕
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileType"></param>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public async Task<bool> AddCompareFile(string path, FileType fileType = FileType.Image, double ratio = 1)
    {
        ConsoleManager.WriteInfo($"AddCompareFile:path==={path}===FileType:{fileType}");
        try
        {
            // With existing entries, a playing video is released before the new file takes over
            // the display.
            if (CompareFileCollections?.Count > 0)
            {
                if (GetCurCompareFileInfo().FileType == FileType.Video)
                {
                    await ReleaseVideo();
                }
                // The insert at CurrentNum - 1 puts the new item at the current index and moves
                // the previous current entry one place later. For example, CurrentNum 1 puts the
                // new item at index 0 and the old one at index 1.
                CompareFileCollections.Insert(CompareFileNumCtrlModel.CurrentNum - 1, new
                    CompareFileInfo
                    (path, fileType, ratio));
                CompareFileNumCtrlModel.AddIndex();
            }
            else
            {
                // Empty list: status becomes Opened, the item goes to index 0 and the position
                // model is set up with a count of 1.
                SetStatus(VideoStatus.Opened);
                CompareFileCollections.Insert(0, new CompareFileInfo
                    (path, fileType, ratio));
                CompareFileNumCtrlModel.InitNum(CompareFileCollections.Count);
            }

            // A Video path plays through PlayMp4File, and any other type is decoded as an image.
            // Only Image and Video trigger a success toast.
            if (fileType == FileType.Video)
            {
                await PlayMp4File(path);
            }
            else
            {
                VideoSource = PlayImageFile(path);
                VideoVisiblity = Visibility.Hidden;
            }

            if (fileType == FileType.Image)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("成功添加图片对比", "", "", 0)
                {
                    Owner = GetView()
                });
            }
            else if (fileType == FileType.Video)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("成功添加视频对比", "", "", 0)
                {
                    Owner = GetView()
                });
            }

            // Ratio takes the argument, which defaults to 1, once the display has switched.
            Ratio = ratio;
            return await Task.FromResult(true);
        }
        catch (Exception ex)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(ex.Message, "", "", 0));
            ConsoleManager.WriteError(ex.Message);
            return false;
        }
    }

    #region 播放视频

    /// <summary>
    /// 播放视频视频
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public async Task<HikDoResult> PlayMp4File(string path)
    {
        // The surface is made visible and the Opening status shown before loading, so the loading
        // text appears while PlayFile runs.
        VideoVisiblity = Visibility.Visible;
        SetStatus(VideoStatus.Opening, "加载中...");

        // Each call resolves a new preview module. It is stored in hikModule only when PlayFile
        // succeeds. On failure it is dropped and the status carries the result message.
        var filePreviewModule = lifetimeScope.Resolve<IFilePreviewModule>();
        PlayCtrlSDKDeccbFun = FrameDeccbFun;

        // The third argument is a callback that replays the same path: it releases the video,
        // waits 100 ms, then calls PlayMp4File again.
        var result = await filePreviewModule.PlayFile(path, PlayCtrlSDKDeccbFun, async (x, y) =>
        {
            await ReleaseVideo();
            await Task.Delay(100);
            await PlayMp4File(path);
        });
        if (!result.Success)
        {
            SetStatus(VideoStatus.Closed, "", result.Message);
            filePreviewModule = null;
            return result;
        }
        else
        {
            hikModule = filePreviewModule;
            SetStatus(VideoStatus.Opened);
        }

        return result;
    }

    public BitmapImage PlayImageFile(string path)
    {
        // The bytes are read up front and decoded with OnLoad, so the bitmap holds no handle on
        // the file and DeleteFile can remove an image that is on screen. Freeze makes it read-only
        // and usable from any thread.
        BitmapImage i = new();
        i.BeginInit();
        i.CacheOption = BitmapCacheOption.OnLoad;
        i.StreamSource = new MemoryStream(System.IO.File.ReadAllBytes(path));
        i.EndInit();
        i.Freeze();
        return i;
    }

    /// <summary>
    /// Close runs only when close is true, clearing the entries and deleting their files before the
    /// base deactivation.
    /// </summary>
    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        if (close)
        {
            await Close();
        }

        await base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// 退出对比屏幕
    /// </summary>
    /// <returns></returns>
    internal override async Task<bool> Close(bool needResetDevice = true)
    {
        ConsoleManager.WriteInfo($"dddddddddddddddddddddddd========删除关闭所有的对比屏幕素材");
        // Order matters: the mark menus are removed and the status closed, then the files are
        // deleted while the list still lists them, then the list is cleared and the position reset
        // to 0.
        await RemoveAllCheckMenuAsync();
        SetStatus(VideoStatus.Closed);
        await DeleteAllFile();
        CompareFileCollections.Clear();
        CompareFileNumCtrlModel.InitNum(0);
        VideoSource = null;
        return true;
    }

    /// <summary>
    /// Deletes every listed file but keeps the list entries, which Close clears next. Each ".mp4"
    /// path releases playback before its delete.
    /// </summary>
    private async Task DeleteAllFile()
    {
        foreach (var file in CompareFileCollections)
        {
            await DeleteFile(file);
        }

        VideoVisiblity = Visibility.Hidden;
    }

    /// <summary>
    /// Hides the window so the entries and files stay in place. A running recording is stopped
    /// first by setting RecordChecked to false, which sends RecoredMenuEvent down its stop path.
    /// </summary>
    public async Task ExitCompareEvent()
    {
        if (GetView() is Window window)
        {
            if (RecordChecked)
            {
                RecordChecked = false;
                await RecoredMenuEvent(null);
            }

            window.Hide();
        }
    }

    /// <summary>
    /// Closes the window rather than hiding it. This does nothing when the view is not a Window.
    /// </summary>
    public void CloseCompareEvent()
    {
        if (GetView() is Window window)
        {
            window.Close();
        }
    }

    /// <summary>
    /// Shows the window and activates it, for example after ExitCompareEvent has hidden it.
    /// Non-Window views are ignored.
    /// </summary>
    public void ShowCompareEvent()
    {
        if (GetView() is Window window)
        {
            window.Show();
            window.Activate();
        }
    }

    /// <summary>
    /// 对比屏幕录制
    /// </summary>
    /// <returns></returns>
    [PortraitTrack(EventId = PortaitActionEnum.对比屏幕录制)]
    public async Task RecoredMenuEvent(System.Windows.Controls.Primitives.ToggleButton toggle)
    {
        // At this point RecordChecked already reflects the toggle: true starts a recording and
        // false stops the stored recorder.
        if (!CanClick) return;
        CanClick = false;
        try
        {
            if (RecordChecked)
            {
                // Static form of Autofac's Resolve extension method, the same call as
                // lifetimeScope.Resolve.
                _recordService = Autofac.ResolutionExtensions.Resolve<ScreenRecorderService>(lifetimeScope);
                // The callback given to StartAsync resets the toggle through Execute.OnUIThread,
                // so the change runs on the UI thread.
                var started = await _recordService.StartAsync("对比", () =>
                {
                    Caliburn.Micro.Execute.OnUIThread(() => RecordChecked = false);
                });
                // A false result turns the toggle back off so that it matches the recorder's real
                // state.
                if (!started)
                {
                    RecordChecked = false;
                }
            }
            else if (_recordService != null)
            {
                await _recordService.StopAsync();
                _recordService = null;
            }
        }
        catch (Exception ex)
        {
            // The error is logged and the toggle reset. The finally block restores CanClick
            // whatever happens.
            Serilog.Log.Error(ex, "录制失败");
            RecordChecked = false;
        }
        finally
        {
            CanClick = true;
        }
    }

    /// <summary>
    /// Resets RecordChecked on the UI thread, then shows the given message as a toast.
    /// </summary>
    private async Task ResetRecordingStateAsync(string message)
    {
        Caliburn.Micro.Execute.OnUIThread(() => RecordChecked = false);
        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(message, "", "", 0));
    }

    /// <summary>
    /// 编码视频放大和收缩
    /// </summary>
    [PortraitTrack(EventId = PortaitActionEnum.编码视频放大和收缩)]
    public void VideoZoomEvent()
    {
        // While marking is active, zoom is refused: ZoomIsChecked is reset and IsZoom stays as it
        // was. Otherwise IsZoom takes the toggle's value.
        if (!CanClick) return;
        if (ScreenMarkIsChecked)
        {
            ZoomIsChecked = false;
            return;
        }

        CanClick = false;
        IsZoom = ZoomIsChecked;
        CanClick = true;
    }
    #endregion

    #region 标记与批记

    /// <summary>
    /// 标记/批记 - 显示标记批记界面或关闭标记批记界面
    /// </summary>
    /// <param name="toggleButton"></param>
    [PortraitTrack(EventId = PortaitActionEnum.对比屏幕标记)]
    public void ShowScreenMarkEvent(ToggleButton toggleButton)
    {
        // Opens or closes the mark overlay. Closing removes the message handler, clears the
        // compare-screen callback and exits the menu. Opening installs the callbacks, and the
        // message option appears only in Consultation mode.
        if (!CanClick) return;
        CanClick = false;
        try
        {
            if (IsShowScreenMarkView)
            {
                IsShowScreenMarkView = false;
                // Detaches the handler assigned when the overlay opened. If it was never attached,
                // -= leaves the action as it was.
                MarkMenuModel.SendMarkImageToMessgeAction -= SendMarkImageToIMMessageEvent;
                MarkMenuModel.SendMarkImageToCompareScreenAction = null;
                MarkMenuModel.Exit();
            }
            else
            {
                IsShowScreenMarkView = true;
                MarkMenuModel.IsShowSendMarkImageToCompareScreen = true;
                if (ModeType == ModeType.Consultation)
                {
                    MarkMenuModel.IsShowSendMarkImageToMessge = true;
                    MarkMenuModel.SendMarkImageToMessgeAction = SendMarkImageToIMMessageEvent;
                }
                // An image sent back from marking is inserted as a new Image entry at the current
                // position, and then the menu exits.
                MarkMenuModel.SendMarkImageToCompareScreenAction = async @file =>
                {
                    await AddCompareFile(@file, FileType.Image);
                    MarkMenuModel.Exit();
                };
                // If the menu exits by itself, this unchecks the passed-in toggle button, marks
                // the overlay closed and clears the shared mark surface.
                MarkMenuModel.ScreenMarkExitAction = () =>
                {
                    toggleButton.IsChecked = false;
                    IsShowScreenMarkView = false;
                    MarkMenuModel.MarkScreen.ClearNotNull();
                };
            }
        }
        finally
        {
            CanClick = true;
        }
    }

    /// <summary>
    /// 发送标记图片到消息
    /// </summary>
    /// <param name="filePath"></param>
    private async void SendMarkImageToIMMessageEvent(string filePath)
    {
        // async void because it is assigned to the menu's string action, which has no task to
        // return.
        await eventAggregator.PublishOnUIThreadAsync(new ConSendToIMMsg(filePath));
    }
    #endregion
}

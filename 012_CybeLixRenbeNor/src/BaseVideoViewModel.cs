/*
 * Drives one video pane of a WPF window: a Caliburn.Micro screen that holds the playback state the
 * view binds to, opens the signal-selection dialog, and closes or disposes what it plays. Decoded
 * YV12 frames arrive at FrameDeccbFun, which builds a pixel converter and a WriteableBitmap from
 * the first frame, checks playback frames for a no-signal picture, and hands each frame to
 * RenderFrame to convert it to BGRA and copy it into the bitmap on the UI thread. For live video,
 * a background loop started by StartRealtimeSignalStateMonitor polls the device's signal state
 * instead. Toolbar toggles are kept as bit flags in CheckedMenus and broadcast through the event
 * aggregator, and many members are virtual defaults that subclasses can override. Close and
 * Dispose release the module, converter, bitmap and pinned frame, so after Close the next decoded
 * frame rebuilds them.
 */
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using RenbeNor.Domain;
using Hardcodet.Wpf.TaskbarNotification;
using Infrastructure;
using MethodDecorator.Fody.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Serilog;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Volo.Abp.DependencyInjection;
using CybeLix.CustomCtlLibrary;
using CybeLix.RenbeNor.CameraModule.Data;
using CybeLix.RenbeNor.EventBus;
using CybeLix.RenbeNor.VideoModule.NoSignal;
using Albevan.FFMPEG;
using Albevan.HCNetSDK;
using static Albevan.HCNetSDK.PlayCtrlSDK;
namespace CybeLix.RenbeNor;

/// <summary>
/// Abstract base for video panes, marked transient through ITransientDependency and disposable, so
/// each resolved instance owns its own module, converter, bitmap and pinned frame.
/// </summary>
public abstract class BaseVideoViewModel : Screen, IHaveDisplayName, IModeType, ITransientDependency, IDisposable
{
    protected readonly IEventAggregator eventAggregator;
    protected readonly ILifetimeScope lifetimeScope;
    protected readonly IHikAccountService hikAccountService;
    /// <summary>
    /// Preview module for the current stream. Null means nothing is playing, which GetPlayStatus
    /// reports as false; Close, FormatClear and Dispose dispose it and set it back to null.
    /// </summary>
    public IPreviewModule hikModule;

    //视频源
    private System.Windows.Media.ImageSource _VideoSource;
    private string _ProcessText;
    private VideoStatus _VideoStatus;
    private string _NotifyMessage;
    /// <summary>
    /// Bit flags of the toggled toolbar buttons; within this class they change only through
    /// AddCheckMenu, RemoveCheckMenu and RemoveAllCheckMenuAsync.
    /// </summary>
    private MenuButtonType _CheckedMenus;
    private bool _IsMax;
    private bool _IsZoom;
    private bool _IsCamera;
    /// <summary>
    /// Defaults to QualityControl, the mode in which live switches and closes publish
    /// SaveLocalSceneMsg.
    /// </summary>
    private ModeType _ModeType = ModeType.QualityControl;

    //视频类型
    private VideoType _VideoType = VideoType.Real;
    internal readonly IWindowManager windowManager;
    private DeviceModel _deviceModel;

    /// <summary>
    /// 是否启用比例
    /// </summary>
    private bool _IsRatioEnabled;

    ///控制方式
    private int _ControlType;

    /// <summary>
    /// 是否回放
    /// </summary>
    private bool _BackVideoSelected;

    /// <summary>
    /// 高拍仪模式下，视频抓拍按钮是否显示边线
    /// </summary>
    private bool _IsVideoReadBorder;

    /// <summary>
    /// 控制检窗口类型
    /// </summary>
    private int _ControlVideoType = 1;

    /// <summary>
    /// 是否显示无信号标记
    /// </summary>
    private bool _IsNoSignalVisible;

    /// <summary>
    /// Holds a decode callback delegate; Close and Dispose set it to null.
    /// </summary>
    protected Albevan.HCNetSDK.PlayCtrlSDK.DECCBFUN _fnDEC;

    //内存像素转换
    protected AVPixelFormatConverter _vfc;

    //显存渲染
    protected WriteableBitmap _nvrWriteableBitmap;
    /// <summary>
    /// Both start at 0 and Close resets them to -1. ExceptionCallback reacts only when both match
    /// its arguments, and StartRealtimeSignalStateMonitor does nothing while _loginedId is
    /// negative.
    /// </summary>
    protected int _loginedId;
    protected int _playHandle;
    /// <summary>
    /// Frame descriptor reused for every decoded frame: CreatePixelConverter sets its size once,
    /// and RenderFrame rewrites its plane pointers and line sizes for each frame.
    /// </summary>
    private FFmpeg.AutoGen.Abstractions.AVFrame _avFrame;

    /// <summary>
    /// Allocated in CreatePixelConverter; Close and Dispose free it only when IsAllocated, so a
    /// second release is skipped.
    /// </summary>
    private GCHandle _av_frame_handle;

    /// <summary>
    /// 流类型（主码流、子码流）
    /// </summary>
    private Albevan.HCNetSDK.StreamType _curremtType = Albevan.HCNetSDK.StreamType.SubStream;
    /// <summary>
    /// False until the first playback frame has been inspected; that first inspection bypasses the
    /// throttle and, if it finds no signal, shows the marker at once.
    /// </summary>
    private bool _hasCheckedFirstNoSignalFrame;
    private readonly NoSignalFrameDetector _noSignalFrameDetector = new NoSignalFrameDetector();
    /// <summary>
    /// Sits between the per-frame detector and IsNoSignalVisible, built with stable counts of 2 and
    /// 3. UpdateNoSignalByFrame feeds it one result per throttled check, and ResetNoSignalState
    /// resets it.
    /// </summary>
    private readonly NoSignalVisibilityGate _noSignalVisibilityGate = new NoSignalVisibilityGate(showStableCount: 2, hideStableCount: 3);
    /// <summary>
    /// Minimum gap between frame inspections during playback; at 25 frames per second (40 ms apart)
    /// about one frame in 13 is inspected.
    /// </summary>
    private readonly TimeSpan _noSignalFrameCheckInterval = TimeSpan.FromMilliseconds(500);
    private DateTime _lastNoSignalFrameCheckUtc = DateTime.MinValue;
    /// <summary>
    /// Non-null from StartRealtimeSignalStateMonitor until StopRealtimeSignalStateMonitor cancels,
    /// disposes and clears it.
    /// </summary>
    private CancellationTokenSource _signalStateMonitorCts;

    public BaseVideoViewModel(IWindowManager windowManager, CacheAccessor cacheAccessor, ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IHikAccountService hikAccountService)
    {
        this.windowManager = windowManager;
        this.lifetimeScope = lifetimeScope;
        this.eventAggregator = eventAggregator;
        this.hikAccountService = hikAccountService;
        // A new pane starts with the main or sub stream choice held in the shared cache.
        StreamType = cacheAccessor.CurStreamType;
    }
    #region 属性

    /// <summary>
    /// Each property below raises change notification only when the value actually changes, so
    /// assigning the same value twice sends no binding update.
    /// </summary>
    public System.Windows.Media.ImageSource VideoSource
    {
        get
        {
            return _VideoSource;
        }
        set
        {
            if(Equals(_VideoSource,value))
            {
                return;
            }
            _VideoSource = value;
            NotifyOfPropertyChange();
        }
    }

    public string ProcessText
    {
        get
        {
            return _ProcessText;
        }
        set
        {
            // Ordinal comparison: strings that differ only by case still count as a change.
            if(string.Equals(_ProcessText,value,StringComparison.Ordinal))
            {
                return;
            }
            _ProcessText = value;
            NotifyOfPropertyChange();
        }
    }

    public VideoStatus VideoStatus
    {
        get
        {
            return _VideoStatus;
        }
        set
        {
            if(_VideoStatus==value)
            {
                return;
            }
            _VideoStatus = value;
            NotifyOfPropertyChange();
        }
    }

    public string NotifyMessage
    {
        get
        {
            return _NotifyMessage;
        }
        set
        {
            if(string.Equals(_NotifyMessage,value,StringComparison.Ordinal))
            {
                return;
            }
            _NotifyMessage = value;
            NotifyOfPropertyChange(()=>NotifyMessage);
        }
    }

    public MenuButtonType CheckedMenus
    {
        get
        {
            return _CheckedMenus;
        }
        set
        {
            if(_CheckedMenus==value)
            {
                return;
            }
            _CheckedMenus = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsMax
    {
        get
        {
            return _IsMax;
        }
        set
        {
            if(_IsMax==value)
            {
                return;
            }
            _IsMax = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsZoom
    {
        get
        {
            return _IsZoom;
        }
        set
        {
            if(_IsZoom==value)
            {
                return;
            }
            _IsZoom = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsCamera
    {
        get
        {
            return _IsCamera;
        }
        set
        {
            if(_IsCamera==value)
            {
                return;
            }
            _IsCamera = value;
            NotifyOfPropertyChange();
        }
    }

    public ModeType ModeType
    {
        get
        {
            return _ModeType;
        }
        set
        {
            if(_ModeType==value)
            {
                return;
            }
            _ModeType = value;
            NotifyOfPropertyChange();
        }
    }

    public VideoType VideoType
    {
        get
        {
            return _VideoType;
        }
        set
        {
            if(_VideoType==value)
            {
                return;
            }
            _VideoType = value;
            NotifyOfPropertyChange();
        }
    }

    public DeviceModel deviceModel
    {
        get
        {
            return _deviceModel;
        }
        set
        {
            if(Equals(_deviceModel,value))
            {
                return;
            }
            // RatioValue and DeviceMark are computed from deviceModel, so their notifications are
            // raised here as well; both read as null-safe when the model is cleared.
            _deviceModel = value;
            //通知改变 画面分辨
            NotifyOfPropertyChange(nameof(RatioValue));
            NotifyOfPropertyChange(()=>DeviceMark);//跟随改变
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Protected backing for CurrentStreamType; a change also notifies CurrentStreamType so
    /// bindings to the public property refresh.
    /// </summary>
    protected Albevan.HCNetSDK.StreamType StreamType
    {
        get
        {
            return _curremtType;
        }
        set
        {
            if(_curremtType==value)
            {
                return;
            }
            _curremtType = value;
            NotifyOfPropertyChange(() => CurrentStreamType);
            NotifyOfPropertyChange();
        }
    }

    public Albevan.HCNetSDK.StreamType CurrentStreamType
    {
        get
        {
            return StreamType;
        }
        set
        {
            if(CurrentStreamType==value)
            {
                return;
            }
            // The StreamType setter already notifies CurrentStreamType, so the next line raises
            // that notification a second time.
            StreamType = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Computed on demand from the device's ratio; the extension is called with null when no device
    /// is set. It is notified by the deviceModel setter and by RealPlay and BackPlay.
    /// </summary>
    public double RatioValue => (deviceModel?.Ratio).GetRatioValue();

    /// <summary>
    /// 比例是否启用
    /// </summary>
    public bool IsRatioEnabled
    {
        get
        {
            return _IsRatioEnabled;
        }
        set
        {
            if(_IsRatioEnabled==value)
            {
                return;
            }
            _IsRatioEnabled = value;
            NotifyOfPropertyChange();
        }
    }

    public int ControlType
    {
        get
        {
            return _ControlType;
        }
        set
        {
            if(_ControlType==value)
            {
                return;
            }
            _ControlType = value;
            NotifyOfPropertyChange();
        }
    }

    public bool BackVideoSelected
    {
        get
        {
            return _BackVideoSelected;
        }
        set
        {
            if(_BackVideoSelected==value)
            {
                return;
            }
            _BackVideoSelected = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsVideoReadBorder
    {
        get
        {
            return _IsVideoReadBorder;
        }
        set
        {
            if(_IsVideoReadBorder == value)
            {
                return;
            }
            _IsVideoReadBorder = value;
            NotifyOfPropertyChange();
        }
    }

    public int ControlVideoType
    {
        get
        {
            return _ControlVideoType;
        }
        set
        {
            if(_ControlVideoType==value)
            {
                return;
            }
            _ControlVideoType = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsNoSignalVisible
    {
        get
        {
            return _IsNoSignalVisible;
        }
        set
        {
            if(_IsNoSignalVisible == value)
            {
                return;
            }
            _IsNoSignalVisible = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Null whenever no device is set.
    /// </summary>
    public DeviceMarkModel DeviceMark => deviceModel?.DeviceMark;

    #endregion

    /// <summary>
    /// IsRatioEnabled starts false, so the toggle here turns it on and adds EnableRatio; every
    /// initialized pane begins with the ratio enabled.
    /// </summary>
    protected override Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        //更新视频比例的高度和宽度
        SetRatioEnabled();
        return base.OnInitializeAsync(cancellationToken);
    }

    /// <summary>
    /// 比例启用
    /// </summary>
    internal void SetRatioEnabled()
    {
        //记录改变之前的状态
        ConsoleManager.WriteInfo("比例启用:" + CheckedMenus.ToString());
        // IsMax is saved, forced to false around the toggle, then restored. When it was true,
        // listeners see it go false and back to true, with a notification each time.
        var isMax = IsMax;
        IsMax = false;
        // Toggles the flag and mirrors it in CheckedMenus: from None, enabling gives EnableRatio,
        // and disabling again gives None.
        IsRatioEnabled = !IsRatioEnabled;
        if(IsRatioEnabled)//当前已经启用
        {
            AddCheckMenu(MenuButtonType.EnableRatio);
        }
        else
        {
            RemoveCheckMenu(MenuButtonType.EnableRatio);
        }
        IsMax = isMax;
        ConsoleManager.WriteInfo("比例启用:" + CheckedMenus.ToString());
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        await base.OnActivateAsync(cancellationToken);
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        ConsoleManager.WriteInfo($"BaseVideoViewModel:OnDeactivateAsync======{deviceModel?.DeviceName}===close：{close}==");
        await base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// 只取消放大 缩小按钮状态
    /// </summary>
    internal void CancelCheckedStatus()
    {
        IsZoom = false;
        IsMax = false;
        // IsMax is cleared but only the Zoom flag is removed from CheckedMenus.
        RemoveCheckMenu(MenuButtonType.Zoom);
    }

    /// <summary>
    /// 显示信号列表窗口
    /// </summary>
    /// <returns></returns>
    public virtual async Task<bool?> ClickEvent()
    {
        // Sets up the selection dialog for a single device, in playback mode when this pane plays
        // recordings, with both callbacks pointing back at this pane.
        var cameraListViewModel = lifetimeScope.Resolve<SignalViewModel>();
        cameraListViewModel.IsBackPlay = VideoType == VideoType.BackPlay;
        cameraListViewModel.SelectDeviceAction = GetSelectDeviceCallBackEvent;
        cameraListViewModel.SelectMultDeviceAction = GetSelectMutilDeviceCallBackEvent;
        cameraListViewModel.IsMult = false;
        cameraListViewModel.ModeType = ModeType;
        // The device tree is filled here only in Consultation mode, from the playback or live
        // conference list that matches VideoType.
        if(ModeType == ModeType.Consultation)
        {
            await cameraListViewModel.CreateDeviceTreeList(VideoType == VideoType.BackPlay ? ConferenceUtils.BackDeviceList: ConferenceUtils.RealDeviceList, "");
        }
        // OpenCloseEvent treats only a true result as a completed switch.
        var result = await windowManager.ShowDialogAsync(cameraListViewModel);
        return result;
    }

    /// <summary>
    /// 多画面分割 选中设备回调
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private async Task GetSelectMutilDeviceCallBackEvent(List<DeviceModel> obj, ShortcutModel shortItem = null, BaseVideoViewModel baseVideo = null, VideoType video = VideoType.Real)
    {
        // Multi-selection is not played here; the chosen devices are forwarded in a
        // SignalShortcutMsg.
        await this.eventAggregator.PublishOnUIThreadAsync(new SignalShortcutMsg(obj, shortItem, baseVideo, video));
    }

    /// <summary>
    /// 信号切换
    /// </summary>
    /// <param name="deviceModel"></param>
    /// <returns></returns>
    public async Task GetSelectDeviceCallBackEvent(bool isbackPlay,
        DeviceModel deviceModel, DateTime? beginTime, DateTime? endTime)
    {
        // A null device skips playing and scene saving, but the menu-state broadcast below can
        // still run if something is playing.
        if(deviceModel != null)
        {
            if(isbackPlay)
            {
                // Playback needs the device's BackDevice; without one, only a toast is shown and
                // nothing plays.
                if(deviceModel.BackDevice!=null)
                {
                    await BackPlay(deviceModel.BackDevice, beginTime, endTime);

                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("没有回放信号","","",0));
                }
            }
            else
            {
                await RealPlay(deviceModel);
            }
            // Set after playing, so it replaces what RealPlay or BackPlay stored. With the base
            // BackPlay that was the BackDevice, so in playback deviceModel ends up as the selected
            // outer model. It is set even when no playback device existed.
            this.deviceModel = deviceModel;
            //只针对分屏处理  并且是会场模式才有缩略图
            if (!isbackPlay && ModeType == ModeType.QualityControl)
            {
                await this.eventAggregator.PublishOnUIThreadAsync(new SaveLocalSceneMsg());
            }
        }

        // Menu state is published only when the module reports playing, so a play that failed or
        // was skipped sends nothing.
        if(GetPlayStatus())
        {
            await SendCheckMenuHandlerAsync();
        }
    }

    public virtual async Task RealPlay(DeviceModel deviceModel,bool isUpdateChecked=true)
    {
        // Stops live polling without its own reset, resets the no-signal state explicitly, binds
        // the device, and refreshes IsCamera and RatioValue. Starting a stream is left to
        // overrides.
        StopRealtimeSignalStateMonitor(resetNoSignalState: false);
        ResetNoSignalState();
        this.deviceModel = deviceModel;
        SetIsCamera();
        NotifyOfPropertyChange(nameof(RatioValue));
        await Task.CompletedTask;
    }

    public virtual async Task BackPlay(DeviceModel deviceModel, DateTime? beginTime, DateTime? endTime)
    {
        // Same preparation as RealPlay; the time range is not used in this base version.
        StopRealtimeSignalStateMonitor(resetNoSignalState: false);
        ResetNoSignalState();
        this.deviceModel = deviceModel;
        SetIsCamera();
        NotifyOfPropertyChange(nameof(RatioValue));
        await Task.CompletedTask;
    }

    internal virtual async Task<HikDoResult> VideoCompareEvent(string fileName)
    {
        // Needs hikModule to be set; StopVideoCompareEvent, by contrast, returns success when
        // there is no module.
        return await hikModule.StartSaveDataAsync(fileName, 1u);
    }

    /// <summary>
    /// 停止比对取流
    /// </summary>
    internal virtual async Task<HikDoResult> StopVideoCompareEvent()
    {
        if(hikModule is not null)
        {
            return await hikModule.StopSaveDataAsync();
        }
        return await Task.FromResult(new HikDoResult(true));
    }

    /// <summary>
    /// 获取播放状态
    /// </summary>
    public virtual bool GetPlayStatus()
    {
        // No module counts as not playing; otherwise the module's own status decides. Most open
        // and close paths in this class branch on this result.
        if(hikModule==null)
        {
            return false;
        }
        return hikModule.GetPlayStatus();
    }

    /// <summary>
    /// 获取设备名称并输出
    /// </summary>
    public virtual string GetDeviceName()
    {
        return deviceModel?.DeviceName;
    }

    internal virtual async Task<(int status, bool ResultBool)> OpenCloseEvent()
    {
        // Works as a toggle. When playing, it closes and returns status 0 with the close result;
        // otherwise it opens the selection dialog and returns status 1 with whether the dialog
        // returned true.
        if(GetPlayStatus())
        {
            var res = await Close();
            // Scene saving after a close is limited to live video in QualityControl mode, matching
            // the switch path.
            if(ModeType == ModeType.QualityControl && VideoType == VideoType.Real)//只针对 真实讲座
            {
                await this.eventAggregator.PublishOnUIThreadAsync(new SaveLocalSceneMsg());
            }
            return (0, res);
        }
        else
        {
            if(await ClickEvent()==true)
            {
                return await Task.FromResult((1, true));//切换 不需要截图
            }
            return await Task.FromResult((1, false));
        }
    }

    /// <summary>
    /// 格式化数据
    /// </summary>
    /// <returns></returns>
    internal async Task<bool> FormatData()
    {
        try
        {
            // Only a playing pane is closed; a pane with nothing playing reports success. Unlike
            // Close, this keeps the module, converter and bitmap.
            if(GetPlayStatus())
            {
                SetStatus(VideoStatus.Opened, "正在关闭资源...");
                var result = await hikModule?.ClosePreviewAsync();
                SetStatus(VideoStatus.Closed);
                return result.Success;
            }
            return true;
        }
        catch(Exception e)
        {
            // Any exception becomes false, and only its message is logged.
            Log.Error(e.Message);
            return false;
        }
    }

    /// <summary>
    /// 移除所有勾勾状态 不移除录屏！！！
    /// </summary>
    /// <returns></returns>
    internal async void FormatClear()
    {
        // Because this is async void, callers cannot await it, and the disposal below runs only
        // after the menu broadcast completes. ScreenRecord is kept by RemoveAllCheckMenuAsync.
        await RemoveAllCheckMenuAsync();
        hikModule?.Dispose();
        hikModule = null;
        IsZoom = false;
        IsMax = false;
        VideoSource = null;
        deviceModel = null;
    }

    /// <summary>
    /// 抓图
    /// </summary>
    /// <param name="path"></param>
    /// <param name="ratio"></param>
    /// <returns></returns>
    internal virtual async Task<HikDoResult> GetVideoScreenshot(string path, double ratio = double.NaN)
    {
        // The module returns JPEG bytes in Data. On success they are compressed into path with
        // ratio (NaN when not given), Success becomes the compression result, and Data is replaced
        // by the path string. A failed capture is returned unchanged.
        var result = await hikModule?.PlayM4JPEGPictureAsync();
        if(result.Success)
        {
            result.Success = ImageCommon.CompressionImage(path, result.Data as byte[], ratio);
            result.Data = path;
        }
        return result;
    }

    /// <summary>
    /// 摄像头播放开启关闭
    /// </summary>
    /// <param name="isOpen">是否开启</param>
    /// <returns></returns>
    public virtual async Task<bool> OpenVoice(bool isOpen)
    {
        // Base version only reports true.
        return await Task.FromResult(true);
    }

    /// <summary>
    /// 删除比较文件
    /// </summary>
    public virtual async Task<bool> DeleteCompareFile()
    {
        // The compare-file members below return fixed values in this base class: false for delete,
        // add, IM send, previous and next, and true for TryCloseFile.
        return await Task.FromResult(false);
    }

    /// <summary>
    /// 尝试关闭文件比较 如果是比较开启状态 执行关闭
    /// </summary>
    public virtual async Task<bool> TryCloseFile()
    {
        return await Task.FromResult(true);
    }

    /// <summary>
    /// 将文件添加到比较模式（支持多个文件的比较）。
    /// </summary>
    public virtual async Task<bool> AddCompareFile(string path, FileType fileType = FileType.Image)
    {
        return await Task.FromResult(false);
    }

    /// <summary>
    /// 导码发送到IM
    /// </summary>
    internal virtual async Task<bool> SendToIMEvent()
    {
        return await Task.FromResult(false);
    }

    /// <summary>
    /// 上一个比较文件
    /// </summary>
    public virtual async Task<bool> PreviousCompareFile()
    {
        return await Task.FromResult(false);
    }

    /// <summary>
    /// 下一个比较文件
    /// </summary>
    public virtual async Task<bool> NextCompareFile()
    {
        return await Task.FromResult(false);
    }

    #region 关闭视频预览

    /// <summary>
    /// 云台控制
    /// </summary>
    /// <param name="pTZEnum"></param>
    /// <param name="dwStop"></param>
    /// <returns></returns>
    internal virtual async Task<HikDoResult> PTZControl(uint pTZEnum, uint dwStop)
    {
        // Arguments are ignored here; a default HikDoResult is returned.
        return await Task.FromResult(new HikDoResult());
    }

    /// <summary>
    /// 设置电子放大状态
    /// </summary>
    internal void SetZoom()
    {
        //记录改变之前的状态
        ConsoleManager.WriteInfo("电子放大:" + CheckedMenus.ToString());
        // Toggles IsZoom and mirrors it in the Zoom flag; IsMax is not touched.
        IsZoom = !IsZoom;
        if(IsZoom)
        {
            AddCheckMenu(MenuButtonType.Zoom);
        }
        else
        {
            RemoveCheckMenu(MenuButtonType.Zoom);
        }
        ConsoleManager.WriteInfo("电子放大:" + CheckedMenus.ToString());
    }

    /// <summary>
    /// 添加勾选状态
    /// </summary>
    /// <param name="menuButtonType"></param>
    public virtual void AddCheckMenu(MenuButtonType menuButtonType)
    {
        // Adds the flags only when not all of them are already set. For example, None plus Zoom
        // gives Zoom; adding Zoom again changes nothing and raises no notification.
        if((CheckedMenus & menuButtonType) != menuButtonType)
        {
            CheckedMenus |= menuButtonType;
        }
    }

    /// <summary>
    /// 移除勾选状态
    /// </summary>
    /// <param name="menuButtonType"></param>
    public virtual void RemoveCheckMenu(MenuButtonType menuButtonType)
    {
        // XOR acts as a clear because the guard requires every bit of the mask to be set; a mask
        // that is only partly present is left untouched. Zoom|EnableRatio minus Zoom gives
        // EnableRatio.
        if((CheckedMenus & menuButtonType) == menuButtonType)
        {
            CheckedMenus ^= menuButtonType;
        }
    }

    /// <summary>
    /// 更新勾选状态
    /// </summary>
    /// <param name="isRemove"></param>
    /// <param name="menuButtonType"></param>
    /// <returns></returns>
    public virtual async Task UpdateCheckMenuAsync(bool isRemove, MenuButtonType menuButtonType)
    {
        // The broadcast below runs even when the add or remove changed nothing.
        if(isRemove)
        {
            RemoveCheckMenu(menuButtonType);
        }
        else
        {
            AddCheckMenu(menuButtonType);
        }
        ConsoleManager.WriteInfo("UpdateCheckMenuAsync:" + CheckedMenus.ToString());
        await SendCheckMenuHandlerAsync();
    }

    /// <summary>
    /// 移除所有勾选状态
    /// </summary>
    /// <returns></returns>
    public virtual async Task RemoveAllCheckMenuAsync()
    {
        // Clears everything except ScreenRecord, which survives if set: Zoom|ScreenRecord becomes
        // ScreenRecord, and Zoom|EnableRatio becomes None.
        if(CheckedMenus.HasFlag(MenuButtonType.ScreenRecord))
        {
            CheckedMenus = MenuButtonType.ScreenRecord;
        }
        else
        {
            CheckedMenus = MenuButtonType.None;
        }
        await SendCheckMenuHandlerAsync();
    }

    public virtual async Task SendCheckMenuHandlerAsync()
    {
        // Listeners receive this pane itself and read its CheckedMenus.
        await this.eventAggregator.PublishOnUIThreadAsync(new MenuCheckedEventBus(this));
    }

    #endregion

    #region 设置清晰度

    /// <summary>
    /// 设置清晰度
    /// </summary>
    internal virtual async Task<HikDoResult> Clarity()
    {
        // Only flips the stream type field between sub and main; no stream is reopened here, and a
        // default HikDoResult is returned.
        SetClarity();
        return await Task.FromResult(new HikDoResult());
    }
    #endregion

    #region  获取时间

    /// <summary>
    /// 获取播放时间
    /// </summary>
    /// <returns>返回播放时间</returns>
    internal virtual async Task<DateTime?> GetPlayedTimeAsync()
    {
        // Both time getters ask the module for its system time and return null when there is no
        // module.
        if(hikModule!=null)
        {
            return await hikModule?.GetSystemTimeAsync();
        }
        return default;
    }

    /// <summary>
    /// 获取OSD时间
    /// </summary>
    /// <returns></returns>
    internal virtual async Task<DateTime?> GetOsdTimeAsync()
    {
        if(hikModule!=null)
        {
            return await hikModule?.GetSystemTimeAsync();
        }
        return default;
    }
    #endregion

    #region 保护的公共方法
    protected virtual void SetStatus(VideoStatus videoStatus, string processText = "", string notifyMessage = "")
    {
        // Status, process text and notify message are always set together, and omitted arguments
        // clear the texts: SetStatus(VideoStatus.Closed) empties both.
        VideoStatus = videoStatus;
        ProcessText = processText;
        SetNotifyMessage(notifyMessage);
    }

    protected virtual void SetNotifyMessage(string notifyMessage = "")
    {
        NotifyMessage = notifyMessage;
    }

    protected virtual void UpdateVideoSource(ImageSource d3DImage)
    {
        // Marshals the assignment to the UI thread, so frame callbacks on other threads can call
        // this.
        Execute.OnUIThread(() =>
        {
            VideoSource = d3DImage;
        });
    }

    /// <summary>
    /// 是否是设备，非视频源，因为部分视频源会串号
    /// </summary>
    protected void SetIsCamera()
    {
        // With no device, the previous IsCamera value is kept.
        if(deviceModel == null)
        {
            return;
        }
        IsCamera = deviceModel.DeviceType ==DeviceType.Camera;
    }

    /// <summary>
    /// SubStream switches to MainStream; any other value switches to SubStream.
    /// </summary>
    protected void SetClarity()
    {
        //更改预览码流
        StreamType = StreamType == Albevan.HCNetSDK.StreamType.SubStream ? Albevan.HCNetSDK.StreamType.MainStream : Albevan.HCNetSDK.StreamType.SubStream;
    }

    public bool IsMainStream()
    {
        return StreamType == Albevan.HCNetSDK.StreamType.MainStream;
    }

    protected virtual void FrameDeccbFun(int nPort, IntPtr pBuf, int nSize, ref FRAME_INFO pFrameInfo, int nUser, int nReserved2)
    {
        int width = pFrameInfo.nWidth;
        int height = pFrameInfo.nHeight;
        // Converter and bitmap are created from the first frame's size after construction or
        // Close, and later frames go through that same converter.
        if(_vfc == null)
        {
            CreatePixelConverter(width, height);
            CreateWriteableBitmap(width, height);
        }
        // The no-signal check reads the same buffer before it is rendered.
        UpdateNoSignalByFrame(width, height, pBuf, nSize);
        RenderFrame(width, height, pBuf, nSize);
    }

    protected virtual void ExceptionCallback(uint dwType, int lUserID, int lHandle, IntPtr pUser)
    {
        Log.Error($"HikBasePlayControl PlayControllExceptionCallBack lUserID:{lUserID},lHandle:{lHandle}");
        // Only an exception for this pane's own login and play handle with type 0x8003 changes the
        // status; any other is just logged.
        if(_loginedId == lUserID && _playHandle == lHandle && dwType == 0x8003u)
        {
            //视频显示时异常并关闭
            SetStatus(VideoStatus.Closed, notifyMessage: "网络预览时异常");
        }
    }

    private void CreatePixelConverter(int width, int height)
    {
        Log.Information("创建像素转换器");
        // Input and output sizes are equal and only the format changes, from planar YUV 4:2:0 to
        // 4-byte BGRA, which matches the bitmap's 4-byte Bgr32 layout.
        AVPixelSize size = new AVPixelSize(width, height);
        _vfc = new AVPixelFormatConverter(size, FFmpeg.AutoGen.Abstractions.AVPixelFormat.AV_PIX_FMT_YUV420P, size, FFmpeg.AutoGen.Abstractions.AVPixelFormat.AV_PIX_FMT_BGRA);

        _avFrame = new FFmpeg.AutoGen.Abstractions.AVFrame
        {
            data = new(),
            width = width,
            height = height,
            linesize = new()
        };
        _av_frame_handle = GCHandle.Alloc(_avFrame, GCHandleType.Pinned);//给结构体变量加载到GC句柄池中，固定不移动
    }

    private void CreateWriteableBitmap(int width, int height)
    {
        Log.Information("初始化WriteableBitmap");
        Execute.OnUIThread(() =>
        {
            // The null check lets only the first frame after construction or Close create the
            // bitmap, which is also published as VideoSource for the view.
            if(_nvrWriteableBitmap is null)
            {
                _nvrWriteableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                VideoSource = _nvrWriteableBitmap;
            }
        });
    }
    #endregion

    #region 私有方法

    private unsafe void RenderFrame(int width, int height, nint yv12Data, int nSize)
    {
        // YV12 holds a full Y plane, then quarter-size V and U planes. For 640×480, frameSize is
        // 307200, V starts at 307200 and U at 384000, each 76800 bytes, 460800 in total; chroma
        // rows are 320 bytes.
        int frameSize = width * height;
        //位图数据转换
        var spSpan = new Span<byte>(yv12Data.ToPointer(), nSize);
        _avFrame.linesize[0] = width;
        _avFrame.linesize[1] = width / 2;
        _avFrame.linesize[2] = width / 2;

        //YV12到YD12
        var ySpan = spSpan.Slice(0, frameSize);
        fixed (byte* yAddr = &ySpan.GetPinnableReference())
        {
            _avFrame.data[0] = yAddr;
        }
        // The second plane (V) goes into data[2] and the third (U) into data[1], the order YUV420P
        // expects, so the planes are reordered without moving any bytes.
        var uxSpan = spSpan.Slice(frameSize, frameSize / 4);
        fixed (byte* uxAddr = &uxSpan.GetPinnableReference())
        {
            _avFrame.data[2] = uxAddr;
        }
        var vSpan = spSpan.Slice(frameSize + frameSize / 4, frameSize / 4);
        fixed (byte* vAddr = &vSpan.GetPinnableReference())
        {
            _avFrame.data[1] = vAddr;
        }

        //像素转换
        var outputFrame = _vfc.Convert(_avFrame);

        //渲染视频帧
        Execute.OnUIThread(() =>
        {
            // Skipped when Close or Dispose has cleared the bitmap.
            if(_nvrWriteableBitmap != null)
            {
                _nvrWriteableBitmap.Lock();
                try
                {
                    // Copies linesize[0] × height bytes as one block, so rows line up only while
                    // the converter's stride equals the bitmap's stride of width × 4. For 640
                    // wide, that is 2560 bytes per row and 1228800 bytes per frame.
                    NativeMethods.RtlMoveMemory(_nvrWriteableBitmap.BackBuffer, (IntPtr)outputFrame.data[0], outputFrame.linesize[0] * height);
                    _nvrWriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                    // Unlock runs in finally, so a failed copy does not leave the bitmap locked;
                    // errors here are logged.
                }
                catch(AccessViolationException ex)
                {
                    Log.Error(ex, "视频帧渲染异常");
                }
                catch(Win32Exception ex)
                {
                    Log.Error(ex, "视频帧渲染异常");
                }
                catch(Exception ex)
                {
                    Log.Error(ex, "视频帧渲染异常");
                }
                finally
                {
                    _nvrWriteableBitmap.Unlock();
                }
            }
        });

    }

    protected void ResetNoSignalState()
    {
        // Clearing the timestamp and the first-frame flag makes the next playback frame be checked
        // immediately.
        _lastNoSignalFrameCheckUtc = DateTime.MinValue;
        _hasCheckedFirstNoSignalFrame = false;
        _noSignalVisibilityGate.Reset();
        // Also hides the marker, publishing a state event if it was shown.
        SetNoSignalVisible(false);
    }

    protected void StartRealtimeSignalStateMonitor(IRealPlayModule realPlayModule)
    {
        // Any previous loop is cancelled first, so this field tracks at most one poll loop per
        // pane.
        StopRealtimeSignalStateMonitor(resetNoSignalState: false);
        // Needs a login id of 0 or more and a device. After Close, _loginedId is -1, so no loop
        // starts until it is set again.
        if(_loginedId < 0 || deviceModel is null)
        {
            return;
        }

        _signalStateMonitorCts = new CancellationTokenSource();
        // The login id and channel are captured now, so later changes to deviceModel do not
        // redirect the running loop.
        _ = MonitorRealtimeSignalStateAsync(realPlayModule, _loginedId, deviceModel.Channel, _signalStateMonitorCts.Token);
    }

    protected void StopRealtimeSignalStateMonitor(bool resetNoSignalState = true)
    {
        if(_signalStateMonitorCts is not null)
        {
            _signalStateMonitorCts.Cancel();
            _signalStateMonitorCts.Dispose();
            _signalStateMonitorCts = null;
        }

        // Callers that change the stream pass false and reset on their own; the default true also
        // hides the marker.
        if(resetNoSignalState)
        {
            ResetNoSignalState();
        }
    }

    private async Task MonitorRealtimeSignalStateAsync(IRealPlayModule realPlayModule, int loginId, int channel, CancellationToken cancellationToken)
    {
        while(!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Polls every 2 seconds. A byte result of 1 shows the marker and any other byte
                // hides it, while a null or non-byte result leaves it as it is.
                var staticResult = await realPlayModule.CheckSignalStaticAsync(loginId, channel);
                if(staticResult?.Data is byte signalStatic)
                {
                    SetNoSignalVisible(signalStatic == 1);
                }

                await Task.Delay(TimeSpan.FromSeconds(2d), cancellationToken);
            }
            catch(OperationCanceledException)
            {
                break;
            }
            catch(Exception ex)
            {
                // Other failures are logged and retried after 5 seconds; cancellation during
                // either wait ends the loop.
                Log.Warning(ex, "实时无信号状态巡检异常。");
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(5d), cancellationToken);
                }
                catch(OperationCanceledException)
                {
                    break;
                }
            }
        }
    }

    private static bool? TryGetChannelSignalLost(HikDoResult result, int channel)
    {
        // Returns null for a failed or empty result, or when Data is not the work-state structure.
        if(result.Success != true || result.Data is null)
        {
            return null;
        }

        if(result.Data is CHCNetSDK.NET_DVR_WORKSTATE_V30 workState)
        {
            return TryGetChannelSignalLost(workState.struChanStatic, channel);
        }

        return null;
    }

    private static bool? TryGetChannelSignalLost(CHCNetSDK.NET_DVR_CHANNELSTATE_V30[] channelStates, int channel)
    {
        if(channelStates == null || channel <= 0)
        {
            return null;
        }

        for(var index = 0 ; index < channelStates.Length ; index++)
        {
            var state = channelStates[index];
            // Entries whose dwChannelNo equals uint.MaxValue are skipped.
            if(state.dwChannelNo == uint.MaxValue)
            {
                continue;
            }

            // A channel matches by its number or by its 1-based position. For channel 3, the first
            // entry with dwChannelNo 3 or at index 2 wins, and true is returned when its
            // bySignalStatic is 1.
            if(state.dwChannelNo == (uint)channel || index + 1 == channel)
            {
                return state.bySignalStatic == 1;
            }
        }

        return null;
    }

    private unsafe void UpdateNoSignalByFrame(int width, int height, nint yv12Data, int nSize)
    {
        // Only playback frames are inspected; live video relies on the polling loop instead. Null
        // or empty buffers are ignored.
        if(VideoType != VideoType.BackPlay || yv12Data == IntPtr.Zero || nSize <= 0)
        {
            return;
        }

        var now = DateTime.UtcNow;
        var isFirstFrameCheck = !_hasCheckedFirstNoSignalFrame;
        // After the first check, frames that arrive within 500 ms of the last check are skipped.
        if(!isFirstFrameCheck && now - _lastNoSignalFrameCheckUtc < _noSignalFrameCheckInterval)
        {
            return;
        }

        _hasCheckedFirstNoSignalFrame = true;
        _lastNoSignalFrameCheckUtc = now;

        var yv12Span = new ReadOnlySpan<byte>(yv12Data.ToPointer(), nSize);
        var isNoSignal = _noSignalFrameDetector.IsNoSignalYv12(yv12Span, width, height);
        // A first frame that detects no signal shows the marker at once; every other result goes
        // through the gate's Update, which decides visibility from the sequence of results.
        var isVisible = isFirstFrameCheck && isNoSignal
            ? _noSignalVisibilityGate.ShowImmediately()
            : _noSignalVisibilityGate.Update(isNoSignal);

        SetNoSignalVisible(isVisible);
    }

    private void SetNoSignalVisible(bool visible)
    {
        // Unchanged values cause no UI dispatch and no event.
        if(IsNoSignalVisible == visible)
        {
            return;
        }

        Execute.OnUIThread(() =>
        {
            IsNoSignalVisible = visible;
            NotifyOfPropertyChange(nameof(IsNoSignalVisible));
            // The event carries the inverse, so true means the marker is hidden.
            var newStatus = !visible;
            eventAggregator.PublishOnUIThreadAsync(new NoSignalStateChangeEventBus(newStatus, this));
        });
    }
    #endregion

    internal virtual async Task<bool> Close(bool needResetDevice = true)
    {
        // Polling stops and menus clear first, and the menu broadcast happens even when nothing is
        // playing.
        StopRealtimeSignalStateMonitor(resetNoSignalState: false);
        await RemoveAllCheckMenuAsync();
        try
        {
            if(GetPlayStatus())
            {
                SetStatus(VideoStatus.Opened, "正在关闭资源...");
                if(hikModule != null)
                {
                    var closePreviewResult = await hikModule.ClosePreviewAsync();
                    Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===关闭资源,Result:{closePreviewResult.Success}");
                    //销毁
                    hikModule.Dispose();
                    hikModule = null;
                }
                // Negative ids make ExceptionCallback ignore later callbacks for this stream and
                // keep StartRealtimeSignalStateMonitor from starting.
                _loginedId = -1;
                _playHandle = -1;

                //释放解码器
                if(_vfc is not null)
                {
                    _vfc.Dispose();
                    _vfc = null;
                    Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===销毁像素转换器");
                }
                //释放渲染器
                Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===清空WriteableBitmap");
                if(_nvrWriteableBitmap is not null)
                {
                    // With the bitmap and _vfc dropped, the next decoded frame recreates both at
                    // its own size.
                    _nvrWriteableBitmap = null;
                }
                //重置基础值
                Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===清空 基础数据");
                // With needResetDevice false, the device, zoom and maximized state survive the
                // close.
                if(needResetDevice)
                {
                    deviceModel = null;
                    IsZoom = false;
                    IsMax = false;
                }

                VideoSource = null;
                Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===清空 av_frame_handle");
                //释放av_frame
                if(_av_frame_handle.IsAllocated)
                {
                    _av_frame_handle.Free();//回收 av_frame句柄
                }
                //重置解码回调
                _fnDEC = null;
                //播放关闭异常回调
                HikExceptionCallbackDispatcher.Unsubscribe(ExceptionCallback);
                Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===清除回调");
                GC.Collect();
                GC.SuppressFinalize(this);
                Serilog.Log.Information($"设备：{deviceModel?.DeviceName}===垃圾回收完成");
                // The Closed status also clears the process text and the message.
                SetStatus(VideoStatus.Closed);
                ResetNoSignalState();
                return true;
            }
            // Nothing was playing, so false is returned and the module is left as it is, but the
            // marker is still reset.
            ResetNoSignalState();
            return false;
        }
        catch(Exception err)
        {
            Log.Error(err.Message);
            return false;
        }
    }

    public virtual void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        try
        {
            if(disposing)
            {
                //释放托管状态(托管对象)
                StopRealtimeSignalStateMonitor(resetNoSignalState: false);
                // As in Close, the native preview stops before the module, converter and decode
                // callback are released.
                if(hikModule != null)
                {
                    // ClosePreviewAsync runs on the thread pool and is waited on synchronously,
                    // because Dispose cannot await.
                    Task.Run(() => hikModule.ClosePreviewAsync()).Wait();
                    hikModule.Dispose();
                    hikModule = null;
                }
                HikExceptionCallbackDispatcher.Unsubscribe(ExceptionCallback);

                VideoSource = null;
                _nvrWriteableBitmap = null;

                _vfc?.Dispose();
                _vfc = null;
                if(_av_frame_handle.IsAllocated)
                {
                    _av_frame_handle.Free();
                }
                _fnDEC = null;
            }
            // The collection and the finalizer wait run whether or not disposing is true; any
            // exception is only written to the console.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        catch(Exception e)
        {

            Console.WriteLine(e.Message);
        }
    }
}

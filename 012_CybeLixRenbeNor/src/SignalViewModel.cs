/*
 * Drives a signal-picking dialog. On activation it loads the user's remote devices and locally
 * stored ones, then groups them into a two-level tree by catheter room. In live mode it also
 * offers a saved local scene and up to five server shortcuts. The search box feeds a throttled
 * observable that rebuilds the tree from the cached flat device list. A choice leaves through one
 * of two caller-supplied callbacks: SelectDeviceAction for one device, or SelectMultDeviceAction
 * for several devices or a shortcut. After either callback, both are set to null, a tracking
 * message is published and the dialog closes; deactivation drops events, the search subscription
 * and cached lists, so each activation reloads from scratch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using Newtonsoft.Json;
using AutoMapper;
using DeviceType = RenbeNor.Domain.DeviceType;
using DynamicData.Binding;
using CybeLix.RenbeNor.EventBus;
using CybeLix.RenbeNor.Singal.Data;

namespace CybeLix.RenbeNor;

/// <summary>
/// Two bus messages are handled: a video-type change updates VideoType, and
/// AcceptConRequestCloseVideoMsg closes this dialog.
/// </summary>
public class SignalViewModel : Screen, IModeType, IHandle<VideoTypeChangedEventBus>, IHandle<AcceptConRequestCloseVideoMsg>
{
    #region 属性
    
    
    /// <summary>
    /// 快捷键切换
    /// </summary>
    public CybeLix.RenbeNor.Singal.Data.SingalShortcutModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Equals(_selectedItem, value)) return;
            // A non-null value makes ComfireSelectEvent take the shortcut path and ignore checked
            // tree nodes; OnViewLoaded resets it to null.
            _selectedItem = value;
            NotifyOfPropertyChange(nameof(SelectedItem));
        }
    }

    /// <summary>
    /// Passed unchanged as the third argument of SelectMultDeviceAction; nothing else in this class
    /// reads it.
    /// </summary>
    public BaseVideoViewModel BaseVideoViewModel
    {
        get => _baseVideoViewModel;
        set
        {
            if (Equals(_baseVideoViewModel, value)) return;
            _baseVideoViewModel = value;
            NotifyOfPropertyChange(nameof(BaseVideoViewModel));
        }
    }

    /// <summary>
    /// GetDeviceList refills this list: the saved local scene first, if there is one, then up to
    /// five server shortcuts.
    /// </summary>
    public BindableCollection<CybeLix.RenbeNor.Singal.Data.SingalShortcutModel> ShortcutItems
    {
        get { return _shortcutItems; }
        set
        {
            if (Equals(_shortcutItems, value)) return;
            _shortcutItems = value;
            NotifyOfPropertyChange(nameof(ShortcutItems));
        }
    }

    #region 单导管室
    /// <summary>
    /// When true, ComfireSelectEvent requires every checked device to share one CatheterRoomId and
    /// skips the MuitMaxNum count check.
    /// </summary>
    public bool IsSingleCatherRoom
    {
        get => _isSingleCatherRoom;
        set
        {
            if (_isSingleCatherRoom == value)
            {
                return;
            }

            _isSingleCatherRoom = value;
            NotifyOfPropertyChange(nameof(IsSingleCatherRoom));
        }
    }
    
    #endregion

    #endregion

    #region 私有字段

    /// <summary>
    /// Created up front so GetDeviceList can call Clear and Add without a null check.
    /// </summary>
    private BindableCollection<CybeLix.RenbeNor.Singal.Data.SingalShortcutModel> _shortcutItems = new BindableCollection<CybeLix.RenbeNor.Singal.Data.SingalShortcutModel>();
    private CybeLix.RenbeNor.Singal.Data.SingalShortcutModel _selectedItem;
    private BaseVideoViewModel _baseVideoViewModel;

    #region 单导管室 

    private bool _isSingleCatherRoom;

    #endregion
   

    #endregion


    private readonly IDeviceRepository deviceRepository;
    private readonly ISettingRepository settingRepository;
    private readonly IWindowManager windowManager;
    private readonly IEventAggregator eventAggregator;
    private readonly ILifetimeScope lifetimeScope;
    private IMapper _mapper;
    private readonly ILocalDeviceRepository _localDeviceRepository;
    /// <summary>
    /// Mobile selects the remote device list; UserId must match the owner stored with the local
    /// scene.
    /// </summary>
    private User userInfo;
    private readonly SelectDateViewModel selectDateViewModel;
    private readonly CacheAccessor _cacheAccessor;

    /// <summary>
    /// 多屏幕最大信号数
    /// </summary>
    private int? MuitMaxNum = 6;


    /// <summary>
    /// 是否支持复画面
    /// </summary>
    private bool _isMult = true;

    private Func<bool, DeviceModel, DateTime?, DateTime?, Task> _selectDeviceAction;
    private Func<List<DeviceModel>, ShortcutModel, BaseVideoViewModel, VideoType, Task> _selectMultDeviceAction;
    private BindableCollection<DeviceTreeListModel> _deviceTreeListModels;
    /// <summary>
    /// Flat list of all devices from the last load, kept so search can refilter without a new
    /// request; null before a successful load and after deactivation.
    /// </summary>
    private List<DeviceModel> tempDeviceModels;

    /// <summary>
    /// 回放时间
    /// </summary>
    private DateTime? _backPlayBeginDate;

    /// <summary>
    /// Always set to 23:59:59 on the same day as the begin date.
    /// </summary>
    private DateTime? _backPlayEndDate;

    /// <summary>
    /// 是否回放页面
    /// </summary>
    private bool _isBackPlay;

    private string _loadingWaitText;
    /// <summary>
    /// The default QualityControl means activation loads the device list unless the caller sets
    /// another mode first.
    /// </summary>
    private ModeType _modeType=ModeType.QualityControl;
    /// <summary>
    /// When false, the shortcut strip stays collapsed even if shortcuts were loaded.
    /// </summary>
    private readonly bool _showShortcut;
    private VideoType _videoType = VideoType.Real;
    /// <summary>
    /// Set only by LoadSavedLocalScene, and only when the saved owner id equals the current user's
    /// id.
    /// </summary>
    private ShortcutModel _localScene;
    private List<ShortcutModel> _top5;
    private IDisposable _searchIDisposable;
    private string _searchText=string.Empty;
    /// <summary>
    /// This is a deferred query, so each Contains call re-runs it over the loaded groups and yields
    /// the ids of rooms flagged InConsultation.
    /// </summary>
    private IEnumerable<string>? _inConsulationIds;
    /// <summary>
    /// Starts collapsed; only a live-mode load with at least one shortcut and _showShortcut set
    /// makes it visible.
    /// </summary>
    private Visibility _shortcutVisibility=Visibility.Collapsed;

    public SignalViewModel(IDeviceRepository deviceRepository, ISettingRepository settingRepository,
        ILifetimeScope lifetimeScope, IWindowManager windowManager, IEventAggregator eventAggregator,
        ILocalDeviceRepository localDeviceRepository, IMapper mapper,
        SelectDateViewModel selectDateViewModel, User user, CacheAccessor cacheAccessor,bool showShortcut = true)
    {
        this.deviceRepository = deviceRepository;
        this.settingRepository = settingRepository;
        this.windowManager = windowManager;
        this.eventAggregator = eventAggregator;
        this.lifetimeScope = lifetimeScope;
        this.selectDateViewModel = selectDateViewModel;
        _localDeviceRepository = localDeviceRepository;
        userInfo = user;
        _cacheAccessor = cacheAccessor;
        _mapper = mapper;
        this._showShortcut = showShortcut;
        // Subscribes at construction so bus messages reach this instance even before its first
        // activation.
        eventAggregator.SubscribeOnUIThread(this);

    } 

    /// <summary>
    /// Receives the playback flag, the device, and the begin and end times; it is set to null after
    /// use, so a second pick before closing invokes nothing.
    /// </summary>
    public Func<bool, DeviceModel, DateTime?, DateTime?, Task> SelectDeviceAction
    {
        get => _selectDeviceAction;
        set
        {
            if (Equals(_selectDeviceAction, value))
            {
                return;
            }

            _selectDeviceAction = value;
            NotifyOfPropertyChange(nameof(SelectDeviceAction));
        }
    }

    /// <summary>
    /// Receives either a device list with a null shortcut, or a null list with a shortcut, plus the
    /// video view model and the current VideoType.
    /// </summary>
    public Func<List<DeviceModel>, ShortcutModel, BaseVideoViewModel, VideoType, Task> SelectMultDeviceAction
    {
        get => _selectMultDeviceAction;
        set
        {
            if (Equals(_selectMultDeviceAction, value))
            {
                return;
            }

            _selectMultDeviceAction = value;
            NotifyOfPropertyChange(nameof(SelectMultDeviceAction));
        }
    }

    /// <summary>
    /// Replaced by a new collection on every rebuild and set to null on deactivation, so bound
    /// views see a fresh tree each time.
    /// </summary>
    public BindableCollection<DeviceTreeListModel> DeviceTreeListModels
    {
        get => _deviceTreeListModels;
        set
        {
            if (Equals(_deviceTreeListModels, value))
            {
                return;
            }

            _deviceTreeListModels = value;
            NotifyOfPropertyChange(nameof(DeviceTreeListModels));
        }
    }

    /// <summary>
    /// Controls whether tree nodes show check boxes and whether a single click on a device finishes
    /// the selection at once.
    /// </summary>
    public bool IsMult
    {
        get => _isMult;
        set
        {
            if (_isMult == value)
            {
                return;
            }

            _isMult = value;
            NotifyOfPropertyChange(nameof(IsMult));
        }
    }


    public DateTime? BackPlayBeginDate
    {
        get => _backPlayBeginDate;
        set
        {
            if (Nullable.Equals(_backPlayBeginDate, value))
            {
                return;
            }

            _backPlayBeginDate = value;
            NotifyOfPropertyChange(nameof(BackPlayBeginDate));
        }
    }

    public DateTime? BackPlayEndDate
    {
        get => _backPlayEndDate;
        set
        {
            if (Nullable.Equals(_backPlayEndDate, value))
            {
                return;
            }

            _backPlayEndDate = value;
            NotifyOfPropertyChange(nameof(BackPlayEndDate));
        }
    }

    /// <summary>
    /// In playback mode the repository is asked for playback devices, local devices are limited to
    /// the BackDevice type, and shortcuts are hidden.
    /// </summary>
    public bool IsBackPlay
    {
        get => _isBackPlay;
        set
        {
            if (_isBackPlay == value)
            {
                return;
            }

            _isBackPlay = value;
            NotifyOfPropertyChange(nameof(IsBackPlay));
        }
    }

    public string LoadingWaitText
    {
        get => _loadingWaitText;
        set
        {
            if (string.Equals(_loadingWaitText, value, StringComparison.Ordinal))
            {
                return;
            }

            _loadingWaitText = value;
            NotifyOfPropertyChange(nameof(LoadingWaitText));
        }
    }

    /// <summary>
    /// Only QualityControl loads devices on activation; any other mode just waits 500 ms.
    /// </summary>
    public ModeType ModeType
    {
        get => _modeType;
        set
        {
            if (_modeType == value)
            {
                return;
            }

            _modeType = value;
            NotifyOfPropertyChange(nameof(ModeType));
        }
    }

    /// <summary>
    /// Forwarded to SelectMultDeviceAction; kept current by VideoTypeChangedEventBus messages.
    /// </summary>
    public VideoType VideoType
    {
        get => _videoType;
        set
        {
            if (_videoType == value)
            {
                return;
            }

            _videoType = value;
            NotifyOfPropertyChange(nameof(VideoType));
        }
    }

    /// <summary>
    /// Holds the throttled search subscription so deactivation can dispose it.
    /// </summary>
    public IDisposable SearchIDisposable
    {
        get => _searchIDisposable;
        set
        {
            if (object.Equals(_searchIDisposable, value))
            {
                return;
            }

            _searchIDisposable = value;
            NotifyOfPropertyChange(nameof(SearchIDisposable));
        }
    }

    /// <summary>
    /// Each change, once typing pauses for 250 ms, rebuilds the tree through
    /// HandleSearchTextChanged.
    /// </summary>
    public string SearchText
    {
        get => _searchText;
        set
        {
            if (string.Equals(_searchText, value, StringComparison.Ordinal))
            {
                return;
            }

            _searchText = value;
            NotifyOfPropertyChange(nameof(SearchText));
        }
    }

    /// <summary>
    /// 快捷键隐藏显示
    /// </summary>
    public Visibility ShortcurVisibility
    {
        get => _shortcutVisibility;
        set
        {
            if (_shortcutVisibility == value)
            {
                return;
            }

            _shortcutVisibility = value;
            NotifyOfPropertyChange(nameof(ShortcurVisibility));
        }
    }

    /// <summary>
    /// Clears any shortcut chosen on an earlier showing so it cannot override newly checked
    /// devices.
    /// </summary>
    protected override void OnViewLoaded(object view)
    {
        SelectedItem = null;
        base.OnViewLoaded(view);
    }

    /// <summary>
    /// Runs on the dispatcher after the throttle. Empty input rebuilds the full cached list. Other
    /// input keeps devices whose room name or device name contains it (string.Contains, ordinal and
    /// case-sensitive) and passes the input on, so nodes record where the match sits.
    /// </summary>
    [MethodDecorator.NotLogging]
    private async Task HandleSearchTextChanged(string input)
    {
        // Values that arrive while the screen is inactive are dropped, because tempDeviceModels
        // may be null or stale then.
        if (!IsActive)
        {
            return;
        }

        if (string.IsNullOrEmpty(input))
        {
            await CreateDeviceTreeList(tempDeviceModels, "");
        }
        else
        {
            // If nothing has loaded, filter is null and CreateDeviceTreeList shows its empty-list
            // toast.
            var filter = tempDeviceModels?.Where(t => t.CatheterRoomName.Contains(input) || t.DeviceName.Contains(input))
                .ToList();
            await CreateDeviceTreeList(filter, input);
        }
    }

    /// <summary>
    /// Order: subscribe to the bus, start the search pipeline, show the wait message, load devices,
    /// then complete base activation; the finally clears the wait message even if loading throws.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Deactivation unsubscribes, so each activation subscribes again.
            eventAggregator.SubscribeOnUIThread(this);

            #region 搜索回调

            // The true argument emits the current value at once. If that emission clears the
            // throttle before base activation has finished, IsActive is still false and it is
            // ignored.
            SearchIDisposable = this.WhenValueChanged(d => d.SearchText, true)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .ObserveOnDispatcher()
                .SelectMany(async input =>
                {
                    await HandleSearchTextChanged(input);
                    return input;
                })
                .Subscribe(_ => { });

            #endregion

            // Published on the UI thread so the host shows a progress overlay during the load.
            await eventAggregator.PublishOnUIThreadAsync(new ShowProcessWaitMsg("加载信号列表..."));
            if (ModeType == ModeType.QualityControl)
            {
                await GetDeviceList();
            }
            else
            {
                await Task.Delay(500);
            }

            await base.OnActivateAsync(cancellationToken);
        }
        finally
        {
            await eventAggregator.PublishOnUIThreadAsync(new ShowProcessWaitMsg(""));
        }
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // Unsubscribes first so no bus message is handled while state is being torn down.
        eventAggregator.Unsubscribe(this);
        // Dropping the callbacks keeps a later click from reaching a caller that has already moved
        // on.
        SelectDeviceAction = null;
        SelectMultDeviceAction = null;
        DeviceTreeListModels?.Clear();
        DeviceTreeListModels = null;
        tempDeviceModels?.Clear();
        tempDeviceModels = null;
        BackPlayBeginDate = null;
        BackPlayEndDate = null;
        // Disposed before SearchText is set to null, so that last change does not trigger a tree
        // rebuild.
        SearchIDisposable?.Dispose();
        SearchIDisposable = null;
        SearchText = null;
        await base.OnDeactivateAsync(close, cancellationToken);
    }


    /// <summary>
    /// 多屏幕选中操作性
    /// </summary>
    /// <param name="selected"></param>
    public async void MaxChecked(DeviceTreeListModel selected)
    {
        // leftNum counts checked device leaves across the whole tree, and lastNum is how many more
        // fit under the cap. Example: cap 6 with 4 checked elsewhere gives lastNum 2. Checking a
        // group of 3 then checks children 0 and 1, leaves child 2 unchecked, and so resets the
        // group itself to unchecked. If either value is null, lastNum is null, the i < lastNum
        // test is false and no child gets checked.
        int? leftNum = GetCheckedDeviceNum();
        var lastNum = MuitMaxNum - leftNum;
        if (selected.Device == null)
        {
            if (selected.Children != null)
            {
                if (selected.IsChecked)
                {
                    for (int i = 0; i < selected.Children.Count; i++)
                    {
                        if (i < lastNum)
                        {
                            selected.Children[i].IsChecked = true;
                        }
                    }

                    // A group shows as checked only when every one of its children is checked.
                    if (selected.Children.Any(it => it.IsChecked == false))
                    {
                        selected.IsChecked = false;
                    }
                    else
                    {
                        selected.IsChecked = true;
                    }
                }
                else
                {
                    foreach (var child in selected.Children)
                    {
                        child.IsChecked = false;
                    }
                }
            }
        }
        else
        {
            // For a device leaf, its parent mirrors the all-children-checked state; Parent is set
            // for every leaf built by CreateDeviceTreeList.
            if (selected.Parent.Children.Any(it => it.IsChecked == false))
            {
                selected.Parent.IsChecked = false;
            }
            else
            {
                selected.Parent.IsChecked = true;
            }
        }

        // A null MuitMaxNum fails this comparison, so no cap is enforced.
        if (MuitMaxNum >= 0)
        {
            // leftNum was counted before this method changed any children. Example: cap 6 and a
            // seventh leaf checked gives leftNum 7, so that node is unchecked again and a toast
            // names the limit.
            if (leftNum > MuitMaxNum)
            {
                selected.IsChecked = false;
                await eventAggregator.PublishOnUIThreadAsync(
                    new ToastMsg($"最多选择{MuitMaxNum}路信号", "") { Owner = this.GetView() });
            }
        }
    }

    /// <summary>
    /// Handles a click on the tree. Only in single mode and only on a device leaf does it finish
    /// the selection at once; group nodes and multi mode leave the choice to ComfireSelectEvent.
    /// </summary>
    public async void DeviceSelectedCommand(object sender)
    {
        if (sender is TreeView tv)
        {
            if (tv.SelectedItem is DeviceTreeListModel temp)
            {
                var obj = temp as DeviceTreeListModel;
                if (obj == null)
                {
                    return;
                }

                if (IsMult == false && obj.IsGrouping == false)
                {
                    if (IsBackPlay)
                    {
                        // Overrides any earlier date with a window from three minutes ago to the
                        // end of today. Example: a click at 14:20 gives 14:17 to 23:59:59.
                        var now = DateTime.Now;
                        BackPlayBeginDate = now.AddMinutes(-3);
                        BackPlayEndDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    }

                    SelectDeviceAction?.Invoke(IsBackPlay, obj.Device, BackPlayBeginDate, BackPlayEndDate);
                    // Both callbacks are cleared so a repeated click before the close completes
                    // invokes nothing.
                    SelectDeviceAction = null;
                    SelectMultDeviceAction = null;
                    await TrackReportAsync(new List<DeviceModel> { obj.Device });
                    // A short pause lets the callback's work start before the dialog closes.
                    await Task.Delay(60);
                    await TryCloseAsync(true);
                }
            }
        }
    }


    private async Task GetDeviceList()
    {
        try
        {
            LoadingWaitText = "数据加载中...";
            // Remote devices for the user's mobile number, in live or playback form depending on
            // IsBackPlay.
            var deviceModels = await deviceRepository.GetDeviceListAsync(userInfo.Mobile,IsBackPlay);
            if (deviceModels?.StatusCode == "000000")
            {
                // Flattens devices across all groups, but only when StatusCode equals "000000".
                // Otherwise tempDeviceModels keeps its earlier value, which is null after a
                // deactivation.
                tempDeviceModels = deviceModels.Data.SelectMany(it => it.Devices).ToList();
                _inConsulationIds = deviceModels.Data.Where(d=>d.InConsultation).Select(d=>d.CatheterRoomId);
               
            }

            // Local devices are appended after remote ones, or used alone when the remote call
            // yielded nothing.
            var localSignalList = await AddLocalSignalList(IsBackPlay);
            if (localSignalList != null && localSignalList.Count > 0)
            {
                if (tempDeviceModels == null)
                {
                    tempDeviceModels = localSignalList;
                }
                else
                {
                    tempDeviceModels = tempDeviceModels.Concat(localSignalList).ToList();
                }
            }

            // Called without a query, so every node gets Start and Count of 0.
            await CreateDeviceTreeList(tempDeviceModels);

            if (!IsBackPlay)
            {
                var res = await settingRepository.GetShortcutListAsync();
                if (res?.StatusCode == "000000")
                {
                    ShortcutItems.Clear();
                    // The five lowest ShortcutIds are labelled 1 to 5 in that order below the
                    // local scene entry.
                    _top5 = res.Data.OrderBy(it => it.ShortcutId).Take(5).ToList();
                    // If the scene file is missing or belongs to another user, _localScene keeps
                    // whatever value it already had.
                    LoadSavedLocalScene();
                    if (_localScene != null)
                    {
                        ShortcutItems.Add(new CybeLix.RenbeNor.Singal.Data.SingalShortcutModel()
                            { ShortcutName = "最近使用", ShortcutId = _localScene.ShortcutId,DefineName =_localScene.Name ,ScreenType = (int)_localScene.ScreenType});
                    }

                    for (int i = 0; i < _top5.Count; i++)
                    {
                        var temp = _top5[i];
                        ShortcutItems.Add(new CybeLix.RenbeNor.Singal.Data.SingalShortcutModel()
                            { ShortcutName = $"快捷{i + 1}", ShortcutId = temp.ShortcutId ,DefineName =temp.Name,ScreenType = (int)temp.ScreenType});
                    }

                    // Both conditions must hold; otherwise the strip keeps its current visibility.
                    if (ShortcutItems.Count > 0&&_showShortcut)
                    {
                        ShortcurVisibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                ShortcurVisibility = Visibility.Collapsed;
            }


            LoadingWaitText = "";
        }
        catch (Exception ex)
        {
            // Any exception in the load becomes a toast showing its message.
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(ex.Message, ""));
        }
    }

    /// <summary>
    /// Returns null when the local signal file does not exist or reading it throws. Otherwise it
    /// maps the stored devices and keeps only the BackDevice type in playback mode, or every other
    /// type in live mode.
    /// </summary>
    private async Task<List<DeviceModel>?> AddLocalSignalList(bool isBackPlay)
    {
        try
        {
            if (!File.Exists(ConfigPath.NewLocalSignalPath))
            {
                return null;
            }

            var deviceModels = await _localDeviceRepository.GetLocalDevicesAsync(ConfigPath.NewLocalSignalPath);

            return _mapper.Map<List<DeviceModel>>(deviceModels).Where(t =>
                isBackPlay ? t.DeviceType == DeviceType.BackDevice : t.DeviceType != DeviceType.BackDevice).ToList();
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public async Task CreateDeviceTreeList(List<DeviceModel> deviceModels, string query = "")
    {
        try
        {
            // A null list means nothing was loaded, so a toast is shown and the current tree stays
            // unchanged.
            if (deviceModels == null)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无信号列表", ""));
                return;
            }

            // 先获取所有唯一的 CatheterRoomId
            var query2 = deviceModels.Select(it => new Tuple<string, string>(it.CatheterRoomId.ToString(), it.CatheterRoomName)).Distinct();
            var uniqueIds = query2.ToList();
            // An empty list, for example after a search with no match, also leaves the previous
            // tree in place and only shows the toast.
            if (uniqueIds.Count() == 0)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无信号列表", ""));
                return;
            }

            DeviceTreeListModels = new BindableCollection<DeviceTreeListModel>();
            foreach (var p in uniqueIds)
            {
                var parent = new DeviceTreeListModel();
                parent.IsGrouping = true;
                // Start and Count mark the highlighted match inside the display name. Example:
                // query "B2" in "Room B2" gives Start 5 and Count 2; Start is -1 when only a child
                // matched.
                parent.Count = string.IsNullOrEmpty(query) ? 0 : query.Length;
                parent.Start = string.IsNullOrEmpty(query) ? 0 : p.Item2.IndexOf(query);
                parent.IsShowChecked = IsMult;
                parent.DisplayName = p.Item2;
                parent.IsChecked = false;
                parent.IsOpenBack = IsBackPlay;
                parent.IsMulti = IsMult;
                parent.Parent = null;
                // Group ids are compared as strings against the in-consultation room ids from the
                // last load.
                parent.ConTagVisibility = _inConsulationIds != null && _inConsulationIds.Contains(p.Item1);
                // 子对象的处理
                parent.Children = new BindableCollection<DeviceTreeListModel>();
                // Children are gathered by room name, not by id, and link back to their group
                // through Parent.
                parent.Children.AddRange(deviceModels.Where(it => it.CatheterRoomName == p.Item2).Select(it =>
                    new DeviceTreeListModel()
                    {
                        IsGrouping = false,
                        Count = string.IsNullOrEmpty(query) ? 0 : query.Length,
                        Start = string.IsNullOrEmpty(query) ? 0 : it.DeviceName.IndexOf(query),
                        IsShowChecked = IsMult,
                        DisplayName = it.DeviceName,
                        IsChecked = false,
                        Device = it,
                        IsOpenBack = IsBackPlay,
                        IsMulti = IsMult,
                        Parent = parent,
                        Children = null,
                        ConTagVisibility = false
                    }));
                DeviceTreeListModels.Add(parent);
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, and any partly built tree stays bound.
            ConsoleManager.WriteError("CreateDeviceTreeList:" + ex.Message);
        }
    }

    /// <summary>
    /// Sets the picker's callback first, then shows it modally. A picked date becomes the begin
    /// time as given, with the end at 23:59:59 on that day, and then confirms the selection at
    /// once.
    /// </summary>
    public async void ShowSelectWindowEvent()
    {
        selectDateViewModel.SelectDateDelegate = (async date =>
        {
            await selectDateViewModel.TryCloseAsync();
            BackPlayBeginDate = date;
            BackPlayEndDate = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
            await ComfireSelectEvent();
        });
        await windowManager.ShowDialogAsync(selectDateViewModel);
    }

    public async void CancelSelectEvent()
    {
        await TryCloseAsync();
    }

    /// <summary>
    /// Precedence: a selected shortcut first, then single-room mode, then multi mode, then single
    /// mode. Nothing happens when no device is checked.
    /// </summary>
    public async Task ComfireSelectEvent()
    {
        if (SelectedItem is not null)
        {
            await SelectedShortcutEvent();
        }
        else
        {
            // Null when there is no tree, which the pattern below treats like an empty list.
            var list = DeviceTreeListModels
                ?.SelectMany(t => t.Children)
                .Where(t => t.IsGrouping == false && t.IsChecked == true)
                .Select(t => t.Device).ToList();

            if (list is {Count: > 0})
            {
                if (IsSingleCatherRoom) //单一导管室
                {
                    // Example: one device from room 3 and one from room 5 gives a toast, and the
                    // dialog stays open with the checks kept.
                    if (!list.All(t => t.CatheterRoomId == list.First().CatheterRoomId))
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("只能选择同一导管室的信号", ""));
                        return;
                    }
                    SelectMultDeviceAction?.Invoke(list, null, this.BaseVideoViewModel, VideoType);
                }
                else if (IsMult)
                {
                    // Example: 7 checked with a cap of 6 gives a toast, and the dialog stays open.
                    if (list.Count > MuitMaxNum)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"最多选择{MuitMaxNum}路信号", ""));
                        return;
                    }

                    SelectMultDeviceAction?.Invoke(list, null, this.BaseVideoViewModel, VideoType);
                }
                else
                {
                    // Single mode with playback and no picked date uses the same 3-minutes-before-now
                    // to end-of-today window as a click. Only the first checked device is sent.
                    if (IsBackPlay && BackPlayBeginDate == null)
                    {
                        var now = DateTime.Now;
                        BackPlayBeginDate = now.AddMinutes(-3);
                        BackPlayEndDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    }

                    SelectDeviceAction?.Invoke(IsBackPlay, list.FirstOrDefault(), BackPlayBeginDate, BackPlayEndDate);
                }

                // Reached after any of the three branches, so both callbacks are cleared before
                // tracking and closing.
                SelectDeviceAction = null;
                SelectMultDeviceAction = null;
                await TrackReportAsync(list);
                await Task.Delay(80);
                await TryCloseAsync(true);
            }
        }
    }

    /// <summary>
    /// Server shortcuts are re-fetched and validated by id before use; the local scene id uses the
    /// cached _localScene instead.
    /// </summary>
    private async Task SelectedShortcutEvent()
    {
        ShortcutModel? shortcutModel;
        if (SelectedItem.ShortcutId != ConstValue.LocalShortcut_Id)
        {
            var res = await settingRepository.CheckShortcutAsync(SelectedItem.ShortcutId);
            // On a non-"000000" status the server message is shown, and the dialog stays open.
            if (res.StatusCode != "000000")
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(res.StatusMessage, ""));
                return;
            }

            shortcutModel = res.Data;
        }
        else
        {
            shortcutModel = _localScene;
        }


        if (shortcutModel is not null)
        {
            // The shortcut alone is sent; the receiver takes its devices from the shortcut.
            SelectMultDeviceAction?.Invoke(null, shortcutModel, this.BaseVideoViewModel, VideoType);
            SelectDeviceAction = null;
            SelectMultDeviceAction = null;
            // The devices tracked are those listed in the shortcut's items.
            var devices = shortcutModel.Items.Select(d => d.Device);
            await TrackReportAsync(devices);
            await Task.Delay(80);
            await TryCloseAsync(true);
        }
    }

    /// <summary>
    /// The file holds JSON for a (user id, scene) tuple. The scene is used only when the stored id
    /// equals the current user's id and the scene is present.
    /// </summary>
    public void LoadSavedLocalScene()
    {
        var json = FileHelper.ReadFile(ConfigPath.LocalScenePath);
        if (!string.IsNullOrEmpty(json))
        {
            var scene = JsonConvert.DeserializeObject<Tuple<string, ShortcutModel>>(json);
            if (scene != null)
            {
                // //如果是当前用户保存的，验证后返回
                if (scene.Item1 == userInfo.UserId && scene.Item2 != null)
                {
                    _localScene = scene.Item2;
                }
            }
        }
    }


    /// <summary>
    /// Counts checked device leaves across all groups; returns null when no tree exists.
    /// </summary>
    public int? GetCheckedDeviceNum()
    {
        return DeviceTreeListModels?.SelectMany(t => t.Children).Where(t => t.IsGrouping == false && t.IsChecked == true)
            .Select(t => t.Device).Count();
    }


    /// <summary>
    /// Changes the cap used by MaxChecked and ComfireSelectEvent; negative or null values leave
    /// MaxChecked without a cap.
    /// </summary>
    public void SetMuitMaxNum(int num)
    {
        MuitMaxNum = num;
    }


    /// <summary>
    /// Asks the host to open the shortcut manager, then closes this dialog.
    /// </summary>
    public async Task SettingEvent()
    {
        await eventAggregator.PublishOnUIThreadAsync(new OpenShortManagerMsg() { Open = true });
        await TryCloseAsync();
    }

    /// <summary>
    /// A double click confirms in the same way as the confirm button.
    /// </summary>
    public async void MouseDoubleClickEvent()
    {
        await ComfireSelectEvent();
    }

    /// <summary>
    /// 自动追踪事件
    /// </summary>
    /// <param name="devices"></param>
    private async Task TrackReportAsync(IEnumerable<DeviceModel> devices)
    {
        // A null sequence publishes nothing; an empty one still publishes a request with no
        // devices.
        if (devices == null)
        {
            return;
        }

        // Copies the id, name, type, room id and room name of each device; ToList below runs this
        // projection once.
        var list = devices.Select(d => new TrackDeviceInfo()
        {
            DeviceId = d.DeviceId,
            DeviceName = d.DeviceName,
            DeviceType = d.DeviceType,
            CatheterRoomId = d.CatheterRoomId,
            CatheterRoomName = d.CatheterRoomName
        });
        TrackDevices param = new TrackDevices() { Devices = list.ToList() };
        TrackDeviceRequestEvent requestEvent = new TrackDeviceRequestEvent { EventParam = param };
        // All devices travel in one TrackDeviceRequestEvent wrapped in one TrackReportMsg.
        await eventAggregator.PublishOnUIThreadAsync(new TrackReportMsg(new List<object>(1) { requestEvent }));
    }

    public async Task HandleAsync(VideoTypeChangedEventBus message, CancellationToken cancellationToken)
    {
        // Later multi-device or shortcut callbacks receive this new video type.
        this.VideoType = message.NewVideoType;
        await Task.CompletedTask;
    }

    public async Task HandleAsync(AcceptConRequestCloseVideoMsg message, CancellationToken cancellationToken)
    {
        // Closes this dialog with no result and without calling either callback.
        await this.TryCloseAsync();
    }
}

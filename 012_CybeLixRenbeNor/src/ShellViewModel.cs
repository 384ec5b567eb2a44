/*
 * Main window view model that hosts the module screens, sorted by ModuleSort, and switches between
 * them with one active at a time. It also receives every instant-messaging SDK callback and
 * forwards the data to the contact and message modules or to the event aggregator. The constructor
 * wires the message worker thread to those modules, then initializes the SDK and logs in.
 * Activation subscribes to the event aggregator. Loading the view activates the first module,
 * starts ETouch, fetches the EBS config and migrates old local signals. Closing asks for
 * confirmation unless isExitDirectly is set, and deactivation logs out and releases the native
 * components.
 */
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using Hardcodet.Wpf.TaskbarNotification;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TIM;
using LorvaVel;
using CybeLix.RenbeNor.EventBus;
using Infrastructure;
using static CybeLix.RenbeNor.Setting;
using Albevan.Abp.HCNetSDK;
using Albevan.HCNetSDK;
using System.Management;
using Volo.Abp.DependencyInjection;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
  public class ShellViewModel : Conductor<BaseModuleViewModel>.Collection.OneActive, ITransientDependency, ITIMLoginCallabck, ITIMKickedOfflineCallabck, ITIMsgCallback, ITIMProfileCallback, ITimDownLoadCallBack, ITIMConvCallback, ITIMGroupCallback, ITIMRelationShipCallabck, IHandle<AvatarChangeEventBus>, IHandle<CreateOrUpdateConvEventBus>, IHandle<AcceptConRequestCloseVideoMsg>, IHandle<EbsCommunityLikeMsg>, IHandle<ETouchMsg>, IHandle<ToastMsg>, IHandle<OpenShortManagerMsg>, IHandle<CameraButtonMsg>, IHandle<EbsMsg>, IHandle<MainWindowVisibilityMsg>, IHandle<ModifyFriendInfoMsg>, IHandle<AppWatermarkMsg>, IHandle<TrackReportMsg>, IHandle<ShowProcessWaitMsg>
  {
    /// <summary>
    /// Starts as the big logo constant. The constructor then assigns userInfo.Avatar
    /// unconditionally, while SetUserAvatar replaces it only with a non-empty value.
    /// </summary>
    private string userAvatar = ConstValue.Logo_Big;

    /// <summary>
    /// When true, CanCloseAsync returns true without showing the confirmation dialog. The
    /// login-failure, expired-signature and kicked-offline paths set it just before TryCloseAsync.
    /// </summary>
    private bool isExitDirectly;

    private bool isGuideViewVisiable;

    private GuideViewModel guideView;

    private Screen cameraHeader;

    /// <summary>
    /// Looked up by name in ShellView during OnViewLoaded and null until then, so ETouchMsg balloon
    /// tips are dropped before the view has loaded.
    /// </summary>
    private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskbarIcon;
    public TimConfig timConfig;
    private IEventAggregator eventAggregator;
    /// <summary>
    /// Queues incoming IM messages from OnTIMRecvNewMsg. InitTim starts it only after SDK init
    /// succeeds, and Logout stops it.
    /// </summary>
    private TimMessageWorkerThread timMessageWorkerThread;
    private readonly ILifetimeScope lifetimeScope;
    private readonly IWindowManager windowManager;
    private readonly IEbsRepository _ebsRepository;
    private bool isCompareScreen;
    private bool hasEbsCommunity;
    /// <summary>
    /// One shared community window. ShowEbsCommunityWindow creates it on first use and reuses it
    /// afterwards; an EbsMsg with IsClose resets it to null so the next call builds a new one.
    /// </summary>
    private EbsCommunityWebWindowViewModel ebsCommunityWebWindow;
    /// <summary>
    /// Injected config object that OnViewLoaded updates in place with the fetched data.
    /// ShowEbsCommunityWindow refuses to open while its CommunityWebSite is empty.
    /// </summary>
    private readonly EbsConfig _ebsConfig;
    private string processText;
    private bool showProcessWait;
    private User userInfo;
    private bool full;
    private readonly CacheAccessor _cacheAccessor;
    private readonly ILocalDeviceRepository _localDeviceRepository;
    private readonly IMapper _mapper;
    private Visibility appWatermarkVisibility = Visibility.Collapsed;
    /// <summary>
    /// Read by OnViewLoaded to decide whether the authentication prompt is shown.
    /// </summary>
    private bool isFirstLogin;

    public string UserAvatar
    {
      get => userAvatar;
      set
      {
        // Ordinal comparison, so a path that differs only in letter case still counts as a change
        // and raises PropertyChanged.
        if (string.Equals(userAvatar, value, StringComparison.Ordinal))
        {
          return;
        }

        userAvatar = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserAvatar)));
      }
    }

    public bool IsGuideViewVisiable
    {
      get => isGuideViewVisiable;
      set
      {
        if (isGuideViewVisiable == value)
        {
          return;
        }

        isGuideViewVisiable = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsGuideViewVisiable)));
      }
    }

    public GuideViewModel GuideView
    {
      get => guideView;
      set
      {
        if (Equals(guideView, value))
        {
          return;
        }

        guideView = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(GuideView)));
      }
    }

    public Screen CameraHeader
    {
      get => cameraHeader;
      set
      {
        if (Equals(cameraHeader, value))
        {
          return;
        }

        cameraHeader = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(CameraHeader)));
      }
    }

    public ObservableCollection<AppShortcutModel> AppItems { get; }

    public bool IsCompareScreen
    {
      get => isCompareScreen;
      set
      {
        if (isCompareScreen == value)
        {
          return;
        }

        isCompareScreen = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCompareScreen)));
      }
    }

    public bool HasEbsCommunity
    {
      get => hasEbsCommunity;
      set
      {
        if (hasEbsCommunity == value)
        {
          return;
        }

        hasEbsCommunity = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasEbsCommunity)));
      }
    }

    public string ProcessText
    {
      get => processText;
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

    public bool ShowProcessWait
    {
      get => showProcessWait;
      set
      {
        if (showProcessWait == value)
        {
          return;
        }

        showProcessWait = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowProcessWait)));
      }
    }

    public bool Full
    {
      get => full;
      set
      {
        if (full == value)
        {
          return;
        }

        full = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Full)));
      }
    }

    /// <summary>
    /// Starts Collapsed, so the watermark stays hidden until an AppWatermarkMsg with Visible set
    /// arrives.
    /// </summary>
    public Visibility AppWatermarkVisibility
    {
      get => appWatermarkVisibility;
      set
      {
        if (appWatermarkVisibility == value)
        {
          return;
        }

        appWatermarkVisibility = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(AppWatermarkVisibility)));
      }
    }

    public bool IsFirstLogin
    {
      get => isFirstLogin;
      set
      {
        if (isFirstLogin == value)
        {
          return;
        }

        isFirstLogin = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsFirstLogin)));
      }
    }

    public ShellViewModel(IEnumerable<BaseModuleViewModel> items, TimConfig timConfig, IEventAggregator eventAggregator, User user, TimMessageWorkerThread timMessageWorkerThread, ILifetimeScope lifetimeScope, IWindowManager windowManager,IEbsRepository ebsRepository, EbsConfig ebsConfig, CacheAccessor cacheAccessor, ILocalDeviceRepository localDeviceRepository, IMapper mapper)
    {
      // 初始化主菜单
      Items.AddRange(items.OrderBy(t => t.ModuleSort));

      this.timConfig = timConfig;
      this.eventAggregator = eventAggregator;
      this.timMessageWorkerThread = timMessageWorkerThread;
      // The worker thread gets the first ContactViewModel and MessageViewModel among the injected
      // modules, or null for either one that is absent.
      timMessageWorkerThread.contactViewModel = items.OfType<ContactViewModel>().FirstOrDefault();
      timMessageWorkerThread.messageViewModel = items.OfType<MessageViewModel>().FirstOrDefault();
      userInfo = user;
      UserAvatar = userInfo.Avatar;
      // The user id becomes the default watermark text.
      ApplicationSecurityHelper.DefaultWatermark= user.UserId;
      this.lifetimeScope = lifetimeScope;
      this.windowManager = windowManager;
      _ebsRepository = ebsRepository;
      _ebsConfig = ebsConfig;
      _cacheAccessor = cacheAccessor;
      _localDeviceRepository = localDeviceRepository;
      _mapper = mapper;
      // Runs last because it registers this instance as the SDK callback target, starts the worker
      // and logs in. Callbacks then rely on userInfo, eventAggregator and the worker, which are
      // all assigned above.
      InitTim();
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      // Subscribing here and unsubscribing in OnDeactivateAsync limits the IHandle methods to the
      // time the shell is active, and they are dispatched on the UI thread.
      eventAggregator.SubscribeOnUIThread(this);

      if (RenbeNorImage.HasGuide)
      {
        string iniPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "conf.ini");
        var guideIsOpened = FileIni.INIRead("App", "HasOpened", iniPath);
        // The guide appears only when conf.ini's App/HasOpened value reads exactly "False"; a
        // missing key or any other value skips it. Closing the guide writes "True", so it does not
        // appear again.
        if (guideIsOpened != null && guideIsOpened == "False")
        {
          IsGuideViewVisiable = true;
          this.GuideView = lifetimeScope.Resolve<GuideViewModel>();
          this.GuideView.CloseAction = () =>
          {
            FileIni.INIWrite("App", "HasOpened", "True", iniPath);
            IsGuideViewVisiable = false;
          };
        }
      }

      // Privacy protection stays on only when the GPU and the required library are both detected.
      // Otherwise the setting is switched off, so later readers see false.
      if (SettingConfig.EnablePrivacyProtection)
      {
        if (CUDAHelper.HasNvidiaGPU() && CUDAHelper.CheckObvodexCudaDll())
        {
          CUDAHelper.InitWithoutCheck();
        }
        else
        {
          SettingConfig.EnablePrivacyProtection = false;
        }
      }

      await base.OnActivateAsync(cancellationToken);
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
      // Unsubscribing first stops event handlers from running during teardown. Logout, the
      // community window close and the native uninit calls follow in that order.
      eventAggregator.Unsubscribe(this);
      await Logout();
      if (ebsCommunityWebWindow != null)
      {
        await ebsCommunityWebWindow.TryCloseAsync();
      }

      CUDAHelper.UnInit();
      await ETouchNative.UnInitAsync();
      await base.OnDeactivateAsync(close, cancellationToken);
    }

    public async void ShowEbsCommunityWindow()
    {
      if (string.IsNullOrEmpty(_ebsConfig.CommunityWebSite))
      {
        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("获取医生圈配置失败!"));
        return;
      }

      // Clears the new-activity flag that EbsCommunityLikeMsg sets, as soon as the user opens the
      // community.
      HasEbsCommunity = false;
      if (ebsCommunityWebWindow == null)
      {
        ebsCommunityWebWindow = lifetimeScope.Resolve<EbsCommunityWebWindowViewModel>();
        await windowManager.ShowDialogAsync(ebsCommunityWebWindow);
      }
      else
      {
        await ebsCommunityWebWindow.ActivateAsync();
      }
    }

    private async Task<BaseDataResponse<EbsConfig>> GetEbsConfig()
    {
      // The repository call runs on the thread pool, so any synchronous work inside it stays off
      // the UI thread.
      return await Task.Run(async () =>
      {
        return await _ebsRepository.GetEbsConfigAsync();
      });
    }

    private async Task Logout()
    {
      ConsoleManager.WriteInfo($"Exiting----22.....");
      // Both results are discarded rather than awaited, so Logout continues while logout and
      // uninit are still pending.
      _ = TImSdkService.GetInstance.TIMLogout();
      _ = TImSdkService.GetInstance.UnInitTImSdk();
      TRTCCloudExtension.Instance.Destroy();
      timMessageWorkerThread.UnInit();
      ConsoleManager.WriteInfo($"Collecting..................");
      // Removes the per-user compare files as part of logout.
      DeleteCompareFile();
      // Only keeps the method awaitable; all work above is synchronous or fire-and-forget.
      await Task.CompletedTask;
    }

    private void DeleteCompareFile() {
      try
      {
        // The folder is ComparedPath formatted with the user's mobile. The outer catch covers a
        // missing folder; the inner catch lets one file fail without stopping the rest. For
        // example, if file 2 of 3 is locked, files 1 and 3 are still deleted.
        var files = Directory.GetFiles(string.Format(ConfigPath.ComparedPath, userInfo.Mobile));
        for (int i = 0; i < files.Count(); i++) {
          try
          {
            File.Delete(files[i]);
          }
          catch (Exception ex)
          {
            ConsoleManager.WriteError("DeleteCompareFile:" + ex.Message);
          }
        }
      }
      catch (Exception ex) {
        ConsoleManager.WriteError("DeleteCompareFile:"+ex.Message);
      }
      
    }

    private async Task ExitApp()
    {
      CameraViewModel cameraViewModel = Items.OfType<CameraViewModel>().FirstOrDefault();
      if (cameraViewModel != null)
      {
        // Only video windows whose GetPlayStatus is true get Close called.
        IEnumerable<BaseVideoViewModel> playWindows = cameraViewModel.Items.OfType<BaseVideoViewModel>().Where(it => it.GetPlayStatus());
        List<Task> tasks = new List<Task>();

        foreach (var playWindow in playWindows)
        {
          tasks.Add(playWindow.Close());
        }

        // Task.WaitAll blocks a separate task instead of the UI thread while the close tasks
        // finish; then a 250 ms pause precedes Shutdown.
        await Task.Factory.StartNew(() =>
        {
          Task.WaitAll(tasks.ToArray());
        });
      }

      await Task.Delay(250);
      Application.Current.Shutdown();
    }

    public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      // In the else branch isExitDirectly is true, so that branch always allows closing without a
      // prompt.
      if (!isExitDirectly)
      {
        var exitWin = lifetimeScope.Resolve<NotifyWindowViewModel>();
        exitWin.MessageType = NotifyWindowType.Confirm;
        await windowManager.ShowDialogAsync(exitWin);
        var res = exitWin.MessageResult == NotifyWindowResult.OK;
        // On OK, the wait overlay is shown, the user-action metrics file is uploaded if it exists,
        // and the app exits. Cancel returns false and the shell stays open.
        if (res)
        {
          ProcessText = "退出中...";
          ShowProcessWait = true;

          var userActionPath = Path.Combine(ConfigPath.ActionPath, ConfigPath.ActionFileName);
          if (File.Exists(userActionPath))
          {
            IMetricRepository metricRepository = lifetimeScope.Resolve<IMetricRepository>();
            await metricRepository.UploadAsync(userActionPath);
          }
          await ExitApp();
          ShowProcessWait = false;
        }
        return res;
      }
      else
      {
        return isExitDirectly;
      }
    }

    protected override async void OnViewLoaded(object view)
    {
      // Items were sorted by ModuleSort in the constructor, so this is the module with the lowest
      // sort value. The camera header is set only when that module is the CameraViewModel.
      var firstItem = Items.FirstOrDefault();
      await ActivateItemAsync(firstItem);
      SetUserAvatar();
      if (firstItem is CameraViewModel camera)
      {
        CameraHeader = camera.CameraHeaderMenu;
      }

      base.OnViewLoaded(view);
      if (view is ShellView shellView)
      {
        taskbarIcon = shellView.FindName("myNotifyIcon") as TaskbarIcon;
      }

      // ETouch is initialized before the EBS config request. The authentication prompt below waits
      // for that config.
      await InitETouch();

      var ebsConfigResult = await GetEbsConfig();
      // Only this exact status code updates the shared config. Any other code shows a toast with
      // StatusMessage and leaves the previous config values in place.
      if (ebsConfigResult.StatusCode == "000000")
      {
        _ebsConfig.Update(ebsConfigResult.Data);
      }
      else
      {
        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("获取医生圈配置失败!" + ebsConfigResult.StatusMessage));
      }

      // The authentication prompt appears only on first login while status is Unauthenticated, after the EBS config
      // (its CosAccessor uploads the certificate). It waits a second so the main view can settle first.
      if (IsFirstLogin && userInfo.Authen == AuthStatus.Unauthenticated)
      {
        await Task.Delay(1000);
        var dlg = lifetimeScope.Resolve<NotifyAuthenViewModel>();
        await windowManager.ShowDialogAsync(dlg);
      }

      // Migration of old local signals runs last, after any authentication dialog has closed.
      await LoadOldLocalSignals();
    }

    private async Task InitETouch()
    {
      try
      {
        int r = await ETouchNative.InitAsync();
        // A negative result marks ETouch as not initialized. An exception leaves ETouchInited
        // unchanged and is only logged.
        _cacheAccessor.ETouchInited = r >= 0;
        Log.Information($"ETouchNative Init Result:{_cacheAccessor.ETouchInited}");
      }
      catch (Exception)
      {
        Log.Error("ETouchNative Init Failed");
      }
    }

    public void SetUserAvatar()
    {
      if (!string.IsNullOrEmpty(userInfo.Avatar))
      {
        UserAvatar = userInfo.Avatar;
      }
    }

    private bool selectedObvoDexCenter;

    public bool SelectedObvoDexCenter
    {
      get => selectedObvoDexCenter;
      set
      {
        if (selectedObvoDexCenter == value)
        {
          return;
        }

        selectedObvoDexCenter = value;
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedObvoDexCenter)));
      }
    }

    /// <summary>
    /// Sets the flag; PersonCenter, PersonContact and PersonSet clear it after activating their
    /// module.
    /// </summary>
    public void ObvoDexCenter()
    {
      SelectedObvoDexCenter = true;
    }

    /// <summary>
    /// Reuses the module from Items when present and otherwise resolves a new one.
    /// ActivateItemAsync on this OneActive conductor adds a new item to Items, so later calls find
    /// it.
    /// </summary>
    public async Task PersonCenter()
    {
      var ctx = Items.OfType<PersonCenterViewModel>().FirstOrDefault();
      if (ctx == null)
      {
        ctx = lifetimeScope.Resolve<PersonCenterViewModel>();
      }
      await ActivateItemAsync(ctx);
      SelectedObvoDexCenter = false;
    }

    public async Task PersonContact()
    {
      var ctx = Items.OfType<ContactViewModel>().FirstOrDefault();
      if (ctx == null)
      {
        ctx = lifetimeScope.Resolve<ContactViewModel>();
      }
      await ActivateItemAsync(ctx);
      SelectedObvoDexCenter = false;
    }

    /// <summary>
    /// One-shot flag set by OpenShortManagerMsg. PersonSet passes it to
    /// SettingViewModel.IsOpenShort and then resets it, so a plain PersonSet call opens the
    /// settings normally.
    /// </summary>
    private bool IsOpenSettingShort = false;

    public async Task PersonSet()
    {
      var ctx = Items.OfType<SettingViewModel>().FirstOrDefault();
      if (ctx == null)
      {
        ctx = lifetimeScope.Resolve<SettingViewModel>();
      }
      ctx.IsOpenShort = IsOpenSettingShort;
      await ActivateItemAsync(ctx);
      SelectedObvoDexCenter = false;
      IsOpenSettingShort = false;
    }

    #region TIM 初始化
    private void InitTim()
    {

      // Callbacks, the worker thread and login happen only when init returns code 0; otherwise
      // none of them run. Login uses the user's mobile as the IM identifier together with
      // UserSign.
      if (TImSdkService.GetInstance.InitTImSdk(timConfig.SdkAppId).Code == 0)
      {
        TImSdkService.GetInstance.tIMLoginCallabck = this;
        TImSdkService.GetInstance.tIMKickedOfflineCallabck = this;
        TImSdkService.GetInstance.tIMsgCallback = this;
        TImSdkService.GetInstance.tIMConvCallback = this;
        TImSdkService.GetInstance.tIMProfileCallback = this;
        TImSdkService.GetInstance.tIMRelationShipCallabck = this;
        TImSdkService.GetInstance.tIMGroupCallback = this;
        TImSdkService.GetInstance.timDownLoadCallBack = this;
        timMessageWorkerThread.StartThread();

        var version = TImSdkService.GetInstance.GetTIMGetSDKVersion();
        ConsoleManager.WriteInfo("TIMGetSDKVersion:" + version);
        TImSdkService.GetInstance.Login(userInfo.Mobile, timConfig.UserSign);

      }

    }
    #endregion

    /// <summary>
    /// On success, three requests run on the thread pool. The own-profile request with the
    /// LocalAndCloud model comes back through GetUserProfileList, and the friend list comes back
    /// through OnTIMFriendshipGetFriendProfileList. On failure, a toast is shown, then after 500 ms
    /// the shell closes with the confirmation skipped.
    /// </summary>
    public async void OnTIMLoginCallback(uint code, string desc)
    {
      if (code == TIMErrorCode.TIM_SUCC)
      {
        await Task.Run(() =>
        {
          TImSdkService.GetInstance.TIMProfileGetUserProfileList(new string[] { userInfo.Mobile }, true, (int)GetUseProfileTypeModel.TIMGetUseProfileType_LocalAndCloud);
          TImSdkService.GetInstance.TIMConvGetLocalConvList();
          TImSdkService.GetInstance.TIMFriendshipGetFriendProfileList();
        }).ConfigureAwait(false);

      }
      else
      {
        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("初始化失败"));
        await Task.Delay(500);
        isExitDirectly = true;
        await TryCloseAsync();
      }
    }

    public async void OnTIMUserSigExpiredCallback()
    {
      ConsoleManager.WriteInfo("用户票据过期");
      NotifyWindowViewModel notify = lifetimeScope.Resolve<NotifyWindowViewModel>();
      notify.Text = "用户票据过期,请重新登录";
      notify.MessageType = NotifyWindowType.Alert;
      await windowManager.ShowDialogAsync(notify);
      // Only OK closes the shell; any other dialog result leaves it open.
      if (notify.MessageResult == NotifyWindowResult.OK)
      {
        isExitDirectly = true;
        await TryCloseAsync();
      }
    }

    public async void OnTIMKickedOfflineNotifyEvent()
    {
      NotifyWindowViewModel notify = lifetimeScope.Resolve<NotifyWindowViewModel>();
      notify.Text = "您的账户已在另外一个地方上登录,您已下线";
      notify.MessageType = NotifyWindowType.Alert;
      await windowManager.ShowDialogAsync(notify);
      if (notify.MessageResult == NotifyWindowResult.OK)
      {
        isExitDirectly = true;
        await TryCloseAsync();
      }
    }

    public void OnTIMRecvNewMsg(List<TIM.Message> messInfo)
    {
      // Messages are handed to the worker thread's queue rather than processed on the SDK callback
      // thread.
      timMessageWorkerThread.AddMessage(messInfo);
    }

    public void OnTIMMsgGetMsgList(List<TIM.Message> messInfos)
    {
      Items.OfType<MessageViewModel>().FirstOrDefault().GetMsgListHistory(messInfos);
    }

    public async void DownloadComplate(string convId, long messgaeUniqueId)
    {
      await eventAggregator.PublishOnUIThreadAsync(new ElemDownloadedEventBus(convId, messgaeUniqueId));
    }

    public void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list)
    {
      // addFlag is true only while the message module is the active screen.
      bool addFlag = ActiveItem?.GetType() == typeof(MessageViewModel);
      MessageMediator.DispathMessage(tIMConvEvent, list, addFlag);
    }


    public void OnIMConvCreateCallBack(ConvInfo convInfo)
    {
    }

    public void GetUserProfileList(List<UserProfile> userProfiles, int model)
    {
      ConsoleManager.WriteInfo($"用户资料ITIMProfileCallback;{model}");
      // The model value identifies which request these profiles answer. The LocalAndCloud model,
      // from the login callback, takes the first profile to update userInfo and initialize
      // MyViewModel. Model values not listed are ignored.
      if (model == (int)GetUseProfileTypeModel.TIMGetUseProfileType_LocalAndCloud)
      {
        var userProfile = userProfiles[0];
        userInfo.Update(userProfile);
        Items.OfType<PersonCenterViewModel>().FirstOrDefault().Items.OfType<MyViewModel>().FirstOrDefault().Init(userInfo);
      }
      else if (model == (int)GetUseProfileTypeModel.EBSConsultation)
      {
        eventAggregator.PublishOnUIThreadAsync(new SearchFriendProfileInfoEventBus(userProfiles));
      }
      else if (model == (int)GetUseProfileTypeModel.TIMGetUseProfileType_FriendshipPendencyRequest)
      {
        Items.OfType<ContactViewModel>().FirstOrDefault().AddFriendUpdateInfo(userProfiles);
      }
      else if (model == (int)GetUseProfileTypeModel.ChatCustomWatermark)
      {
        MessageMediator.DispathMessage(EventBusType.ConsultationGetUserInfoEvent, userProfiles);
      }
    }

    public async void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles)
    {
      // 设置tim关系链数据
      await Items.OfType<ContactViewModel>().FirstOrDefault().SetFriendData(friendProfiles);
      Items.OfType<MessageViewModel>().FirstOrDefault().UpdateMessageConvInfo(friendProfiles);
      await eventAggregator.PublishOnUIThreadAsync(new UpdateFriendInfoMsg());
    }

    public void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage)
    {
      Items.OfType<ContactViewModel>().FirstOrDefault()?.FriendRequest.OnTIMFriendshipPendencyListCallBack(pendencyPage);
    }

    public void OnTIMGroupGetGroupInfoList(List<GroupDetailInfo> groupDetailInfos)
    {
    }

    public async Task HandleAsync(ToastMsg message, CancellationToken cancellationToken)
    {
      MessageWindow.Show(message.Message);
      await Task.CompletedTask;
    }

    public async Task HandleAsync(CreateOrUpdateConvEventBus message, CancellationToken cancellationToken)
    {
      var vm = Items.OfType<MessageViewModel>().FirstOrDefault();

      // The conversation is created or updated before the message module is activated, so the
      // module opens on it.
      vm.CreateOrUpdateConv(message.ProfileEntity);
      await ActivateItemAsync(vm);
    }

    public async Task HandleAsync(AvatarChangeEventBus message, CancellationToken cancellationToken)
    {
      UserAvatar = message.Avatar;
      // Besides the shell avatar, the saved login history and the open community window are
      // refreshed.
      ChangeHistoryAccountAvatar(message.Avatar);
      if (ebsCommunityWebWindow != null)
      {
        ebsCommunityWebWindow.ViewRefresh();
      }
      await Task.CompletedTask;
    }

    /// <summary>
    /// 更改历史账户头像
    /// </summary>
    /// <param name="changeAvatar">头像路径</param>
    private void ChangeHistoryAccountAvatar(string changeAvatar)
    {
      string accountStr = FileHelper.ReadFile(ConfigPath.HistoryFilePath);
      if (string.IsNullOrEmpty(accountStr))
      {
        return;
      }
      // Entries with an empty UserPhone are dropped, so they also vanish from the rewritten file.
      // For example, entries A (empty phone), B (current mobile) and C are saved back as B and C.
      // Nothing is written when no entry matches the current mobile.
      List<HistoryAccount> historyAccounts = accountStr.ToEntityData<List<HistoryAccount>>()?.Where(t => !string.IsNullOrEmpty(t.UserPhone)).ToList();
      HistoryAccount account = historyAccounts?.FirstOrDefault(t => t.UserPhone == userInfo.Mobile);
      if (account != null)
      {
        account.Avatar = changeAvatar;
        FileHelper.Save(ConfigPath.HistoryFilePath, historyAccounts.ToJsonString());
      }
    }

    [Obsolete("弃用方法")]
    public async Task HandleAsync(ExitMsg message, CancellationToken cancellationToken)
    {
      if (message.ExitMode == ExitMode.App)
      {
        await Logout();
      }
    }

    public async Task HandleAsync(AcceptConRequestCloseVideoMsg message, CancellationToken cancellationToken)
    {
      try
      {
        ConsoleManager.WriteError($"AcceptConRequestCloseVideoMsg====11111111111111111111111111");
        // The camera module is moved to the background and a 150 ms pause follows. Then the
        // consultation window opens and the shell hides itself through its own
        // MainWindowVisibilityMsg handler. Failures are only logged.
        await Items.OfType<CameraViewModel>().FirstOrDefault().Set2BackgroundAsync(true, true, true, true, true, true);
        await Task.Delay(150);
        ConsoleManager.WriteError($"AcceptConRequestCloseVideoMsg====222222222222222222222222222");
        var ctx = lifetimeScope.Resolve<ConsultaionMainViewModel>();
        ctx.customConsultationInfo = message.CustomConsultationInfo;
        ctx.roomOwner = message.RoomOwner;
        await windowManager.ShowWindowAsync(ctx);
        await eventAggregator.PublishOnUIThreadAsync(new MainWindowVisibilityMsg(false));
      }
      catch (Exception ex)
      {
        ConsoleManager.WriteError("ex====" + ex.Message);
      }
    }

    public async Task HandleAsync(EbsCommunityLikeMsg message, CancellationToken cancellationToken)
    {
      HasEbsCommunity = true;
      await Task.CompletedTask;
    }

    public async Task HandleAsync(ETouchMsg message, CancellationToken cancellationToken)
    {
      // The null-conditional drops the tip when the taskbar icon has not been found yet.
      taskbarIcon?.ShowBalloonTip("提示", message.Message, BalloonIcon.Info);
      await Task.CompletedTask;
    }


    public async Task HandleAsync(OpenShortManagerMsg message, CancellationToken cancellationToken)
    {
      if (message.Open)
      {
        IsOpenSettingShort = true;
        await PersonSet();
      }
      await Task.CompletedTask;
    }

    public async Task HandleAsync(CameraButtonMsg message, CancellationToken cancellationToken)
    {
      // Only these two exact button texts change IsCompareScreen; any other text is ignored.
      switch (message.ButtonText)
      {
        case "对比屏":
          IsCompareScreen = true;
          break;
        case "结束对比屏":
          IsCompareScreen = false;
          break;
      }

      await Task.CompletedTask;
    }

    public async Task HandleAsync(EbsMsg message, CancellationToken cancellationToken)
    {
      if (message.IsClose)
      {
        // After deactivating and closing, the field is cleared so the next ShowEbsCommunityWindow
        // resolves a fresh window.
        await ebsCommunityWebWindow.DeactivateAsync(true);
        await ebsCommunityWebWindow.TryCloseAsync(false);
        ebsCommunityWebWindow = null;
      }
      await Task.CompletedTask;
    }

    public async Task HandleAsync(ModifyFriendInfoMsg message, CancellationToken cancellationToken)
    {
      Items.OfType<MessageViewModel>().FirstOrDefault().UpdateMessageConvInfo(message.ProfileInfoEntities);
      await Task.CompletedTask;
    }

    public async Task HandleAsync(MainWindowVisibilityMsg message, CancellationToken cancellationToken)
    {
      // Marshals to the UI thread, since SetShell touches window objects. Only the first ShellView
      // found is changed.
      await Execute.OnUIThreadAsync(() =>
      {
        if (message.IsVisibility)
        {
          SetShell(Visibility.Visible);
        }
        else
        {
          SetShell(Visibility.Collapsed);
        }

        return Task.CompletedTask;
      });
    }

    private void SetShell(Visibility visibility)
    {
      foreach (Window window in Application.Current.Windows)
      {
        if (window is ShellView shell)
        {
          shell.Visibility = visibility;
          break;
        }
      }
    }

    public async Task HandleAsync(AppWatermarkMsg message, CancellationToken cancellationToken)
    {
      await Task.CompletedTask;
      AppWatermarkVisibility = message.Visible ? Visibility.Visible : Visibility.Collapsed;
    }

    private async Task LoadOldLocalSignals()
    {
      // A missing or empty old file means there is nothing to migrate.
      var str = FileHelper.ReadFile(ConfigPath.LocalSignalPath);
      if (!string.IsNullOrEmpty(str))
      {
        List<LocalSignalModel> localSignals = str.ToEntityData<List<LocalSignalModel>>();

        // The old JSON is parsed as LocalSignalModel and mapped to LocalDeviceModel. For example,
        // 3 old signals plus 2 already in the new store are saved as 5, and the old file is then
        // deleted.
        var localDeviceSignals = _mapper.Map<List<LocalDeviceModel>>(localSignals);
        if (localDeviceSignals?.Count > 0)
        {
          // The old file is deleted only after the mapped list is non-empty and saved to the new
          // path. An empty mapping leaves the old file in place. Signals already in the new
          // database (imported) are kept: the save rewrites the whole file.
          localDeviceSignals.AddRange(await _localDeviceRepository.GetLocalDevicesAsync(ConfigPath.NewLocalSignalPath) ?? new List<LocalDeviceModel>());
          await _localDeviceRepository.SaveLocalDeviceAsync(localDeviceSignals, ConfigPath.NewLocalSignalPath);
          File.Delete(ConfigPath.LocalSignalPath);
        }
      }
    }

    public Task HandleAsync(TrackReportMsg message, CancellationToken cancellationToken)
    {
      // The request carries the user, app version, tenant id, Windows version and the message's
      // events. The repository task is returned directly, so the caller awaits the upload.
      var winVersion = ApplicationSecurityHelper.GetWindowsVersion();
      var req = new TrackRequestModel(userInfo, Resource.VersionNum, RenbeNorImage.GetTenantId, winVersion);
      req.Events = message.Events;
      ITrackRepository trackRepository = lifetimeScope.Resolve<ITrackRepository>();
      return trackRepository.ReportAsnync(req);
    }

    public Task HandleAsync(ShowProcessWaitMsg message, CancellationToken cancellationToken)
    {
      ProcessText = message.Message;
      // An empty or null message hides the overlay. Any text shows the overlay with that text, for
      // example "退出中...".
      ShowProcessWait = !string.IsNullOrEmpty(ProcessText);
      return Task.CompletedTask;
    }
  }
}

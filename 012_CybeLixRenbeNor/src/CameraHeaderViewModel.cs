/*
 * Backs the header bar of the camera view: it holds the split-screen label, the stream-quality
 * label and the screen-mode text, and turns header clicks into calls on host-supplied delegates
 * and a menu callback, messages on the event aggregator, and dialogs opened through the window
 * manager. The current screen type and stream type are kept in the shared CacheAccessor;
 * OnViewLoaded seeds labels and cache from saved settings, and the toggle methods keep them in
 * step afterwards. VideoTypeChangedEventBus messages switch the mode that several methods branch
 * on and disable the quality toggle during back-play. Starting a consultation connects a SignalR
 * hub, lets the user pick devices, sends a request over the hub, and creates the meeting through
 * the repository when the reply arrives.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using MethodDecorator.Fody.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using TIM;
using Albevan.HCNetSDK;
using CybeLix.RenbeNor.DicomModule;
using CybeLix.RenbeNor.EventBus;

namespace CybeLix.RenbeNor
{
    public partial class CameraHeaderViewModel : Screen, IHandle<VideoTypeChangedEventBus>
    {
        /// <summary>
        /// Text for the current video type; only SetScreenTypeDesc writes it.
        /// </summary>
        private string _screenTypeDesc;
        /// <summary>
        /// Split-screen label; SwitchScreenWindowEvent toggles only between "四分屏" and "六分屏", and
        /// OnViewLoaded overwrites this default from settings.
        /// </summary>
        private string _curScreen = "四分屏";
        /// <summary>
        /// Quality label; throughout this class "高清" pairs with StreamType.MainStream and "流畅" with
        /// StreamType.SubStream.
        /// </summary>
        private string _curRes = "高清";
        /// <summary>
        /// Brush and enabled flag for the quality button: HandleAsync sets gray and false for
        /// back-play, and white and true for every other video type.
        /// </summary>
        private Brush _brushRes = Brushes.White;
        private bool _enableRes = true;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Re-entry guard for OpenSignalListWindowEvent; a null value counts as closed because of
        /// the "?? false" check.
        /// </summary>
        private bool? _isOpen = false;
        /// <summary>
        /// Kept so OpenConsultation can bring back a still-active detail window instead of
        /// resolving another one.
        /// </summary>
        private OpenConsulationDetailViewModel _openConsulationDetailView;

        /// <summary>
        /// 右侧导管室选择框回调
        /// </summary>
        private Func<List<DeviceModel>, ShortcutModel, BaseVideoViewModel, VideoType, Task> _openSignalListCallBackEvent;

        private Func<Task> _openSetting = default;

        /// <summary>
        /// Signal-list view model that OpenSignalListWindowEvent shows each time; its flags are
        /// rewritten before every show, and HandleAsync keeps its VideoType in step with this
        /// header.
        /// </summary>
        private readonly SignalViewModel signalViewModel;

        /// <summary>
        /// Supplied by the host; while it is null, SwitchScreenWindowEvent still flips the label
        /// but requests no layout change.
        /// </summary>
        public IMenuEventCallback menuEventCallback;

        //内部消息通讯
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// This class writes CurScreenType and CurStreamType here.
        /// </summary>
        private readonly CacheAccessor _cacheAccessor;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IConduitRepository _conduitRepository;
        private readonly User _user;

        public string ScreenTypeDesc
        {
            get { return _screenTypeDesc; }
            // Ordinal comparison means an identical value raises no PropertyChanged; the other
            // properties below follow the same early-return pattern.
            set
            {
                if (string.Equals(_screenTypeDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _screenTypeDesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScreenTypeDesc)));
            }
        }


        public string CurScreen
        {
            get { return _curScreen; }
            set
            {
                if (string.Equals(_curScreen, value, StringComparison.Ordinal))
                {
                    return;
                }
                _curScreen = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurScreen)));
            }
        }

        public string CurRes
        {
            get { return _curRes; }
            set
            {
                if (string.Equals(_curRes, value, StringComparison.Ordinal))
                {
                    return;
                }
                _curRes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurRes)));
            }
        }

        /// <summary>
        /// Awaited by SwitchResWindowEvent with the new stream type after label and cache have
        /// changed; while null, the toggle only updates label and cache.
        /// </summary>
        public Func<StreamType, Task> SwitchRes;

        public Brush BrushRes
        {
            get => _brushRes;
            set
            {
                if (Equals(_brushRes, value))
                {
                    return;
                }
                _brushRes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BrushRes)));
            }
        }

        public bool EnableRes
        {
            get => _enableRes;
            set
            {
                if (_enableRes == value)
                {
                    return;
                }
                _enableRes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EnableRes)));
            }
        }

        /// <summary>
        /// Handed to the signal-list view model as its selection action each time the list window
        /// opens, so a new value takes effect on the next open.
        /// </summary>
        public Func<List<DeviceModel>, ShortcutModel, BaseVideoViewModel, VideoType, Task> OpenSignalListCallBackEvent
        {
            get => _openSignalListCallBackEvent;
            set
            {
                if (Equals(_openSignalListCallBackEvent, value)) return;
                _openSignalListCallBackEvent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpenSignalListCallBackEvent)));
            }
        }

        public Func<Task> OpenSetting
        {
            get => _openSetting;
            set
            {
                if (Equals(_openSetting, value)) return;
                _openSetting = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpenSetting)));
            }
        }

        /// <summary>
        /// Decides which screen type SwitchScreenWindowEvent requests and whether the signal list
        /// opens in back-play mode.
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoType)));
            }
        }

        /// <summary>
        /// Queried by OpenDicomDataEvent for the selected pane; a null delegate or a null result is
        /// treated as no selection.
        /// </summary>
        public Func<BaseVideoViewModel> GetCurrentVideoFunc
        {
            get => _getCurrentVideoFunc; set
            {
                if (Equals(_getCurrentVideoFunc, value)) return;
                _getCurrentVideoFunc = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(GetCurrentVideoFunc)));
            }
        }

        private VideoType _videoType = VideoType.Real;
        private Func<BaseVideoViewModel> _getCurrentVideoFunc;
        private readonly ISettingRepository _setting;
        /// <summary>
        /// One connection per InitConsultation run; an earlier one is disposed before a new one is
        /// built, and the reply handler stops and disposes it after one message.
        /// </summary>
        private HubConnection _clientHub;
        private readonly EbsConfig _ebsConfig;
        /// <summary>
        /// Devices picked in the consultation dialog; written by the selection callback, read by
        /// the hub reply handler, and cleared in that handler's finally block.
        /// </summary>
        private List<DeviceModel> _deviceListForInit;

        /// <summary>
        /// Subscribing on the UI thread makes HandleAsync run there, so its property changes reach
        /// bound controls directly; OnDeactivateAsync removes the subscription.
        /// </summary>
        public CameraHeaderViewModel(IWindowManager windowManager,
            SignalViewModel signalViewModel,
            IEventAggregator eventAggregator,
            CacheAccessor cacheAccessor,
            ISettingRepository setting,
            ILifetimeScope lifetimeScope,
                EbsConfig ebsConfig,
                    User user,
            IConduitRepository conduitRepository)
        {
            _setting = setting;
            this.windowManager = windowManager;
            this.signalViewModel = signalViewModel;
            _eventAggregator = eventAggregator;
            _cacheAccessor = cacheAccessor;
            _eventAggregator.SubscribeOnUIThread(this);
            _lifetimeScope = lifetimeScope;
            _ebsConfig = ebsConfig;
            _user = user;
            _conduitRepository = conduitRepository;
        }


        [PortraitTrack(EventId = PortaitActionEnum.导管室窗口点击)]
        public async void OpenSignalListWindowEvent()
        {
            // Set before the dialog is awaited and cleared after it closes, so extra clicks while
            // the dialog is up return here.
            if (_isOpen ?? false)
            {
                return;
            }
            _isOpen = true;
            //四分屏 和六分屏 
            signalViewModel.IsMult = true;
            // The list opens in back-play mode only while the header's VideoType is BackPlay.
            signalViewModel.IsBackPlay = VideoType == VideoType.BackPlay;
            signalViewModel.SelectMultDeviceAction = OpenSignalListCallBackEvent;
            await windowManager.ShowDialogAsync(signalViewModel);
            _isOpen = false;
        }

        public async void SwitchResWindowEvent()
        {
            // Example: "高清" becomes "流畅" and the cache gets SubStream, then SwitchRes receives
            // SubStream. Any other label leaves both unchanged, yet SwitchRes is still called with
            // the cached value.
            switch (CurRes)
            {
                case "高清":
                    CurRes = "流畅";
                    _cacheAccessor.CurStreamType = StreamType.SubStream;
                    break;
                case "流畅":
                    CurRes = "高清";
                    _cacheAccessor.CurStreamType = StreamType.MainStream;
                    break;
                default:
                    break;
            }

            if (SwitchRes != null)
            {
                await SwitchRes(_cacheAccessor.CurStreamType);
            }

            await Task.CompletedTask;
        }

        public async Task SwitchScreenWindowEvent(ModeType modeType = ModeType.QualityControl)
        {
            // The label flips first, then VideoType and modeType pick the layout. Example: "四分屏",
            // Real, Consultation gives "六分屏" and HolographicSix. With VideoType Compare only the
            // label flips; an unrecognised trimmed label changes nothing.
            switch (CurScreen.Trim())
            {
                case "四分屏":
                    CurScreen = "六分屏";
                    if (menuEventCallback != null)
                    {
                        if (VideoType == VideoType.Real)
                        {
                            if (modeType == ModeType.QualityControl)
                            {
                                //实时 四路  六路
                                await menuEventCallback.SelectScreenEvent(ScreenType.RealTimeSix);
                            }
                            else if (modeType == ModeType.Consultation)
                            {
                                //实时 四路  六路
                                await menuEventCallback.SelectScreenEvent(ScreenType.HolographicSix);
                            }
                        }
                        else if (VideoType == VideoType.BackPlay)
                        {
                            //回放 四路  六路
                            await menuEventCallback.SelectScreenEvent(ScreenType.ReplaySix);
                        }
                    }
                    break;
                case "六分屏":
                    CurScreen = "四分屏";
                    if (menuEventCallback != null)
                    {
                        if (VideoType == VideoType.Real)
                        {
                            if (modeType == ModeType.QualityControl)
                                await menuEventCallback.SelectScreenEvent(ScreenType.RealTimeFour);
                            else if (modeType == ModeType.Consultation)
                            {
                                await menuEventCallback.SelectScreenEvent(ScreenType.HolographicFour);
                            }
                        }
                        else if (VideoType == VideoType.BackPlay)
                        {
                            await menuEventCallback.SelectScreenEvent(ScreenType.ReplayFour);
                            //回放 四路  六路
                        }
                    }
                    break;
            }

            // Only the real-time quality-control mode publishes SaveLocalSceneMsg, and it does so
            // even when no layout request was made.
            if (VideoType == VideoType.Real && modeType == ModeType.QualityControl)
            {
                //实时分屏保存
                await _eventAggregator.PublishOnUIThreadAsync(new SaveLocalSceneMsg());
            }
        }

        /// <summary>
        /// 刷新当前分屏类型，避免和初始设置不一致
        /// </summary>
        /// <param name="screenType"></param>
        public void RefreshCurScreent(ScreenType screenType)
        {
            // Only the two real-time types are copied into the cache; any other screen type leaves
            // CurScreenType as it was.
            switch (screenType)
            {
                case ScreenType.RealTimeFour:
                    _cacheAccessor.CurScreenType = ScreenType.RealTimeFour;
                    break;
                case ScreenType.RealTimeSix:
                    _cacheAccessor.CurScreenType = ScreenType.RealTimeSix;
                    break;
            }
        }

        public async Task RefreshWindowEvent()
        {
            // Pushes a refresh request to the video views, then confirms to the user once every
            // playing live pane has reopened.
            await _eventAggregator.PublishOnUIThreadAsync(new VedioOperatorMsg() { IsRefresh = true });
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("刷新信号完成"));
        }

        public async Task OpenDicomDataEvent()
        {
            var videoVm = GetCurrentVideoFunc?.Invoke();
            // Checks run in order (a pane with a device, the pane playing, data found for its
            // room); each failure shows its own toast and stops.
            if (videoVm == null || videoVm.deviceModel == null)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择一个播放中的信号"));
                return;
            }

            if (!videoVm.GetPlayStatus())
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("当前信号未播放，无法查看数据"));
                return;
            }

            var roomId = videoVm.deviceModel.CatheterRoomId;

            // Resolved from the lifetime scope on every call, then initialised for the pane's
            // catheter room before anything is shown.
            var dicomViewModel = _lifetimeScope.Resolve<DicomDataViewModel>();

            var initSuccess = await dicomViewModel.LoadDicomConfigAsync(roomId);

            if (!initSuccess)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂未找到关联数据"));
                return;
            }

            // The window is shown before its real-time data load starts.
            await windowManager.ShowWindowAsync(dicomViewModel);
            await dicomViewModel.RealtimeVM.LoadRealtimeDataAsync();
        }

        /// <summary>
        /// 设置当前显示屏幕
        /// </summary>
        /// <returns></returns>
        public async Task SetScreenTypeDesc(VideoType videoType)
        {
            // Any value other than BackPlay or Compare, Real included, produces the real-time
            // text.
            switch (videoType)
            {
                case VideoType.Real:
                    ScreenTypeDesc = "当前屏幕:实时屏";
                    break;
                case VideoType.BackPlay:
                    ScreenTypeDesc = "当前屏幕:回放屏";
                    break;
                case VideoType.Compare:
                    ScreenTypeDesc = "当前屏幕:对比屏";
                    break;
                default:
                    ScreenTypeDesc = "当前屏幕:实时屏";
                    break;
            }
            // Makes the method complete asynchronously after the text is set.
            await Task.Delay(1);
            await Task.CompletedTask;
        }

        /// <summary>
        /// 会诊
        /// </summary>
        /// <returns></returns>
        public async Task InitConsultation()
        {
            // Nothing happens unless the contact dialog returns true; null or false ends the
            // method.
            var view = _lifetimeScope.Resolve<SelectContactViewModel>();
            var dialogResult = await windowManager.ShowDialogAsync(view);
            if (dialogResult != true)
                return;

            //选中的会诊人员信息
            var userList = view.AllContacts.Where(x => x.IsSelected).Select(d => d.UserProfile.Idenitifer).ToList();

            // 创建并建立SignalR会话
            if (_clientHub != null)
            {
                await _clientHub.DisposeAsync();
            }
            // The hub URL carries the user's mobile number as the trtc_user query value, and the
            // connection reconnects automatically.
            _clientHub = new HubConnectionBuilder()
                .WithUrl($"{_ebsConfig.TrtcVoiceChannelUrl}?trtc_user={_user.Mobile}")
                .WithAutomaticReconnect()
                .Build();

            // Registered before StartAsync so a reply cannot be missed. Any message other than
            // Reject, with devices stored, creates a meeting for the first device; the room list
            // holds the DeviceId of every stored device.
            _clientHub.On<string, uint>("ReceiveClientMessage", async (userId, message) =>
            {
                try
                {
                    Log.Information("ReceiveClientMessage: userId={userId}, message={message}", userId, message);

                    if (message != (uint)WebsocketAction.Reject && _deviceListForInit?.Count > 0)
                    {
                        var device = _deviceListForInit.FirstOrDefault();   //默认选择第一个
                        // The first device must have a TrtcChannel with a non-empty TimIdentifier,
                        // since that identifier both hosts the meeting and joins the invitee list.
                        if (device.TrtcChannel == null || string.IsNullOrEmpty(device.TrtcChannel.TimIdentifier))
                        {
                            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("当前导管室不支持发起会诊"));
                            return;
                        }

                        //导管室ID列表，话务对应的会诊预占用
                        var catheterRoomIdList = _deviceListForInit.Select(d => d.DeviceId).ToList();

                        //会诊自定义信息
                        var consultationInfo = new CustomConsultationInfo()
                        {
                            Call_Status = CallStatus.Calling,
                            Call_Type = CallType.Consultation,
                            Call_Id = Guid.NewGuid().ToString(),
                            CatheterId = device.CatheterRoomId,
                        };

                        userList.Add(device.TrtcChannel.TimIdentifier);
                        var apiResponse = await _conduitRepository.CreateVideoMeetingAsync(device.TrtcChannel.TimIdentifier, device.CatheterRoomId, catheterRoomIdList,
                            consultationInfo, userList);

                        // "000000" is the status this class treats as success, here and in
                        // OnViewLoaded.
                        if (apiResponse.StatusCode == "000000")
                        {
                            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发起会诊成功"));
                        }
                        else
                        {
                            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发起会诊失败"));
                            return;
                        }
                    }
                    else
                    {
                        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发起会诊失败"));
                        return;
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // The finally block runs after early returns as well, so any single reply
                    // stops and disposes the hub and empties the stored devices.
                    if (_clientHub != null)
                    {
                        if (_clientHub.State != HubConnectionState.Disconnected)
                        {
                            await _clientHub.StopAsync();
                        }
                        await _clientHub.DisposeAsync();
                    }
                    _deviceListForInit?.Clear();
                }
            });

            await _clientHub.StartAsync();

            // Configured for a single catheter room, multi-select, no back-play, with
            // SetMuitMaxNum(6) and shortcuts turned off via the named parameter.
            var view2 = _lifetimeScope.Resolve<SignalViewModel>(new NamedParameter("showShortcut", false));
            view2.IsMult = true;
            view2.IsBackPlay = false;
            view2.IsSingleCatherRoom = true;
            view2.SetMuitMaxNum(6);
            view2.SelectMultDeviceAction = async (List<DeviceModel> list, ShortcutModel a, BaseVideoViewModel v, VideoType type) =>
            {
                // Stored before validation so the hub reply handler can read the same list.
                _deviceListForInit = list;

                //发起会诊
                var deviceRoomId = _deviceListForInit.FirstOrDefault()?.TrtcChannel?.RoomId;
                // Null propagation stops here when the first device, its TrtcChannel or its RoomId
                // is missing.
                if (string.IsNullOrEmpty(deviceRoomId))
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("当前导管室不支持发起会诊"));
                    return;
                }

                // If the hub is not connected nothing is sent, so no reply arrives and no meeting
                // is created.
                if (_clientHub.State == HubConnectionState.Connected)
                {
                    //广播给对应的设备，设备收到消息凭设备roomId到腾讯服务器查是否有会诊存在
                    await _clientHub.InvokeAsync("SendToHost", deviceRoomId, (uint)WebsocketAction.Consultation);
                }
            };
            await windowManager.ShowDialogAsync(view2);
        }

        /// <summary>
        /// 活动会诊窗体
        /// </summary>
        /// <returns></returns>
        public async Task OpenConsultation()
        {


            // A non-initiator only gets the binding dialog: a true result marks the user as
            // initiator, null or false leaves it false, and the detail window opens on a later
            // call.
            if (!_user.IsConsultationInitiator)
            {
                var view = _lifetimeScope.Resolve<BindCatheterAccountViewModel>();
                var result = await windowManager.ShowDialogAsync(view);
                _user.IsConsultationInitiator = result ?? false;
            }
            else
            {
                // Reuses the detail window while it is still active; otherwise a new one is
                // resolved and shown.
                if (_openConsulationDetailView == null || !_openConsulationDetailView.IsActive)
                {
                    _openConsulationDetailView = _lifetimeScope.Resolve<OpenConsulationDetailViewModel>();
                    await windowManager.ShowWindowAsync(_openConsulationDetailView);
                }
                else
                {
                    _openConsulationDetailView.Show();
                }
            }
        }

        protected override async void OnViewLoaded(object view)
        {
            try
            {
                //获取自定义配置信息
                var response = await _setting.GetSettingAsync();
                // Server settings with the success status win; otherwise the local
                // Setting.SettingConfig values are used.
                if (response != null && response.StatusCode == "000000")
                {
                    // Example: ScreenType 6 gives "六分屏" and DefinitionType 2 gives "流畅"; any other
                    // values give "四分屏" and "高清".
                    CurScreen = response.Data.ScreenType == 6 ? "六分屏" : "四分屏";
                    CurRes = response.Data.DefinitionType == 2 ? "流畅" : "高清";
                }
                else
                {
                    CurScreen = Setting.SettingConfig.ScreenType == 6 ? "六分屏" : "四分屏";
                    CurRes = Setting.SettingConfig.DefinitionType == 2 ? "流畅" : "高清";
                }

                // The cache is derived from the labels just set, so "六分屏" maps to RealTimeSix and
                // "流畅" to SubStream, keeping labels and cache consistent.
                _cacheAccessor.CurScreenType = CurScreen == "六分屏" ? ScreenType.RealTimeSix : ScreenType.RealTimeFour;
                _cacheAccessor.CurStreamType = CurRes == "流畅" ? StreamType.SubStream : StreamType.MainStream;
                // Runs only after the settings were applied, inside the same try block.
                base.OnViewLoaded(view);
            }
            catch (Exception)
            {
            }
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // After deactivation this header no longer receives video-type changes.
            _eventAggregator.Unsubscribe(this);
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        public async Task HandleAsync(VideoTypeChangedEventBus message, CancellationToken cancellationToken)
        {
            // Header and signal list switch together; back-play grays out and disables the quality
            // button, and every other type restores it.
            VideoType = message.NewVideoType;
            signalViewModel.VideoType = message.NewVideoType;

            if (message.NewVideoType == VideoType.BackPlay)
            {
                BrushRes = Brushes.Gray;
                EnableRes = false;
            }
            else
            {
                BrushRes = Brushes.White;
                EnableRes = true;
            }

            await Task.CompletedTask;
        }
    }
}

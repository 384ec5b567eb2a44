/*
 * Drives live preview of one device channel. RealPlay logs in through the account service,
 * resolves a real-play module, registers the decode and exception callbacks, and starts the
 * stream, updating the status text at each stage. On success the module is stored in hikModule,
 * which RefreshVideo, Clarity and PTZControl then use. On failure it is disposed and the play
 * state is cleared. Refresh messages and quality switches both close the stream without a device
 * reset and reopen the same deviceModel.
 */
using CybeLix.RenbeNor.EventBus;
using System.Threading.Tasks;
using Albevan.HCNetSDK;
using AutoMapper;
using Autofac;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using System;
using System.ComponentModel;
using static Albevan.HCNetSDK.CHCNetSDK;
using System.Threading;
using static Albevan.HCNetSDK.PlayCtrlSDK;

namespace CybeLix.RenbeNor
{
    public class RealPreViewModel : BaseVideoViewModel, IHandle<VedioOperatorMsg>
    {
        private Action<DeviceModel> _whenActivateNoLoadedAction;

        private readonly IPTZControlModule ptzControlModule;

        public Action<DeviceModel> WhenActivateNoLoadedAction
        {
            get => _whenActivateNoLoadedAction;
            set
            {
                // Delegates compare equal when they share target and method, so reassigning the
                // same action raises no change notification.
                if (Equals(_whenActivateNoLoadedAction, value))
                {
                    return;
                }

                _whenActivateNoLoadedAction = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(WhenActivateNoLoadedAction)));
            }
        }

        public RealPreViewModel(IWindowManager windowManager, CacheAccessor cacheAccessor, ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IHikAccountService hikAccountService, IPTZControlModule pTZControlModule) : base(windowManager, cacheAccessor, lifetimeScope, eventAggregator, hikAccountService)
        {
            VideoType = VideoType.Real;
            ptzControlModule = pTZControlModule;
            // With SubscribeOnPublishedThread, HandleAsync runs on whichever thread publishes the
            // message, not on the UI thread.
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        private async void HandleVideoRefresh(object sender, EventArgs e)
        {
            await RefreshVideo();
        }

        public async Task RefreshVideo()
        {
            // A null hikModule means no stream is open, so there is nothing to reopen.
            if (hikModule == null)
            {
                return;
            }

            // Reopens the same deviceModel as Clarity does, without changing the stream.
            await Close(false);
            await RealPlay(deviceModel);
        }

        //启动实时预览
        public override async Task<HikDoResult> RealPlay(DeviceModel deviceModel, bool isUpdateChecked = true)
        {
            await base.RealPlay(deviceModel, isUpdateChecked);

            SetStatus(VideoStatus.Opening, "正在登录...", "");

            var logResult = await hikAccountService.TryLoginAsync(deviceModel.IPAddress, deviceModel.Port, deviceModel.UserName, deviceModel.Password);

            if (!logResult.Success)
            {
                SetStatus(VideoStatus.Closed, "", logResult.Message);
                return logResult;
            }
            else
            {
                _loginedId = (int)logResult.Data;
                SetStatus(VideoStatus.Opening, "获取资源...", "");
            }
            
            // The module is resolved from the container on every call and kept only once the
            // stream has started.
            var realPlayModule = lifetimeScope.Resolve<IRealPlayModule>();
            var cacheAccessor = lifetimeScope.Resolve<CacheAccessor>();

            // The decode delegate is held in a field so it stays referenced while native code may
            // call it.
            _fnDEC = new DECCBFUN(FrameDeccbFun);
            // Subscribe removes before adding, so repeated RealPlay calls from refresh or Clarity
            // do not stack ExceptionCallback.
            HikExceptionCallbackDispatcher.Subscribe(ExceptionCallback);

            await realPlayModule.SetExceptionCallBack(HikExceptionCallbackDispatcher.Callback);
            var previewResult = await realPlayModule.StartRealPlayV40(_loginedId, deviceModel.Channel, _fnDEC, StreamType, LinkMode.TCP);

            // Failure unwinds all play state: the module is disposed, and hikModule is set to null
            // so RefreshVideo and Clarity treat the view as idle. Zoom and max are reset and the
            // decode delegate is dropped.
            if (!previewResult.Success)
            {
                SetStatus(VideoStatus.Closed, "", previewResult.Message);
                realPlayModule.Dispose();
                hikModule = null;
                IsZoom = false;
                IsMax = false;
                _fnDEC = null;
                return previewResult;
            }

            _playHandle = (int)previewResult.Data;
            hikModule = realPlayModule;
            // Signal monitoring starts only after the play handle and hikModule are set.
            StartRealtimeSignalStateMonitor(realPlayModule);

            SetStatus(VideoStatus.Opened, "", "");

            // previewResult.Success is true at this point, so the awaited menu update always
            // receives false as its first argument.
            if (isUpdateChecked)
            {
                await UpdateCheckMenuAsync(!previewResult.Success, MenuButtonType.PlayClose);
            }
            else
            {
                AddCheckMenu(MenuButtonType.PlayClose);
            }

            return previewResult;
        }

        public override async Task<bool?> ClickEvent()
        {
            // The base click runs only when GetPlayStatus reports false; while playing, the click
            // returns false.
            if (!GetPlayStatus())
            {
                return await base.ClickEvent();
            }
            else
            {
                return false;
            }
        }

        internal override async Task<HikDoResult> PTZControl(uint pTZEnum, uint dwStop)
        {
            // Code 1 goes to the preset call. Every other code is a move call passing the stop
            // flag and a fixed last argument of 2.
            if (pTZEnum == 1)
            {
                return await ptzControlModule.PTZControlPresetAsync(hikModule.GetPlayHandler());
            }

            return await ptzControlModule.PTZControlWithSpeedAsync(hikModule.GetPlayHandler(), pTZEnum, dwStop, 2);
        }

        internal override async Task<HikDoResult> Clarity()
        {
            // With nothing playing, the switch reports success without touching any stream.
            if (hikModule == null)
            {
                return new HikDoResult(true);
            }

            SetStatus(VideoStatus.Opening, "切换中..", "");
            // The stream is closed without a device reset before base.Clarity runs. The RealPlay
            // that follows reads StreamType, so any value base.Clarity sets applies to the
            // reopened stream.
            await Close(false);
            await base.Clarity();
            return await RealPlay(deviceModel);
        }

        protected override async Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            //移除实时预览
            if (close)
            {
                // Only a final close stops the stream with the default device reset. A plain
                // deactivation leaves it playing.
                await Close();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        public async Task HandleAsync(VedioOperatorMsg message, CancellationToken cancellationToken)
        {
            // Messages that are not refreshes are ignored.
            if (message.IsRefresh)
            {
                await RefreshVideo();
            }
        }

        internal override async Task<bool> Close(bool needResetDevice = true)
        {
            // needResetDevice defaults to true, while RefreshVideo and Clarity pass false.
            return await base.Close(needResetDevice);
        }
    }

}

/*
 * Drives remote playback of recorded video for one device in a video pane, built on the shared
 * video view model. Opening a session logs in through the account service, resolves a remote
 * playback module from the Autofac scope and starts a time-range playback with a decode callback.
 * The login id, play handle and module are kept in base-class fields, and the speed, pause and
 * close actions use them later. Speed and pause actions call the module first, and change
 * PlaySpeed and the menu check states only when that call succeeds. Hidden periods on the back
 * device can block clicks through FormatFlag.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using Microsoft.Extensions.Logging;
using NLog;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    public class BackVideoViewModel : BaseVideoViewModel
    {
        /// <summary>
        /// IsFormat sets this to true when a checked time falls in a hidden period. Only the start
        /// of the BackPlay override clears it. While it is true, ClickEvent on a pane that is not
        /// playing returns false and does nothing else.
        /// </summary>
        public bool FormatFlag = false;

        private PlaySpeed playSpeed;
        /// <summary>
        /// A change notification is raised only when the new value differs by Equals, so assigning
        /// an equal value raises nothing.
        /// </summary>
        public PlaySpeed PlaySpeed
        {
            get => playSpeed;
            set
            {
                if (Equals(playSpeed, value)) return;
                playSpeed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PlaySpeed)));
            }
        }
        /// <summary>
        /// Starts as true. When it is false, ClickEvent pauses playback right after the base click
        /// handler has run.
        /// </summary>
        private bool toolBarIsPlay = true;


        /// <summary>
        /// Hold the range of the current playback. A successful start of the BackPlay override sets
        /// them, and so does UpdateBeginTime.
        /// </summary>
        private DateTime? beginTime;
        private DateTime? endTime;

        public BackVideoViewModel(IWindowManager windowManager,
                                  CacheAccessor cacheAccessor,
                                  ILifetimeScope lifetimeScope,
                                  IEventAggregator eventAggregator,
                                  IHikAccountService hikAccountService)
            : base(windowManager, cacheAccessor, lifetimeScope, eventAggregator, hikAccountService)
        {
            this.VideoType = VideoType.BackPlay;
            PlaySpeed = new PlaySpeed();
        }

        public bool ToolBarIsPlay
        {
            get => toolBarIsPlay;
            set
            {
                if (toolBarIsPlay == value) return;
                toolBarIsPlay = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToolBarIsPlay)));
            }
        }
        /// <summary>
        /// Returns true when time lies inside any hidden period of the back device, with both ends
        /// included. For a period from 10:00 to 11:00, a time of exactly 11:00 matches. A missing
        /// device, a missing back device, or a null or empty period list gives false. A match also
        /// sets FormatFlag, and the flag stays set after later checks that do not match.
        /// </summary>
        public bool IsFormat(DateTime time)
        {
            if (deviceModel == null) return false;
            if (deviceModel.BackDevice == null) return false;
            var model = deviceModel.BackDevice;
            if (model.HiddenPeriods == null || model.HiddenPeriods.Count == 0) return false;
            var hiddenPeriod = model.HiddenPeriods.FirstOrDefault((it) => { return it.StartTime <= time && time <= it.EndTime; });
            if (hiddenPeriod != null)
            {
                this.FormatFlag = true;
                return true;
            }
            else
                return false;
        }
        public override async Task BackPlay(DeviceModel deviceModel, DateTime? beginTime, DateTime? endTime)
        {
            // Cleared before anything else, so a hidden-period block from an earlier selection
            // does not carry into this session.
            this.FormatFlag = false;
            await base.BackPlay(deviceModel, beginTime, endTime);
            SetStatus(VideoStatus.Opening, "正在登录...", "");    //进行回访登陆
            var loginResult = await hikAccountService.TryLoginAsync(deviceModel.IPAddress,
                                                                    deviceModel.Port,
                                                                    deviceModel.UserName,
                                                                    deviceModel.Password);
            // When login fails, the pane closes with the service message and no module is set.
            if (!loginResult.Success)
            {
                SetStatus(VideoStatus.Closed, "", loginResult.Message);
                return;
            }
            // PlayBackByTimeV40 needs the login id, and the field keeps it after this call.
            _loginedId = (int)(loginResult.Data);
            //登录成功后开始回放
            var player = lifetimeScope.Resolve<IRemoteBackPlayModule>();
            // The decode delegate is stored in a field, not only passed along, so the view model
            // holds a reference to it while playback uses it.
            this._fnDEC = new PlayCtrlSDK.DECCBFUN(FrameDeccbFun);

            // This pane's handler is registered with the shared dispatcher before the dispatcher's
            // callback is handed to the module, so exceptions reported through it can reach
            // ExceptionCallback.
            HikExceptionCallbackDispatcher.Subscribe(ExceptionCallback);

            await player.SetExceptionCallBack(HikExceptionCallbackDispatcher.Callback);

            // beginTime.Value and endTime.Value throw InvalidOperationException if either argument
            // is null.
            var result = await player.PlayBackByTimeV40(_loginedId,
                                                        deviceModel.Channel,
                                                        beginTime.Value,
                                                        endTime.Value,
                                                        _fnDEC);
            // On failure the module is disposed and hikModule and _fnDEC are cleared, so
            // PlayNormal and PlayPause find no module and do nothing.
            if (!result.Success)
            {
                SetStatus(VideoStatus.Closed, "", result.Message);
                player.Dispose();
                player = null;
                beginTime = null;
                endTime = null;
                hikModule = null;
                _fnDEC = null;
                return;
            }
            else
            {
                // Only a successful start stores the range, the module and the play handle. The
                // PlayClose menu entry is added last.
                this.beginTime = beginTime;
                this.endTime = endTime;
                hikModule = player;
                _playHandle = (int)(result.Data);
                SetStatus(VideoStatus.Opened, "", "");
                AddCheckMenu(MenuButtonType.PlayClose);
            }
        }

        /// <summary>
        /// Acts only when the pane is not playing. If FormatFlag is set it returns false. Otherwise
        /// the base click runs, and if ToolBarIsPlay is false, playback is paused after a 600 ms
        /// wait and the notify text is cleared. A pane that is playing always gets false.
        /// </summary>
        public override async Task<bool?> ClickEvent()
        {
            if (!GetPlayStatus())
            {
                if (this.FormatFlag) return false;
                var ret = await base.ClickEvent();
                if (!ToolBarIsPlay)
                {
                    await Task.Delay(600);
                    await PlayPause(true);
                    NotifyMessage = "";
                }
                return ret;
            }
            return false;

        }

        public async Task PlayNormal()
        {
            // Does nothing when no playback module is set. On success the speed resets and Pause,
            // PlaySlow and PlayFast are all unchecked. As the existing comments show, passing true
            // to UpdateCheckMenuAsync unchecks a button and false checks it.
            if (hikModule is IRemoteBackPlayModule player)
            {
                var result = await player.NormalPlayAsync();
                if (result.Success)
                {
                    PlaySpeed.Normal();
                    await UpdateCheckMenuAsync(true, MenuButtonType.Pause);   //暂停取消选中
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlaySlow);   //取消 减速播放
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlayFast);   //取消 加速播放
                }
                else SetNotifyMessage(result.Message);   
            }
        }

        /// <summary>
        /// 加速播放操作
        /// </summary>
        /// <returns></returns>
        public async Task PlayFast()
        {
            // Runs only while playing and while PlaySpeed allows another step up. PlaySpeed
            // changes only after FastPlayAsync succeeds, so a failed call leaves it as it was.
            if (GetPlayStatus() && PlaySpeed.CanAdd)
            {
                var result = await ((IRemoteBackPlayModule)hikModule).FastPlayAsync();
                if (result.Success)
                {
                    PlaySpeed.Add();
                    // If Speed is anything other than 1 after Add, PlayFast stays checked. If
                    // Speed is exactly 1, PlayFast is unchecked.
                    if (PlaySpeed.Speed != 1) await UpdateCheckMenuAsync(false, MenuButtonType.PlayFast);
                    else await UpdateCheckMenuAsync(true, MenuButtonType.PlayFast);   //加速播放取消选中
                    await UpdateCheckMenuAsync(true, MenuButtonType.Pause);   //暂停取消选中
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlaySlow);   //取消 减速播放
                }
                else SetNotifyMessage(result.Message);
            }
        }

        /// <summary>
        /// 减速播放操作
        /// </summary>
        /// <returns></returns>
        public async Task PlaySlow()
        {
            // Works like PlayFast in reverse. It needs playback running and PlaySpeed.CanCut, and
            // calls Cut only after SlowPlayAsync succeeds. PlaySlow stays checked unless Speed
            // comes back to 1.
            if (GetPlayStatus() && PlaySpeed.CanCut)
            {
                var result = await ((IRemoteBackPlayModule)hikModule).SlowPlayAsync();
                if (result.Success)
                {
                    PlaySpeed.Cut();
                    await UpdateCheckMenuAsync(true, MenuButtonType.Pause);   //暂停取消选中
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlayFast);   //取消 加速播放
                    if (PlaySpeed.Speed != 1) await UpdateCheckMenuAsync(false, MenuButtonType.PlaySlow);
                    else await UpdateCheckMenuAsync(true, MenuButtonType.PlaySlow);   //减速播放取消选中
                }
                else SetNotifyMessage(result.Message);
            }
        }

        /// <summary>
        /// Pauses when isPause is true and resumes otherwise. PlaySpeed is left alone, but both
        /// speed buttons are unchecked, and Pause is checked only when pausing.
        /// </summary>
        public async Task PlayPause(bool isPause)
        {   
            if (hikModule is IRemoteBackPlayModule player)
            {
                var result = await player.PauseAsync(isPause);
                if (result.Success)
                {
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlayFast);   //取消 加速播放
                    await UpdateCheckMenuAsync(true, MenuButtonType.PlaySlow);   //取消 减速播放
                    if (isPause) await UpdateCheckMenuAsync(false, MenuButtonType.Pause);
                    else await UpdateCheckMenuAsync(true, MenuButtonType.Pause);   //暂停取消选中
                }
                else SetNotifyMessage(result.Message);
            }
        }

        #region Action定义


        /// <summary>
        /// There is no clarity switch for playback here, so this reports success without calling
        /// the device.
        /// </summary>
        internal override async Task<HikDoResult> Clarity()
        {
            return await Task.FromResult(new HikDoResult(true));
        }

        /// <summary>
        /// Builds a one-day window: a begin of 08:00 gives an end of 08:00 the next day. Throws
        /// InvalidOperationException if beginTime is null.
        /// </summary>
        private void UpdateBeginTime(DateTime? beginTime)
        {
            this.beginTime = beginTime;
            this.endTime = beginTime.Value.AddDays(1);

        }

        /// <summary>
        /// Restarts playback at a new begin time against the device's back device, not the device
        /// itself. The current session is closed first with needResetDevice set to false.
        /// UpdateBeginTime then rebuilds the window, so the endTime passed below is the field, one
        /// day after beginTime.
        /// </summary>
        internal async Task<HikDoResult> BackPlay(DateTime? beginTime)
        {
            await Close(false);
            ResetNoSignalState();
            UpdateBeginTime(beginTime);
            //登录
            SetStatus(VideoStatus.Opened, "资源加载中...", "");
            var loginResult = await hikAccountService.TryLoginAsync(deviceModel.BackDevice.IPAddress,
                                                                    deviceModel.BackDevice.Port,
                                                                    deviceModel.BackDevice.UserName,
                                                                    deviceModel.BackDevice.Password);
            // On failure the zoom, maximised state and VideoSource are reset along with the
            // status, and the service result goes back to the caller.
            if (!loginResult.Success)
            {
                SetStatus(VideoStatus.Closed, "", loginResult.Message);
                IsZoom = false;
                VideoSource = null;
                IsMax = false;
                return loginResult;
            }
            _loginedId = (int)(loginResult.Data);
            //登录成功后开始回放
            var player = lifetimeScope.Resolve<IRemoteBackPlayModule>();
            this._fnDEC = new PlayCtrlSDK.DECCBFUN(FrameDeccbFun);

            var result = await player.PlayBackByTimeV40(_loginedId,
                                                        deviceModel.BackDevice.Channel,
                                                        beginTime.Value,
                                                        endTime.Value,
                                                        _fnDEC);
            // On failure the module is disposed and hikModule is cleared, so ChangeBackPlayTime
            // returns early until a later start succeeds.
            if (!result.Success)
            {
                SetStatus(VideoStatus.Closed, "", result.Message);
                player.Dispose();
                player = null;
                IsZoom = false;
                VideoSource = null;
                IsMax = false;
                beginTime = null;
                endTime = null;
                hikModule = null;
                return result;
            }
            _playHandle = (int)(result.Data);
            hikModule = player;
            SetStatus(VideoStatus.Opened, "", "");
            return result;

        }

        /// <summary>
        /// Seeks again only when a playback module is already active. Otherwise it returns a new
        /// default HikDoResult without touching the device. ProcessText shows the loading text
        /// while playback restarts and is cleared whatever the result.
        /// </summary>
        internal async Task<HikDoResult> ChangeBackPlayTime(DateTime? beginTime)
        {
            if (hikModule is IRemoteBackPlayModule)
            {
                UpdateBeginTime(beginTime);
                ProcessText = "资源加载中...";
                var result = await BackPlay(beginTime);
                ProcessText = "";
                return result;
            }
            return new HikDoResult();
        }

        /// <summary>
        /// A closing deactivation shuts playback, with device reset, before the base deactivation
        /// runs. A plain deactivation leaves playback open.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close) await Close(true);

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// PlaySpeed is reset before closing, so the next session starts from the normal speed
        /// state.
        /// </summary>
        internal override Task<bool> Close(bool needResetDevice = true)
        {
            this.PlaySpeed.Normal();
            return base.Close(needResetDevice);
        }

        #endregion

    }
}

/*
 * Drives a playback timeline bar for a set of recorded-video view models. User actions such as day
 * picks, scale picks, speed buttons, the pause toggle, the sync/async toggle and timeline drags go
 * to the videos that are currently playing; in async mode only the selected ones get them.
 * InitTimeBarData supplies the video collection and starts a periodic poll. The poll reads each
 * video's played time back into PlayTime, Day and the bar control, and restarts stopped videos.
 * OnViewLoaded binds the bar control, OnActivateAsync fills the scale list, and deactivation runs
 * Clear, which stops the poll and unhooks the control; _isASync, _speed and _stopCount are shared
 * by these paths.
 */
using CybeLix.RenbeNor.EventBus;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using CybeLix.CustomCtlLibrary;
using Caliburn.Micro;
using Autofac;
using RenbeNor.Domain;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Caliburn.Micro screen whose bindable properties share one pattern: each setter returns early
    /// when the value is unchanged, so PropertyChanged is raised only on real changes.
    /// </summary>
    public class TimeBar2ViewModel : Screen
    {
        public bool OpenDay
        {
            get => _openDay;
            set
            {
                if (_openDay == value)
                    return;
                _openDay = value;
                OnPropertyChanged(nameof(OpenDay));
            }
        }

        public bool OpenTimeSpace
        {
            get => _openTimeSpace;
            set
            {
                if (_openTimeSpace == value)
                    return;
                _openTimeSpace = value;
                OnPropertyChanged(nameof(OpenTimeSpace));
            }
        }

        public string TimeSpace
        {
            get => _timeSpace;
            set
            {
                if (string.Equals(_timeSpace, value))
                    return;
                _timeSpace = value;
                OnPropertyChanged(nameof(TimeSpace));
            }
        }

        public string Day1
        {
            get => _day1;
            set
            {
                if (string.Equals(_day1, value))
                    return;
                _day1 = value;
                OnPropertyChanged(nameof(Day1));
            }
        }

        public string Day2
        {
            get => _day2;
            set
            {
                if (string.Equals(_day2, value))
                    return;
                _day2 = value;
                OnPropertyChanged(nameof(Day2));
            }
        }

        public string Day3
        {
            get => _day3;
            set
            {
                if (string.Equals(_day3, value))
                    return;
                _day3 = value;
                OnPropertyChanged(nameof(Day3));
            }
        }

        public string Day4
        {
            get => _day4;
            set
            {
                if (string.Equals(_day4, value))
                    return;
                _day4 = value;
                OnPropertyChanged(nameof(Day4));
            }
        }

        public string Day5
        {
            get => _day5;
            set
            {
                if (string.Equals(_day5, value))
                    return;
                _day5 = value;
                OnPropertyChanged(nameof(Day5));
            }
        }

        public string Day6
        {
            get => _day6;
            set
            {
                if (string.Equals(_day6, value))
                    return;
                _day6 = value;
                OnPropertyChanged(nameof(Day6));
            }
        }

        public string Day7
        {
            get => _day7;
            set
            {
                if (string.Equals(_day7, value))
                    return;
                _day7 = value;
                OnPropertyChanged(nameof(Day7));
            }
        }

        /// <summary>
        /// Opens the day picker popup by setting OpenDay; DayEvent closes it again.
        /// </summary>
        public void ReplayDay()
        {
            this.OpenDay = true;
        }

        public void ReplaySpace()
        {
            this.OpenTimeSpace = true;
        }

        /// <summary>
        /// Maps a minute interval chosen in the popup to a bar scale index and label: 1 gives index
        /// 5, 5 gives 3, 30 gives 2 and 60 gives 1. Any other value leaves scale and label
        /// untouched but still closes the popup, and the bar call is skipped while no view is
        /// bound.
        /// </summary>
        public async Task TimeSpaceEvent(int timeSpace)
        {
            switch (timeSpace)
            {
                case 1:
                    this.timeBar?.SpeIndexChange(5);
                    this.TimeSpace = "间隔1分钟";
                    break;
                case 5:
                    this.timeBar?.SpeIndexChange(3);
                    this.TimeSpace = "间隔5分钟";
                    break;
                case 30:
                    this.timeBar?.SpeIndexChange(2);
                    this.TimeSpace = "间隔30分钟";
                    break;
                case 60:
                    this.timeBar?.SpeIndexChange(1);
                    this.TimeSpace = "间隔1小时";
                    break;
            }
            this.OpenTimeSpace = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Closes the picker and seeks the eligible videos to a time offset from now, so day 3 at
        /// 10:00 seeks to 10:00 three days earlier. Day 0 means now minus three minutes, the latest
        /// time OnTimeBarChangeEvent accepts; that check reads the clock again a moment later, so
        /// the requested time is slightly older and passes.
        /// </summary>
        public async Task DayEvent(int day)
        {
            this.OpenDay = false;
            var nowTime = DateTime.Now.AddMinutes(-3);
            if (day != 0)
            {
                nowTime = DateTime.Now.AddDays(-day);
            }
            await OnTimeBarChangeEvent(new FunctionEventArgs<DateTime>(nowTime));
        }

        /// <summary>
        /// Scale index to label map offered for selection; filled by InitSpeIndexDic and set to
        /// null by Clear.
        /// </summary>
        public Dictionary<int, string> SpeIndexDic
        {
            get => SpeIndexDic1;
            set
            {
                if (Equals(SpeIndexDic1, value))
                    return;
                SpeIndexDic1 = value;
                OnPropertyChanged(nameof(SpeIndexDic));
            }
        }

        /// <summary>
        /// Date text in yyyy-MM-dd form for the current position, updated both by seeks and by the
        /// poll.
        /// </summary>
        public string Day
        {
            get => Day0;
            set
            {
                if (string.Equals(Day0, value))
                    return;
                Day0 = value;
                OnPropertyChanged(nameof(Day));
            }
        }

        /// <summary>
        /// Index of the scale selected in the bar; once the view is loaded, the bar control's
        /// SpeIndexChangeAction writes it here.
        /// </summary>
        public int SpeIndexIndex
        {
            get => SpeIndexIndex0;
            set
            {
                if (SpeIndexIndex0 == value)
                    return;
                SpeIndexIndex0 = value;
                OnPropertyChanged(nameof(SpeIndexIndex));
            }
        }

        //控制是否可以点击界面元素
        public bool IsTimeBarEnabled
        {
            get => IsTimeBarEnabled2;
            set
            {
                if (IsTimeBarEnabled2 == value)
                    return;
                IsTimeBarEnabled2 = value;
                OnPropertyChanged(nameof(IsTimeBarEnabled));
            }
        }

        //控制时光轴是否隐藏
        public Visibility TimeVisiblity
        {
            get => TimeVisiblity1;
            set
            {
                if (TimeVisiblity1 == value)
                    return;
                TimeVisiblity1 = value;
                OnPropertyChanged(nameof(TimeVisiblity));
            }
        }

        /// <summary>
        /// Label for the sync/async toggle; it is compared ordinally, so only an exact text change
        /// raises a notice.
        /// </summary>
        public string AsyncToolTip
        {
            get => AsyncToolTip1;
            set
            {
                if (string.Equals(AsyncToolTip1, value, StringComparison.Ordinal))
                    return;
                AsyncToolTip1 = value;
                OnPropertyChanged(nameof(AsyncToolTip));
            }
        }

        /// <summary>
        /// Switches between synchronized playback of every playing video and async playback of
        /// selected ones. Every video is first deselected and its control values are set to 0 and
        /// 1, so right after a switch async-mode commands reach no video until one is selected
        /// again. The mode flag is set before the message is published, and the publish task is not
        /// awaited.
        /// </summary>
        public void TimeBarChange(ToggleButton toggle)
        {
            foreach (var b in backVideoViewModel)
            {
                b.BackVideoSelected = false;
                b.ControlType = 0;
                b.ControlVideoType = 1;
            }
            // An unchecked or indeterminate (null) toggle both count as sync mode here.
            if (toggle.IsChecked.GetValueOrDefault())
            {
                _isASync = true;
                this.AsyncToolTip = "异步回放";
                _eventAggregator.PublishOnUIThreadAsync(new TimeBarMsg { Name = "异轴回放" });
            }
            else
            {
                _isASync = false;
                this.AsyncToolTip = "同步回放";
                _eventAggregator.PublishOnUIThreadAsync(new TimeBarMsg { Name = "同轴回放" });
            }
        }

        /// <summary>
        /// Image for the play/pause button: while Pause is true it shows the play icon so the user
        /// can resume, otherwise the pause icon. It has no backing field, so the Pause setter
        /// raises its change notice.
        /// </summary>
        public string PlayImgSrc
        {
            get
            {
                if (Pause)
                {
                    return "pack://application:,,,/RenbeNor;component/Resources/播放.png";
                }
                return "pack://application:,,,/RenbeNor;component/Resources/暂停.png";
            }
        }
        /// <summary>
        /// Sends PlayPause(true) when the toggle is checked and PlayPause(false) when unchecked, to
        /// each playing video in scope. A null state sends nothing but still publishes the message.
        /// The message carries the current PauseToolTip and the inverse of Pause, which this method
        /// does not change itself; the poll updates them.
        /// </summary>
        public async Task PauseAndPlay(ToggleButton toggle)
        {
            List<Task> task = new List<Task>();
            if (toggle.IsChecked == true)
            {
                if (_isASync)
                {
                    var play = backVideoViewModel.Where(t => t.BackVideoSelected && t.GetPlayStatus());
                    foreach (var p in play)
                    {
                        task.Add(p.PlayPause(true));
                    }
                }
                else
                {
                    var play = backVideoViewModel.Where(t => t.GetPlayStatus());
                    foreach (var p in play)
                    {
                        task.Add(p.PlayPause(true));
                    }
                }

            }
            else if (toggle.IsChecked == false)
            {
                if (_isASync)
                {
                    var play = backVideoViewModel.Where(t => t.BackVideoSelected && t.GetPlayStatus());
                    foreach (var p in play)
                    {
                        task.Add(p.PlayPause(false));
                    }
                }
                else
                {
                    var play = backVideoViewModel.Where(t => t.GetPlayStatus());
                    foreach (var p in play)
                    {
                        task.Add(p.PlayPause(false));
                    }
                }
            }
            // Task.WaitAll blocks its thread, so it runs on a pool thread and the caller's thread
            // stays free until all videos finish.
            if (task.Count > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(task.ToArray());
                });
            }
            await _eventAggregator.PublishOnUIThreadAsync(new TimeBarMsg { Name = this.PauseToolTip, IsPlay = !this.Pause });
        }

        /// <summary>
        /// Handles the three speed buttons. _speed is halved or doubled from its current value (1,
        /// 0.5, 0.25 for repeated slow; 1, 2, 4 for repeated fast) and reset to 1 for normal.
        /// PauseToolTip, and Pause for the known names, are put into the playing state first. Only
        /// playing videos get the command, and in async mode only selected ones; an unknown name
        /// changes only the tooltip.
        /// </summary>
        public async void TimeBarEvent(string name)
        {
            this.PauseToolTip = "暂停";
            List<Task> tasks = new List<Task>();
            switch (name)
            {
                case "慢放":
                    _speed /= 2;
                    this.Pause = false;
                    foreach (var v in backVideoViewModel)
                    {
                        if (v.GetPlayStatus() && (!_isASync || v.BackVideoSelected))
                        {
                            tasks.Add(v.PlaySlow());
                        }
                    }
                    break;
                case "正常速度":
                    _speed = 1;
                    this.Pause = false;
                    foreach (var v in backVideoViewModel)
                    {
                        if (v.GetPlayStatus() && (!_isASync || v.BackVideoSelected))
                        {
                            tasks.Add(v.PlayNormal());
                        }
                    }
                    break;
                case "快放":
                    _speed *= 2;
                    this.Pause = false;
                    foreach (var v in backVideoViewModel)
                    {
                        if (v.GetPlayStatus() && (!_isASync || v.BackVideoSelected))
                        {
                            tasks.Add(v.PlayFast());
                        }
                    }
                    break;
            }
            // Waiting runs on a pool thread as in PauseAndPlay; since the method returns void,
            // callers cannot await its completion.
            if (tasks.Count > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    Task.WaitAll(tasks.ToArray());
                });
            }
        }

        /// <summary>
        /// Callback that Clear invokes once and then sets to null.
        /// </summary>
        private Action CloseAction { get => CloseAction1; set
            {
                if (Equals(CloseAction1, value))
                    return;
                CloseAction1 = value;
                OnPropertyChanged(nameof(CloseAction));
            }
        }



        private string _timeSpace = "间隔1分钟";
        private Dictionary<string, DeviceModel> cache = new Dictionary<string, DeviceModel>();
        private Dictionary<int, string> SpeIndexDic1 = new Dictionary<int, string>();
        /// <summary>
        /// Day starts as the date when the instance is built.
        /// </summary>
        private string Day0 = System.DateTime.Now.ToString("yyyy-MM-dd");
        /// <summary>
        /// Stays -1 until InitSpeIndexDic selects index 0.
        /// </summary>
        private int SpeIndexIndex0 = -1;
        private string AsyncToolTip1 = "同步回放";
        /// <summary>
        /// Starts three minutes before construction, the same margin OnTimeBarChangeEvent requires
        /// for a seekable time.
        /// </summary>
        private DateTime _playTime = System.DateTime.Now.AddMinutes(-3);
        /// <summary>
        /// Playback rate multiplier; InitTimeBarData also reads it once as the poll period in
        /// seconds when it subscribes.
        /// </summary>
        private double _speed = 1.0f;
        //暂停功能
        private string _pauseToolTip = "暂停";

        /// <summary>
        /// Enables the bar from the start and logs the instance hash code, which tells instances
        /// apart in debug output.
        /// </summary>
        public TimeBar2ViewModel(IEventAggregator eventAggregator)
        {
            IsTimeBarEnabled = true;
            _eventAggregator = eventAggregator;
            ConsoleManager.WriteDebug($"TimeBarViewModel===================GetHashCode ==================={this.GetHashCode()}");
        }
        /// <summary>
        /// Takes the bar control from the view, routes its scale changes into SpeIndexIndex and
        /// shows the current time. Day1 to Day7 then hold the last seven dates, Day1 the oldest and
        /// Day7 today. With a view of another type no control is bound, and later bar calls are
        /// skipped.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            if (view is TimeBar2View timeBarView)
            {
                timeBar = timeBarView.TimeBarCtrl;
                timeBar.SpeIndexChangeAction = (args) =>
                {
                    this.SpeIndexIndex = args;
                };
                this.SetTimeBarDate(System.DateTime.Now);
            }

            Day7 = DateTime.Now.AddDays(0).ToString("yyyy-MM-dd");
            Day6 = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            Day5 = DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd");
            Day4 = DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd");
            Day3 = DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd");
            Day2 = DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd");
            Day1 = DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd");
            base.OnViewLoaded(view);
        }
        /// <summary>
        /// Rebuilds the scale list on each activation; Clear sets the map to null on deactivation,
        /// so the Add calls start from an empty map.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            {
                InitSpeIndexDic();
                await base.OnActivateAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Resets playback and releases the view. Speed returns to normal while the videos are
        /// still known, the poll subscription is disposed, and the bar callback is detached so the
        /// control no longer writes into this instance. Mode, enable state and stall counter go
        /// back to defaults. It expects InitTimeBarData to have run, since calling Dispose on a
        /// null subscription throws.
        /// </summary>
        public void Clear()
        {
            TimeBarEvent("正常速度");

            ConsoleManager.WriteDebug("TimeBarViewModel===OnDeactivate");

            this.SpeIndexDic = null;
            this.timeDisposable.Dispose();
            this.InnerPause = false;
            if (this.timeBar != null)
            {
                this.timeBar.SpeIndexChangeAction = null;
                this.timeBar = null;
            }

            _isASync = false;
            this.IsTimeBarEnabled = true;
            this.CloseAction?.Invoke();
            this.CloseAction = null;
            _stopCount = 0;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            Clear();
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// Creates the map when absent and adds seven scales, from index 6 (30 seconds) down to
        /// index 0 (2 hours), then selects index 0. Dictionary.Add throws on a duplicate key, so
        /// calling this again on a filled map fails.
        /// </summary>
        private void InitSpeIndexDic()
        {
            if (this.SpeIndexDic == null)
                this.SpeIndexDic = new Dictionary<int, string>();
            this.SpeIndexDic.Add(6, "30秒");
            this.SpeIndexDic.Add(5, "1分钟");
            this.SpeIndexDic.Add(4, "10分钟");
            this.SpeIndexDic.Add(3, "15分钟");
            this.SpeIndexDic.Add(2, "30分钟");
            this.SpeIndexDic.Add(1, "1小时");
            this.SpeIndexDic.Add(0, "2小时");
            this.SpeIndexIndex = 0;
        }

        /// <summary>
        /// Forwards the picked key to the bar control; nothing happens before a view is bound.
        /// </summary>
        public void SelectSpeIndexEvent(KeyValuePair<int, string> speIndexPair)
        {
            timeBar?.SpeIndexChange(speIndexPair.Key);
        }


        /// <summary>
        /// Runs on the UI thread because the bar is a WPF control; a null date shows the current
        /// time.
        /// </summary>
        private void SetTimeBarDate(DateTime? dateTime)
        {
            Caliburn.Micro.Execute.OnUIThread(() =>
            {
                if (dateTime.HasValue)
                {
                    timeBar?.SetShowTime(dateTime.Value);
                }
                else
                {
                    timeBar?.SetShowTime(DateTime.Now);
                }
            });
        }

        /// <summary>
        /// Seeks videos to a time picked on the bar. Only FunctionEventArgs&lt;DateTime&gt; is
        /// handled, and only while the bar is enabled. The finally block marks the event handled
        /// and re-enables the bar on every exit, including both early returns.
        /// </summary>
        public async Task OnTimeBarChangeEvent(object obj)
        {

            if (obj is FunctionEventArgs<DateTime> args)
            {
                if (this.IsTimeBarEnabled)
                {
                    try
                    {
                        if (timeBar == null)
                            return;
                        // Day is updated even when the time is rejected just below.
                        Day = args.Info.ToString("yyyy-MM-dd");
                        // Times within the last three minutes are refused with a toast: at 10:00,
                        // a pick of 9:58 is refused and 9:56 is sought.
                        if (args.Info > DateTime.Now.AddMinutes(-3))
                        {
                            await this._eventAggregator.PublishOnUIThreadAsync(new ToastMsg("无回放资源，请重新选择信号。", "", ""));
                            return;
                        }


                        List<Task> tasks = new List<Task>();
                        // Async mode seeks only selected playing videos, and sync mode seeks every
                        // playing one; null entries are skipped in both.
                        if (_isASync)
                        {
                            foreach (var v in backVideoViewModel)
                            {
                                if (v != null && v.BackVideoSelected && v.GetPlayStatus())
                                {
                                    tasks.Add(v.ChangeBackPlayTime(args.Info));
                                }
                            }
                        }
                        else
                        {
                            foreach (var v in backVideoViewModel)
                            {
                                if (v != null && v.GetPlayStatus())
                                {
                                    tasks.Add(v.ChangeBackPlayTime(args.Info));
                                }
                            }
                        }

                        if (tasks.Count > 0)
                        {
                            await Task.Factory.StartNew(() =>
                            {
                                Task.WaitAll(tasks.ToArray());
                            });
                        }
                        else
                        {
                            // If no video qualified, the user gets the same no-resource toast.
                            await this._eventAggregator.PublishOnUIThreadAsync(new ToastMsg("无回放资源，请重新选择信号。", "", ""));
                        }
                    }
                    finally
                    {
                        args.Handled = true;
                        this.IsTimeBarEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Latest played time read back by the poll; it is also the start time used to restart
        /// stopped videos.
        /// </summary>
        public DateTime PlayTime
        {
            get => _playTime;
            set
            {
                if (DateTime.Equals(_playTime, value))
                    return;
                _playTime = value;
                OnPropertyChanged(nameof(PlayTime));
            }
        }

        public bool Pause
        {
            get => Pause1;
            set
            {
                if (Pause1 == value)
                    return;
                Pause1 = value;
                // PlayImgSrc is derived from Pause, so its change is raised here as well.
                OnPropertyChanged(nameof(this.PlayImgSrc));
                OnPropertyChanged(nameof(Pause));
            }
        }

        /// <summary>
        /// While true, the poll does not restart stopped videos.
        /// </summary>
        public bool InnerPause
        {
            get => InnerPause1;
            set
            {
                if (InnerPause1 == value)
                    return;
                InnerPause1 = value;
                OnPropertyChanged(nameof(InnerPause));
            }
        }

        public string PauseToolTip
        {
            get => _pauseToolTip;
            set
            {
                if (string.Equals(_pauseToolTip, value))
                    return;
                _pauseToolTip = value;
                OnPropertyChanged(nameof(PauseToolTip));
            }
        }
        /// <summary>
        /// Stores the video collection used by every command and starts a poll on an Rx interval
        /// whose period is _speed seconds at subscription time. The handler is an async lambda, so
        /// a tick does not wait for the awaits of the previous tick. The method returns an already
        /// completed task.
        /// </summary>
        public async Task InitTimeBarData(IEnumerable<BackVideoViewModel> backVideoViewModel)
        {
            this.backVideoViewModel = backVideoViewModel;
            this.timeDisposable = Observable.Interval(TimeSpan.FromSeconds(_speed)).Subscribe(async t =>
            {
                    // The collection is read by index on each pass, so changes to it between ticks
                    // are seen on the next pass.
                    for (var i = 0; i < backVideoViewModel.Count(); i++)
                    {
                        BackVideoViewModel v = backVideoViewModel.ElementAtOrDefault(i);
                        if (v == null)
                            continue;
                        if (v.GetPlayStatus())
                        {
                            var backTime = await v.GetPlayedTimeAsync();
                            // A video that reports no played time is skipped for this tick.
                            if (!backTime.HasValue)
                                continue;

                            //播放至视频结尾
                            if (v.IsVideoReadBorder)
                            {
                                // The video's checked Pause menu decides Pause and the tooltip, so
                                // a pause made on a single video shows on the bar.
                                if (v.CheckedMenus.HasFlag(MenuButtonType.Pause))
                                {
                                    PauseToolTip = "播放";
                                    Pause = true;
                                }
                                else
                                {
                                    PauseToolTip = "暂停";
                                    Pause = false;
                                }
                                // Stall detection, only while playing at normal speed. _stopCount
                                // and PlayTime are shared across videos, so this counts ticks
                                // where the read time equals the last stored one. The limit check
                                // runs before the count update: after six equal readings the count
                                // is 6, the next tick re-seeks the video to its own time and
                                // resets the count, and if the time is still equal it becomes 1.
                                if (!Pause && _speed == 1)
                                {
                                    if (_stopCount > 5)
                                    {
                                        await v.ChangeBackPlayTime(backTime.Value);
                                        _stopCount = 0;
                                    }
                                    if (backTime.Value == PlayTime)
                                    {
                                        _stopCount++;
                                    }
                                    else
                                    {
                                        _stopCount = 0;
                                    }
                                }
                                PlayTime = backTime.Value;

                                Day = PlayTime.ToString("yyyy-MM-dd");
                                // BeginOnUIThread queues the bar update, so the poll does not wait
                                // for the UI.
                                Execute.BeginOnUIThread(() =>
                                {
                                    timeBar?.SetShowTime(PlayTime);
                                });
                            }

                            //判断换天
                            if (v.IsFormat(backTime.Value))
                            {
                                // When IsFormat flags the played time, the video's data is cleared
                                // and a no-data notice is shown.
                                await v.FormatData();
                                v.NotifyMessage = "当前时间段无回放数据！";
                                continue;
                            }
                        }
                        else
                        {
                            // Stopped videos are skipped when IsFormat matches the shared
                            // PlayTime. Otherwise, if FormatFlag is set and the device has a
                            // BackDevice, playback restarts from PlayTime unless InnerPause is on.
                            if (v.IsFormat(this.PlayTime))
                                continue;

                            if (v.FormatFlag)
                            {
                                var model = v.deviceModel;
                                if (model != null)
                                {
                                    if (model.BackDevice != null)
                                    {
                                        if (!InnerPause)
                                        {
                                            DateTime now = DateTime.Now;

                                            // The end time is 23:59:59 of today's date, not of
                                            // PlayTime's date.
                                            await v.BackPlay(model.BackDevice, this.PlayTime, new DateTime(now.Year, now.Month, now.Day, 23, 59, 59));

                                        }
                                    }
                                    v.deviceModel = model;
                                }
                                model = null;
                            }
                        }
                    }
            });
            await Task.CompletedTask;
        }

        /// <summary>
        /// Wraps the base class's event-args overload so setters can pass just the property name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private bool _openDay;
        private bool _openTimeSpace;
        private string _day1;
        private string _day2;
        private string _day3;
        private string _day4;
        private string _day5;
        private string _day6;
        private string _day7;
        /// <summary>
        /// Bar control from the loaded view; it is null before OnViewLoaded and after Clear, so
        /// uses outside OnViewLoaded check for null.
        /// </summary>
        private CybeLix.CustomCtlLibrary.Controls.TimeBar timeBar;
        private bool IsTimeBarEnabled2;
        private Visibility TimeVisiblity1;
        private IDisposable timeDisposable;
        private IEnumerable<BackVideoViewModel> backVideoViewModel;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True in async mode, where commands go only to selected videos.
        /// </summary>
        private bool _isASync;
        private Action CloseAction1;
        private bool Pause1;
        private bool InnerPause1;
        /// <summary>
        /// Count of consecutive poll readings with no progress in played time; reset by a re-seek,
        /// by progress and by Clear.
        /// </summary>
        private int _stopCount;
    }
}

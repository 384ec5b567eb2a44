/*
 * A WPF templated control that shows a remote device's video stream and forwards local mouse and
 * keyboard input to that device as HID command packets. Setting InputIndex asks the device to
 * switch input source, and the reply's screen info chooses absolute or relative control mode and
 * sets PlayStatus to Playing. The PlayStatus change callback then creates and joins a room, starts
 * a preview and invites the device, after which decoded frames reach AvFrameCallBack. Each frame
 * is converted from YUV420P to BGRA and copied into a WriteableBitmap shown in the template's
 * Image part; the first frame also wires up the Rx input subscriptions. Setting PlayStatus to
 * Closed stops the preview and releases the converter, bitmap, pinned handle and subscriptions,
 * leaving the status at None.
 */
using FFmpeg.AutoGen.Abstractions;
using Microsoft.MixedReality.WebRTC;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LorvaVel;
using Albevan.FFMPEG;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace ETouch.Player
{
    /// <summary>
    /// The template must contain an Image with this name; OnApplyTemplate throws without it, and
    /// every converted frame is drawn into that Image's Source.
    /// </summary>
    [TemplatePart(Name = AvFrameImageSource, Type = typeof(Image))]
    public class ETouchPlayerElement : Control
    {
        private const string AvFrameImageSource = "PART_Frame_Image_Source";

        /// <summary>
        /// Starts Visible. It is collapsed when a switch reply arrives, when the first frame's
        /// bitmap is created, when the switch times out, or when a preview step fails.
        /// </summary>
        public static readonly DependencyProperty LoadingProperty = DependencyProperty.Register(nameof(Loading), typeof(Visibility), typeof(ETouchPlayerElement), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// The default is empty, and ChangeKVMInputSourceEventAsync returns early on an empty id,
        /// so DeviceId must be set before InputIndex for a switch to happen.
        /// </summary>
        public static readonly DependencyProperty DeviceIdProperty = DependencyProperty.Register(nameof(DeviceId), typeof(string), typeof(ETouchPlayerElement), new PropertyMetadata(string.Empty, DeviceIdPropertyChangedCallback));

        /// <summary>
        /// Writes the new value back to the property and logs the old and new values.
        /// </summary>
        private static void DeviceIdPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ETouchPlayerElement element)
            {
                return;
            }
            element.DeviceId = (string)e.NewValue;
            LogHelper.Warn($"=============DeviceIdPropertyChangedCallback====OldValue:{e.OldValue}==NewValue:{e.NewValue}=============");
        }

        /// <summary>
        /// The default is -1, and only values of 0 or more start a switch. WPF calls the callback
        /// only when the value actually changes, so setting the same index again does nothing.
        /// </summary>
        public static readonly DependencyProperty InputIndexProperty = DependencyProperty.Register(nameof(InputIndex), typeof(int), typeof(ETouchPlayerElement), new PropertyMetadata(-1, InputIndexPropertyChangedCallback));
        /// <summary>
        /// Drives the preview lifecycle: Playing starts it and Closed stops it. ClosePreviewAsync
        /// finishes by setting None, so a later Playing counts as a change again.
        /// </summary>
        public static readonly DependencyProperty PlayStatusProperty = DependencyProperty.Register(nameof(PlayStatus), typeof(PlayStatus), typeof(ETouchPlayerElement), new PropertyMetadata(PlayStatus.None, PlayStatusPropertyChangedCallback));

        /// <summary>
        /// Abs sends pointer positions scaled to the target resolution; Rel sends per-move deltas
        /// clamped to ±127.
        /// </summary>
        public static readonly DependencyProperty ControlModeProperty = DependencyProperty.Register(nameof(ControlMode), typeof(ControlMode), typeof(ETouchPlayerElement), new PropertyMetadata(ControlMode.Abs));

        /// <summary>
        /// OnMouseMoveEvent drops every move while this is Uncontrolled.
        /// </summary>
        public static readonly DependencyProperty ControlStatusProperty = DependencyProperty.Register(nameof(ControlStatus), typeof(ControlStatus), typeof(ETouchPlayerElement), new PropertyMetadata(ControlStatus.Uncontrolled));

        public static readonly DependencyProperty BackgroundUrlProperty = DependencyProperty.Register(nameof(BackgroundUrl), typeof(Uri), typeof(ETouchPlayerElement), new PropertyMetadata(default(Uri)));

        /// <summary>
        /// Shared between a switch request and its timeout loop. The loop keeps polling only while
        /// this source exists and is not cancelled, and DisposeTokenSource clears it.
        /// </summary>
        private CancellationTokenSource tokenSource { get; set; }

        private Image _avFrameImage;
        private WriteableBitmap _writeableBitmap;
        private AVPixelFormatConverter _vfc;
        /// <summary>
        /// Describes the incoming Y/U/V planes. CreatePixelConverter creates it once per frame
        /// size, and RenderFrame overwrites its pointers and strides for each frame.
        /// </summary>
        private AVFrame _avframe;
        /// <summary>
        /// Allocated in CreatePixelConverter and freed on resize and on close; the IsAllocated
        /// checks keep it from being freed twice.
        /// </summary>
        private GCHandle _av_frame_handle;

        /// <summary>
        /// Holds every input subscription, so disposing it unsubscribes them all at once.
        /// </summary>
        private CompositeDisposable _mouse_clean_handler;
        /// <summary>
        /// The current button state, sent in every mouse packet. A move that follows a down
        /// therefore carries the held button until an up resets it.
        /// </summary>
        private MouseClickType _mouse_click_type;

        //保存上一个按下的鼠标位置
        private Point? _last_point;
        /// <summary>
        /// Target resolution used to scale absolute coordinates. It defaults to 4096 and
        /// SetInputSourceParams replaces it.
        /// </summary>
        private int _dstWidth = 4096;
        private int _dstHeight = 4096;
        //当前像素格式转换器对应的帧尺寸
        private int _frameWidth;
        private int _frameHeight;

        static ETouchPlayerElement()
        {
            // Points the default style key at this type, so the style for the control is looked up
            // in the assembly's generic theme dictionary (see ThemeInfo).
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ETouchPlayerElement), new FrameworkPropertyMetadata(typeof(ETouchPlayerElement)));
        }

        public Visibility Loading
        {
            get => (Visibility)GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        /// <summary>
        /// 设备Id
        /// </summary>
        public string DeviceId
        {
            get => (string)GetValue(DeviceIdProperty);
            set => SetValue(DeviceIdProperty, value);
        }

        public int InputIndex
        {
            get => (int)GetValue(InputIndexProperty);
            set => SetValue(InputIndexProperty, value);
        }

        /// <summary>
        /// 播放状态
        /// </summary>
        public PlayStatus PlayStatus
        {
            get => (PlayStatus)GetValue(PlayStatusProperty);
            set => SetValue(PlayStatusProperty, value);
        }

        /// <summary>
        /// Scaling defaults of 1. A successful switch reply replaces this whole object with the
        /// deserialized screen info, so rates set earlier by SetInputSourceParams do not survive a
        /// later switch.
        /// </summary>
        public KvmInputSource _kvm_input_source { get; set; } = new KvmInputSource
        {
            RateX = 1,
            RateY = 1,
            Wheel = 1,
            TimeInterval = 20
        };

        /// <summary>
        /// 操作模式
        /// </summary>
        public ControlMode ControlMode
        {
            get => (ControlMode)GetValue(ControlModeProperty);
            set => SetValue(ControlModeProperty, value);
        }

        /// <summary>
        /// 操作状态
        /// </summary>
        public ControlStatus ControlStatus
        {
            get => (ControlStatus)GetValue(ControlStatusProperty);
            set => SetValue(ControlStatusProperty, value);
        }

        /// <summary>
        /// 背景
        /// </summary>
        public Uri BackgroundUrl
        {
            get => (Uri)GetValue(BackgroundUrlProperty);
            set => SetValue(BackgroundUrlProperty, value);
        }

        /// <summary>
        /// 模板应用时执行
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var partFrameImageSource = GetTemplateChild(AvFrameImageSource);
            if (partFrameImageSource == null)
            {
                // Fails fast when the template part is missing; without the Image, frames would
                // have nowhere to render.
                throw new ArgumentNullException($"{AvFrameImageSource} is null");
            }
            _avFrameImage = (Image)partFrameImageSource;
        }

        /// <summary>
        /// 设置输入源参数
        /// </summary>
        /// <param name="ratex"></param>
        /// <param name="ratey"></param>
        /// <param name="wheel"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetInputSourceParams(double? ratex, double? ratey, double? wheel, int width, int height)
        {
            // Recreated if null, so the assignments below always have a target.
            if (_kvm_input_source == null)
            {
                _kvm_input_source = new KvmInputSource();
            }
            _kvm_input_source.RateX = ratex;
            _kvm_input_source.RateY = ratey;
            // Rates are stored as given, null included, while a null wheel falls back to 1.
            _kvm_input_source.Wheel = wheel ?? 1;
            // These become the _dstWidth/_dstHeight factors in SendAbsMouseCommand's coordinate
            // scaling.
            _dstWidth = width;
            _dstHeight = height;
            LogHelper.Info($"SetInputSourceParams,RateX:{ratex},RateY:{ratey},Wheel:{wheel},Width:{width},Height:{height}");
        }

        /// <summary>
        /// Reacts to a new input index by closing any running preview and then requesting the
        /// switch.
        /// </summary>
        private async static void InputIndexPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ETouchPlayerElement element)
            {
                return;
            }
            var newValue = (int)e.NewValue;
            LogHelper.Warn($"=============InputIndexPropertyChangedCallback====OldValue:{e.OldValue}==NewValue:{e.NewValue}=============");
            //重新选择输入源
            if (newValue >= 0)
            {
                // Closing first tears down the current stream. It also lets the switch reply's
                // later PlayStatus = Playing register as a change, which restarts the preview.
                if (element.PlayStatus == PlayStatus.Playing)
                {
                    element.PlayStatus = PlayStatus.Closed;
                }
                await element.ChangeKVMInputSourceEventAsync(newValue);
            }
        }

        /// <summary>
        /// Shows the loading indicator, starts a 15-second timeout loop and sends the switch
        /// command. The reply callback collapses loading, stops the timeout, and on code 0 applies
        /// the returned screen info and sets PlayStatus to Playing; any other code shows the error
        /// message as a toast.
        /// </summary>
        private async Task ChangeKVMInputSourceEventAsync(int sourceIndex)
        {
            LogHelper.Warn($"=============ChangeKVMInputSourceEventAsync==sourceIndex:{sourceIndex}=================");
            if (string.IsNullOrEmpty(DeviceId))
            {
                return;
            }
            Loading = Visibility.Visible;
            // A fresh source is created for each switch, and it must exist before
            // StartTimeoutThread because the loop checks it on its first pass.
            tokenSource = new CancellationTokenSource();
            StartTimeoutThread();
            await ETouchNative.SendKvmSwitchCommandAsync(DeviceId, sourceIndex, async (int code, string msg, string screenJson) =>
            {
                await Dispatcher.BeginInvoke(() => { Loading = Visibility.Collapsed; });
                // Cancelling here ends the timeout loop, so no timeout toast appears once a reply
                // has arrived.
                DisposeTokenSource();
                if (code == 0)
                {
                    // If the reply JSON is the literal null, this yields null; the check below
                    // then skips the mode change but still starts playback.
                    _kvm_input_source = JsonSerializer.Deserialize<KvmInputSource>(screenJson);
                    LogHelper.Success($"OnReceiveInputInfoAsync 收到切换完成事件:code:{code}");
                    LogHelper.Success("OnReceiveInputInfoAsync 得到的输入源信息:" + screenJson);
                    await Dispatcher.BeginInvoke(() =>
                    {
                        if (_kvm_input_source != null)
                        {
                            // A primary screen is driven with absolute coordinates and any other
                            // screen with relative deltas.
                            ControlMode = _kvm_input_source.PrimaryScreen ? ControlMode.Abs : ControlMode.Rel;
                            ControlStatus = ControlStatus.UnderControl;
                        }
                        // Dependency properties must be set on the UI thread, so this runs inside
                        // BeginInvoke. It fires PlayStatusPropertyChangedCallback, which calls
                        // StartPreviewAsync.
                        PlayStatus = PlayStatus.Playing;
                    });
                }
                else
                {
                    await ToastService.ShowAsync(msg, ToastType.Error, 2000);
                }
                await Task.Yield();
            });
        }

        private async static void PlayStatusPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ETouchPlayerElement element)
            {
                return;
            }
            LogHelper.Warn($"=============PlayStatusPropertyChangedCallback===OldValue:{e.OldValue}==NewValue:{e.NewValue}==============");
            var playStatus = (PlayStatus)e.NewValue;
            var deviceId = element.DeviceId;
            if (playStatus == PlayStatus.Playing)
            {
                await element.StartPreviewAsync(deviceId);
            }
            else if (playStatus == PlayStatus.Closed)
            {
                // ClosePreviewAsync sets the status to None, which re-enters this callback; None
                // matches neither branch, so that nested call only logs.
                await element.ClosePreviewAsync(deviceId);
            }
            await Task.Yield();
        }

        /// <summary>
        /// 启动预览
        /// </summary>
        /// <param name="deviceId"></param>
        private async Task StartPreviewAsync(string deviceId)
        {
            // Each step runs inside the previous step's callback: create room, join room, start
            // the preview with the frame callback, and invite the device. Any nonzero code or
            // false result sets PlayStatus back to Closed on the dispatcher, which runs the full
            // teardown.
            LogHelper.Info("正在创建房间,房间号:" + deviceId);
            //创建房间
            await ETouchNative.CreateRoomAsyncV2(deviceId, async (code, msg) =>
            {
                LogHelper.Info($"创建房间结果,code:{code},msg:{msg}");
                if (code == 0)
                {
                    LogHelper.Info("正在加入房间");
                    try
                    {
                        await ETouchNative.JoinRoomAsync(deviceId, async (code, msg) =>
                        {
                            LogHelper.Info($"自己加入房间结果,code:{code},msg:{msg}");
                            if (code == 0)
                            {
                                LogHelper.Info("创建码流回调...");
                                // AvFrameCallBack receives every decoded frame and sends its
                                // bitmap work through Dispatcher.Invoke.
                                var ava_frame_call_back = new ETouchAvFrameCallBack(AvFrameCallBack);
                                LogHelper.Info("创建PeerConnection对象...");
                                var ret = await ETouchNative.StartPreviewAsync(deviceId, ava_frame_call_back);
                                if (ret)
                                {
                                    LogHelper.Info("邀请设备加入房间...");
                                    await ETouchNative.InviteDeviceJoinRoomAsync(deviceId, async (code, msg) =>
                                    {
                                        // A failed invite closes the preview, while the toast
                                        // reports the result either way.
                                        if (code != 0)
                                        {
                                            await Dispatcher.BeginInvoke(() => { PlayStatus = PlayStatus.Closed; });
                                        }
                                        await ToastService.ShowAsync(msg, code == 0 ? ToastType.Success : ToastType.Error, 2000);
                                    });
                                }
                                else
                                {
                                    await ToastService.ShowAsync("创建连接失败", ToastType.Error, 2000);
                                    await Dispatcher.BeginInvoke(() => { PlayStatus = PlayStatus.Closed; Loading = Visibility.Collapsed; });
                                }
                            }
                            else
                            {
                                await ToastService.ShowAsync(msg, ToastType.Error, 2000);
                                await Dispatcher.BeginInvoke(() => { PlayStatus = PlayStatus.Closed; Loading = Visibility.Collapsed; });
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("JoinRoomAsync:" + ex.Message);
                        await Dispatcher.BeginInvoke(() => { PlayStatus = PlayStatus.Closed; Loading = Visibility.Collapsed; });
                    }
                }
                else
                {
                    await ToastService.ShowAsync(msg, ToastType.Error, 2000);
                    await Dispatcher.BeginInvoke(() => { PlayStatus = PlayStatus.Closed; Loading = Visibility.Collapsed; });
                }
                await Task.Yield();
            });
        }

        /// <summary>
        /// 关闭预览
        /// </summary>
        /// <returns></returns>
        private async Task ClosePreviewAsync(string deviceId)
        {
            LogHelper.Info("停止预览...");
            await ETouchNative.StopPreviewAsync(deviceId);
            // Resetting to None lets a later Playing count as a change, and Uncontrolled stops
            // mouse-move forwarding at once.
            PlayStatus = PlayStatus.None;
            ControlStatus = ControlStatus.Uncontrolled;
            LogHelper.Info("关闭键鼠事件...");
            CloseMouseEvent();
            LogHelper.Info("销毁回调...");
            if (_vfc != null)
            {
                LogHelper.Info("销毁像素格式转换器...");
                _vfc.Dispose();
                _vfc = null;
            }
            // With the converter and bitmap cleared, the next frame goes down AvFrameCallBack's
            // first-frame path, which rebuilds both and subscribes the input events again.
            _writeableBitmap = null;
            if (_avFrameImage != null)
            {
                _avFrameImage.Source = null;
            }
            if (_av_frame_handle.IsAllocated)
            {
                _av_frame_handle.Free();
            }
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        private void CloseMouseEvent()
        {
            if (_mouse_clean_handler != null)
            {
                // The subscriptions were created on the dispatcher thread, so they are disposed
                // there too.
                Dispatcher.Invoke(() =>
                {
                    _mouse_clean_handler.Dispose();
                    _mouse_clean_handler = null;
                });
            }
        }

        /// <summary>
        /// Subscribes to the control's mouse and keyboard events through Rx. Sample forwards only
        /// the latest event in each window, so downs, ups and wheel turns are thinned to one per 5
        /// ms and moves to one per 25 ms. Enter, leave and key events pass unsampled, and every
        /// handler runs on the dispatcher at Background priority.
        /// </summary>
        private void CreateMouseWithKeyEvent()
        {
            try
            {
                LogHelper.Info("创建鼠标键盘事件...");
                Dispatcher.Invoke(() =>
                {
                    //绑定鼠标和键盘事件
                    _mouse_clean_handler = new CompositeDisposable();
                    // For example, if a down and a second down arrive within the same 5 ms window,
                    // only the second reaches OnMouseDownEvent.
                    var mouse_down_disposal = Observable.FromEventPattern<MouseButtonEventArgs>(this, nameof(MouseDown))
                    .Select(e => e.EventArgs)
                    .Sample(TimeSpan.FromMilliseconds(5))
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseDownEvent);
                    _mouse_clean_handler.Add(mouse_down_disposal);

                    var mouse_up_disposal = Observable.FromEventPattern<MouseButtonEventArgs>(this, nameof(MouseUp))
                   .Select(e => e.EventArgs)
                   .Sample(TimeSpan.FromMilliseconds(5))
                   .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseUpEvent);
                    _mouse_clean_handler.Add(mouse_up_disposal);

                    // Only the event's source element is passed on; OnMouseMoveEvent reads the
                    // pointer position when it runs, not when the event fired.
                    var mouse_move_disposal = Observable.FromEventPattern<MouseEventArgs>(this, nameof(MouseMove))
                    .Select(e => e.EventArgs.Source as UIElement)
                    .Sample(TimeSpan.FromMilliseconds(25))
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseMoveEvent);
                    _mouse_clean_handler.Add(mouse_move_disposal);

                    var mouse_leave_disposal = Observable.FromEventPattern<MouseEventArgs>(this, nameof(MouseLeave)).Select(e => e.EventArgs)
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseLeaveEvent);
                    _mouse_clean_handler.Add(mouse_leave_disposal);

                    var mouse_enter_disposal = Observable.FromEventPattern<MouseEventArgs>(this, nameof(MouseEnter)).Select(e => e.EventArgs)
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseEnterEvent);
                    _mouse_clean_handler.Add(mouse_enter_disposal);

                    //滚轮-简单处理
                    var mouse_wheel_disposal = Observable.FromEventPattern<MouseWheelEventArgs>(this, nameof(MouseWheel)).Select(e => e.EventArgs)
                    .Sample(TimeSpan.FromMilliseconds(5))
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnMouseWheelEvent);
                    _mouse_clean_handler.Add(mouse_wheel_disposal);

                    var key_down_disposal = Observable.FromEventPattern<KeyEventArgs>(this, "KeyDown").Select(e => e.EventArgs)
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnKeyDownEvent);
                    _mouse_clean_handler.Add(key_down_disposal);

                    var key_up_disposal = Observable.FromEventPattern<KeyEventArgs>(this, "KeyUp").Select(e => e.EventArgs)
                    .ObserveOnDispatcher(DispatcherPriority.Background).Subscribe(OnKeyUpEvent);
                    _mouse_clean_handler.Add(key_up_disposal);
                });
                LogHelper.Success($"鼠标键盘事件 Success....");
            }
            catch (Exception ex)
            {
                LogHelper.Error("CreateMouseEvent:" + ex.Message);
            }
        }

        /// <summary>
        /// Scales Delta by the Wheel factor and sends the low byte of the result as a signed value.
        /// For example, Delta -120 with Wheel 1 gives -120, sent as 0x88, and +120 gives 0x78.
        /// </summary>
        private async void OnMouseWheelEvent(MouseWheelEventArgs obj)
        {
            //滚轮速度 统一 “120 * rate”
            var wheel = obj.Delta > 0 ? obj.Delta * _kvm_input_source.Wheel : obj.Delta * _kvm_input_source.Wheel;
            if (ControlMode == ControlMode.Abs)
            {
                // In absolute mode the wheel is sent at the last pointer position, and nothing is
                // sent until a move has recorded one.
                await SendAbsMouseCommand(_last_point, (byte)((int)wheel & 0xFF));
            }
            else
            {
                await SendRealMouseCommand(new Point(0, 0), (byte)((int)wheel & 0xFF));
            }
        }

        /// <summary>
        /// On leave the control stops taking focus, the cursor is shown again, and a reset pack is
        /// sent so that no modifier stays held on the device.
        /// </summary>
        public async void OnMouseLeaveEvent(MouseEventArgs obj)
        {
            Focusable = false;
            //显示鼠标
            Mouse.OverrideCursor = Cursors.Arrow;
            var key_command_pack = new KeyCommandPack();
            //清理键盘修饰符状态
            await ETouchNative.SendHidCommandAsync(DeviceId, key_command_pack.Reset());
            LogHelper.Warn("=============MouseLeaveEvent===================");
        }

        /// <summary>
        /// On enter, held modifiers are cleared first. In relative mode the local cursor is moved
        /// to the control's centre and hidden, and control is suspended during the recentre so the
        /// jump is not sent as a delta.
        /// </summary>
        public async void OnMouseEnterEvent(MouseEventArgs obj)
        {
            //清理键盘修饰符状态
            var key_command_pack = new KeyCommandPack();
            await ETouchNative.SendHidCommandAsync(DeviceId, key_command_pack.Reset());
            LogHelper.Warn("=============OnMouseEnterEvent==================");
            if (ControlMode == ControlMode.Rel)
            {
                //相对模式-进来之后重置鼠标到屏幕中间
                ControlStatus = ControlStatus.Uncontrolled;
                var center_point = PointToScreen(new Point(ActualWidth / 2, ActualHeight / 2));
                NativeMethod.SetCursorPos((int)center_point.X, (int)center_point.Y);
                Mouse.OverrideCursor = Cursors.None;
                //睡眠一会儿，不然有残影
                Thread.Sleep(100);
                // Clearing the baseline makes the first move after entering only record a
                // position, with no delta sent.
                _last_point = null;
                ControlStatus = ControlStatus.UnderControl;
            }
            //监听碰到的时候激活当前控件，然后Window就失去活动状态了会触发deactivate
            Focusable = true;
            // The control takes focus so that the KeyDown/KeyUp subscriptions receive keystrokes.
            Focus();
        }

        /// <summary>
        /// Forwards pointer movement: the scaled absolute position in Abs mode, or the clamped
        /// delta from the previous sampled position in Rel mode. The baseline is updated on every
        /// call, in both modes.
        /// </summary>
        private async void OnMouseMoveEvent(UIElement obj)
        {
            if (ControlStatus == ControlStatus.Uncontrolled)
            {
                return;
            }
            var point = Mouse.GetPosition(obj);
            if (ControlMode == ControlMode.Abs)
            {
                await SendAbsMouseCommand(point, 0);
            }
            else
            {
                if (_last_point is Point last_point)
                {
                    // Each axis is clamped to the signed-byte range. For example, moving from
                    // (100,100) to (300,90) gives (127,-10).
                    double x = point.X - last_point.X > 0 ? Math.Min(point.X - last_point.X, 127) : Math.Max(point.X - last_point.X, -127);
                    double y = point.Y - last_point.Y > 0 ? Math.Min(point.Y - last_point.Y, 127) : Math.Max(point.Y - last_point.Y, -127);
                    var p = new Point(x, y);
                    await SendRealMouseCommand(p, 0);
                }
            }
            _last_point = point;
        }

        /// <summary>
        /// Only left and right presses change the click state; any other button re-sends the
        /// previous state. The press goes out at the last absolute position, or as a zero-movement
        /// relative packet.
        /// </summary>
        public async void OnMouseDownEvent(MouseButtonEventArgs args)
        {
            if (args.ChangedButton == MouseButton.Left && args.LeftButton == MouseButtonState.Pressed)
            {
                _mouse_click_type = MouseClickType.LeftDown;
            }
            else if (args.ChangedButton == MouseButton.Right && args.RightButton == MouseButtonState.Pressed)
            {
                _mouse_click_type = MouseClickType.RightDown;
            }
            if (ControlMode == ControlMode.Abs)
            {
                await SendAbsMouseCommand(_last_point);
            }
            else
            {
                await SendRealMouseCommand(new Point(0, 0));
            }
            // Keystrokes reach the key subscriptions only while this control has focus.
            if (!IsFocused)
            {
                //强制获取焦点
                Focus();
                LogHelper.Warn("================================强制获取焦点================================");
            }
        }

        public async void OnMouseUpEvent(MouseButtonEventArgs args)
        {
            // Any button release sets the state to Up, even if another button is still held.
            _mouse_click_type = MouseClickType.Up;
            if (ControlMode == ControlMode.Abs)
            {
                await SendAbsMouseCommand(_last_point);
            }
            else
            {
                await SendRealMouseCommand(new Point(0, 0));
            }
        }

        /// <summary>
        /// Any key release sends a full reset pack, which releases every key and modifier on the
        /// device, not only the one that went up.
        /// </summary>
        private async void OnKeyUpEvent(KeyEventArgs args)
        {
            //清空按下的键盘指令集
            var commandPack = new KeyCommandPack();
            LogHelper.Info($"{nameof(OnKeyUpEvent),-20}:{args.Key,-10},Command:{string.Join(" ", commandPack.Reset())}");
            await ETouchNative.SendHidCommandAsync(DeviceId, commandPack.Reset());
        }

        private async void OnKeyDownEvent(KeyEventArgs args)
        {
            var commandPack = new KeyCommandPack();
            // Each key-down builds a new pack with that key and the modifiers held with it; Alt and
            // its combinations come as Key.System with the pressed key in SystemKey.
            foreach (var modifier in new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.LWin, Key.RightCtrl, Key.RightShift, Key.RightAlt, Key.RWin }.Where(Keyboard.IsKeyDown))
            {
                commandPack.KeyDown(modifier);
            }
            // Alt and Alt combinations arrive as Key.System, so the real key is read from
            // SystemKey.
            commandPack.KeyDown(args.Key == Key.System ? args.SystemKey : args.Key);
            var data = commandPack.ToCommand();
            LogHelper.Info($"{nameof(OnKeyDownEvent),-20}:{args.Key,-10},Command:{string.Join(" ", data)}");
            await ETouchNative.SendHidCommandAsync(DeviceId, data);
        }

        /// <summary>
        /// 发送绝对模式鼠标命令Hid
        /// </summary>
        /// <param name="point"></param>
        /// <param name="mouseWheel"></param>
        /// <returns></returns>
        private async Task SendAbsMouseCommand(Point? point, byte? mouseWheel = 0)
        {
            // Nothing is sent before the first recorded position.
            if (point is null)
            {
                return;
            }
            //客户端传过来的坐标是 被控端缩放分辨率后的。这里需要从放到原始的分辨率上
            //发给检测端的分辨率 = (被控端传过来的分辨率)* (检测端传过来的缩放比例)
            var real_x = Convert.ToInt32(Math.Round(Convert.ToDecimal(_dstWidth * _kvm_input_source.RateX * point.Value.X / ActualWidth), 0, MidpointRounding.AwayFromZero));
            var real_y = Convert.ToInt32(Math.Round(Convert.ToDecimal(_dstHeight * _kvm_input_source.RateY * point.Value.Y / ActualHeight), 0, MidpointRounding.AwayFromZero));
            // Each coordinate is split into low and high bytes. For example, 960 (0x3C0) becomes
            // low 0xC0 and high 0x03, so values above 65535 wrap.
            var commandPack = new AbsMouseCommandPack
            {
                MouseClick = (byte)_mouse_click_type,
                AbsLowX = (byte)(real_x & 0xFF),
                AbsHeightX = (byte)((real_x >> 8) & 0xFF),
                AbsLowY = (byte)(real_y & 0xFF),
                AbsHeightY = (byte)((real_y >> 8) & 0xFF),
                Wheel = mouseWheel
            };
            await ETouchNative.SendHidCommandAsync(DeviceId, commandPack.ToCommand());
        }

        /// <summary>
        ///相对模式
        /// </summary>
        /// <param name="point"></param>
        /// <param name="mouseWheel"></param>
        /// <returns></returns>
        private async Task SendRealMouseCommand(Point? point, byte? mouseWheel = 0)
        {
            // Callers pass either a computed delta or (0,0) for a button or wheel-only packet.
            if (point is null)
            {
                return;
            }
            // Each delta is truncated to an int and its low byte is sent as two's complement. For
            // example, -10 becomes 0xF6.
            var commandPack = new RelMouseCommandPack
            {
                MouseClick = (byte)_mouse_click_type,
                RelX = (byte)((int)(point?.X ?? 0) & 0xFF),
                RelY = (byte)((int)(point?.Y ?? 0) & 0xFF),
                Wheel = mouseWheel
            };
            await ETouchNative.SendHidCommandAsync(DeviceId, commandPack.ToCommand());
        }

        /// <summary>
        /// Skips frames with a zero or negative size. After a close, or on the very first frame,
        /// the converter, bitmap and input subscriptions are built; when the frame size changes,
        /// the converter and bitmap are rebuilt. Each frame is then converted and drawn.
        /// </summary>
        private void AvFrameCallBack(string deviceId, I420AVideoFrame frame)
        {
            var width = (int)frame.width;
            var height = (int)frame.height;
            if (width <= 0 || height <= 0)
            {
                return;
            }
            if (_vfc == null)
            {
                CreatePixelConverter(width, height);
                CreateWriteableBitmap(width, height);
            }
            else if (width != _frameWidth || height != _frameHeight)
            {
                ResizeFrameTarget(width, height);
            }
            RenderFrame(frame, width, height);
        }

        /// <summary>
        /// Frees the old converter and pinned handle and builds them for the new size. The bitmap
        /// is replaced only if one already exists, and RenderFrame skips frames until the bitmap
        /// and frame sizes match.
        /// </summary>
        private void ResizeFrameTarget(int width, int height)
        {
            _vfc.Dispose();
            _vfc = null;
            if (_av_frame_handle.IsAllocated)
            {
                _av_frame_handle.Free();
            }
            CreatePixelConverter(width, height);
            Dispatcher.Invoke(() =>
            {
                if (_writeableBitmap != null)
                {
                    _writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                    _avFrameImage.Source = _writeableBitmap;
                }
            });
        }

        /// <summary>
        /// 创建像素格式转换器
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void CreatePixelConverter(int width, int height)
        {
            var dstPixelSize = new AVPixelSize(width, height);
            // Input and output sizes are the same, so only the pixel format changes. The 4-byte
            // BGRA output is copied into a Bgr32 bitmap, which has the same layout and ignores the
            // fourth byte.
            _vfc = new AVPixelFormatConverter(dstPixelSize, AVPixelFormat.AV_PIX_FMT_YUV420P, dstPixelSize, AVPixelFormat.AV_PIX_FMT_BGRA);
            // The plane pointers and strides start empty and are filled in by RenderFrame for each
            // frame.
            _avframe = new AVFrame
            {
                data = new FFmpeg.AutoGen.Abstractions.byte_ptr8(),
                width = width,
                height = height,
                linesize = new FFmpeg.AutoGen.Abstractions.int8()
            };
            _av_frame_handle = GCHandle.Alloc(_avframe, GCHandleType.Pinned);
            // Recorded so that AvFrameCallBack can detect a size change on later frames.
            _frameWidth = width;
            _frameHeight = height;
        }

        /// <summary>
        /// Subscribes the input events, then on the dispatcher creates the bitmap if there is none,
        /// hides the loading indicator, sends a calibrate-position command for the current
        /// InputIndex, and sets UnderControl if control was off.
        /// </summary>
        private void CreateWriteableBitmap(int width, int height)
        {
            CreateMouseWithKeyEvent();
            Dispatcher.Invoke(async () =>
            {
                if (_writeableBitmap == null)
                {
                    Loading = Visibility.Collapsed;
                    _writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                    _avFrameImage.Source = _writeableBitmap;
                }
                await ETouchNative.SendCalibratePositionCommandAsync(DeviceId, InputIndex);
                if (ControlStatus == ControlStatus.Uncontrolled)
                {
                    ControlStatus = ControlStatus.UnderControl;
                }
            });
        }

        /// <summary>
        /// 渲染像素格式帧
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private unsafe void RenderFrame(I420AVideoFrame frame, int width, int height)
        {
            // Slots 0–2 receive the Y, U and V strides and plane pointers of the incoming I420
            // frame, in the order the YUV420P converter reads them.
            _avframe.linesize[0] = frame.strideY;
            _avframe.linesize[1] = frame.strideU;
            _avframe.linesize[2] = frame.strideV;
            _avframe.data[0] = (byte*)frame.dataY;
            _avframe.data[1] = (byte*)frame.dataU;
            _avframe.data[2] = (byte*)frame.dataV;
            AVFrame outputFrame = _vfc.Convert(_avframe);
            Dispatcher.Invoke(() =>
            {
                // Frames whose size differs from the bitmap are dropped, for example while a
                // resize is pending or after the bitmap has been cleared by a close.
                if (_writeableBitmap != null && _writeableBitmap.PixelWidth == width && _writeableBitmap.PixelHeight == height)
                {
                    _writeableBitmap.Lock();
                    // The copy length is capped at the back buffer's size. For example, at
                    // 1280×720 with a 5120-byte stride, at most 3,686,400 bytes are copied.
                    var length = Math.Min(outputFrame.linesize[0] * height, _writeableBitmap.BackBufferStride * _writeableBitmap.PixelHeight);
                    NativeMethod.RtlMoveMemory(_writeableBitmap.BackBuffer, (IntPtr)outputFrame.data[0], length);
                    // The whole frame is marked dirty so WPF redraws all of it after Unlock.
                    _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                    _writeableBitmap.Unlock();
                }
            });
        }


        /// <summary>
        /// 超时线程
        /// </summary>
        private void StartTimeoutThread()
        {
            // Polls once per second. After 15 passes with no reply, it disposes the source, which
            // ends the loop, hides the loading indicator and shows a timeout toast.
            Task.Run(async () =>
            {
                var timeout = (uint)15;
                var count = 0;
                // A null source makes this comparison false as well, so clearing the field also
                // stops the loop.
                while (tokenSource?.IsCancellationRequested == false)
                {
                    //切换过程中超时
                    count++;
                    LogHelper.Warn($"=============StartTimeoutThread===Wait Time:{count}==============");
                    if (count >= timeout)
                    {
                        DisposeTokenSource();
                        await Dispatcher.BeginInvoke(() => { Loading = Visibility.Collapsed; });
                        await ToastService.ShowAsync("请求超时", ToastType.Error, 2000);
                    }
                    await Task.Delay(1000);
                }
            });

        }

        /// <summary>
        /// Cancels, disposes and clears the shared source. Because of the null checks, a second
        /// call does nothing.
        /// </summary>
        private void DisposeTokenSource()
        {
            tokenSource?.Cancel();
            tokenSource?.Dispose();
            tokenSource = null;
        }
    }
}

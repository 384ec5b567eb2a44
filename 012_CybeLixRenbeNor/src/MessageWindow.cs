/*
 * Shows one reusable toast message window on its own background STA thread and dispatcher, so the
 * caller's UI thread is not blocked. Show records a screen position when no owner is given, then
 * queues ShowCore on that dispatcher. ShowCore creates or reuses the static Instance and restarts
 * a timer that hides it after waitTime seconds. Shut closes and discards the window.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CybeLix.RenbeNor;
using ETouch.Player;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Number of one-second timer ticks before auto-hide; with 2, a window shown at t=0 is
        /// hidden on the tick at about t=2s.
        /// </summary>
        private int waitTime = 2; // 消息的等待时间2秒

        public static string LinkText { get; set; } = ""; //超链接的文字内容
        private int tickCount;
        private DispatcherTimer timerClose;
        /// <summary>
        /// Shared by all static methods and used on the toast dispatcher thread; it is null until
        /// the first ShowCore and again after Shut.
        /// </summary>
        static MessageWindow Instance;
        /// <summary>
        /// Center point in device-independent units, set by SetLocation; while either coordinate is
        /// zero or less, placement falls back to centering.
        /// </summary>
        private static MsgBoxPoint position = new(0,0);
        private static readonly Lazy<Dispatcher> ToastDispatcher = new(CreateToastDispatcher, LazyThreadSafetyMode.ExecutionAndPublication);
        public MessageWindow()
        {
            InitializeComponent();
            this.timerClose = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

            this.timerClose.Tick += (a, b) =>
            {
                this.tickCount++;
                if (this.tickCount >= waitTime)
                    HideSelf();

            };
            this.Loaded += MessageWindow_Loaded;
        }
        /// <summary>
        ///     新建线程管理 ToastWindow，避免主线程卡顿。
        /// </summary>
        private static Dispatcher CreateToastDispatcher()
        {
            Dispatcher? dispatcher = null;
            using var ready = new ManualResetEventSlim();
            // The thread publishes its dispatcher, signals, then blocks in Dispatcher.Run, pumping
            // messages for every window created on it; STA is required for WPF windows.
            var thread = new Thread(() => {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) {
                IsBackground = true,
                Name = "ToastWindowThread"
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waiting guarantees the new thread has assigned dispatcher before it is returned.
            ready.Wait();
            return dispatcher!;
        }
        private void MessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (position.Left > 0 && position.Top > 0)
            {
                // position is treated as the center, so half the size is subtracted: position
                // (800, 450) with Width 300 and Height 100 gives Left 650, Top 400.
                this.Left = position.Left - (this.Width / 2);
                this.Top = position.Top - (this.Height / 2);
            }
        }
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message"></param>
        public static void Show(string message, string linkText = "", string linkPath = "", object? owner = null)
        {
            if(owner==null)
                SetLocation();
            var consoleDispatcher = ToastDispatcher.Value;

            if (consoleDispatcher.CheckAccess())
                ShowCore(message, linkText, linkPath, owner);
            else
                consoleDispatcher.BeginInvoke(new Action(
                    () => ShowCore(message, linkText, linkPath, owner)));
        }

        private static void ShowCore(string message, string linkText, string linkPath, object? owner)
        {
            if (Instance is null)
                Instance = new MessageWindow();
            Instance.TbxMessage.Text = message;
            if (!string.IsNullOrEmpty(linkText))
            {
                Instance.NavigateTo.Content = linkText;
                _linkPath = linkPath;
            }
            else
            {
                Instance.NavigateTo.Content = "";
                _linkPath = "";
                LinkText = "";
            }
            // A WPF owner must belong to the same thread, so only a window created on the toast
            // thread can own the toast; any other owner falls back to manual or screen-centered
            // placement.
            if(owner is Window ownerWindow && ownerWindow.CheckAccess())
            {
                Instance.Owner = ownerWindow;
                Instance.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                Instance.Owner = null;
                Instance.WindowStartupLocation = (position.Left > 0 && position.Top > 0) ? WindowStartupLocation.Manual : WindowStartupLocation.CenterScreen;
            }
            Instance.Show();
            // Resetting the count and restarting the timer gives each new message the full
            // waitTime, even if the window was already visible.
            Instance.tickCount = 0;
            Instance.timerClose.Stop();
            Instance.timerClose.Start();

        }

        public static void SetLocation()
        {
            var window = Application.Current.Windows.OfType<ConsultaionMainView>().FirstOrDefault() as Window;
            if (window == null)
                window = Application.Current.Windows.OfType<ShellView>().FirstOrDefault();
            if (window == null) return;
            var pos = window.PointToScreen(new Point(window.ActualWidth / 2, window.ActualHeight / 2)); //window窗口UI界面位置
            var hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            var dpi=DpiHelper.GetDpiFromHwnd(hWnd);
            // PointToScreen gives physical pixels, so scaling by 96 over the DPI values converts
            // to device-independent units; at 144 DPI a center Y of 900 becomes 600. X is first
            // reduced by ConstValue.LeftMenuWidth.
            position = new MsgBoxPoint((pos.X- ConstValue.LeftMenuWidth)*96/dpi.Item1,pos.Y * 96 / dpi.Item2);
        }

        public static void SetOwner(Window window)
        {
            ToastDispatcher.Value.BeginInvoke(
                new Action(() =>
                {
                    if (Instance != null && (window == null || window.CheckAccess()))
                        Instance.Owner = window;
                }
                ));
        }
        public static void Shut()
        {
            ToastDispatcher.Value.BeginInvoke(
                new Action(() =>
                {
                    if (Instance != null)
                    {
                        Instance.timerClose.Stop();
                        Instance.Close();
                        // A closed window cannot be shown again, so dropping the reference makes
                        // the next ShowCore create a new one.
                        Instance = null;
                    }
                }
                ));

        }


        /// <summary>
        /// Any click hides the toast unless a link is set, which keeps the link button clickable.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(_linkPath))
                HideSelf();
        }

        /// <summary>
        /// Hides rather than closes so Instance is reused, and clears the link so a later click
        /// does not act on an old path.
        /// </summary>
        private void HideSelf()
        {
            Instance.TbxMessage.Text = string.Empty;
            LinkText = "";
            _linkPath = "";
            timerClose.Stop();
            Instance.Hide();
        }

        private static string _linkPath = "";
        private async void NavigateTo_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_linkPath)) return;
            await Task.Run(() =>
            {
                // Explorer is started on a thread pool thread, and the window hides only after
                // Process.Start returns.
                System.Diagnostics.Process.Start("explorer.exe", _linkPath);
            });
            this.HideSelf();

        }
    }
}

/*
 * A toast window that places itself below a point given by SetParams and closes itself after the
 * set duration. SetParams must run before Show, because Loaded reads the stored position, slot
 * number and duration. On close it releases its wait handle, removes itself from ToastService's
 * list and shuts down its thread's dispatcher.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ETouch.Player
{
    /// <summary>
    /// ToastWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToastWindow : Window
    {
        private ToastPosition _toastInfo;

        /// <summary>
        /// 消息信息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// toast类型
        /// </summary>
        public ToastType ToastType { get; set; }

        //显示时长
        private AutoResetEvent autoResetEvent;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ToastWindow()
        {
            InitializeComponent();
            DataContext = this;
            autoResetEvent = new AutoResetEvent(false);
            _toastInfo = new ToastPosition();
            Loaded += ToastWindow_Loaded;
            Closed += ToastWindow_Closed;
        }

        private void ToastWindow_Closed(object sender, System.EventArgs e)
        {
            autoResetEvent?.Dispose();
            autoResetEvent = null;
            this.DataContext = null;
            this._toastInfo = null;
            ToastService.Remove(this);
            this.Dispatcher.InvokeShutdown();
        }

        private void ToastWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A left or top of zero, which is what an absent owner window gives, centres the toast
            // on screen instead.
            if (_toastInfo.Left == 0 || _toastInfo.Top == 0)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                // Centres the toast on the anchor. For example, with a height of 40 and slot 2,
                // the top lands 2 * 45 = 90 units below the anchor.
                Left = _toastInfo.Left - ActualWidth / 2D;
                Top = _toastInfo.Top + (ActualHeight + 5D) * _toastInfo.Num;
            }
            _ = Task.Run(() =>
            {
                // Waits up to Duration milliseconds off the UI thread, then closes through the
                // window's own dispatcher, because Close must run on the thread that owns the
                // window.
                autoResetEvent?.WaitOne(_toastInfo.Duration);
                Dispatcher.Invoke(() =>
                {
                    Close();
                    return;
                });
                return; ;
            }).ConfigureAwait(false);
        }

        internal void SetParams(ToastType toastType, string msg, double left, double top, int duration = 2000, int? count = 0)
        {
            ToastType = toastType;
            Msg = msg;
            _toastInfo.Left = left;
            _toastInfo.Top = top;
            _toastInfo.Num = count.GetValueOrDefault();
            _toastInfo.Duration = duration;
        }
    }
}

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CybeLix.CustomCtlLibrary.Controls
{
    /// <summary>
    /// 时间轴：中线为当前显示时间；拖动平移、滚轮缩放、单击跳转，松开鼠标时触发 TimeChanged
    /// </summary>
    public class TimeBar : Control
    {
        /// <summary>
        /// 刻度档位 0~6 对应的主刻度间隔（秒）：2小时、1小时、30分钟、15分钟、10分钟、1分钟、30秒
        /// </summary>
        private static readonly int[] MajorSeconds = { 7200, 3600, 1800, 900, 600, 60, 30 };
        private static readonly int[] MinorSeconds = { 1800, 600, 300, 300, 60, 10, 5 };
        /// <summary>
        /// 相邻主刻度的像素间距
        /// </summary>
        private const double MajorSpace = 120;

        public static readonly RoutedEvent TimeChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(TimeChanged), RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<DateTime>>), typeof(TimeBar));

        public event EventHandler<FunctionEventArgs<DateTime>> TimeChanged
        {
            add => AddHandler(TimeChangedEvent, value);
            remove => RemoveHandler(TimeChangedEvent, value);
        }

        /// <summary>
        /// 档位改变（滚轮或 SpeIndexChange）后回调新档位
        /// </summary>
        public Action<int> SpeIndexChangeAction { get; set; }

        public int SpeIndex { get; private set; }

        public DateTime ShowTime { get; private set; } = DateTime.Now;

        private bool _dragging;
        private bool _moved;
        private double _downX;
        private DateTime _downTime;

        static TimeBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeBar), new FrameworkPropertyMetadata(typeof(TimeBar)));
        }

        public TimeBar()
        {
            ClipToBounds = true;
        }

        private double SecondsPerPixel => MajorSeconds[SpeIndex] / MajorSpace;

        /// <summary>
        /// 切换刻度档位（0 最宽 ~ 6 最细），越界取边界值
        /// </summary>
        public void SpeIndexChange(int index)
        {
            index = Math.Clamp(index, 0, MajorSeconds.Length - 1);
            if (index == SpeIndex) return;
            SpeIndex = index;
            SpeIndexChangeAction?.Invoke(index);
            InvalidateVisual();
        }

        /// <summary>
        /// 设置中线时间，不触发 TimeChanged；拖动中忽略
        /// </summary>
        public void SetShowTime(DateTime time)
        {
            if (_dragging) return;
            ShowTime = time;
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _dragging = CaptureMouse();
            _moved = false;
            _downX = e.GetPosition(this).X;
            _downTime = ShowTime;
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging) return;
            var dx = e.GetPosition(this).X - _downX;
            if (Math.Abs(dx) > 3) _moved = true;
            if (!_moved) return;
            ShowTime = _downTime.AddSeconds(-dx * SecondsPerPixel);
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!_dragging) return;
            _dragging = false;
            ReleaseMouseCapture();
            // 未拖动视为单击：跳到点击处的时间
            if (!_moved)
                ShowTime = _downTime.AddSeconds((_downX - ActualWidth / 2) * SecondsPerPixel);
            InvalidateVisual();
            RaiseEvent(new FunctionEventArgs<DateTime>(TimeChangedEvent, this, ShowTime));
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            _dragging = false;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            SpeIndexChange(SpeIndex + (e.Delta > 0 ? 1 : -1));
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(0, 0, w, h));
            if (w <= 0 || h <= 0) return;
            var pen = new Pen(Foreground ?? Brushes.Gray, 1);
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            var dip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            int major = MajorSeconds[SpeIndex], minor = MinorSeconds[SpeIndex];
            double spp = SecondsPerPixel;
            // 以本地时间的整秒对齐刻度（一天的秒数能被各间隔整除，刻度落在整点/整分上）
            double startSec = ShowTime.Ticks / (double)TimeSpan.TicksPerSecond - w / 2 * spp;
            long tick = (long)Math.Floor(startSec / minor) * minor;
            for (; (tick - startSec) / spp <= w; tick += minor)
            {
                double x = Math.Round((tick - startSec) / spp) + 0.5;
                bool isMajor = tick % major == 0;
                dc.DrawLine(pen, new Point(x, h), new Point(x, h - (isMajor ? h * 0.4 : h * 0.2)));
                if (!isMajor) continue;
                var time = new DateTime(tick * TimeSpan.TicksPerSecond);
                var label = time.TimeOfDay == TimeSpan.Zero ? time.ToString("MM-dd") : time.ToString(major < 60 ? "HH:mm:ss" : "HH:mm");
                var text = new FormattedText(label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, FontSize, Foreground ?? Brushes.Gray, dip);
                dc.DrawText(text, new Point(x - text.Width / 2, h - h * 0.4 - text.Height));
            }
            var center = Math.Round(w / 2) + 0.5;
            dc.DrawLine(new Pen(Brushes.Red, 2), new Point(center, 0), new Point(center, h));
            var now = new FormattedText(ShowTime.ToString("yyyy-MM-dd HH:mm:ss"), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.Red, dip);
            dc.DrawText(now, new Point(center + 4, 2));
        }
    }
}

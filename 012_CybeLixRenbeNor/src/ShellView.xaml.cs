/*
 * Sizes and centers the main shell window on its monitor once it has loaded, and when app security
 * is enabled it blocks screenshots and covers a canvas with rotated watermark text. The
 * constructor registers the window as the application's main window and hooks Loaded and Closing.
 * On Loaded, the monitor's working area is divided by the NativaMothod scale factors to get the
 * window height, width and position. InitWatermark then measures the text and tiles TextBlocks
 * over the window's actual size.
 */
using CybeLix.CustomCtlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ShellView.xaml 的交互逻辑
    /// </summary>
    public partial class ShellView : CustomWindow
    {
        public ShellView()
        {
            InitializeComponent();
            // Main window before the login window closes, else OnMainWindowClose ends the program at the hand-over.
            Application.Current.MainWindow = this;
            Loaded += ShellView_Loaded;
            Closing += ShellView_Closing;
        }

        private void ShellView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ScreenRecorderService.SignalStop();//强制停止当前录制,避免录屏视频中录不到本程序的窗体
        }

        private void ShellView_Loaded(object sender, RoutedEventArgs e)
        {
            // 获取当前窗口所在的显示器
            var wih = new System.Windows.Interop.WindowInteropHelper(this);
            IntPtr windowHandle = wih.Handle;
            // Bounds supplies the monitor's origin, which is added to Left and Top so the window
            // centers on whichever monitor holds it.
            System.Drawing.Rectangle monitorBounds = System.Windows.Forms.Screen.FromHandle(windowHandle).Bounds;
            System.Drawing.Rectangle monitorWorkingArea = System.Windows.Forms.Screen.FromHandle(windowHandle).WorkingArea;
            // Working-area pixels are divided by ScaleX2 and ScaleY2 before being used as window
            // sizes.
            System.Windows.Rect workingArea = new System.Windows.Rect(0, 0,
                monitorWorkingArea.Width / NativaMothod.SystemScreen.ScaleX2,
                monitorWorkingArea.Height / NativaMothod.SystemScreen.ScaleY2);
            Height = workingArea.Height;

            // 居中显示
            Width = ((workingArea.Height - 40) * 4.0 / 3.0) + ConstValue.LeftMenuWidth;
            Left = (monitorBounds.Left / NativaMothod.SystemScreen.ScaleX2) + (workingArea.Width - Width) / 2;
            Top = (monitorBounds.Top / NativaMothod.SystemScreen.ScaleY2) + (workingArea.Height - Height) / 2;

            // Security features are skipped entirely when EnableAppSecurity is false, so no
            // watermark is drawn.
            if (RenbeNorImage.EnableAppSecurity)
            {
                ApplicationSecurityHelper.AllowScreenshot(false);
                InitWatermark();
            }
        }

        private void InitWatermark()
        {
            // Clearing first means repeated calls replace the tiles instead of stacking them.
            canvas.Children.Clear();
            var text = ApplicationSecurityHelper.DefaultWatermark ?? "CybeLix E-Lab";
            // Used only to measure the text width for spacing.
            FormattedText formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize,
                Brushes.Red,
                new NumberSubstitution(),
                TextFormattingMode.Display,
                0.95);

            double rowHeight = 150;
            // 计算水印间距
            double columnWidth = rowHeight * Math.Sqrt(3);
            // Widens columns for long text while keeping the ratio: a 200-wide text gives
            // columnWidth 300 and rowHeight ≈ 173.2.
            if (columnWidth < formattedText.Width + 100)
            {
                columnWidth = formattedText.Width + 100;
                rowHeight = columnWidth / Math.Sqrt(3);
            }

            //开始的top偏移,较小一半水印的宽度,避免第一行出现半个水印
            double top0 = formattedText.Width / 2;

            // 计算文本可以在水平方向上重复平铺的次数
            var columnNum = (int)Math.Ceiling(ActualWidth / columnWidth);
            // Rows start at top0, so that offset is removed from the height before counting rows.
            var rowNum = (int)Math.Ceiling((ActualHeight - top0) / rowHeight);
            // 创建水印
            for (int i = 0; i < rowNum; i++)
            {
                for (int j = 0; j < columnNum; j++)
                {
                    var tb = new TextBlock();
                    tb.Text = text;
                    Canvas.SetTop(tb, top0 + i * rowHeight);
                    Canvas.SetLeft(tb, j * columnWidth);

                    // Rotation is around each TextBlock's top-left corner, its Canvas position.
                    RotateTransform rotate = new RotateTransform(-30, 0, 0);
                    tb.RenderTransform = rotate;

                    canvas.Children.Add(tb);
                }
            }
        }
    }
}

/*
 * Sizes and places the window when it loads. It takes the full working-area height of its screen
 * and a 4:3 width plus ConstValue.LeftMenuWidth, and is centred horizontally.
 */
using NativaMothod;
using System.Windows;
using Serilog;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// GuidelineWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GuidelineWindow : Window
    {
        public GuidelineWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Rectangle rec = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle).Bounds;
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle).WorkingArea;
            Rect targetRect = new Rect(0, 0, workingArea.Width / SystemScreen.ScaleX2, workingArea.Height / SystemScreen.ScaleY2);

            this.Height = targetRect.Height;
            // Height equals targetRect.Height, so the vertical offset computed below is always
            // zero. For example, a 1040-unit working area gives Height 1040 and Width 1386.67 plus
            // LeftMenuWidth.
            this.Width = targetRect.Height * 4.0 / 3.0 + ConstValue.LeftMenuWidth;

            this.Left = rec.Left / SystemScreen.ScaleX2 + (targetRect.Width - this.Width) / 2;
            this.Top = rec.Top / SystemScreen.ScaleY2 + (targetRect.Height - this.Height) / 2;
        }
    }
}

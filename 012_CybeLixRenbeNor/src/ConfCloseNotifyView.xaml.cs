/*
 * Code-behind for a notification window that, once loaded, places itself the same way as the
 * request window: against the right edge of the foreground window's screen, then a bottom-to-top
 * animation.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConfCloseNotifyView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfCloseNotifyView : CustomWindow
    {
        public ConfCloseNotifyView()
        {
            InitializeComponent();
            Loaded += ConfCloseNotifyView_Loaded;
        }

        private void ConfCloseNotifyView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var rect = System.Windows.Forms.Screen.FromHandle(NativaMothod.User32.GetForegroundWindow()).Bounds;
            var workArea = NativaMothod.SystemScreen.WorkArea();
            this.Left = rect.Left / NativaMothod.SystemScreen.ScaleX2 + (rect.Width / NativaMothod.SystemScreen.ScaleX2 - this.Width);
            // Top is the screen top plus workArea.Y minus the window height; the animation then
            // gets workArea.Y plus and minus the height as its two vertical values.
            this.Top = rect.Top / NativaMothod.SystemScreen.ScaleY2 + (workArea.Y - this.Height);
            Animation.AnimationButtomToTop(this, this.Left,this.Top, workArea.Y + this.Height, workArea.Y - this.Height);

        }
    }
}

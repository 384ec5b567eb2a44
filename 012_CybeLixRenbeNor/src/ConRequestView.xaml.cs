/*
 * Code-behind for a notification window that, once loaded, lines itself up with the right edge of
 * the screen holding the foreground window and starts a bottom-to-top animation.
 */
using CybeLix.CustomCtlLibrary;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConRequestView.xaml 的交互逻辑
    /// </summary>
    public partial class ConRequestView : CustomWindow
    {
        public ConRequestView()
        {
            InitializeComponent();
            Loaded += ConRequestView_Loaded;
        }

        private void ConRequestView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            
            var rect = System.Windows.Forms.Screen.FromHandle(NativaMothod.User32.GetForegroundWindow()).Bounds;
            var workArea = NativaMothod.SystemScreen.WorkArea();
            // Screen left plus scaled screen width minus window width right-aligns the window;
            // e.g. left 0, width 1920, scale 1 and window width 400 give Left 1520.
            this.Left = rect.Left / NativaMothod.SystemScreen.ScaleX2 + (rect.Width / NativaMothod.SystemScreen.ScaleX2 - this.Width );
            this.Top = rect.Top / NativaMothod.SystemScreen.ScaleY2 + (workArea.Y - this.Height);
            Animation.AnimationButtomToTop(this, this.Left, this.Top, workArea.Y + this.Height, workArea.Y - this.Height);

        }
    }
}

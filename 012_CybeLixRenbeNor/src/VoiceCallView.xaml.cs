/*
 * A voice-call window that, once loaded, places itself at the top right of the shell window, or of
 * the foreground window's screen when no shell window is open, and can be dragged with the left
 * mouse button.
 */
using RenbeNor.Domain;
using NativaMothod;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// VoiceCallView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceCallView : Window
    {
        public VoiceCallView()
        {
            InitializeComponent();

            Loaded +=new RoutedEventHandler((s,e) => {

                var shellView= Application.Current.Windows.OfType<ShellView>().FirstOrDefault();

                if (shellView != null)
                {
                    // The right edges line up and the top sits 60 units below the shell's top; for
                    // example, a shell at Left 100 with Width 1200 and a window Width 300 gives
                    // Left 1000.
                    Left = shellView.Left + shellView.Width - Width;
                    Top = shellView.Top + 60;

                }
                else {

                    // The foreground window's screen bounds are in pixels, so they are divided by
                    // SystemScreen's ScaleX2 and ScaleY2 before the window is placed, with the top
                    // offset by this window's own height.
                    var rect = System.Windows.Forms.Screen.FromHandle(User32.GetForegroundWindow()).Bounds;


                    NativaMothod.SystemScreen.WorkArea();
                    this.Left=((rect.Left / NativaMothod.SystemScreen.ScaleX2) + (rect.Width / NativaMothod.SystemScreen.ScaleX2) )- this.Width;
                    this.Top = (rect.Top / NativaMothod.SystemScreen.ScaleY2) +this.Height;

                }

            });
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is called only while the left button is pressed, because WPF throws if it
            // is called without the left button held down.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}

/*
 * Window code-behind. Once the window has loaded, it places itself near the bottom-right of the
 * work area. Dragging its border moves it, and the space key is kept from toggling its toggle
 * button.
 */
using NAudio.Wave;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// VoiceMRView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceMRView : Window
    {
        public VoiceMRView()
        {
            InitializeComponent();
            Loaded += VoiceMRView_Loaded;
        }

        private void VoiceMRView_Loaded(object sender, RoutedEventArgs e)
        {
            // Positioning waits for Loaded because ActualWidth and ActualHeight stay zero until
            // layout has run.
            var workingArea = SystemParameters.WorkArea;
            this.Left = workingArea.Right - this.ActualWidth - 20; // 右边距20px
            this.Top = workingArea.Bottom - this.ActualHeight - 250; // 下边距250px
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ToggleButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space) // 按空格键时
            {
                e.Handled = true; // 阻止空格键切换按钮状态
            }
        }
    }
}

/*
 * Code-behind for the voice call window: once loaded, it places the window near the bottom-right
 * of the desktop work area, and it lets the user drag the window by a border.
 */
using System.Windows;
using System.Windows.Input;
using Rect = System.Windows.Rect;
using SystemParameters = System.Windows.SystemParameters;

namespace CybeLix.RenbeNor
{
    public partial class RebroadcastVoiceView : Window
    {
        public RebroadcastVoiceView()
        {
            InitializeComponent();
            Loaded += RebroadcastVoiceView_Loaded;
        }

        /// <summary>
        /// Runs on Loaded because ActualWidth and ActualHeight are only known after layout.
        /// </summary>
        private void RebroadcastVoiceView_Loaded(object sender, RoutedEventArgs e) {
           Rect workingRectangle = SystemParameters.WorkArea;
            Left = workingRectangle.Right - ActualWidth - 20;
            Top = workingRectangle.Bottom - this.ActualHeight - 250;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }
    }
}

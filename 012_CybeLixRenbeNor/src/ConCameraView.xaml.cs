/*
 * Code-behind for a WPF user control that, once it is laid out, writes its rendered width into the
 * shared ConstValue.Max_Con_Time_Bar value.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConCameraView.xaml 的交互逻辑
    /// </summary>
    public partial class ConCameraView : UserControl
    {
        public ConCameraView()
        {
            InitializeComponent();
            // The width is read in Loaded because ActualWidth is still zero while the constructor
            // runs.
            this.Loaded += ConCameraView_Loaded;
        }

        private void ConCameraView_Loaded(object sender, RoutedEventArgs e)
        {
            // Every load overwrites the shared value, so the control instance that loaded last
            // determines it.
            ConstValue.Max_Con_Time_Bar = this.ActualWidth;
        }
    }
}

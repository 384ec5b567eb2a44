/*
 * Hosts the camera view and, once it has loaded, stores its actual width in
 * ConstValue.Max_Time_Bar.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// cameraview.xaml 的交互逻辑
    /// </summary>
    public partial class CameraView : UserControl
    {
        public CameraView()
        {
            InitializeComponent();
            this.Loaded += CameraView_Loaded;
        }

        private void CameraView_Loaded(object sender, RoutedEventArgs e)
        {
            ConstValue.Max_Time_Bar = this.ActualWidth;
        }
    }
}

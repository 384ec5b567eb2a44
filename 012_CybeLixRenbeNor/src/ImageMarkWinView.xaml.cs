/*
 * Code-behind for an image window that shows the previous and next overlays only while the pointer
 * is near the matching edge of ImageMarkGrid. It hides both overlays when the pointer leaves the
 * grid.
 */
using System.Windows.Controls;
using System.Windows.Input;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ImageMarkWinView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageMarkWinView : CustomWindow
    {
        public ImageMarkWinView()
        {
            InitializeComponent();
        }

        private void ImageMarkGrid_MouseMove(object sender, MouseEventArgs e)
        {
            var currentPoint = Mouse.GetPosition(ImageMarkGrid);
            // Edge zones are 100 units wide. At X exactly 100 the previous overlay is hidden, and
            // a grid narrower than 200 can show both overlays at once.
            if (currentPoint.X < 100)
            {
                ImageMarkPreBorder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ImageMarkPreBorder.Visibility = System.Windows.Visibility.Hidden;
            }

            if (ImageMarkGrid.ActualWidth - currentPoint.X < 100)
            {
                ImageMarkNextBorder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ImageMarkNextBorder.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, keeps each overlay's layout space reserved while it is invisible.
        /// </summary>
        private void ImageMarkGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageMarkNextBorder.Visibility = System.Windows.Visibility.Hidden;
            ImageMarkPreBorder.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}

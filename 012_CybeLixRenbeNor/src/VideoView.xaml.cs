/*
 * Code-behind for a video view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// VideoView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoView : UserControl
    {
        public VideoView()
        {
            InitializeComponent();
        }
    }

}

/*
 * Code-behind for a WPF view whose constructor only loads its XAML layout.
 */
using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// CameraHeaderView.xaml 的交互逻辑
    /// </summary>
    public partial class CameraHeaderView
    {
        public CameraHeaderView()
        {
            InitializeComponent();
        }
    }
}

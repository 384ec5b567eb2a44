/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// BackVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class BackVideoView : UserControl
    {
        public BackVideoView()
        {
            InitializeComponent();
        }
    }
}

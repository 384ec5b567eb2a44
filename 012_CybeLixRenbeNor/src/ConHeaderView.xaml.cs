/*
 * Code-behind for a user control that only loads its XAML-defined content when constructed.
 */
using System.Windows.Controls;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConHeaderView.xaml 的交互逻辑
    /// </summary>
    public partial class ConHeaderView : UserControl
    {
        public ConHeaderView()
        {
            InitializeComponent();
        }
    }
}

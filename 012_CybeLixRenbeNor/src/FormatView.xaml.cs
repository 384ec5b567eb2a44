/*
 * Code-behind for the format view, which only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// FormatView.xaml 的交互逻辑
    /// </summary>
    public partial class FormatView : UserControl
    {
        public FormatView()
        {
            InitializeComponent();
        }
    }
}

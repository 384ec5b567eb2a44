/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in the
 * matching XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// MessageContentView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageContentView : UserControl
    {
        public MessageContentView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// GuideView.xaml 的交互逻辑
    /// </summary>
    public partial class GuideView : UserControl
    {
        public GuideView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// MarkMenuView.xaml 的交互逻辑
    /// </summary>
    public partial class MarkMenuView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MarkMenuView()
        {
            // Builds the XAML-defined menu; its data comes from MarkMenuViewModel.
            InitializeComponent();
        }
    }
}

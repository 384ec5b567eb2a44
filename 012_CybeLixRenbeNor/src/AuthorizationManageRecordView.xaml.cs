/*
 * Code-behind for the record tab's WPF user control; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AuthorizationManageRecordView.xaml 的交互逻辑
    /// </summary>
    public partial class AuthorizationManageRecordView : UserControl
    {
        public AuthorizationManageRecordView()
        {
            InitializeComponent();
        }
    }
}

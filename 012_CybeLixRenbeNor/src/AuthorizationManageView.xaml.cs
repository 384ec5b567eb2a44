/*
 * Code-behind for the authorization management user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AuthorizationManageView.xaml 的交互逻辑
    /// </summary>
    public partial class AuthorizationManageView : UserControl
    {
        public AuthorizationManageView()
        {
            InitializeComponent();
        }
    }
}

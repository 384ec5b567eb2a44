/*
 * Code-behind for the authorization dialog, a CustomWindow whose constructor only loads its XAML.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SignalAuthorizeView.xaml 的交互逻辑
    /// </summary>
    public partial class SignalAuthorizeView : CustomWindow
    {
        public SignalAuthorizeView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the account-binding window. The password box cannot be bound, so each change to
 * its text is copied by hand into the view model's LoginPassword, which the login step later
 * reads.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 绑定介入会议视图
    /// </summary>
    public partial class BindCatheterAccountView : CustomWindow
    {
        public BindCatheterAccountView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox 不能绑定，输入的密码交给视图模型
        /// </summary>
        private void LoginPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is BindCatheterAccountViewModel viewModel)
            {
                viewModel.LoginPassword = ((System.Windows.Controls.PasswordBox)sender).Password;
            }
        }
    }
}

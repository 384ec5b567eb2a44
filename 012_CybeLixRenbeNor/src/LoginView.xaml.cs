/*
 * Login window code-behind that derives from CustomWindow and only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    public partial class LoginView : CustomWindow
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a password-recovery window based on CustomWindow; its constructor only loads the
 * content defined in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// FindPassword2View.xaml 的交互逻辑
    /// </summary>
    public partial class FindPassword2View : CustomWindow
    {
        public FindPassword2View()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Window code-behind that does nothing beyond building its XAML-defined content in
 * InitializeComponent.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AuthenView.xaml 的交互逻辑
    /// </summary>
    public partial class AuthenView : CustomWindow
    {
        public AuthenView()
        {
            InitializeComponent();
        }
    }
}

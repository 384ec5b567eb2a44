/*
 * Window code-behind whose only work is loading the content defined in its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// NotifyAuthenView.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyAuthenView : CustomWindow
    {
        public NotifyAuthenView()
        {
            InitializeComponent();
        }
    }
}

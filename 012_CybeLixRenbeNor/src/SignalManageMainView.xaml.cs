/*
 * Code-behind for the signal management main user control; the constructor only loads the XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SignalManageMainView.xaml 的交互逻辑
    /// </summary>
    public partial class SignalManageMainView : UserControl
    {
        public SignalManageMainView()
        {
            InitializeComponent();
        }
    }
}

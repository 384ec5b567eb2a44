/*
 * Constructs SignalView by loading its XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SignalView.xaml 的交互逻辑
    /// </summary>
    public partial class SignalView
    {
        public SignalView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the shortcut management view, which only loads its XAML-defined controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ShortcutManageView.xaml 的交互逻辑
    /// </summary>
    public partial class ShortcutManageView : UserControl
    {
        public ShortcutManageView()
        {
            InitializeComponent();
        }
    }
}

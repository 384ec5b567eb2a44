/*
 * Code-behind for the shortcut-name window; it only loads its XAML component.
 */
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SetShortcutNameView.xaml 的交互逻辑
    /// </summary>
    public partial class SetShortcutNameView : CustomWindow
    {
        public SetShortcutNameView()
        {
            InitializeComponent();
        }
    }
}

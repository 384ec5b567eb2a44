/*
 * Code-behind for a notification window derived from CustomWindow; its constructor only loads the
 * XAML-defined layout and controls.
 */
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// NotifyWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyWindowView : CustomWindow
    {
        public NotifyWindowView()
        {
            InitializeComponent();
        }
    }
}

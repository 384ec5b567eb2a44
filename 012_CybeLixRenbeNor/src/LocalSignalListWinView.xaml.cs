/*
 * Code-behind for the local signal list window; its only work is loading the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// LocalSignalListWinView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalSignalListWinView : CustomWindow
    {
        public LocalSignalListWinView()
        {
            InitializeComponent();
        }
    }
}

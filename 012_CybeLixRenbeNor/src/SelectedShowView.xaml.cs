/*
 * Code-behind for a CustomWindow from CybeLix.CustomCtlLibrary; its constructor only loads its
 * XAML.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SelectedShowView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedShowView : CustomWindow
    {
        public SelectedShowView()
        {
            InitializeComponent();
        }
    }
}

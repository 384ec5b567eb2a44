/*
 * Code-behind for the screen-count picker window; it only loads its XAML component.
 */
using System.Windows;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SelectScreenNumView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectScreenNumView : CustomWindow
    {
        public SelectScreenNumView()
        {
            InitializeComponent();
        }
    }
}

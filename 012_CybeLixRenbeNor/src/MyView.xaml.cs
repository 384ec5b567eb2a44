/*
 * Code-behind for the MyView user control; its constructor only calls InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// MyView.xaml 的交互逻辑
    /// </summary>
    public partial class MyView : UserControl
    {
        public MyView()
        {
            InitializeComponent();
        }



    }
}

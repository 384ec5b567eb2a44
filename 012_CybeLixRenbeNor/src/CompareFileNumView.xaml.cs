/*
 * Code-behind for a user control; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// CompareFileNumView.xaml 的交互逻辑
    /// </summary>
    public partial class CompareFileNumView : UserControl
    {
        public CompareFileNumView()
        {
            InitializeComponent();
        }
    }
}

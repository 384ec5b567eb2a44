/*
 * Code-behind for the main window; the constructor only loads its XAML.
 */
using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

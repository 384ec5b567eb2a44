/*
 * Code-behind for a CustomWindow view; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// CloudControlView.xaml 的交互逻辑
    /// </summary>
    public partial class CloudControlView : CybeLix.CustomCtlLibrary.CustomWindow
    {
        public CloudControlView()
        {
            InitializeComponent();
        }
    }
}

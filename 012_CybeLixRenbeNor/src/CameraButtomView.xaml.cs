/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// CameraButtomView.xaml 的交互逻辑
    /// </summary>
    public partial class  CameraButtomView : UserControl
    {
        public CameraButtomView()
        {
            InitializeComponent();
        } 
    }
}

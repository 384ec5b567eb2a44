/*
 * Code-behind for a custom window whose only logic is loading its XAML-defined content when
 * constructed.
 */
using System.Windows.Controls;

using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// NewEtouchView.xaml 的交互逻辑
    /// </summary>
    public partial class NewEtouchView : CustomWindow
    {
        public NewEtouchView()
        {
            InitializeComponent();
        }
    }
}

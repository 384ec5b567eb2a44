/*
 * Code-behind for the rebroadcast mode editing window, a CustomWindow from the custom control
 * library; it only loads its XAML.
 */
using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// EditRebroadcastModeView.xaml 的交互逻辑
    /// </summary>
    public partial class EditRebroadcastModeView : CustomWindow
    {
        public EditRebroadcastModeView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the add-signal dialog window; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor;

/// <summary>
/// AddLocalSignalWinView.xaml 的交互逻辑
/// </summary>
public partial class AddLocalSignalWinView: CustomWindow
{
    public AddLocalSignalWinView()
    {
        this.InitializeComponent();
    }
}

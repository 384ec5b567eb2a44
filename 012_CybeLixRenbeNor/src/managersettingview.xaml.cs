/*
 * Code-behind for the manager settings view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;

public partial class ManagerSettingView : UserControl
{
    public ManagerSettingView()
    {
        InitializeComponent();
    }
}

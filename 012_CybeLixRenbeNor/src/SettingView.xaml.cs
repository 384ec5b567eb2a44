/*
 * Code-behind for the settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace  CybeLix.RenbeNor;

public partial class SettingView : UserControl
{
    public SettingView()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for the rebroadcast mode view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;

public partial class RebroadcastModeView : UserControl
{
    public RebroadcastModeView()
    {
        InitializeComponent();
    }
}

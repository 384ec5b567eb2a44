using System.Windows.Controls;

namespace CybeLix.RenbeNor;

/// <summary>
/// Interaction logic for TimeBar2View.xaml
/// </summary>
public partial class TimeBar2View : UserControl
{
    public TimeBar2View()
    {
        // Loads the XAML; Caliburn.Micro binds each named button to its view-model action.
        InitializeComponent();
    }
}

/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;

public partial class CenterView : UserControl
{
    public CenterView()
    {
        this.InitializeComponent();
    }
}

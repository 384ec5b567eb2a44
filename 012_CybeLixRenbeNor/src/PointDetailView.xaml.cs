/*
 * Code-behind for a CustomWindow dialog whose constructor only loads its XAML layout.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor;
/// <summary>
/// PointDetailView.xaml 的交互逻辑
/// </summary>
public partial class PointDetailView : CustomWindow
{
    public PointDetailView()
    {
        InitializeComponent();
    }
}

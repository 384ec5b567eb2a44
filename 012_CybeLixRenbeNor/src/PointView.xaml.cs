/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;
/// <summary>
/// PointView.xaml 的交互逻辑
/// </summary>
public partial class PointView : UserControl
{
    public PointView()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for a user control that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;
/// <summary>
/// PersonCenterView.xaml 的交互逻辑
/// </summary>
public partial class PersonCenterView : UserControl
{
    public PersonCenterView()
    {
        InitializeComponent();
    }
}

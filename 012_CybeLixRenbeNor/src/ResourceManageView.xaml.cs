/*
 * Code-behind for the resource management view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace  CybeLix.RenbeNor;

public partial class ResourceManageView : UserControl
{
    public ResourceManageView()
    {
        InitializeComponent();
    }
}

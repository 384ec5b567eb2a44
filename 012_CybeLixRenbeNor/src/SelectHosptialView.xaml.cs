/*
 * Code-behind for the hospital selection window, a CustomWindow that only loads its XAML.
 */
using System.Windows.Media.Animation;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor;

public partial class SelectHosptialView:CustomWindow
{
    public SelectHosptialView()
    {
        this.InitializeComponent();
    }
}

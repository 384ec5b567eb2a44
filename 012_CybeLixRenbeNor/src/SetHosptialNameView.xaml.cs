/*
 * Code-behind for the custom hospital name window; it only loads its XAML.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor;

public partial class SetHosptialNameView:CustomWindow
{
    public SetHosptialNameView()
    {
        this.InitializeComponent();
    }
}

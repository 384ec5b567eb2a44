/*
 * Code-behind for the registration view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;

public partial class RegisterView : UserControl
{
  
    public RegisterView()
    {
        InitializeComponent();
    }
}

/*
 * Code-behind for the password-recovery view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor;

public partial class FindPasswordView : UserControl
{
  
    public FindPasswordView()
    {
        InitializeComponent();
    }
}

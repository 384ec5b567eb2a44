/*
 * Code-behind for the contact user control; it only loads the XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    public partial class ContactView : UserControl
    {
        public ContactView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the date-range window; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SelectRangeDateView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectRangeDateView : CustomCtlLibrary.CustomWindow
    {
        public SelectRangeDateView()
        {
            InitializeComponent();
        }

    }
}

/*
 * Code-behind for a custom window that only loads its XAML layout.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// OpenConsulationDetailView.xaml 的交互逻辑
    /// </summary>
	public partial class OpenConsulationDetailView : CustomWindow
	{
        public OpenConsulationDetailView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only initializes the XAML-defined audio management view.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
	public partial class AudioManageView : UserControl
	{
		public AudioManageView()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind that only loads the XAML-defined audio management view.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
	public partial class AudioManageRecordView : UserControl
	{
		public AudioManageRecordView()
		{
			InitializeComponent();
		}
	}
}

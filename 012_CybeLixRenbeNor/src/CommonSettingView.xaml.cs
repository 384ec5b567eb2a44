/*
 * Code-behind for the common settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
	/// <summary>
	/// CommonSettingView.xaml 的交互逻辑
	/// </summary>
	public partial class CommonSettingView : UserControl
	{
		public CommonSettingView()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the about view that loads its XAML and handles two hyperlink clicks.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
	/// <summary>
	/// AboutObvoDexView.xaml 的交互逻辑
	/// </summary>
	public partial class AboutObvoDexView : UserControl
	{
		public AboutObvoDexView()
		{
			InitializeComponent();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// UseShellExecute makes the shell open the address in the default browser instead of
			// starting it as a program.
			Process.Start(new ProcessStartInfo(@"http://www.product-site.example") { UseShellExecute = true });
		}

		private void Hyperlink2_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo(@"http://www.partner-site.example") { UseShellExecute = true });
		}
	}
}

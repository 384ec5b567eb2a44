/*
 * Declares an attached string property named Text, defaulting to null, that XAML can set or bind
 * on any element through the GetText and SetText pair.
 */
using System.Windows;

namespace PrireVia.Client
{
    public class MainAttouchProperty
    {
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.RegisterAttached("Text", typeof(string), typeof(MainAttouchProperty), new PropertyMetadata(null));

		public static string GetText(DependencyObject obj)
		{
			return (string)obj.GetValue(TextProperty);
		}

		public static void SetText(DependencyObject obj, string value)
		{
			obj.SetValue(TextProperty, value);
		}
	}
}

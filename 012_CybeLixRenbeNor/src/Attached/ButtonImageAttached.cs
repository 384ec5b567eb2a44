/*
 * Declares an attached Uri property that any DependencyObject can carry, read and written through
 * the static GetUrl and SetUrl pair; the default metadata leaves it null and adds no change
 * callback.
 */
using System;
using System.Windows;

namespace CybeLix.RenbeNor.Attached
{
    public class ButtonImageAttached
    {
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.RegisterAttached(
            "Url",
            typeof(Uri),
            typeof(ButtonImageAttached),
            new PropertyMetadata());
        public static Uri GetUrl(DependencyObject obj)
        {
            return (Uri)obj.GetValue(UrlProperty);
        }

        public static void SetUrl(DependencyObject obj, Uri value)
        {
            obj.SetValue(UrlProperty, value);
        }
    }
}

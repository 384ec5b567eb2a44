/*
 * Shows an element only while a bound count is positive, so a count of 0 or less, a null or a
 * value that is not a boxed int collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class CompareFileNumCtrlVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A long or other numeric type fails this int check and falls through, e.g. 5L gives
            // Collapsed.
            if (value is int)
            {
                var num = (int)value;
                if (num > 0)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}

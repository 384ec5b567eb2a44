/*
 * Shows an element only when none of three bound counts is positive; the first of the three that
 * is an int above 0 collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class ItemsToVisiblilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // At least three values must be bound, since indices 0 to 2 are read directly. Values
            // that are not boxed ints, such as null or an unset value, count as empty: e.g. (0,
            // null, 0) gives Visible, while (0, 4, 0) stops at the second check with Collapsed.
            object value = values[0];
            if (value is int)
            {
                var num = (int)value;
                if (num > 0)
                {
                    return Visibility.Collapsed;
                }
            }
            value = values[1];
            if (value is int)
            {
                var num = (int)value;
                if (num > 0)
                {
                    return Visibility.Collapsed;
                }
            }
            value = values[2];
            if (value is int)
            {
                var num = (int)value;
                if (num > 0)
                {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

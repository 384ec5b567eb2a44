/*
 * Shows a tool button when the bound VideoType is contained in a bit mask given as the converter
 * parameter; any other value type collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class ToolButtonTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is VideoType)
            {
                var type = (VideoType) value;
                // The parameter must be an integer string. It is parsed as a VideoType mask, and
                // HasFlag holds when every bit of the value is in that mask, e.g. mask "3" shows
                // values 1, 2 and 3 but not 4.
                var ctype= (VideoType)int.Parse(parameter.ToString());
                if (ctype.HasFlag(type))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }

}

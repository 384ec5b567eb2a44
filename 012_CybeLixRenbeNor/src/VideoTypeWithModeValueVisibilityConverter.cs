/*
 * Shows a control when the bound VideoType is in the integer-string mask passed as parameter and
 * the HeaderModeType is RealTime. Null or empty values, or values of other types, give Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class VideoTypeWithModeValueVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null || values.Length == 0)
            {
                return Visibility.Collapsed;
            }
           
            VideoType type ;
            HeaderModeType modeType;
            var p = values[0];
            if (p is VideoType)
            {
                type = (VideoType)p;
                // values[1] is read only after values[0] proves to be a VideoType, so at least two
                // values must be bound in that case.
                p = values[1];
                if (p is HeaderModeType)
                {
                    modeType = (HeaderModeType)p;

                    // The parameter must parse as an int; e.g. "1" shows only types whose value is
                    // 0 or 1, and only in RealTime mode.
                    var ctype = (VideoType)int.Parse(parameter.ToString());
                    if (ctype.HasFlag(type) && modeType == HeaderModeType.RealTime)
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                }
                    
            }
            
            return Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

/*
 * Decides visibility from the bound VideoType and a "1" or "2" string parameter, defaulting to
 * Visible: null, Real, and any unmatched type or parameter all show the element.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class VideoTypeValueVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value==null)
            {
                return Visibility.Visible;
            }
            if (value is VideoType)
            {
                var type = (VideoType)value;
                // Real shows for any parameter and is checked first, so its parameter is never
                // read. BackPlay shows with "1" and hides with "2", and Compare hides with either.
                // A null parameter with BackPlay or Compare throws on Equals, and an int 1 does
                // not equal the string "1", so it falls through to Visible.
                if (type==VideoType.Real)
                {
                    return Visibility.Visible;
                }
                else if(type == VideoType.BackPlay && parameter.Equals("1"))
                {
                    return Visibility.Visible;
                }
                else if(type == VideoType.BackPlay && parameter.Equals("2"))
                {
                    return Visibility.Collapsed;
                }
                else if(type == VideoType.Compare && parameter.Equals("1"))
                {
                    return Visibility.Collapsed;
                }
                else if(type == VideoType.Compare && parameter.Equals("2"))
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }

  
}

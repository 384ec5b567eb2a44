/*
 * Maps an integer authentication state to the status icon a WPF binding shows: 0 and any unknown
 * number give the failed image, 1 the authenticated image and 2 the in-progress image, each loaded
 * from a path held in ConstValue.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CybeLix.RenbeNor
{
    public class AuthenBooleanConvertImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int, because any other type makes this unboxing cast
            // throw.
            switch ((int)value)
            {
                case 0:
                    return new BitmapImage(new Uri(ConstValue.Authenfailed, UriKind.RelativeOrAbsolute));
                case 1:
                    return new BitmapImage(new Uri(ConstValue.Authed, UriKind.RelativeOrAbsolute));
                case 2:
                    return new BitmapImage(new Uri(ConstValue.Authening, UriKind.RelativeOrAbsolute));
                default:
                    return new BitmapImage(new Uri(ConstValue.Authenfailed, UriKind.RelativeOrAbsolute));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

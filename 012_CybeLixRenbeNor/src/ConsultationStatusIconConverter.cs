/*
 * Picks the brush for a consultation status indicator by parsing the value's text as a
 * ConsultationStatus name or number. Only Connected gets the first colour; every other status,
 * text that does not parse, and a null value (whose ToString throws into the catch) get the second
 * colour.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CybeLix.RenbeNor
{
    public class ConsultationStatusIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Object enumValue = ConsultationStatus.Connecting;
                // Whatever the out value holds after a failed parse, it is not Connected, so the
                // check below falls to the default colour.
                Enum.TryParse(typeof(ConsultationStatus), value.ToString(), out enumValue);
                if (enumValue is ConsultationStatus && (ConsultationStatus)enumValue==ConsultationStatus.Connected)
                {
                    return new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#3AEC8E"));
                }
                return new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#B6B8C3"));
            }
            catch
            {
                return new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#B6B8C3"));
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

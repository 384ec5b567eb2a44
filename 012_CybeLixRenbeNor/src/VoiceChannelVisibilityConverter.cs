/*
 * Shows a voice-channel control when the bound VideoType is in the parameter mask and the ModeType
 * is QualityControl; null or empty values, or values of other types, give Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class VoiceChannelVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null || values.Length == 0)
            {
                return Visibility.Collapsed;
            }
           
            VideoType type ;
            ModeType modeType;
            var p = values[0];
            if (p is VideoType)
            {
                type = (VideoType)p;
                p = values[1];
                if (p is ModeType)
                {
                    modeType = (ModeType)p;

                    // The parameter is parsed only after both values match their types, and a
                    // non-numeric parameter then throws. HasFlag needs every bit of the type in
                    // the mask, e.g. mask "3" accepts a type of value 2 but not 4.
                    var ctype = (VideoType)int.Parse(parameter.ToString());
                    if (ctype .HasFlag(type) && modeType == ModeType.QualityControl)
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

/*
 * Shows a control only when three bound values agree: the VideoType is in the parameter mask, the
 * bool flag is true and the ModeType is QualityControl. Null or empty values, or a value of the
 * wrong type, give Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class VideoTypeWithIsCameraVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null || values.Length == 0)
            {
                return Visibility.Collapsed;
            }
           
            VideoType type ;
            bool isCammer;
            ModeType modeType;
            // Values are read in order, and each index is touched only after the one before it
            // matched its type, so three values are needed once the first two match. The parameter
            // is parsed only at that point.
            var p = values[0];
            if (p is VideoType)
            {
                type = (VideoType)p;
                p = values[1];
                if (p is bool)
                {
                    isCammer = (bool)p;
                    p = values[2];
                    if (p is ModeType)
                    {
                        modeType = (ModeType)p;

                        var ctype = (VideoType)int.Parse(parameter.ToString());
                        // & binds tighter than &&, so this reads (mask has the type and the flag
                        // is true) and the mode is QualityControl; e.g. mask "6" with a type of
                        // value 2, true and QualityControl shows, while false collapses.
                        if (ctype .HasFlag(type)&isCammer && modeType == ModeType.QualityControl)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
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

/*
 * Decides whether a device mark badge is shown from two bound values: a bool saying the mark
 * applies, and the DeviceMarkModel itself.
 */
using RenbeNor.Domain;
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class DeviceMarkVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than two values there is nothing to test, so the badge stays hidden.
            if (values.Length < 2)
            {
                return Visibility.Collapsed;
            }
            // A null or unset first value, or a second value of another type, throws on these
            // casts and is caught, which hides the badge. A null second value passes its cast and
            // is handled by the null check.
            try
            {
                var isContains = (bool)values[0];
                var deviceMark = (DeviceMarkModel)values[1];
                if (deviceMark !=null && isContains && deviceMark.Visible)
                {
                    // The mark is shown only strictly inside its window: a mark with no StartTime,
                    // one starting at or after now, or one whose EndTime is at or before now stays
                    // collapsed.
                    if (deviceMark.StartTime.HasValue && deviceMark.StartTime < DateTime.Now)
                    {
                        if (DateTime.Now < deviceMark.EndTime)
                        {
                            return Visibility.Visible;
                        }
                    }
                }

                return Visibility.Collapsed;
            }
            catch
            {
                return Visibility.Collapsed;
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

   
}

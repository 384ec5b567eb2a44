/*
 * Converts two bound values into a part-of-whole percentage. Both values are turned into strings
 * and parsed as double through Value<T>, so an unparsable value counts as 0. For example, 25 and
 * 200 give 12.5; a divisor within 0.000001 of zero gives 100; a wrong count or a null input gives
 * 0.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrireVia.Client
{
    public class Number2PercentageConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
                return 0.0;
            var arg1 = values[0];
            var arg2 = values[1];

            if (arg1 == null || arg2 == null)
                return 0.0;
            string str1 = values[0].ToString();
            string str2 = values[1].ToString();

            Double result1 = str1.Value<Double>();
            Double result2 = str2.Value<Double>();

            if (Math.Abs(result2) < 0.000001)
            {
                return 100D;
            }
            return result1 / result2 * 100;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

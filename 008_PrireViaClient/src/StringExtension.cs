/*
 * Parses strings into a requested type through the TypeDescriptor converter for that type, turning
 * any conversion failure into a default result: the generic form returns default(T), such as 0 for
 * double, and the Type form returns null.
 */
using System.ComponentModel;

namespace PrireVia.Client
{
    public static class StringExtension
    {
        public static T Value<T>(this string input)
        {
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(input);
            }
            catch
            {
                return default;
            }
        }

        public static object Value(this string input, Type type)
        {
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromString(input);
            }
            catch
            {
                return default;
            }
        }
    }
}

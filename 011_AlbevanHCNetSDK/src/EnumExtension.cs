/*
 * Enum helpers that list every value of an enum type and read a value's Description attribute,
 * falling back to its name.
 */
using System.ComponentModel;

using System.Reflection;

namespace Albevan.HCNetSDK;

internal static class EnumExtension
{
    public static T[] ToArray<T>() where T : Enum
    {
        return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
    }

    public static string GetEnumDescription(this Enum enumSubitem, bool isGetFallbackValue = true)
    {
        try
        {
            var type = enumSubitem.GetType();
            var name = enumSubitem.ToString();
            var value = isGetFallbackValue ? name : string.Empty;

            // Undefined values have no field: (HikError)99999 returns "99999" when fallback is on,
            // or an empty string when it is off.
            if (!Enum.IsDefined(type, enumSubitem)) return value;

            var field = type.GetField(name);
            if (field == null) return value;

            var objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs is { Length: > 0 })
            {
                value = ((DescriptionAttribute)objs[0]).Description;
            }
            return value;
        }
        catch (Exception ex)
        {
            // The exception is written to the console and then rethrown unchanged.
            Console.WriteLine(ex);
            throw;
        }
    }

}

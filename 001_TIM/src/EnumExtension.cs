/*
 * Turns enum values into the text of their DescriptionAttribute by finding the field whose name
 * matches the value, falling back to that name; the int overload first converts the number to enum
 * T.
 */
using System;

namespace TIM
{
    public static class EnumExtension
    {
        /// <summary>
        /// 获取当前枚举值的描述信息
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // An alias such as CallType.Audio shares value 1 with AudioCall, so ToString may yield
            // either name, and an alias field has no Description; a value with no named field
            // yields digits, GetField returns null and the lookup throws.
            var enumStr = enumValue.ToString(); //获取枚举常数名称。
            var fieldinfo = enumValue.GetType().GetField(enumStr);//获取枚举字段。
            object[] attribs = fieldinfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);//获取描述属性。
            if (attribs.Length == 0)
            {
                return enumStr;//当描述属性没有时，直接返回名称。
            }
            else
            {
                return ((System.ComponentModel.DescriptionAttribute)attribs[0]).Description;//返回当前描述
            }
        }

        /// <summary>
        /// 获取当前枚举值的描述信息
        /// </summary>
        public static string GetEnumDescription<T>(this T enumValue)
        {
            var enumStr = enumValue.ToString(); //获取枚举常数名称。
            var fieldinfo = enumValue.GetType().GetField(enumStr);//获取枚举字段。
            object[] attribs = fieldinfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);//获取描述属性。
            if (attribs.Length == 0)
            {
                return enumStr;//当描述属性没有时，直接返回名称。
            }
            else
            {
                return ((System.ComponentModel.DescriptionAttribute)attribs[0]).Description;//返回当前描述
            }
        }


        /// <summary>
        /// 获取Value枚举描述
        /// </summary>
        public static string GetEnumDescription<T>(this int value)
        {
            try
            {
                Type enumType = typeof(T);
                if (!enumType.IsEnum)
                {
                    return "T must be an enumerated type";
                }

                // Enum.ToObject accepts any number, e.g. 99 for CallType; the lookup that follows
                // then throws and the catch returns an empty string.
                T type = (T)Enum.ToObject(enumType, value);

                return type.GetEnumDescription();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Infrastructure
{
    /// <summary>
    /// 枚举与其Description的转换
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// 获取枚举值的描述，没有描述时返回名称
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var name = value.ToString();
            return value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }

        /// <summary>
        /// 根据描述获取枚举值，找不到时按名称解析，否则返回默认值
        /// </summary>
        public static T GetEnumByDescription<T>(this string description) where T : struct, Enum
        {
            var field = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description == description);
            if (field != null) return (T)field.GetValue(null);
            return Enum.TryParse(description, out T value) ? value : default;
        }
    }
}

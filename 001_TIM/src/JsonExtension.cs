/*
 * Thin Json.NET wrappers that turn objects into JSON text and back with the default serializer
 * settings.
 */
namespace TIM
{
    using Newtonsoft.Json;
    using System;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// Json格式数据转换
    /// </summary>
    public static class JsonExtension
    {
        /// <summary>
        /// 对象类型转换成字符串
        /// </summary>
        public static string ToJsonString<T>(this T t)
        {
            // Both ToJsonString overloads give the same output; a statically typed argument binds
            // to this generic one.
            return JsonConvert.SerializeObject(t);
        }

        /// <summary>
        /// Object转换为string
        /// </summary>
        public static string ToJsonString(this object t)
        {
            return JsonConvert.SerializeObject(t);
        }
        /// <summary>
        /// String 转换成Object
        /// </summary>
        public static T StringToObject<T>(this string value)
        {
            // A null string makes Json.NET throw, while the JSON text null returns default(T).
            return JsonConvert.DeserializeObject<T>(value);
        }

    }
}

using Newtonsoft.Json;

namespace Infrastructure
{
    /// <summary>
    /// Json格式数据转换
    /// </summary>
    public static class JsonExtension
    {
        /// <summary>
        /// Object转换为Json字符串
        /// </summary>
        public static string ToJsonString(this object obj) => JsonConvert.SerializeObject(obj);

        /// <summary>
        /// Json字符串转换为实体，非T的Json时返回null
        /// </summary>
        public static T ToEntityData<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}

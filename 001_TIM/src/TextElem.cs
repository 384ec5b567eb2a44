using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 文本消息
    /// </summary>
    public class TextElem : Elem
    {
        /// <summary>
        /// Null when text_elem_content is absent.
        /// </summary>
        [JsonProperty("text_elem_content")]
        public string Text_Elem_Content { get; set; }
    }
}

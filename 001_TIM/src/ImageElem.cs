using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 图片消息
    /// </summary>
    public class ImageElem : Elem
    {
        /// <summary>
        /// Local path and URL are separate keys; either may stay null.
        /// </summary>
        [JsonProperty("image_elem_orig_path")]
        public string Image_Elem_Orig_Path { get; set; }

        [JsonProperty("image_elem_orig_url")]
        public string Image_Elem_Orig_Url { get; set; }
    }
}

using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 视频消息
    /// </summary>
    public class VideoElem : Elem
    {
        /// <summary>
        /// Path, id and URL are separate keys; any of them may stay null.
        /// </summary>
        [JsonProperty("video_elem_video_path")]
        public string Video_Elem_Video_Path { get; set; }

        [JsonProperty("video_elem_video_id")]
        public string Video_Elem_Video_Id { get; set; }

        /// <summary>
        /// An absent int reads as 0, the same as an explicit 0.
        /// </summary>
        [JsonProperty("video_elem_business_id")]
        public int Video_Elem_Business_Id { get; set; }

        [JsonProperty("video_elem_video_download_flag")]
        public int Video_Elem_Video_Download_Flag { get; set; }

        [JsonProperty("video_elem_video_url")]
        public string Video_Elem_Video_Url { get; set; }
    }
}

using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 声音消息
    /// </summary>
    public class SoundElem : Elem
    {
        /// <summary>
        /// Path, file id and URL are separate keys; any of them may stay null.
        /// </summary>
        [JsonProperty("sound_elem_file_path")]
        public string Sound_Elem_File_Path { get; set; }

        [JsonProperty("sound_elem_file_id")]
        public string Sound_Elem_File_Id { get; set; }

        /// <summary>
        /// An absent int reads as 0, the same as an explicit 0.
        /// </summary>
        [JsonProperty("sound_elem_business_id")]
        public int Sound_Elem_Business_Id { get; set; }

        [JsonProperty("sound_elem_download_flag")]
        public int Sound_Elem_Download_Flag { get; set; }

        [JsonProperty("sound_elem_url")]
        public string Sound_Elem_Url { get; set; }
    }
}

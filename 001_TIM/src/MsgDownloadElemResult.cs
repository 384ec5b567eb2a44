using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 下载进度
    /// </summary>
    public class MsgDownloadElemResult
    {
        /// <summary>
        /// Progress is current/total, e.g. 512/2048 = 25%; check total for 0 before dividing.
        /// </summary>
        [JsonProperty("msg_download_elem_result_current_size")]
        public long Msg_Download_Elem_Result_Current_Size { get; set; }

        [JsonProperty("msg_download_elem_result_total_size")]
        public long Msg_Download_Elem_Result_Total_Size { get; set; }
    }
}

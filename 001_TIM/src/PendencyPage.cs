using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 一次拉取的请求结构
    /// </summary>
    public class PendencyPage
    {
        /// <summary>
        /// 一次请求中得到的最新时间戳
        /// </summary>
        [JsonProperty("pendency_page_start_time")]
        public long Pendency_Page_Start_Time { get; set; }

        /// <summary>
        /// 一次请求中得到的未读请求数
        /// </summary>
        [JsonProperty("pendency_page_unread_num")]
        public int Pendency_Page_Unread_Num { get; set; }

        /// <summary>
        /// 当前分页的最新序列
        /// </summary>
        [JsonProperty("pendency_page_current_seq")]
        public int Pendency_Page_Current_Seq { get; set; }

        /// <summary>
        /// 一次请求中得到的请求列表
        /// </summary>
        [JsonProperty("pendency_page_pendency_info_array")]
        public List<FriendAddPendencyInfo> Pendency_Page_Pendency_Info_Array { get; set; }
    }
}

/*
 * Holds one conversation as read from JSON, with each property bound to a snake_case key. The two
 * bool flags say whether the last-message and draft properties carry content.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 会话信息
    /// </summary>
    public class ConvInfo
    {
        [JsonProperty("conv_id")]
        public string Conv_Id { get; set; }

        [JsonProperty("conv_type")]
        public TIMConvType Conv_Type { get; set; }

        [JsonProperty("conv_owner")]
        public string Conv_Owner { get; set; }

        [JsonProperty("conv_unread_num")]
        public int Conv_Unread_Num { get; set; }

        /// <summary>
        /// Stored as a long, so it can hold values beyond the 32-bit range.
        /// </summary>
        [JsonProperty("conv_active_time")]
        public long Conv_Active_Time { get; set; }

        [JsonProperty("conv_is_has_lastmsg")]
        public bool Conv_Is_Has_LastMsg { get; set; }

        [JsonProperty("conv_last_msg")]
        public Message Conv_Last_Msg { get; set; }

        [JsonProperty("conv_is_has_draft")]
        public bool Conv_Is_Has_Draft { get; set; }

        [JsonProperty("conv_draft")]
        public string Conv_Draft { get; set; }
    }
}

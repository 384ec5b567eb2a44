using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 获取历史消息参数
    /// </summary>
    public class MsgGetMsgListParam
    {
        /// <summary>
        /// Every field is serialized even when unset: count as 0 and both flags as false.
        /// </summary>
        [JsonProperty("msg_getmsglist_param_count")]
        public int Msg_Getmsglist_Param_Count { get; set; }

        [JsonProperty("msg_getmsglist_param_is_remble")]
        public bool Msg_Getmsglist_Param_Is_Remble { get; set; }

        [JsonProperty("msg_getmsglist_param_is_forward")]
        public bool Msg_Getmsglist_Param_Is_Forward { get; set; }
    }
}

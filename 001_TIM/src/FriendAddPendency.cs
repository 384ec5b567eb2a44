using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 好友请求信息
    /// </summary>
    public class FriendAddPendency
    {
        /// <summary>
        /// 请求方的 userID
        /// </summary>
        [JsonProperty("friend_add_pendency_identifier")]
        public string Friend_Add_Pendency_Identifier { get; set; }
        /// <summary>
        /// 请求方的昵称
        /// </summary>
        [JsonProperty("friend_add_pendency_nick_name")]
        public string Friend_Add_Pendency_Nick_Name { get; set; }
        /// <summary>
        /// 请求方添加来源
        /// </summary>
        [JsonProperty("friend_add_pendency_add_source")]
        public string Friend_Add_Pendency_Add_Source { get; set; }
        /// <summary>
        /// 验证消息
        /// </summary>
        [JsonProperty("friend_add_pendency_add_wording")]
        public string Friend_Add_Pendency_Add_Wording { get; set; }
    }
}

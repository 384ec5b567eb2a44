using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 好友请求详情
    /// </summary>
    public class FriendAddPendencyInfo
    {
        /// <summary>
        /// 请求消息类型，TIMFriendPendencyTypeComeIn：收到的请求；TIMFriendPendencyTypeSendOut：发出去的请求
        /// </summary>
        [JsonProperty("friend_add_pendency_info_type")]
        public TIMFriendPendencyType InfoType { get; set; }

        /// <summary>
        /// 请求方的 userID
        /// </summary>
        [JsonProperty("friend_add_pendency_info_idenitifer")]
        public string InfoIdenitifer { get; set; }

        /// <summary>
        /// 请求方的昵称
        /// </summary>
        [JsonProperty("friend_add_pendency_info_nick_name")]
        public string InfoNickName { get; set; }

        /// <summary>
        /// 请求添加的 Unix 时间戳(秒级别)
        /// </summary>
        [JsonProperty("friend_add_pendency_info_add_time")]
        public long InfoAddTime { get; set; }

        /// <summary>
        /// 请求方加好友来源
        /// </summary>
        [JsonProperty("friend_add_pendency_info_add_source")]
        public string InfoAddSource { get; set; }

        /// <summary>
        /// 验证信息
        /// </summary>
        [JsonProperty("friend_add_pendency_info_add_wording")]
        public string InfoAddWording { get; set; }
    }
}

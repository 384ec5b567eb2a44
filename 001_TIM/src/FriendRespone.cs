/*
 * Answers a pending friend request by naming the request's identifier, the action taken and an
 * optional remark, all under friend_respone_* keys.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 响应好友请求
    /// </summary>
    public class FriendRespone
    {
        /// <summary>
        /// 被响应的好友请求 identifier
        /// </summary>
        [JsonProperty("friend_respone_identifier")]
        public string Friend_Respone_Identifier { get; set; }

        /// <summary>
        /// 响应动作
        /// </summary>
        [JsonProperty("friend_respone_action")]
        public TIMFriendResponseAction Friend_Respone_Action { get; set; }

        /// <summary>
        /// 备注，如果同意接受好友，可以将备注信息一起带上。如果响应类型是拒绝好友，该字段填写，则在拒绝消息中携带
        /// </summary>
        [JsonProperty("friend_respone_remark")]
        public string Friend_Respone_Remark { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        [JsonProperty("friend_respone_group_name")]
        public string Friend_Respone_Group_Name { get; set; }

        /// <summary>
        /// Sets only identifier, action and remark; Friend_Respone_Group_Name stays null unless
        /// assigned afterwards.
        /// </summary>
        public FriendRespone(string identifier, TIMFriendResponseAction responeAction, string remark)
        {
            this.Friend_Respone_Identifier = identifier;
            this.Friend_Respone_Action = responeAction;
            this.Friend_Respone_Remark = remark;
        }
    }

}

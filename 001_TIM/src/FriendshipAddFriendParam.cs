/*
 * Builds the request to add a friend, serialized under friendship_add_friend_param_* keys.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 添加好友请求参数
    /// </summary>
    public class FriendshipAddFriendParam
    {
        /// <summary>
        /// 好友 userID
        /// </summary>
        [JsonProperty("friendship_add_friend_param_identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// 有些场景下，互相添加好友无需对方确认，需要设置为双向，比如同一个公司员工相互之间无需验证，企业培训场景中讲师和学生之间无需验证
        /// </summary>
        [JsonProperty("friendship_add_friend_param_friend_type")]
        public TIMFriendType FriendType { get; set; }

        /// <summary>
        /// 好友备注
        /// </summary>
        [JsonProperty("friendship_add_friend_param_remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        [JsonProperty("friendship_add_friend_param_group_name")]
        public string GroupName { get; set; }

        /// <summary>
        /// 加好友来源
        /// </summary>
        [JsonProperty("friendship_add_friend_param_add_source")]
        public string AddSource { get; set; }

        /// <summary>
        /// 验证信息
        /// </summary>
        [JsonProperty("friendship_add_friend_param_add_wording")]
        public string AddWording { get; set; }

        /// <summary>
        /// The caller supplies identifier, remark and wording. The type is fixed to FriendTypeBoth
        /// (two-way, per the property's note) and the source to the literal "Windows". GroupName is
        /// left null. To send a one-way request or use another source, change those properties
        /// after construction.
        /// </summary>
        public FriendshipAddFriendParam(string identifier, string remark, string addWording)
        {
            this.Identifier = identifier;
            this.Remark = remark;
            this.AddWording = addWording;
            this.FriendType = TIMFriendType.FriendTypeBoth;
            this.AddSource = "Windows";
        }
    }
}

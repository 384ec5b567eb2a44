/*
 * Pairs a friend's identifier with the FriendProfileItem holding the fields to change for that
 * friend.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 更新好友资料
    /// </summary>
    public class ProfileInfoItem
    {
        [JsonProperty("friend_profile_update_identifier")]
        public string Friend_Profile_Update_Identifier { get; set; }

        [JsonProperty("friend_profile_update_item")]
        public FriendProfileItem Friend_Profile_Update_Item { get; set; }
    }
}

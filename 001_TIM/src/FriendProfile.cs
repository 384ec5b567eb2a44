using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 好友资料
    /// </summary>
    public class FriendProfile
    {
        /// <summary>
        /// 好友来源信息
        /// </summary>
        [JsonProperty("friend_profile_add_source")]
        public string Friend_Profile_Add_Source { get; set; }

        /// <summary>
        /// 加好友时间
        /// </summary>
        [JsonProperty("friend_profile_add_time")]
        public int Friend_Profile_Add_Time { get; set; }

        /// <summary>
        /// 加好友验证信息
        /// </summary>
        [JsonProperty("friend_profile_add_wording")]
        public string Friend_Profile_Add_Wording { get; set; }

        /// <summary>
        /// 好友组列表
        /// </summary>
        [JsonProperty("friend_profile_group_name_array")]
        public string[] Friend_Profile_Group_Name_Array { get; set; }

        /// <summary>
        /// 好友标识
        /// </summary>
        [JsonProperty("friend_profile_identifier")]
        public string Friend_Profile_Identifier { get; set; }

        /// <summary>
        /// 好友备注
        /// </summary>
        [JsonProperty("friend_profile_remark")]
        public string Friend_Profile_Remark { get; set; }

        /// <summary>
        /// 好友资料
        /// </summary>
        [JsonProperty("friend_profile_user_profile")]
        public UserProfile Friend_Profile_User_Profile { get; set; }

        /// <summary>
        /// 自定义数据
        /// </summary>
        [JsonProperty("friend_profile_custom_string_array")]
        public List<FriendProfileCustemStringInfo> Friend_Profile_Custom_String_Array { get; set; }
    }
}

/*
 * Describes a user's profile as exchanged in JSON under user_profile_* keys, and is nested in
 * FriendProfile. Add permission and gender bind to enum types. Birthday, level and role are plain
 * ints, and the custom fields form a list of key/value entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// Newtonsoft.Json builds this through the implicit parameterless constructor. Properties whose
    /// keys are missing keep their defaults: null for the strings and the list, zero for the ints
    /// and enums.
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// 加好友验证方式
        /// </summary>
        [JsonProperty("user_profile_add_permission")]
        public TIMProfileAddPermission User_Profile_Add_Permission { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        [JsonProperty("user_profile_birthday")]
        public int User_Profile_Birthday { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        [JsonProperty("user_profile_face_url")]
        public string User_Profile_Face_Url { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty("user_profile_gender")]
        public TIMGenderType User_Profile_Gender { get; set; }

        /// <summary>
        /// 用户唯一标识
        /// </summary>
        [JsonProperty("user_profile_identifier")]
        public string User_Profile_Identifier { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        [JsonProperty("user_profile_language")]
        public string User_Profile_Language { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        [JsonProperty("user_profile_level")]
        public int User_Profile_Level { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        [JsonProperty("user_profile_location")]
        public string User_Profile_Location { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [JsonProperty("user_profile_nick_name")]
        public string User_Profile_Nick_Name { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        [JsonProperty("user_profile_role")]
        public int User_Profile_Role { get; set; }

        /// <summary>
        /// 个性签名
        /// </summary>
        [JsonProperty("user_profile_self_signature")]
        public string User_Profile_Self_Signature { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        [JsonProperty("user_profile_custom_string_array")]
        public List<UserProfileCustemStringInfo> User_Profile_Custom_String_Array { get; set; }
    }
}

/*
 * One key/value pair of a friend's custom profile strings, kept in lists by FriendProfile and
 * FriendProfileItem.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class FriendProfileCustemStringInfo
    {
        [JsonProperty("friend_profile_custom_string_info_key")]
        public string Friend_Profile_Custom_String_Info_Key { get; set; }
        [JsonProperty("friend_profile_custom_string_info_value")]
        public string Friend_Profile_Custom_String_Info_Value { get; set; }

        /// <summary>
        /// Lets the JSON deserializer build instances; both strings stay null until set.
        /// </summary>
        public FriendProfileCustemStringInfo()
        {

        }

        public FriendProfileCustemStringInfo(string key,string value)
        {
            this.Friend_Profile_Custom_String_Info_Key = key;
            this.Friend_Profile_Custom_String_Info_Value = value;
        }
    }
}

/*
 * One key/value pair of a group's custom fields, as listed in GroupDetailInfo's custom info.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class GroupInfoCustemString
    {
        [JsonProperty("group_info_custom_string_info_key")]
        public string Group_Info_Custom_String_Info_Key { get; set; }

        [JsonProperty("group_info_custom_string_info_value")]
        public string Group_Info_Custom_String_Info_Value { get; set; }
    }
}

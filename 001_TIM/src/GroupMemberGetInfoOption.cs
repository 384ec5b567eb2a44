/*
 * Filter options for fetching group member info: which info fields and which member roles to
 * return, plus custom field names. The custom field is typed as a single string, not an array, so
 * it serializes as one JSON string value.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class GroupMemberGetInfoOption
    {
        /// <summary>
        /// 群成员资料过滤器
        /// </summary>
        [JsonProperty("group_member_get_info_option_info_flag")]
        public TIMGroupMemberInfoFlag Group_Member_Get_Info_Option_Info_Flag { get; set; }

        /// <summary>
        /// 角色过滤器
        /// </summary>
        [JsonProperty("group_member_get_info_option_role_flag")]
        public TIMGroupMemberRoleFlag Group_Member_Get_Info_Option_Role_Flag { get; set; }

        /// <summary>
        /// 自定义字段数组
        /// </summary>
        [JsonProperty("group_member_get_info_option_custom_array")]
        public string Group_Member_Get_Info_Option_Custom_Array { get; set; }
    }
}

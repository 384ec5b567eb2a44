/*
 * Details of one group member as read from JSON under group_member_info_* keys. They include role,
 * message flag, read sequence, mute time, name card and a list of custom key/value fields. Join
 * time, message flag, read seq and mute time are strings, so numeric JSON values arrive as text
 * and must be parsed before any arithmetic. For example, a message flag of 2 is read as "2".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 群成员详情
    /// </summary>
    public class GroupMemberInfo
    {
        /// <summary>
        /// 群成员 ID
        /// </summary>
        [JsonProperty("group_member_info_identifier")]
        public string Group_Member_Info_Identifier { get; set; }

        /// <summary>
        /// 加入群时间
        /// </summary>
        [JsonProperty("group_member_info_join_time")]
        public string Group_Member_Info_Join_Time { get; set; }

        /// <summary>
        /// 用户角色
        /// </summary>
        [JsonProperty("group_member_info_member_role")]
        public TIMGroupMemberRole Group_Member_Info_Member_Role { get; set; }

        /// <summary>
        /// 群消息标记（群主有权修改）：0：正常，1：不再接收消息，2：屏蔽群消息（不再接受普通消息，但可能收到@消息）
        /// </summary>
        [JsonProperty("group_member_info_msg_flag")]
        public string Group_Member_Info_Msg_Flag { get; set; }

        /// <summary>
        /// 群消息已读 Seq
        /// </summary>
        [JsonProperty("group_member_info_msg_seq")]
        public string Group_Member_Info_Msg_Seq { get; set; }

        /// <summary>
        /// 禁言时间
        /// </summary>
        [JsonProperty("group_member_info_shutup_time")]
        public string Group_Member_Info_Shutup_Time { get; set; }

        /// <summary>
        /// 群名片
        /// </summary>
        [JsonProperty("group_member_info_name_card")]
        public string Group_Member_Info_Name_Card { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        [JsonProperty("group_member_info_custom_info")]
        public List<GroupMemberInfoCustemString> Group_Member_Info_Custom_Info { get; set; }
    }

    /// <summary>
    /// An entry in a member's custom info list. Its keys use the
    /// group_member_info_custom_string_info_* prefix, unlike GroupInfoCustemString, so the two
    /// types cannot be swapped when reading JSON.
    /// </summary>
    public class GroupMemberInfoCustemString
    {
        /// <summary>
        /// 自定义字段键名
        /// </summary>
        [JsonProperty("group_member_info_custom_string_info_key")]
        public string Group_Member_Info_Custom_String_Info_Key { get; set; }

        /// <summary>
        /// 自定义字段键值
        /// </summary>
        [JsonProperty("group_member_info_custom_string_info_value")]
        public string Group_Member_Info_Custom_String_Info_Value { get; set; }
    }

}

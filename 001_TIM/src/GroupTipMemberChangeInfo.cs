/*
 * Holds one member's change from a group tip: the identifier and the mute time, both kept as
 * strings.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class GroupTipMemberChangeInfo
    {
        [JsonProperty("Group_Tips_Member_Change_Info_Identifier")]
        public string group_tips_member_change_info_identifier { get; set; }

        [JsonProperty("group_tips_member_change_info_shutupTime")]
        public string Group_Tips_Member_Change_Info_ShutupTime { get; set; }
    }
}

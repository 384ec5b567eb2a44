using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// One changed group attribute. How the value is read depends on the flag.
    /// </summary>
    public class GroupTipGroupChangeInfo
    {
        /// <summary>
        /// 变更类型
        /// </summary>
        [JsonProperty("group_tips_group_change_info_flag")]
        public TIMGroupTipGroupChangeFlag Group_Tips_Group_Change_Info_Flag { get; set; }

        /// <summary>
        /// 根据 Flag 分别对应 Owner_Account, Group_Name, Notification, Introduction, FaceUrl, AllShutupTime, AddOption, Manager(Set true if set self to admin. Set false if cancel admin), Custom, Visible, Searchable
        /// </summary>
        [JsonProperty("group_tips_group_change_info_value")]
        public string Group_Tips_Group_Change_Info_Value { get; set; }
    }
}

using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 群详细信息
    /// </summary>
    public  class GroupDetailInfo
    {
        #region 属性
        /// <summary>
        /// 群ID
        /// </summary>
        [JsonProperty("group_detial_info_group_id")]
        public string Group_Detial_Info_Group_Id { get; set; }

        /// <summary>
        /// 群类型
        /// </summary>
        [JsonProperty("group_detial_info_group_type")]
        public TIMGroupType Group_Detial_Info_Group_Type { get; set; }

        /// <summary>
        /// 群名称，Community 类型群组最大长度为30字节，Public 类型群组最大长度为300字节，Work 类型群组最大长度为300字节，Meeting 类型群组最大长度为300字节，AVChatRoom 类型群组最大长度为300字节
        /// </summary>
        [JsonProperty("group_detial_info_group_name")]
        public string Group_Detial_Info_Group_Name { get; set; }

        /// <summary>
        /// 群公告
        /// </summary>
        [JsonProperty("group_detial_info_notification")]
        public string Group_Detial_Info_Notification { get; set; }

        /// <summary>
        /// 群简介
        /// </summary>
        [JsonProperty("group_detial_info_introduction")]
        public string Group_Detial_Info_Introduction { get; set; }

        /// <summary>
        /// 群头像
        /// </summary>
        [JsonProperty("group_detial_info_face_url")]
        public string Group_Detial_Info_Face_Url { get; set; }

        /// <summary>
        /// 群建立时间
        /// </summary>
        [JsonProperty("group_detial_info_create_time")]
        public string Group_Detial_Info_Create_Time { get; set; }

        /// <summary>
        /// 群资料更新的版本号
        /// </summary>
        [JsonProperty("group_detial_info_info_seq")]
        public string Group_Detial_Info_Info_Seq { get; set; }

        /// <summary>
        /// 上次群信息资料变更时间
        /// </summary>
        [JsonProperty("group_detial_info_last_info_time")]
        public string Group_Detial_Info_Last_Info_Time { get; set; }

        /// <summary>
        /// 下一条消息的 seq，群里现有的最大 msg_seq + 1
        /// </summary>
        [JsonProperty("group_detial_info_next_msg_seq")]
        public string Group_Detial_Info_Next_Msg_Seq { get; set; }

        /// <summary>
        /// 上次群消息时间
        /// </summary>
        [JsonProperty("group_detial_info_last_msg_time")]
        public string Group_Detial_Info_Last_Msg_Time { get; set; }

        /// <summary>
        /// 群成员数量全体成员数
        /// </summary>
        [JsonProperty("group_detial_info_member_num")]
        public string Group_Detial_Info_Member_Num { get; set; }

        /// <summary>
        /// 最大群成员数量仅 Work 工作群适用
        /// </summary>
        [JsonProperty("group_detial_info_max_member_num")]
        public string Group_Detial_Info_Max_Member_Num { get; set; }

        /// <summary>
        /// 申请加群处理方式
        /// </summary>
        [JsonProperty("group_detial_info_add_option")]
        public TIMGroupAddOption Group_Detial_Info_Add_Option { get; set; }

        /// <summary>
        /// 当前在线人数Public、Meeting 群适用
        /// </summary>
        [JsonProperty("group_detial_info_online_member_num")]
        public string Group_Detial_Info_Online_Member_Num { get; set; }

        /// <summary>
        /// 群是否对所有人可见
        /// </summary>
        [JsonProperty("group_detial_info_visible")]
        public string Group_Detial_Info_Visible { get; set; }

        /// <summary>
        /// 群是否可以被搜索
        /// </summary>
        [JsonProperty("group_detial_info_searchable")]
        public string Group_Detial_Info_Searchable { get; set; }

        /// <summary>
        /// 全员禁言状态
        /// </summary>
        [JsonProperty("group_detial_info_is_shutup_all")]
        public bool Group_Detial_Info_Is_Shutup_All { get; set; }

        /// <summary>
        /// 群主 User ID
        /// </summary>
        [JsonProperty("group_detial_info_owener_identifier")]
        public string Group_Detial_Info_Owener_Identifier { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        [JsonProperty("group_detial_info_custom_info")]
        public List<GroupInfoCustemString> Group_Detial_Info_Custom_Info { get; set; }
        #endregion 属性

    }
}

using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 关系链变更通知
    /// </summary>
    public class FriendChangeElem : Elem
    {
        /// <summary>
        /// Each array below stays null when its key is absent from the JSON, so check for null
        /// before use.
        /// </summary>
        [JsonProperty("friend_change_elem_change_type")]
        public TIMFriendChangeType Friend_Change_Elem_Change_Type { get; set; }

        /// <summary>
        /// An empty JSON array reads as an empty array, while an absent key reads as null.
        /// </summary>
        [JsonProperty("friend_change_elem_friend_add_identifier_array")]
        public string[] Friend_Change_Elem_Friend_Add_Identifier_Array { get; set; }

        [JsonProperty("friend_change_elem_friend_del_identifier_array")]
        public string[] Friend_Change_Elem_Friend_Del_Identifier_Array { get; set; }

        [JsonProperty("friend_change_elem_friend_add_pendency_array")]
        public List<FriendAddPendency> Friend_Change_Elem_Friend_Add_Pendency_Array { get; set; }

        [JsonProperty("friend_change_elem_friend_profile_update_item_array")]
        public List<ProfileInfoItem> Friend_Change_Elem_Friend_Profile_Update_Item_Array { get; set; }
    }
}

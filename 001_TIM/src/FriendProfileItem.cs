/*
 * Collects the friend profile fields to change (remark, group names and custom strings). Each
 * Update method simply replaces its property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    public class FriendProfileItem
    {
        [JsonProperty("friend_profile_item_remark")]
        public string Friend_Profile_Item_Remark { get; set; }

        [JsonProperty("friend_profile_item_group_name_array")]
        public string[] Friend_Profile_Item_Group_Name_Array { get; set; }

        [JsonProperty("friend_profile_item_custom_string_array")]
        public List<FriendProfileCustemStringInfo> Friend_Profile_Item_Custom_String_Array { get; set; }

        public FriendProfileItem()
        {
            
        }

        public void UpdateRemark(string remark)
        {
            this.Friend_Profile_Item_Remark = remark;
        }

        /// <summary>
        /// Stores the caller's array itself, not a copy, so changes the caller makes afterwards
        /// show up here. Passing null clears the field.
        /// </summary>
        public void UpdateGroupNameArray(string[] groupNameArray)
        {
            this.Friend_Profile_Item_Group_Name_Array = groupNameArray;
        }

        /// <summary>
        /// The list is likewise held by reference and replaced whole, not merged with earlier
        /// entries.
        /// </summary>
        public void UpdateCustomStringArray(List<FriendProfileCustemStringInfo> customStringArray)
        {
            this.Friend_Profile_Item_Custom_String_Array = customStringArray;
        }
    }
}

/*
 * Parameters for one page of pending friend requests: the direction (received or sent), the start
 * sequence, a start time and a page size.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class FriendshipGetPendencyListParam
    {
        /// <summary>
        /// 请求消息类型，TIMFriendPendencyTypeComeIn：收到的请求；TIMFriendPendencyTypeSendOut：发出去的请求
        /// </summary>
        [JsonProperty("friendship_get_pendency_list_param_type")]
        public TIMFriendPendencyType Friendship_Get_Pendency_List_Param_Type { get; set; }


        /// <summary>
        /// 请求起点，默认填 0
        /// </summary>
        [JsonProperty("friendship_get_pendency_list_param_start_seq")]
        public int friendship_get_pendency_list_param_start_seq { get; set; } = 0;

        /// <summary>
        /// 最大时间戳，默认填0
        /// </summary>
        [JsonProperty("friendship_get_pendency_list_param_start_time")]
        public int Friendship_Get_Pendency_List_Param_Start_Time { get; set; } = 0;

        /// <summary>
        /// 请求上限，默认 15
        /// </summary>
        [JsonProperty("friendship_get_pendency_list_param_limited_size")]
        public int Friendship_Get_Pendency_List_Param_Limited_Size { get; set; } = 15;



        /// <summary>
        /// Property initializers run before this body, so seq replaces the initial 0 while start
        /// time stays 0 and page size stays 15. Those two change only if set after construction.
        /// </summary>
        public FriendshipGetPendencyListParam(int seq, TIMFriendPendencyType tIMFriendPendency)
        {
            this.friendship_get_pendency_list_param_start_seq = seq;
            this.Friendship_Get_Pendency_List_Param_Type = tIMFriendPendency;
        }
    }
}

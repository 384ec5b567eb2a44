/*
 * Request to delete friends by identifier, with the constructor fixing the type to FriendTypeBoth.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class FriendshipDeleteFriendParam
    {
        [JsonProperty("friendship_delete_friend_param_friend_type")]
        public TIMFriendType FriendType { get; set; }

        /// <summary>
        /// 一次性最多删除1000个好友，包括单删（1）和群删（3）
        /// </summary>
        [JsonProperty("friendship_delete_friend_param_identifier_array")]
        public string[] IdentifierArray { get; set; }

        /// <summary>
        /// The array is stored as given; keeping within the 1000-per-call limit is left to the
        /// caller.
        /// </summary>
        public FriendshipDeleteFriendParam(string[] identifierArray)
        {
            this.IdentifierArray = identifierArray;
            this.FriendType = TIMFriendType.FriendTypeBoth;
        }
    }
}

namespace RenbeNor.Domain
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 好友列表(分页)
    /// </summary>
    public class FriendListResponse
    {
        /// <summary>
        /// Null, not an empty list, when the response carries no "data".
        /// </summary>
        [JsonProperty("data")]
        public List<FriendListItem> Data { get; set; }
    }

    public class FriendListItem
    {
        /// <summary>
        /// Star is a string, so test it against "1", not the number 1.
        /// </summary>
        [JsonProperty("userPhone")]
        public string UserPhone { get; set; }

        /// <summary>
        /// "1" 为星标好友
        /// </summary>
        [JsonProperty("star")]
        public string Star { get; set; }
    }
}

/*
 * Request body for creating a video meeting, made of a group id and an optional room id that is
 * written as null when unset.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class CreateVideoMeeting
    {
        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("roomId")]
        public long? RoomId { get; set; }
    }
}

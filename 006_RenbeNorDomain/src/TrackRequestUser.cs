/*
 * The JSON shape of the user block in a tracking payload, filled from a User's id, nickname and
 * mobile.
 */
namespace RenbeNor.Domain
{
    using Newtonsoft.Json;

    public class TrackRequestUser
    {
        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("nickName")]
        public string NickName { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}

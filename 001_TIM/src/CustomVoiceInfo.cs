/*
 * A voice-call payload with lowercase property names and no JsonProperty attributes, so JSON keys
 * bind by the property names themselves.
 */
namespace TIM
{
    public class CustomVoiceInfo
    {
        public int action { get; set; }
        public int code { get; set; }
        public string[] inviteList { get; set; }
        public string callid { get; set; }
        public string groupid { get; set; }
        public int version { get; set; }
        public int calltype { get; set; }
        public long roomid { get; set; }
    }
}

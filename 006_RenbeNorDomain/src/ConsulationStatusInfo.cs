/*
 * Carries a consultation's call status as JSON: whether callback is allowed, whether it has ended,
 * the meeting id, the sender type and the TRTC channel. The nullable flags and id stay null when
 * their keys are absent.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class ConsulationStatusInfo
    {
        [JsonProperty("allowCallBack")]
        public bool? AllowCallBack { get; set; }

        [JsonProperty("isEnd")]
        public bool? IsEnd { get; set; }

        [JsonProperty("videoMeetingId")]
        public long? VideoMeetingId { get; set; }

        [JsonProperty("senderType")]
        public ConsultationSenderType SenderType { get; set; }

        [JsonProperty("trtcChannel")]
        public TrtcChannel TrtcChannel{ get; set; }
    }
}

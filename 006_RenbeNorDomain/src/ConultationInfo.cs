/*
 * Holds two consultation records. One is an unannotated summary with mostly nullable values. The
 * other is an extended record mapped to camel-case JSON keys, which adds room, catheter, group,
 * timing, sender, receiver and signal data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    /// <summary>
    /// This type has no JsonProperty attributes, so Newtonsoft matches JSON keys to these property
    /// names case-insensitively, and camel-case input still binds.
    /// </summary>
    public class ConsultationInfo
    {
        public int VideoMeetingId { get; set; }

        public string SponsorName { get; set; }

        public int? TalkTime { get; set; }

        public DateTime? AddTime { get; set; }

        public DateTime? EndTime { get; set; }

        public bool? AnswerStatus { get; set; }

        public string UserPhone { get; set; }

        public string NickName { get; set; }

        public bool? IsPlayBack { get; set; }

        public bool? IsEnd { get; set; }
    }

    /// <summary>
    /// Unlike the summary type, AllowCallBack, CatheterId, RoomId, TalkTime and VideoMeetingId are
    /// non-nullable here. A missing key therefore leaves them at false or zero rather than null.
    /// </summary>
    public class ConsultationInfoEx
    {
        [JsonProperty("allowCallBack")]
        public bool AllowCallBack { get; set; }

        [JsonProperty("answerStatus")]
        public bool? AnswerStatus { get; set; }

        [JsonProperty("beginTime")]
        public DateTime? BeginTime { get; set; }

        [JsonProperty("catheterId")]
        public int CatheterId { get; set; }

        [JsonProperty("enterTime")]
        public DateTime? EnterTime { get; set; }

        [JsonProperty("exitTime")]
        public DateTime? ExitTime { get; set; }

        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("isEnd")]
        public bool? IsEnd { get; set; }

        [JsonProperty("nickName")]
        public string NickName { get; set; }

        /// <summary>
        /// Receivers and Signals stay null, not empty, when their keys are absent, so callers must
        /// check for null before enumerating.
        /// </summary>
        [JsonProperty("receivers")]
        public List<string> Receivers { get; set; }

        [JsonProperty("roomId")]
        public int RoomId { get; set; }

        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("senderType")]
        public ConsultationSenderType SenderType { get; set; }

        [JsonProperty("signals")]
        public List<int> Signals { get; set; }

        [JsonProperty("sponsor")]
        public string Sponsor { get; set; }

        [JsonProperty("sponsorName")]
        public string SponsorName { get; set; }

        /// <summary>
        /// TalkTime is long here but int? in the summary type, so only this type holds values above
        /// the int range.
        /// </summary>
        [JsonProperty("talkTime")]
        public long TalkTime { get; set; }

        [JsonProperty("userPhone")]
        public string UserPhone { get; set; }

        [JsonProperty("videoMeetingId")]
        public int VideoMeetingId { get; set; }
    }
}

/*
 * Defines the JSON shapes of a consultation call payload, plus the device details that can ride
 * inside it. The two call classes share only the "action" key. CustomConsultationInfoTemp uses
 * call_id, call_type and an int room_id. CustomConsultationInfo uses callid, calltype and a uint
 * roomid, and adds a version, group, video ids, sender and the nested ETouchInfo.
 */
using Newtonsoft.Json;
using System;

namespace TIM
{
    /// <summary>
    /// Because the keys differ, JSON written for one call class leaves most properties of the other
    /// at their defaults.
    /// </summary>
    public class CustomConsultationInfoTemp
    {
        /// <summary>
        /// The JSON key is "action" but the value binds to the CallStatus enum.
        /// </summary>
        [JsonProperty("action")]
        public CallStatus Call_Status { get; set; }

        [JsonProperty("call_id")]
        public string Call_Id { get; set; }

        [JsonProperty("invited_list")]
        public string[] invitedlist { get; set; }

        [JsonProperty("call_type")]
        public CallType Call_Type { get; set; }

        [JsonProperty("room_id")]
        public int Room_Id { get; set; }
    }

    public class CustomConsultationInfo
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("callid")]
        public string Call_Id { get; set; }

        [JsonProperty("action")]
        public CallStatus Call_Status { get; set; }

        [JsonProperty("calltype")]
        public CallType Call_Type { get; set; }

        /// <summary>
        /// This is uint here but int in the Temp class, so a negative roomid cannot be held in this
        /// property.
        /// </summary>
        [JsonProperty("roomid")]
        public uint Room_Id { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("groupid")]
        public string Groupid { get; set; }

        /// <summary>
        /// These stay null when the key is absent from the JSON.
        /// </summary>
        [JsonProperty("videoid")]
        public int[] VideoId { get; set; }

        [JsonProperty("inviteList")]
        public string[] inviteList { get; set; }

        [JsonProperty("ivusInfo")]
        public ETouchInfo IVusInfo { get; set; }

        [JsonProperty("sponsor")]
        public string Sponsor { get; set; }

        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("catheterId")]
        public int CatheterId { get; set; }

    }

    public class ETouchInfo
    {
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }


        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}

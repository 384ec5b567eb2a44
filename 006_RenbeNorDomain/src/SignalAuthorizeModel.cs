namespace RenbeNor.Domain
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 信号源授权信息(导管室为父节点，信号源为子节点)
    /// </summary>
    public class SignalAuthorizeModel
    {
        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty("selected")]
        public bool Selected { get; set; }

        /// <summary>
        /// Nullable, so it can hold three states: true, false or null.
        /// </summary>
        [JsonProperty("checked")]
        public bool? Checked { get; set; }

        /// <summary>
        /// 0:按时间段授权 1:不限时间
        /// </summary>
        [JsonProperty("grantType")]
        public int GrantType { get; set; }

        /// <summary>
        /// Per GrantType, only grants of type 0 have a time range. Both bounds may be null.
        /// </summary>
        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Same type nested: cathlab nodes hold their signal-source nodes here.
        /// </summary>
        [JsonProperty("children")]
        public List<SignalAuthorizeModel> Children { get; set; }
    }

    /// <summary>
    /// 已授权的导管室
    /// </summary>
    public class AuthorizeCatheterRoomModel
    {
        [JsonProperty("trtcChannel")]
        public TrtcChannel TrtcChannel { get; set; }
    }
}

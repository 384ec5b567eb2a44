/*
 * Holds one score record exchanged as JSON, mapping camel-case keys onto properties whose names
 * differ in places.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class ConsultatPoint
    {
        /// <summary>
        /// The key scoreRecordId binds to ScoreRecordID, because the attribute name takes
        /// precedence over the property's own casing.
        /// </summary>
        [JsonProperty("scoreRecordId")]
        public int ScoreRecordID { get; set; }

        [JsonProperty("scoreType")]
        public ScoreType ScoreType { get; set; }

        /// <summary>
        /// Add and end times stay raw strings. Nothing parses them on deserialization, so callers
        /// must parse them if they need dates.
        /// </summary>
        [JsonProperty("addTime")]
        public string Add_time { get; set; }

        [JsonProperty("endTime")]
        public string End_time { get; set; }

        [JsonProperty("hospital")]
        public string Hospital { get; set; }

        [JsonProperty("sponsor")]
        public string Sponsor { get; set; }

        [JsonProperty("score")]
        public int Score { get; set; }

        [JsonProperty("remark")]
        public string Remark { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }

        [JsonProperty("conduitAddress")]
        public string ConduitAddress { get; set; }
    }
}

/*
 * A version record mapped from JSON: an id read from the key iD, a URL, content, a version string
 * and a force-update flag.
 */
namespace RenbeNor.Domain {
    using Newtonsoft.Json;

    public class VersionEntity {
        [JsonProperty("iD")]
        public int Id { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("forceUpdate")]
        public bool ForceUpdate { get; set; }
    }
}

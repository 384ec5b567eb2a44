/*
 * Province id and name. The properties are spelled Provice, but they bind to the JSON keys
 * provinceId and provinceName.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class Provice
    {
        [JsonProperty("provinceId")]
        public int ProviceId { get; set; }

        [JsonProperty("provinceName")]
        public string ProviceName { get; set; }
    }
}

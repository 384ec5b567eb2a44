/*
 * Hospital id and name, exchanged in JSON under the keys hospitalId and hospitalName.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class Hospital
    {
        [JsonProperty("hospitalId")]
        public int HospitalId { get; set; }

        [JsonProperty("hospitalName")]
        public string HospitalName { get; set; }
    }
}

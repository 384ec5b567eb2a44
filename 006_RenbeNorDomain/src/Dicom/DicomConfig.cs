/*
 * Describes one DICOM endpoint tied to a catheter room by CatheterRoomId. It holds a name, an
 * endpoint string, a port and an API key, mapped from camelCase JSON keys by Newtonsoft
 * attributes.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomConfig
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("catheterRoomId")]
        public int CatheterRoomId { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("endpoint")]
        public string Endpoint { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("apiKey")]
        public string ApiKey { get; set; }
    }
}

/*
 * A generic JSON envelope whose single data field deserializes into T.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomDataResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}

/*
 * Flattens one study and one of its series into a single JSON-mapped record. It holds patient and
 * study identifiers, plus the series UID, number, modality, description, instance count and
 * thumbnail.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomRealtimeStudy
    {
        [JsonProperty("studyInstanceUid")]
        public string StudyInstanceUid { get; set; }

        [JsonProperty("patientId")]
        public string PatientId { get; set; }

        [JsonProperty("patientName")]
        public string PatientName { get; set; }

        [JsonProperty("seriesInstanceUid")]
        public string SeriesInstanceUid { get; set; }

        /// <summary>
        /// SeriesNumber stays a string, while NumberOfInstances is parsed as an int.
        /// </summary>
        [JsonProperty("seriesNumber")]
        public string SeriesNumber { get; set; }

        [JsonProperty("modality")]
        public string Modality { get; set; }

        [JsonProperty("seriesDescription")]
        public string SeriesDescription { get; set; }

        [JsonProperty("numberOfInstances")]
        public int NumberOfInstances { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }
}

/*
 * A JSON-mapped summary of one DICOM series: its UID, number, modality, description, instance
 * count and thumbnail. It uses the same JSON keys as the series fields of DicomRealtimeStudy.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomSeries
    {
        [JsonProperty("seriesInstanceUid")]
        public string SeriesInstanceUid { get; set; }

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

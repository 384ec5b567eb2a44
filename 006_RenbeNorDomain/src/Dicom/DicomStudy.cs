/*
 * A JSON-mapped summary of one DICOM study with patient id, name, sex and birth date, plus
 * accession number, modality, date, time and description. It is the element type of
 * DicomStudyPageResponse.Items.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomStudy
    {
        [JsonProperty("studyInstanceUid")]
        public string StudyInstanceUid { get; set; }

        [JsonProperty("patientId")]
        public string PatientId { get; set; }

        [JsonProperty("patientName")]
        public string PatientName { get; set; }

        [JsonProperty("patientSex")]
        public string PatientSex { get; set; }

        [JsonProperty("patientBirthDate")]
        public string PatientBirthDate { get; set; }

        [JsonProperty("accessionNumber")]
        public string AccessionNumber { get; set; }

        [JsonProperty("modality")]
        public string Modality { get; set; }

        [JsonProperty("studyDate")]
        public string StudyDate { get; set; }

        [JsonProperty("studyTime")]
        public string StudyTime { get; set; }

        [JsonProperty("studyDescription")]
        public string StudyDescription { get; set; }

        /// <summary>
        /// Unlike the series types, the instance count is a string here, so numeric use needs
        /// parsing by the caller.
        /// </summary>
        [JsonProperty("numberOfInstances")]
        public string NumberOfInstances { get; set; }
    }
}

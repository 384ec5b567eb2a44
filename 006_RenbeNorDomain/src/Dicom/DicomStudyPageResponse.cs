/*
 * One page of DicomStudy items with the counters TotalCount, Page, PageSize and TotalPages, all
 * taken from JSON as given and never checked against each other.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenbeNor.Domain.Dicom
{
    public class DicomStudyPageResponse
    {
        [JsonProperty("items")]
        public List<DicomStudy> Items { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }
    }
}

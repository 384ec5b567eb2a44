/*
 * Describes an available release: its code, content, creation time, download URL, file MD5 and
 * size, name and status. The value-type fields are nullable, so JSON fields that are absent stay
 * null.
 */
namespace RenbeNor.Domain {
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// 新版本信息
    /// </summary>
    public class VersionResponse
    {
        [JsonProperty("code")]
        public long? Code { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("creationTime")]
        public DateTime? CreationTime { get; set; }

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Kept as text; nothing here checks it against the downloaded file.
        /// </summary>
        [JsonProperty("fileMd5")]
        public string FileMd5 { get; set; }

        [JsonProperty("fileSize")]
        public long? FileSize { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("status")]
        public UpdateStatusEnum? Status { get; set; }
    }
}

/*
 * Maps a doctor verification result from camelCase JSON onto typed properties through Newtonsoft
 * attributes. It holds nested User, City, Hospital and Discipline objects, an array of certificate
 * URLs, numeric title and status codes, a failure code and update details.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain.Authen
{
    public class AuthResult
    {
        [JsonProperty("auditId")]
        public int AuditId { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("realName")]
        public string RealName { get; set; }

        [JsonProperty("city")]
        public City City { get; set; }

        [JsonProperty("hospital")]
        public Hospital Hospital { get; set; }

        [JsonProperty("discipline")]
        public Discipline Discipline { get; set; }

        /// <summary>
        /// 医生职称(0:住院医师/1:主治医师/2:副主任医师/3:主任医师)
        /// </summary>
        [JsonProperty("doctorTitle")]
        public int DoctorTitle { get; set; }

        [JsonProperty("certUrls")]
        public string[] CertUrls { get; set; }

        /// <summary>
        ///  认证状态（-1：认证失败，0：待审核，1：已认证）
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// This is an integer code, not a message, and nothing here maps its values to text.
        /// </summary>
        [JsonProperty("failReason")]
        public int FailReason { get; set; }

        /// <summary>
        /// Kept as a raw string, with no date parsing.
        /// </summary>
        [JsonProperty("updateTime")]
        public string UpdateTime { get; set; }

        [JsonProperty("newHospital")]
        public string NewHospital { get; set; }

    }
}

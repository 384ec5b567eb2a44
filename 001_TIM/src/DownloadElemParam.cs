/*
 * Bundles the parameters for downloading a message element under msg_download_elem_param_* JSON
 * keys. It is filled either through the five-argument constructor or property by property after
 * the empty one.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 下载参数
    /// </summary>
    public class DownloadElemParam
    {
        [JsonProperty("msg_download_elem_param_flag")]
        public int Msg_Download_Elem_Param_Flag { get; set; }

        [JsonProperty("msg_download_elem_param_type")]
        public TIMDownloadType Msg_Download_Elem_Param_Type { get; set; }

        /// <summary>
        /// The property name uses a lowercase "download" unlike its siblings; serialization goes by
        /// the JSON key, not the name.
        /// </summary>
        [JsonProperty("msg_download_elem_param_id")]
        public string Msg_download_Elem_Param_Id { get; set; }

        [JsonProperty("msg_download_elem_param_business_id")]
        public int Msg_Download_Elem_Param_Business_Id { get; set; }

        [JsonProperty("msg_download_elem_param_url")]
        public string Msg_Download_Elem_Param_Url { get; set; }

        public DownloadElemParam()
        {

        }

        /// <summary>
        /// The arguments map in order onto the five properties, and none is checked, so a null id
        /// or url passes straight through.
        /// </summary>
        public DownloadElemParam(int paramFlag, TIMDownloadType paramType, string id, int businessId, string paramUrl)
        {
            Msg_Download_Elem_Param_Flag = paramFlag;
            Msg_Download_Elem_Param_Type = paramType;
            Msg_download_Elem_Param_Id = id;
            Msg_Download_Elem_Param_Business_Id = businessId;
            Msg_Download_Elem_Param_Url = paramUrl;
        }
    }
}

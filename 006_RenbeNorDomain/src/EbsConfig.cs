/*
 * Configuration read from JSON. It holds storage options (host, app and secret ids, region, upload
 * bucket and folder), a customer phone, a community site and a TRTC voice channel URL. Update
 * copies each field from another instance into this one, so code holding this object sees the new
 * values without replacing its reference.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class CosOptions
    {
        [JsonProperty("hostUrl")] 
        public string HostUrl { get; set; }

        [JsonProperty("appId")] 
        public string AppId { get; set; }

        [JsonProperty("secretId")] 
        public string SecretId { get; set; }

        [JsonProperty("secretKey")] 
        public string SecretKey { get; set; }

        [JsonProperty("region")] 
        public string Region { get; set; }

        [JsonProperty("putBucket")] 
        public string PutBucket { get; set; }

        [JsonProperty("communityUploadFolder")]
        public string CommunityUploadFolder { get; set; }
    }

    public class EbsConfig
    {
        [JsonProperty("cosOptions")] 
        public CosOptions CosOptions { get; set; }

        /// <summary>
        /// Unlike the other keys, this one is PascalCase. Case-insensitive matching still binds
        /// customerPhone on read, but output is written as CustomerPhone.
        /// </summary>
        [JsonProperty("CustomerPhone")] 
        public string CustomerPhone { get; set; }

        [JsonProperty("communityWebSite")] 
        public string CommunityWebSite { get; set; }

        [JsonProperty("trtcVoiceChannelUrl")]
        public string TrtcVoiceChannelUrl { get; set; }

        /// <summary>
        /// CosOptions is assigned by reference, so afterwards both configs share one options
        /// object. Passing null throws a NullReferenceException on the first read.
        /// </summary>
        public void Update(EbsConfig ebsConfig)
        {
            CosOptions = ebsConfig.CosOptions;
            CustomerPhone = ebsConfig.CustomerPhone;
            CommunityWebSite = ebsConfig.CommunityWebSite;
            TrtcVoiceChannelUrl = ebsConfig.TrtcVoiceChannelUrl;
        }
    }
}

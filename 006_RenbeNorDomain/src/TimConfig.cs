namespace RenbeNor.Domain
{
    using Newtonsoft.Json;

    /// <summary>
    /// IM配置(单例，登录成功后更新)
    /// </summary>
    public class TimConfig
    {
        [JsonProperty("sdkAppId")]
        public int SdkAppId { get; set; }

        [JsonProperty("userSign")]
        public string UserSign { get; set; }

        /// <summary>
        /// Copies into this instance rather than replacing it, so holders of the singleton see the
        /// new values. A null config throws.
        /// </summary>
        public void Update(TimConfig config)
        {
            this.SdkAppId = config.SdkAppId;
            this.UserSign = config.UserSign;
        }
    }
}

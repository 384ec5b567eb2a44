namespace RenbeNor.Domain
{
    using Newtonsoft.Json;

    /// <summary>
    /// 登录令牌(单例，登录成功后更新)
    /// </summary>
    public class TokenEntity
    {
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// In-place copy, so existing references see the new token. A null token throws.
        /// </summary>
        public void Update(TokenEntity token)
        {
            this.AccessToken = token.AccessToken;
        }
    }
}

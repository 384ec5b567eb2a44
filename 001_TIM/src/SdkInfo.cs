namespace TIM
{
    /// <summary>
    /// 即时通讯 IM 的 SDKAppID
    /// </summary>
    public class SdkInfo
    {
        /// <summary>
        /// 即时通讯 IM 的 SDKAppID
        /// </summary>
        public int sdkAppID { get; set; }

        /// <summary>
        /// 即时通讯 IM key
        /// </summary>
        public string appKey { get; set; }
    }
}

namespace TIM
{
    /// <summary>
    /// 配置设置
    /// </summary>
    public class ConfigSetting
    {
        /// <summary>
        /// sdk配置
        /// </summary>
        public SdkConfig sdkConfig {get;set;}

        /// <summary>
        /// TIMSetConfig
        /// </summary>
        public TIMSetConfig tIMSetConfig {get;set;}
    }
}

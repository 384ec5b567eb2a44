namespace TIM
{
    /// <summary>
    /// sdk 的相关配置
    /// </summary>
    public class SdkConfig
    {
        /// <summary>
        /// 数据文件路径
        /// </summary>
        public string kTIMSdkConfigConfigFilePath { get; set; }
        /// <summary>
        /// 本地调试日志的存储路径
        /// </summary>
        public string kTIMSdkConfigLogFilePath { get; set; }
        /// <summary>
        /// java虚拟机配置
        /// </summary>
        public string kTIMSdkConfigJavaVM { get; set; }
    }
}

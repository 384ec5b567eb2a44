
namespace TIM
{
    /// <summary>
    /// Plain model of SDK log and proxy settings, typically filled by deserializing a JSON config
    /// file with Tools.GetConfigSetting. The object-typed members take whatever JSON shape the file
    /// holds and are not checked here.
    /// </summary>
    public class TIMSetConfig
    {
        /// <summary>
        /// 日志等级
        /// </summary>
        public TIMLogLevel kTIMSetConfigLogLevel {get;set;}
        /// <summary>
        /// 自定义回调日志等级
        /// </summary>
        public TIMLogLevel kTIMSetConfigCackBackLogLevel { get; set; }
        /// <summary>
        /// 是否将日志打印到终端
        /// </summary>
        public bool kTIMSetConfigIsLogOutputConsole { get; set; }
        /// <summary>
        /// 用户配置
        /// </summary>
        public object kTIMSetConfigUserConfig { get; set; }
        /// <summary>
        /// 用户自定义数据
        /// </summary>
        public string kTIMSetConfigUserDefineData { get; set; }
        /// <summary>
        /// 配置设置代理
        /// </summary>
        public object kTIMSetConfigHttpProxyInfo { get; set; }
        /// <summary>
        /// socket
        /// </summary>
        public object kTIMSetConfigSocks5ProxyInfo { get; set; }
    }
}

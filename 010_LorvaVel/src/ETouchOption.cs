namespace LorvaVel
{
    /// <summary>
    /// 配置文件参数类
    /// </summary>
    internal class ETouchOption
    {      
        /// <summary>
        /// HidCommand
        /// </summary>
        public string DataChannel { get; set; }

        /// <summary>
        /// Ice Server
        /// </summary>
        public string IceServer { get; set; }

        /// <summary>
        /// Turn Server
        /// </summary>
        public string TurnServer { get; set; }

        /// <summary>
        ///  TurnUserName
        /// </summary>
        public string TurnUserName { get; set; }

        /// <summary>
        ///  TurnPassword
        /// </summary>
        public string TurnPassword { get; set; }

        /// <summary>
        /// Signalr Connect Url
        /// </summary>
        public string SignalrUrl { get; set; }
    }
}

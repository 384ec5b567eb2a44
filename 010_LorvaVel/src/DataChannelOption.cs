namespace LorvaVel
{
    //通道配置
    internal class DataChannelOption
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="hidCommand"></param>
        /// <param name="ordered"></param>
        /// <param name="reliable"></param>
        public DataChannelOption(string hidCommand, bool ordered = true, bool reliable = true)
        {
            // ETouchNative passes only the name, so its channel keeps both defaults and is ordered
            // and reliable.
            Name = hidCommand;
            Ordered = ordered;
            Reliable = reliable;
        }

        /// <summary>
        /// Get/Set Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get/Set Ordered
        /// </summary>
        public bool Ordered { get; set; }

        /// <summary>
        /// Get/Set Reliable
        /// </summary>
        public bool Reliable { get; set; }
    }
}

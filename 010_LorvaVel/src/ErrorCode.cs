namespace LorvaVel
{
    /// <summary>
    /// 错误码列表
    /// </summary>
    public sealed class ErrorCode
    {
        /// <summary>
        ///成功
        /// </summary>
        public const int Success = 0;

        /// <summary>
        ///授权校验url 不合法
        /// </summary>
        public const int Server_Url_Invaid = 1;

        /// <summary>
        ///初始化失败
        /// </summary>
        public const int Server_Init_Failed = 2;

        /// <summary>
        ///创建房间失败
        /// </summary>
        public const int Create_Room_Failed = 3;

    }
}

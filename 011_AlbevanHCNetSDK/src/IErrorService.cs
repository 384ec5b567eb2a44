namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 平台总错误错误码
    /// </summary>
    public interface IErrorService
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        /// <returns></returns>
        HikDoResult GetError();
    }
}

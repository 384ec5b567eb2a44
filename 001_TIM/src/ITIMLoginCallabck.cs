namespace TIM
{
    /// <summary>
    /// 登录回调
    /// </summary>
    public interface ITIMLoginCallabck
    {
        /// <summary>
        /// 登录回调
        /// </summary>
        /// <param name="code">1成功:0失败</param>
        void OnTIMLoginCallback(uint code, string desc);

        /// <summary>
        /// 登录过期回调
        /// </summary>
        void OnTIMUserSigExpiredCallback();
    }
}

namespace TIM
{
    /// <summary>
    /// 被踢下线回调
    /// </summary>
    public interface ITIMKickedOfflineCallabck
    {
        /// <summary>
        /// 当前用户被踢下线
        /// </summary>
        void OnTIMKickedOfflineNotifyEvent();
    }
}

namespace TIM
{
    /// <summary>
    /// Android离线推送消息通知类型
    /// </summary>
    public enum TIMAndroidOfflinePushNotifyMode
    {
        /// <summary>
        /// 正常的通知模式
        /// </summary>
        kTIMAndroidOfflinePushNotifyMode_Normal = 0,  
        /// <summary>
        /// 自定义消息通知模式，目前仅支持标题自定义
        /// </summary>
        kTIMAndroidOfflinePushNotifyMode_Custom = 1,
    }
}

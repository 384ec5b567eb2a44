using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 打开快捷方式管理消息
    /// </summary>
    public class OpenShortManagerMsg : IMessenger
    {
        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public bool Open { get; set; }
    }
}

using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// ETouch 提示消息，在托盘气泡中显示
    /// </summary>
    public class ETouchMsg : IMessenger
    {
        /// <summary>
        /// Null unless set.
        /// </summary>
        public string Message { get; set; }
    }
}

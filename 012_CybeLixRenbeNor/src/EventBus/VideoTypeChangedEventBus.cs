using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 实时/回放切换消息
    /// </summary>
    public class VideoTypeChangedEventBus : IMessenger
    {
        /// <summary>
        /// Defaults to the enum's zero value if not assigned.
        /// </summary>
        public VideoType NewVideoType { get; set; }
    }
}

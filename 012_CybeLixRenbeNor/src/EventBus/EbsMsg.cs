using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// EBS 社区窗口消息，IsClose 为 true 时关闭窗口
    /// </summary>
    public class EbsMsg : IMessenger
    {
        public bool IsClose { get; set; }
    }
}

using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 视频操作消息，IsRefresh 为 true 时实时画面重新拉流
    /// </summary>
    public class VedioOperatorMsg : IMessenger
    {
        public bool IsRefresh { get; set; }
    }
}

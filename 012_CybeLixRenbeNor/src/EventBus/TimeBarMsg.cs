using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 时间轴消息：Name 为 异轴回放/同轴回放/暂停/播放，IsPlay 为播放状态
    /// </summary>
    public class TimeBarMsg : IMessenger
    {
        public string Name { get; set; }

        public bool IsPlay { get; set; }
    }
}

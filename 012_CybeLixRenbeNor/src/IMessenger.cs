namespace MELRAVO.IM.Conversation.Demo.Events
{
    /// <summary>
    /// 事件总线消息的标记接口
    /// </summary>
    public interface IMessenger
    {
    }
}

namespace TIM
{
    /// <summary>
    /// A value type, so copies are independent; ConvId is the user id for one-to-one chats and the
    /// group id for group chats.
    /// </summary>
    public struct MsgDownloadStruct
    {
        public long MessageId;//消息ID
        public string ConvId;//会话ID 单聊指的是用户ID,群聊指的是群ID
    }
}

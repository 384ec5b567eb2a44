namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 对讲/会诊中转（SignalR 的 SendToHost、ReceiveClientMessage）传的消息码
    /// </summary>
    public enum WebsocketAction : uint
    {
        /// <summary>
        /// 请小主机查询并接入会诊（与会诊记录回拨发的 1 相同）
        /// </summary>
        Consultation = 1,

        /// <summary>
        /// 小主机拒绝（医生忙、禁止入会）
        /// </summary>
        Reject = 15,
    }
}

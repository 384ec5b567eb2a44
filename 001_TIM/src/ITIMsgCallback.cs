using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// New-message and message-list results arrive as whole lists, never one message per call.
    /// </summary>
    public interface ITIMsgCallback
    {
        /// <summary>
        /// 新消息
        /// </summary>
        void OnTIMRecvNewMsg(List<Message> messInfo);

        /// <summary>
        /// 设置为已读消息回复后响应 该回调说明建议展示到业务层的UI
        /// </summary>
        void OnTIMMsgGetMsgList(List<Message> messInfo);
    }
}

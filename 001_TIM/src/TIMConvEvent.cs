/*
 * Conversation change kinds passed to ITIMConvCallback.OnNewConvNotify; the Description texts are
 * what GetEnumDescription returns for each value.
 */
using System.ComponentModel;

namespace TIM
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum TIMConvEvent
    {
        [Description("会话新增,例如收到一条新消息,产生一个新的会话是事件触发")]
        kTIMConvEvent_Add = 0,
        /// <summary>
        /// 会话删除,例如自己删除某会话时会触发
        /// </summary>
        [Description("会话删除,例如自己删除某会话时会触发")]
        kTIMConvEvent_Del = 1,
        /// <summary>
        /// 会话更新,会话内消息的未读计数变化和收到新消息时触发
        /// </summary>
        [Description("会话更新,会话内消息的未读计数变化和收到新消息时触发")]
        kTIMConvEvent_Update = 2,
    }
}

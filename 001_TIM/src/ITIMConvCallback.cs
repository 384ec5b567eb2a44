/*
 * Callback contract for conversation changes: list updates arrive with their TIMConvEvent kind,
 * and a separate method receives a single ConvInfo.
 */
namespace TIM
{
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;

    public interface ITIMConvCallback
    {
        /// <summary>
        /// 会话列表更新回调
        /// </summary>
        /// <param name="tIMConvEvent">会话状态变化，如新增会话、会话删除等状态</param>
        /// <param name="list">新增会话列表，只有新增会话事件才有该回调</param>
        void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list);

        void OnIMConvCreateCallBack(ConvInfo convInfo);
    }
}

using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 好友关系回调
    /// </summary>
    public interface ITIMRelationShipCallabck
    {

        /// <summary>
        /// 获取好友资料列表回调
        /// </summary>
        /// <param name="friendProfiles">好友资料列表</param>
        void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles);

        /// <summary>
        /// 回调通知客户端获取未决链表
        /// </summary>
        /// <param name="pendencyPage">未决链表</param>
        void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage);
    }
}

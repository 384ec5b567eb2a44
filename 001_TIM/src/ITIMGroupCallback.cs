using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// Delivers group info for a group-info query in one list.
    /// </summary>
    public interface ITIMGroupCallback {
        /// <summary>
        /// 群基础资料回调
        /// </summary>
        /// <param name="groupDetailInfos"> 群列表信息  看 TIMGroupDetailInfo</param>
        void OnTIMGroupGetGroupInfoList(List<GroupDetailInfo> groupDetailInfos);
    }
}

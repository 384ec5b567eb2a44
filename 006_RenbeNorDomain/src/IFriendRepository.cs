using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Paged through Tencent IM sequences: pass 0 and 0 on the first call, then the sequences the
    /// previous page returned.
    /// </summary>
    public interface IFriendRepository
    {
        /// <summary>
        /// 获取好友列表(分页)
        /// </summary>
        /// <param name="userPhone">用户手机号</param>
        /// <param name="standardSequence">标准序列，0表示第一次浏览好友列表</param>
        /// <param name="customSequence">自定义序列，0表示第一次浏览好友列表</param>
        /// <param name="startIndex">起始位置，0表示标准分组,-1表示自定义分组</param>
        /// <returns></returns>
        Task<BaseDataResponse<FriendListResponse>> FriendListAsync(string userPhone,int standardSequence=0,int customSequence=0,int startIndex=0);
    }
}

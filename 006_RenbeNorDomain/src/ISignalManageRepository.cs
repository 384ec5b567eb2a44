using System.Collections.Generic;
using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 信号源管理
    /// </summary>
    public interface ISignalManageRepository
    {
        /// <summary>
        /// 保存更新授权信息
        /// </summary>
        /// <param name="userId">被授权信息Id</param>
        /// <param name="devices">设备授权信息</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> GiveAuthorizeAsync(string userId, IEnumerable<SignalAuthorizeModel> devices);

        /// <summary>
        /// 获取已授权用户列表
        /// </summary>
        /// <returns>用户列表</returns>
        Task<BaseDataResponse<List<User>>> GetAuthorizedUserListAsync();

        /// <summary>
        /// 查看信号源信息
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>信号源信息</returns>
        Task<BaseDataResponse<List<SignalAuthorizeModel>>> GetSignalListAsync(string userId);

        /// <summary>
        /// 查看导管室授权信息列表
        /// </summary>
        /// <returns>导管室授权信息列表</returns>
        Task<BaseDataResponse<List<AuthorizeCatheterRoomModel>>> ListAuthorizedCatheterAsync();
        
        /// <summary>
        /// 查询信号管理操作记录
        /// </summary>
        /// <param name="pageIndex">第几页</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns>记录列表</returns>
        Task<BaseDataResponse<PageResponse<TrackDeviceEvent>>> ListSignalRecordAsync(int pageIndex = 1, int pageSize = 20);

        /// <summary>
        /// 查询导管室和专家交互记录
        /// </summary>
        /// <param name="pageIndex">第几页</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns>记录列表</returns>
        Task<BaseDataResponse<PageResponse<TrackCatheterEvent>>> ListAudioRecordAsync(int pageIndex = 1, int pageSize = 20);
    }
}

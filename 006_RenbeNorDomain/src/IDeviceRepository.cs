using System.Collections.Generic;
using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 设备数据仓储
    /// </summary>
    public interface IDeviceRepository
    {
        /// <summary>
        /// 获取摄像头或信号源
        /// </summary>
        /// <param name="username">电话号码或Id</param>
        /// <returns>设备列表</returns>
        Task<BaseDataResponse<List<DeviceV2Model>>> GetDeviceListAsync(string username,bool is_playback = false);
        
        /// <summary>
        /// 获取会议的信号源列表
        /// </summary>
        /// <param name="signalArray">信号源的Id清单</param>
        /// <returns>设备列表</returns>
        Task<BaseDataResponse<List<DeviceModel>>> GetConsultationSignalListAsync(int[] signalArray);
        
        /// <summary>
        /// 获取遥控设备列表
        /// </summary>
        /// <param name="chatRoomId">聊天室Id</param>
        /// <returns>设备列表</returns>
        Task<BaseDataResponse<List<RemoteControlDeviceModel>>> GetRemoteDeviceListAsync(int chatRoomId);

        /// <summary>
        /// 根据导管室获取回放列表
        /// </summary>
        /// <param name="catheterId">导管室Id</param>
        /// <returns>回放列表</returns>
        Task<BaseDataResponse<List<DeviceModel>>> GetDeviceListByCatheterIdAsync(int catheterId,DeviceType deviceType= DeviceType.BackDevice);

        /// <summary>
        /// 获取Etouch 设备配置列表
        /// </summary>
        /// <param name="catheterId">导管室Id</param>
        /// <param name="userPhone">用户手机号</param>
        /// <returns>设备配置列表</returns>
        Task<List<ETouchDeviceModel>> GetETouchDeviceListAsync(int catheterId,string userPhone,bool isPlayback=false);

        /// <summary>
        /// 删除设备回放
        /// </summary>
        /// <param name="deviceIds">设备Id列表</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> DeleteBackPlay(int[] deviceIds,string startDate, string endDate);
    }
}

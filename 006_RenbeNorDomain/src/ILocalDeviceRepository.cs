using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 本地设备信息
    /// </summary>
    public interface ILocalDeviceRepository
    {
        /// <summary>
        /// 缓存本地设备
        /// </summary>
        /// <param name="localDevice">本地设备</param>
        /// <param name="dbPath">数据文件路径</param>
        /// <returns>true|false</returns>
        Task<bool> SaveLocalDeviceAsync(IEnumerable<LocalDeviceModel> localDevice,string dbPath);

        /// <summary>
        /// 获取本地设备
        /// </summary>
        /// <param name="dbPath">数据文件路径</param>
        /// <returns>本地设备</returns>
        Task<List<LocalDeviceModel>> GetLocalDevicesAsync(string dbPath);
    }
}

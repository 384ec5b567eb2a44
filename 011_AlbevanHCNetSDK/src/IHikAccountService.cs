using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 海康SDk账户服务接口（主服务接口）
    /// </summary>
    public interface IHikAccountService : IDisposable
    {
        /// <summary>
        /// 异步尝试登录设备
        /// </summary>
        /// <param name="ipaddress"></param>
        /// <param name="port"></param>
        /// <param name="account"></param>
        /// <param name="accountPwd"></param>
        /// <returns></returns>
        Task<HikDoResult> TryLoginAsync(string ipaddress, int port, string account, string accountPwd);
        /// <summary>
        /// 异步退出登录
        /// </summary>
        /// <param name="loginId"></param>
        /// <returns></returns>
        Task<HikDoResult> TryLoginOutAsync(int loginId);
        /// <summary>
        /// 重启DVR(海康录像机)
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> TryRebootDVRAsync(int loginId);

        /// <summary>
        /// 尝试获取已登录DVR(海康录像机)信息
        /// </summary>
        /// <param name="loginId"></param>
        /// <returns></returns>
        Task<DvrDevice> TryGetDvrDeviceAsync(int loginId);

        /// <summary>
        /// 清理退出资源
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> CleanUpAsync();
    }
}

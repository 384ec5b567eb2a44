using static Albevan.HCNetSDK.PlayCtrlSDK;
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 设备远程回放模块（远程设备-包括：硬盘录像机、智能IPC（支持SD卡录像回放）、门口机等）
    /// </summary>
    public interface IRemoteBackPlayModule:IPreviewModule
    {
        #region 回放模块
        /// <summary>
        /// 按时间回放录像文件（非SD卡）
        /// IP接入的设备支持按文件回放
        /// SDK先创建一个回放播放实例，用户再通过实例获取码流，回调处理码流进行播放
        /// </summary>
        /// <param name="loginId">已登录设备userId</param>
        /// <param name="channel">通道号</param>
        /// <param name="dateTimeStart"></param>
        /// <param name="dateTimeEnd"></param>
        /// <param name="deccBFUN">解码回调函数</param>
        /// <returns></returns>
        Task<HikDoResult> PlayBackByTimeV40(int loginId, int channel, DateTime dateTimeStart, DateTime dateTimeEnd, DECCBFUN deccBFUN);
        /// <summary>
        /// 按时间回放文件(包括SD卡)
        /// SDK先创建一个回放播放实例，用户再通过实例获取码流，回调处理码流进行播放
        /// 当sycGroup设置为0时接口支持传入-1启用默认通道，即不启用分组锁功能。
        /// 录像回放不支持自动匹配处理，播控SDK无法判断设备源音频编码类型，会显示失败；播控SDK支持手动设置编码类型，用户需要自行选择。
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="channel"></param>
        /// <param name="dateTimeStart"></param>
        /// <param name="dateTimeEnd"></param>
        /// <param name="deccBFUN"></param>
        /// <returns></returns>
        Task<HikDoResult> PlayBackByTimeV50(int loginId, int channel, DateTime dateTimeStart, DateTime dateTimeEnd, DECCBFUN deccBFUN,int? sycGroup=default);
        #endregion

        #region 控制模块
        /// <summary>
        /// 慢放
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> SlowPlayAsync();
        /// <summary>
        /// 快放
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> FastPlayAsync();
        /// <summary>
        /// 正常播放
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> NormalPlayAsync();
        /// <summary>
        /// 逐帧播放
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> OneByOneAsync();
        /// <summary>
        /// 逐帧后退播放
        /// (与逐帧播放配合使用，只有当已经设置逐帧播放时才能调用该接口。)
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> OneByOneBackAsync();

        /// <summary>
        /// 暂停播放
        /// </summary>
        Task<HikDoResult> PauseAsync(bool nPause);
        #endregion
    }
}

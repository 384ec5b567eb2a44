using static Albevan.HCNetSDK.PlayCtrlSDK;
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 本地文件播放模块
    /// 支持文件格式mp4、mkv、avi、mpg
    /// </summary>
    public interface IFilePreviewModule: IRemoteBackPlayModule, IPreviewModule, IDisposable
    {
        /// <summary>
        /// 按文件回放
        /// </summary>
        /// <param name="filePath">文件]路径</param>
        /// <param name="deccBFUN">解码回调函数</param>
        /// <param name="fileEndNotifyAction">文件结束回调</param>
        /// <returns></returns>
        Task<HikDoResult> PlayFile(string filePath, DECCBFUN deccBFUN, FILEENDCALLBACK fileEndNotifyAction = null);

        /// <summary>
        /// 设置播放文件的时间值
        /// </summary>
        /// <param name="nTime">时间值单位为秒</param>
        /// <returns></returns>
        Task<HikDoResult> SetPlayedTimeEx(uint nTime);

        /// <summary>
        /// 获取播放文件总时间
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> PlayM4_GetFileTimeAsync();

        /// <summary>
        /// 获取播放文件总时间
        /// </summary>
        /// <returns></returns>
        HikDoResult PlayM4_GetFileTime();

        /// <summary>
        /// 获取播放进度
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> PlayM4_GetPlayedTimeAsync();

        /// <summary>
        /// 获取播放进度
        /// </summary>
        /// <returns></returns>
        HikDoResult PlayM4_GetPlayedTime();
    }
}

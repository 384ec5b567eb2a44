using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 视频文件下载模块，下载某设备某段时间的录像
    /// </summary>
    public interface IDownloadModule
    {
        /// <summary>
        /// 按时间下载录像文件
        /// 参数说明：
        /// userId：调用注册设备接口时返回的 user ID
        /// 通道号：回放录像的通道号
        /// filePath：下载后的录像文件保存的路径文件名
        /// startTime：下载起始时间
        /// endTime：下载结束时间
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> DownloadFileByTimeAsync(int loginId, uint channel, string filePath, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 获取按时间下载的进度
        /// 参数说明：
        /// hFileHandle：下载文件操作接口
        /// lppOutBuffer：数据缓冲区，用来存储当前文件下载进度
        /// dwOutLen：数据缓冲区长度
        /// lpBytesReturned：实际返回数据长度
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> GetDownloadPosAsync(int downHandler);

        /// <summary>
        /// 获取下载进度
        /// </summary>
        /// <param name="downHandler"></param>
        /// <returns></returns>
        HikDoResult GetDownloadPos(int downHandler);

        /// <summary>
        /// 停止下载录像段文件
        /// 参数说明：
        /// hFileHandle：下载文件操作接口
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> StopDownloadFileAsync(int downHandler);

        /// <summary>
        /// 停止下载录像文件
        /// </summary>
        /// <param name="downHandler"></param>
        /// <returns></returns>
        HikDoResult StopDownloadFile(int downHandler);
    }
}

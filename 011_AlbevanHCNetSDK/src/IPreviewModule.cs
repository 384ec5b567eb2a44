using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 海康预览（点播/回放）模块接口
    /// 实时预览--开始预览--预览图像/获取码流/预览抓图/预览显示控制/获取预览状态/获取流播放句柄/结束预览
    /// </summary>
    public interface IPreviewModule : IDisposable
    {
        /// <summary>
        /// 关闭连接
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> ClosePreviewAsync();

        /// <summary>
        /// 获取播放句柄
        /// </summary>
        /// <returns>播放句柄</returns>
        int GetPlayHandler();

        /// <summary>
        /// 判断视频播放状态
        /// </summary>
        /// <returns></returns>
        bool GetPlayStatus();

        #region 辅助模块
        /// <summary>
        /// 获取系统时间（异步）
        /// </summary>
        /// <returns>DateTime</returns>
        Task<DateTime?> GetSystemTimeAsync();

        /// <summary>
        /// 获取系统时间（同步）
        /// </summary>
        /// <returns></returns>
        DateTime? GetSystemTime();
        #endregion

        #region 录像
        /// <summary>
        /// 开始录像
        /// </summary>
        /// <param name="sFileName">存储录像的文件名，文件类型为mp4</param>
        /// <returns>成功返回Bool.True;失败：Result Code</returns>
        Task<HikDoResult> StartSaveDataAsync(string sFileName, uint dwTransType = 1);
        /// <summary>
        /// 停止录像
        /// </summary>
        /// <returns>成功返回Bool.True;失败：Result Code</returns>
        Task<HikDoResult> StopSaveDataAsync();

        #endregion

        #region 抓图
        /// <summary>
        /// 抓取BMP图片
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> PlayM4BMPPictureAsync();
        /// <summary>
        /// 抓取JPEG图片
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> PlayM4JPEGPictureAsync();
        #endregion

        #region 异常消息回调
        /// <summary>
        /// 设置异常消息回调函数
        /// 当发生异常时回调函数会获取异常的类型。
        /// 数据说明：pUser[out]：用户数据 dwType[out]：异常类型，详见结构体 NET_DVR_EXCEPTION_INFO
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> SetExceptionCallBack(CHCNetSDK.EXCEPYIONCALLBACK exceptionCallbck);
        #endregion

        #region 视频信号状态检测
        /// <summary>
        /// 视频输入信号状态检测
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<HikDoResult> CheckSignalStaticAsync(int loginId, int channel);

        #endregion
    }
}

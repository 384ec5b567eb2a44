using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 参数配置模块
    /// </summary>
    public interface IParamsConfigModule
    {
        #region 图像效果配置
        /// <summary>
        /// 获取客户端图像显示效果参数
        /// </summary>
        /// <param name="realHandle"></param>
        /// <param name="bright"></param>
        /// <param name="contrast"></param>
        /// <param name="saturation"></param>
        /// <param name="hueValue"></param>
        /// <returns></returns>
        HikDoResult ClientGetVideoEffect(int realHandle, ref uint bright, ref uint contrast, ref uint saturation, ref uint hueValue);
        /// <summary>
        /// 设置客户端图像显示效果参数
        /// </summary>
        /// <param name="realHandle"></param>
        /// <param name="bright"></param>
        /// <param name="contrast"></param>
        /// <param name="saturation"></param>
        /// <param name="hueValue"></param>
        /// <returns></returns>
        HikDoResult ClientSetVideoEffect(int realHandle, uint bright, uint contrast, uint saturation, uint hueValue);
        /// <summary>
        /// 获取DVR视频参数
        /// </summary>
        /// <param name="realHandle"></param>
        /// <param name="channel"></param>
        /// <param name="bright"></param>
        /// <param name="contrast"></param>
        /// <param name="saturation"></param>
        /// <param name="hueValue"></param>
        /// <returns></returns>
        HikDoResult GetVideoEffect(int realHandle,int channel,  ref uint bright, ref uint contrast, ref uint saturation, ref uint hueValue);
        /// <summary>
        /// 设置DVR视频参数
        /// </summary>
        /// <param name="realHandle"></param>
        /// <param name="channel"></param>
        /// <param name="bright"></param>
        /// <param name="contrast"></param>
        /// <param name="saturation"></param>
        /// <param name="hueValue"></param>
        /// <returns></returns>
        HikDoResult SetVideoEffect(int realHandle, int channel, uint bright, uint contrast, uint saturation, uint hueValue);  
        #endregion

        #region 音频配置
        /// <summary>
        /// 获取 DVR 语音对讲参数（压缩格式）
        /// 用户可通过该接口调用获得当前DVR 语音对讲使用的参数（压缩格式）。
        /// 其中压缩音频参数类型：NET_DVR_COMPRESS_AUDIO_DEMO 可参考设置语音对讲的音频参数。
        /// </summary>
        /// <param name="loginHand"></param>
        /// <param name="compression"></param>
        /// <returns></returns>
        HikDoResult GetDVRAudioConfig(int loginHand, ref CHCNetSDK.NET_DVR_COMPRESSION_AUDIO compression);
        #endregion

        #region SDK本地配置
        /// <summary>
        /// 设置SDK本地配置参数，eT_SDK_LOCAL_CFG_TYPE 需看文档说明，需添加新的结构体参与配置
        /// </summary>
        /// <param name="eT_SDK_LOCAL_CFG_TYPE"></param>
        /// <param name="nET_DVR_LOCAL_GENERAL"></param>
        /// <returns></returns>
        HikDoResult SetSDKLocalCfg(CHCNetSDK.NET_SDK_LOCAL_CFG_TYPE eT_SDK_LOCAL_CFG_TYPE, ref CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG nET_DVR_LOCAL_GENERAL);
        /// <summary>
        /// 获取SDK本地配置参数，eT_SDK_LOCAL_CFG_TYPE 需看文档说明，需添加新的结构体参与配置
        /// </summary>
        /// <param name="eT_SDK_LOCAL_CFG_TYPE"></param>
        /// <param name="nET_DVR_LOCAL_GENERAL"></param>
        /// <returns></returns>
        HikDoResult GetSDKLocalCfg(CHCNetSDK.NET_SDK_LOCAL_CFG_TYPE eT_SDK_LOCAL_CFG_TYPE, ref CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG nET_DVR_LOCAL_GENERAL);
        #endregion

        #region 设备参数配置管理
        /// <summary>
        /// 获取设备工作状态
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        HikDoResult GetDeviceWorkState(int userId);
        /// <summary>
        /// 获取设备设备网络参数
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<HikDoResult> GetDeviceNetParams(int userId);

        /// <summary>
        /// 设置设备设备网络参数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="m_struNetCfg"></param>
        /// <returns></returns>
        Task<HikDoResult> SetDeviceNetParams(int userId, CHCNetSDK.NET_DVR_NETCFG_V30 m_struNetCfg);
        /// <summary>
        /// 获取设备压缩参数
        /// 压缩编码参数包括主码流压缩编码参数和辅码流压缩编码参数，包括码流类型、分辨率、码率和图像参数等。
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<HikDoResult> GetCompressCfg_V30(int userId, int channel);
        /// <summary>
        /// 设置设备压缩参数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="channel"></param>
        /// <param name="compresscfg_V30"></param>
        /// <returns></returns>
        Task<HikDoResult> SetCompressCfg_V30(int userId, int channel, CHCNetSDK.NET_DVR_COMPRESSIONCFG_V30 compresscfg_V30);

        /// <summary>
        /// 获取IP通道参数：IP接入配置信息
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        HikDoResult GetIPParaCfg_V30(int userId);

        /// <summary>
        /// 获取图片参数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<HikDoResult> GetPicCfg_V30(int userId, int channel);

        /// <summary>
        /// 设置图片参数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="channel"></param>
        /// <param name="nET_DVR_PICCFG_"></param>
        /// <returns></returns>
        Task<HikDoResult> SetPicCfg_V30(int userId, int channel, CHCNetSDK.NET_DVR_PICCFG_V40 nET_DVR_PICCFG_);
        #endregion
    }
}

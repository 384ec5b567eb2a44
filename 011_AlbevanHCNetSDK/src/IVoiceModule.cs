using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    ///  语音对讲设置
    ///  语音对讲时要求设备已经登录，如果设置对讲语音通道或发送语音数据时操作失败可以通过 NET_DVR_GetLastError 获取错误码。
    ///  <para>注意：
    ///  1、在C#中，音频设置在H264为加载库文件AudioIntercom.dll。
    ///  2、使用回调方式进行对讲时，DVR所支持的PCM等音频格式均是直接进行操作，这对默认使用单声道的格式没有任何影响；
    ///  3、如果要在对讲时使用双声道，一定要使用双声道的PCM格式，不能直接将NET_DVR_CBGetPCMData函数中的pDataBuf中的1/2进行直接删除。
    ///  4、对讲是支持双向发声的。
    /// </para>
    /// </summary>
    public interface IVoiceModule : IDisposable
    {
        /// <summary>
        /// 打开语音对讲通道
        /// 可以通过启动语音对讲实现语音转发功能，此功能相当于广播功能，设备上有几个对讲通道，就可以实现几路语音同时转发。
        /// 请注意开启语音对讲和开启预览的顺序，要在开启预览之前开启语音对讲。
        /// 语音对讲已经提供了直接使用采集设备音频的接口，这样应用程序就不需要再自行进行实现，并可以使用设备上所连接的语音输入设备。
        /// PS：设备必需已经登录。老版本使用参数IPCServer建立通道，现不再使用该参数。
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> OpenVoice(int loginId, uint channel);
        /// <summary>
        /// 关闭语音对讲
        /// 语音对讲时要求设备已经登录，如果设置对讲语音通道或发送语音数据时操作失败可以通过 NET_DVR_GetLastError 获取错误码。
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> CloseVoice();

        /// <summary>
        /// 获取语音解码句柄
        /// </summary>
        /// <returns></returns>
        HikDoResult GetVoiceHandle();
        /// <summary>
        /// 获取语音对讲通道状态
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<HikDoResult> GetVoiceChannelStatus(int loginId, uint channel);
    }
}

using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 设备抓图接口
    /// </summary>
    public interface IDeviceCaptureModule
    {
        /// <summary>
        /// 设备通道抓图，保存文件到用户指定的设备存储介质里
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="channel">channel 起始值为1</param>
        /// <param name="wQuality">0--高质量, 1--一般质量, 2--低质量</param>
        /// <returns></returns>
        Task<HikDoResult> CapturePicture_V50Async(int userId, int channel, int wQuality);
    }
}

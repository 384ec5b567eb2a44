using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// PTZ控制模块
    /// </summary>
    public interface IPTZControlModule
    {
        /// <summary>
        /// PTZ带速度控制
        /// PTZ转动时，通过设置PTZ速度来控制转动快慢。
        /// </summary>
        /// <param name="lRealHandle"></param>
        /// <param name="dwPTZCommand"></param>
        /// <param name="dwStop"></param>
        /// <param name="dwSpeed"></param>
        /// <returns></returns>
        Task<HikDoResult> PTZControlWithSpeedAsync(int lRealHandle, uint dwPTZCommand, uint dwStop, uint dwSpeed = 2);

        /// <summary>
        /// PTZ带速度控制
        /// PTZ转动时，通过设置PTZ速度来控制转动快慢。
        /// </summary>
        /// <param name="lRealHandle"></param>
        /// <param name="dwPTZCommand"></param>
        /// <param name="dwStop"></param>
        /// <param name="dwSpeed"></param>
        /// <returns></returns>
        HikDoResult PTZControlWithSpeed(int lRealHandle, uint dwPTZCommand, uint dwStop, uint dwSpeed = 2);

        /// <summary>
        /// PTZ预置点操作
        /// </summary>
        /// <param name="lRealHandle"></param>
        /// <returns></returns>
        Task<HikDoResult> PTZControlPresetAsync(int lRealHandle);
    }
}

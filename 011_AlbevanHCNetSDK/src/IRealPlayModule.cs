using static Albevan.HCNetSDK.PlayCtrlSDK;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 实时预览播放模块
    /// </summary>
    public interface IRealPlayModule : IPreviewModule
    {
        /// <summary>
        /// 开始预览（SDk实时预览模块）
        /// PS:仅支持.net and windows
        /// </summary>
        /// <param name="linkMode"></param>
        /// <param name="streamType"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<HikDoResult> StartRealPlayV40(int loginId, int channel, DECCBFUN deccBFUN, StreamType streamType = StreamType.MainStream, LinkMode linkMode = LinkMode.TCP);
    }
}

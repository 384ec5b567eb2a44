/*
 * Holds the current screen, stream and video types as settable properties. When an instance is
 * created, the screen type follows SettingConfig's split mode (six-way gives RealTimeSix, else
 * RealTimeFour) and the stream follows its definition (Smooth gives SubStream, else MainStream).
 */
using static CybeLix.RenbeNor.Setting;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    public class CacheAccessor
    {
        public bool ETouchInited
        {
            get; set;
        }
        /// <summary>
        /// 屏幕类型
        /// </summary>
        public ScreenType CurScreenType { get; set; } = SettingConfig.ScreenType == (int)global::RenbeNor.Domain.ScreenType._6SplitScreen ? ScreenType.RealTimeSix : ScreenType.RealTimeFour;

        /// <summary>
        /// 码流类型
        /// </summary>
        public StreamType CurStreamType { get; set; } = SettingConfig.DefinitionType == (int)RenbeNor.VideoStreamType.Smooth ? StreamType.SubStream : StreamType.MainStream;

        /// <summary>
        /// 影像类型 实时 回放 筛选回放 截图回放
        /// </summary>
        public VideoType CurVideoType { get; set; } = VideoType.Real;
    }
}

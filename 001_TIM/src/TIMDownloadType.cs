using System.ComponentModel;

namespace TIM
{
    /// <summary>
    /// Selects which attachment kind a download fetches; the numbers must match what the IM layer
    /// expects.
    /// </summary>
    public enum TIMDownloadType
    {
        /// <summary>
        /// 视频缩略图
        /// </summary>
        [Description("视频缩略图")]
        kTIMDownload_VideoThumb = 0,

        /// <summary>
        /// 文件
        /// </summary>
        [Description("文件")]
        kTIMDownload_File = 1,

        /// <summary>
        /// 视频
        /// </summary>
        [Description("视频")]
        kTIMDownload_Video = 2,

        /// <summary>
        /// 声音
        /// </summary>
        [Description("声音")]
        kTIMDownload_Sound = 3,
        TIM_FILE = kTIMDownload_File,
        TIM_VIDEO = kTIMDownload_Video,
    }
}

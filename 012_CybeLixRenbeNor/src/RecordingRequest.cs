namespace CybeLix.RenbeNor;

/// <summary>
/// Settings for one recording run. Mode, WindowTitle, OutputFile and IsAudioEnabled are passed to
/// the recorder as arguments, in that order.
/// </summary>
public class RecordingRequest
{
    /// <summary>
    /// 录制模式（Program、Window、Fullscreen）
    /// </summary>
    public string Mode { get; set; } = "Program";
    /// <summary>
    /// 需要录制的窗口标题
    /// </summary>
    public string WindowTitle { get; set; } = "";
    /// <summary>
    /// 录制视频文件输出的文件地址
    /// </summary>
    public string OutputFile { get; set; } = "";
    /// <summary>
    /// 是否录制音频
    /// </summary>
    public bool IsAudioEnabled { get; set; }
    /// <summary>
    /// 需要录制的音频输入设备
    /// </summary>
    public string AudioInputDevice { get; set; } = "";
    /// <summary>
    /// 需要录制的音频输出设备
    /// </summary>
    public string AudioOutputDevice { get; set; } = "";
}

/*
 * Groups a sample rate, a channel count and an FFmpeg sample format as mutable settings; being a
 * record, instances compare equal when all three values match.
 */
using FFmpeg.AutoGen.Abstractions;

namespace Albevan.FFMPEG;

public record SwrOptParams
{
    #region Fields
    private int _rate;
    private int _ch;
    private AVSampleFormat _sampleFormat;
    #endregion

    #region Public Properties
    public int Rate { get => _rate; set => _rate = value; }
    public int Channel { get => _ch; set => _ch = value; }
    public AVSampleFormat SampleFormat { get => _sampleFormat; set => _sampleFormat = value; }
    #endregion
}

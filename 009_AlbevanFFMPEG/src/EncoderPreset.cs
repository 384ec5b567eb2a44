/*
 * Lists encoder presets from UltraFast to VerySlow, each tagged with a lowercase Description
 * string that gives the preset's text form, readable through reflection.
 */
using System.ComponentModel;

namespace Albevan.FFMPEG;

/// <summary>
/// No values are set, so members number 0 to 8 in declared order, and UltraFast is the default.
/// </summary>
public enum EncoderPreset
{
    [Description("ultrafast")]
    UltraFast,
    [Description("superfast")]
    SuperFast,
    [Description("veryfast")]
    VeryFast,
    [Description("faster")]
    Faster,
    [Description("fast")]
    Fast,
    [Description("medium")]
    Medium,
    [Description("slow")]
    Slow,
    [Description("slower")]
    Slower,
    [Description("veryslow")]
    VerySlow
}

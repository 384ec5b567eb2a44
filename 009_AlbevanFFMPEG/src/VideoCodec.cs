/*
 * Names video codec choices by integer values, with Default as zero; members are not in numeric
 * order.
 */
namespace Albevan.FFMPEG;

public enum VideoCodec : int
{
    Default = 0,
    H263 = 4,
    H263I = 20,
    H263P = 19,
    H264 = 27,
    H265 = 173,
    WMV = 71,
    MPEG = 1,
    MPEG2 = 2,
    MPEG4 = 12,
    VP8 = 139,
    VP9 = 167,
    Theora = 30,
    Dirac = 116,
    MJPEG = 7,
    AV1 = 226,
    DV = 24,
    Cinepak = 43
}

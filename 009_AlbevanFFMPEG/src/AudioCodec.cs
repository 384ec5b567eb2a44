/*
 * Names audio codec choices by integer values, with Default mapped to zero.
 */
namespace Albevan.FFMPEG;

public enum AudioCodec : int
{
    Default = 0,
    AAC = 0x15002,
    AC3 = 0x15003,
    MP3 = 0x15001,
    WMA = 0x15008,
    Vorbis = 0x15005
}

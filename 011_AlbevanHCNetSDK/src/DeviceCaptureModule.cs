/*
 * Captures one still picture from a device channel through the SDK and returns its bytes as Data,
 * or the SDK error from the error service.
 */
namespace Albevan.HCNetSDK;

public class DeviceCaptureModule(IErrorService _errorService) : IDeviceCaptureModule
{
    public async Task<HikDoResult> CapturePicture_V50Async(int userId, int channel, int wQuality)
    {
        CHCNetSDK.NET_DVR_PICPARAM_V50 struPicV50Param = new CHCNetSDK.NET_DVR_PICPARAM_V50
        {
            struJpegPara =
            {
                wPicSize = 5,
                wPicQuality = (ushort)wQuality,
            },
            byPicFormat = 0, //0 是jpeg 
            byCapturePicType = 0, // 0-正常;1-降噪;2-减少发灰;3-降低照度的亮度;4-高亮度改善
        };

        // A fixed buffer of 1920*1080*4 = 8,294,400 bytes receives the picture, and the SDK
        // reports in dwRetSize how many bytes it wrote.
        int dwPicSize = 1920 * 1080 * 4;
        byte[] sPicBuffer = new byte[dwPicSize];
        uint dwRetSize = 0;
        if (await Task.Run(() => { return CHCNetSDK.NET_DVR_CapturePicture_V50(userId, channel, struPicV50Param, sPicBuffer, dwPicSize, ref dwRetSize); }).ConfigureAwait(false))
        {
            // Only the dwRetSize bytes that were written are copied out, so Data holds just the
            // picture; the large buffer is zeroed on both paths.
            byte[] tmpByte = new byte[dwRetSize];
            Array.Copy(sPicBuffer, tmpByte, dwRetSize);
            Array.Clear(sPicBuffer);
            return new HikDoResult(tmpByte);
        }
        else
        {
            Array.Clear(sPicBuffer);
            return _errorService.GetError();
        }
    }
}

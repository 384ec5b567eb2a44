/*
 * Plays a recorded video file from disk through one PlayCtrlSDK play port, which is held in the
 * inherited _rendPort. PlayFile first stores the caller's callbacks in fields. PlayAsync then
 * reads them on a worker thread, gets the port, registers the callbacks, opens the file and starts
 * playback. The seek and time-query methods work only on that same port, so they are meaningful
 * only after PlayFile succeeds. ClosePreviewAsync stops playback, closes the file, resets two
 * decode buffers and frees the port, then disposes, which clears the end-of-file callback before
 * calling base disposal.
 */
namespace Albevan.HCNetSDK;

/// <summary>
/// 回放Sdk
/// </summary>
public class FilePreviewModule(IErrorService errorService) : RemoteBackPlayModule(errorService), IFilePreviewModule
{
    /// <summary>
    /// Holding the delegate in a field keeps it reachable for as long as the module lives, so the
    /// garbage collector cannot collect it while the native player may still call it.
    /// </summary>
    private PlayCtrlSDK.FILEENDCALLBACK _fileEndCallback;

    /// <summary>
    /// 硬盘或本地录像数据回放,支持文件的软解码
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="deccBFUN"></param>
    /// <param name="fileEndNotifyAction"></param>
    /// <returns></returns>
    public async Task<HikDoResult> PlayFile(string filePath, PlayCtrlSDK.DECCBFUN deccBFUN,
        PlayCtrlSDK.FILEENDCALLBACK fileEndNotifyAction = null)
    {
        // A missing file fails at once, before any port is taken or any callback is stored.
        if (!File.Exists(filePath))
        {
            return new HikDoResult(false, "文件地址不存在");
        }

        // Both callbacks are stored before PlayAsync because its worker-thread lambda reads them
        // from these fields, not from parameters.
        _fileEndCallback = fileEndNotifyAction;
        _deccbFunCallBack = deccBFUN;
        var doResult = await PlayAsync(filePath);
        // A failed start frees the port, so the module does not report playing.
        if (!doResult.Success) await ClosePreviewAsync();
        return doResult;
    }

    /// <summary>
    /// 播放的异步封装
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    private async Task<HikDoResult> PlayAsync(string filePath)
    {
        // The blocking native calls run on the thread pool. Each failing step returns early and
        // leaves the port it obtained, and PlayFile's cleanup then releases it.
        return await Task.Run(() =>
        {
            //获取一个通道供streampRaw使用
            if (!PlayCtrlSDK.PlayM4_GetPort(ref _rendPort))
            {
                return new HikDoResult(false, "获取码流失败");
            }

            // The end-of-file callback is registered only when the caller supplied one.
            if (_fileEndCallback != null)
            {
                //设置文件尾回调用于结束
                PlayCtrlSDK.PlayM4_SetFileEndCallback(_rendPort, _fileEndCallback, IntPtr.Zero);
            }

            if (!PlayCtrlSDK.PlayM4_OpenFile(_rendPort, filePath))
            {
                return new HikDoResult(false, "打开文件失败");
            }

            // The decode callback is optional, but once supplied, a failure to register it aborts
            // playback.
            if (_deccbFunCallBack != null)
            {
                if (!PlayCtrlSDK.PlayM4_SetDecCallBack(_rendPort, _deccbFunCallBack))
                {
                    return new HikDoResult(false, "设置解码回调失败");
                }
            }

            if (!PlayCtrlSDK.PlayM4_Play(_rendPort, IntPtr.Zero))
            {
                return new HikDoResult(false, "解码失败");
            }

            // On success the result carries the port number that was obtained.
            return new HikDoResult(_rendPort);
        });
    }

    /// <summary>
    /// 设置当前播放时间
    /// </summary>
    /// <param name="nTime">指定开始播放的时刻，单位为毫秒，代表距离第一帧数据的相对时间,超过文件的播放长度则认为该函数返回失败,时间不能大于文件播放长度</param>
    /// <returns></returns>
    public async Task<HikDoResult> SetPlayedTimeEx(uint nTime)
    {
        // Seeks on the port opened by PlayFile; for example, nTime = 90000 jumps to 1:30 after the
        // first frame.
        return await Task.Run(() =>
        {
            //设置当前播放时间
            if (!PlayCtrlSDK.PlayM4_SetPlayedTimeEx(_rendPort, nTime))
            {
                return new HikDoResult(false, "设置播放时间失败");
            }

            return new HikDoResult(true);
        });
    }

    /// <summary>
    /// 异步获取文件时间信息
    /// </summary>
    /// <returns></returns>
    public async Task<HikDoResult> PlayM4_GetFileTimeAsync()
    {
        // Wraps the native return value in a result with no success check, unlike SetPlayedTimeEx;
        // the sync twin below does the same on the caller's thread.
        return await Task.Run(() => new HikDoResult(PlayCtrlSDK.PlayM4_GetFileTime(_rendPort)));
    }

    /// <summary>
    /// 获取文件时间信息
    /// </summary>
    /// <returns></returns>
    public HikDoResult PlayM4_GetFileTime()
    {
        return new HikDoResult(PlayCtrlSDK.PlayM4_GetFileTime(_rendPort));
    }

    /// <summary>
    /// 异步获取播放过的时间
    /// </summary>
    /// <returns></returns>
    public async Task<HikDoResult> PlayM4_GetPlayedTimeAsync()
    {
        // Same as PlayM4_GetPlayedTime below, except that it runs on the thread pool.
        return await Task.Run(() => new HikDoResult(PlayCtrlSDK.PlayM4_GetPlayedTime(_rendPort)));
    }

    /// <summary>
    /// 获取播放过的时间
    /// </summary>
    /// <returns></returns>
    public HikDoResult PlayM4_GetPlayedTime()
    {
        return new HikDoResult(PlayCtrlSDK.PlayM4_GetPlayedTime(_rendPort));
    }

    /// <summary>
    /// 播放的关闭
    /// </summary>
    /// <returns></returns>
    public override async Task<HikDoResult> ClosePreviewAsync()
    {
        // A negative port means nothing is open, so it returns the parameterless result used
        // elsewhere for success, without touching the SDK.
        if (_rendPort < 0) return new HikDoResult();

        var doResult = await StopAsync();
        // Dispose runs after the stop attempt whatever that attempt reported.
        Dispose();
        return doResult;
    }

    private async Task<HikDoResult> StopAsync()
    {
        return await Task.Run(() =>
        {
            // The native return values are ignored here, so only an exception turns into a failure
            // result, carrying its message.
            try
            {
                PlayCtrlSDK.PlayM4_Stop(_rendPort);

                PlayCtrlSDK.PlayM4_CloseFile(_rendPort);

                //把下面的解码缓冲区释放掉
                PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 3);

                PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 4);

                //释放通道
                PlayCtrlSDK.PlayM4_FreePort(_rendPort);
                return new HikDoResult();
            }
            catch (Exception e)
            {
                return new HikDoResult(false, e.Message);
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Clears the end-of-file delegate so this module no longer references it, then defers to base
    /// disposal.
    /// </summary>
    public override void Dispose()
    {
        this._fileEndCallback = null;
        base.Dispose();
    }
}

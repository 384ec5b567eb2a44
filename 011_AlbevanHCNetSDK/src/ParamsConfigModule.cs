/*
 * Wraps CHCNetSDK device-configuration calls behind results of type HikDoResult. Each method makes
 * one native call. On success it returns an empty success result or one carrying the structure
 * that was read, and on failure it returns whatever errorService.GetError produces. Methods that
 * exchange structures allocate an unmanaged buffer of Marshal.SizeOf bytes and copy the structure
 * in. They then call a Get or Set config function with a command and a channel, copy the buffer
 * back into the structure only when the call succeeded, and free the buffer. Several methods run
 * on the thread pool. The class keeps no state besides errorService, so calls can come in any
 * order once the caller holds a valid login or real-play handle.
 */
using System.Runtime.InteropServices;
using Albevan.HCNetSDK;

namespace Albevan.HCNetSDK;

/// <summary>
/// 参数配置及视频特征Sdk
/// 包括异常状态，设备参数，视频配置，视频特性分析配置，图像特性配置
/// </summary>
public class ParamsConfigModule : IParamsConfigModule
{
    /// <summary>
    /// Shared by every method to turn a failed native call into a failure result.
    /// </summary>
    private readonly IErrorService errorService;


    public ParamsConfigModule(IErrorService errorService)
    {
        this.errorService = errorService;
    }

    /// <summary>
    /// 获取下载录像时的亮度，比如度，色度，饱和度
    /// </summary>
    /// <param name="realHandle">RealEventHandler返回的句柄</param>
    /// <param name="bright">亮度值（0-255）HIK_VIDEOEFFECT_MAX_VALUE</param>
    /// <param name="contrast">对比度值（0-255）</param>
    /// <param name="saturation">饱和度值（0-255）</param>
    /// <param name="hueValue">色度值（0-255）</param>
    /// <returns></returns>
    public HikDoResult ClientGetVideoEffect(int realHandle, ref uint bright,
        ref uint contrast, ref uint saturation, ref uint hueValue)
    {
        // The four values are passed by ref, so the native call writes brightness, contrast,
        // saturation and hue straight into the caller's variables.
        if (CHCNetSDK.NET_DVR_ClientGetVideoEffect(realHandle, ref bright, ref contrast, ref saturation, ref hueValue))
        {
            return new HikDoResult();
        }

        return errorService.GetError();
    }

    /// <summary>
    /// 设置下载录像时的亮度，比如度，色度，饱和度
    /// </summary>
    /// <param name="realHandle"></param>
    /// <param name="bright"></param>
    /// <param name="contrast"></param>
    /// <param name="saturation"></param>
    /// <param name="hueValue"></param>
    /// <returns></returns>
    public HikDoResult ClientSetVideoEffect(int realHandle, uint bright,
        uint contrast, uint saturation, uint hueValue)
    {
        // The values go to the SDK unchecked, so any range enforcement happens natively.
        if (CHCNetSDK.NET_DVR_ClientSetVideoEffect(realHandle, bright, contrast, saturation, hueValue))
        {
            return new HikDoResult();
        }
        return errorService.GetError();
    }

    /// <summary>
    /// 获取设备音频参数
    /// </summary>
    /// <param name="loginHand"></param>
    /// <param name="compression"></param>
    /// <returns></returns>
    public HikDoResult GetDVRAudioConfig(int loginHand, ref CHCNetSDK.NET_DVR_COMPRESSION_AUDIO compression)
    {
        uint dwReturned = 0;
        // The buffer is sized from the managed layout of the structure, and the same byte count is
        // passed to the SDK as the buffer length.
        int num = Marshal.SizeOf(compression);
        var ptrCompression = Marshal.AllocHGlobal(num);

        try
        {
            Marshal.StructureToPtr(compression, ptrCompression, true);
            var result = CHCNetSDK.NET_DVR_GetDVRConfig(loginHand,
                1058, 255, ptrCompression,
                (uint)num, ref dwReturned);
            if (result)
            {
                // The caller's structure is overwritten only on success; on failure the ref
                // argument keeps the value it came in with.
                compression = Marshal.PtrToStructure<CHCNetSDK.NET_DVR_COMPRESSION_AUDIO>(ptrCompression);
                return new HikDoResult();
            }

            return errorService.GetError();
        }
        finally
        {
            // Freed in finally, so the unmanaged buffer is released even if marshaling throws.
            Marshal.FreeHGlobal(ptrCompression);
        }
    }

    /// <summary>
    /// 获取前端设备视频参数
    /// </summary>
    /// <param name="realHandle">通道号</param>
    /// <param name="channel"></param>
    /// <param name="bright">亮度值（0-255）HIK_VIDEOEFFECT_MAX_VALUE</param>
    /// <param name="contrast">对比度值（0-255）</param>
    /// <param name="saturation">饱和度值（0-255）</param>
    /// <param name="hueValue">色度值（0-255）</param>
    /// <returns></returns>
    public HikDoResult GetVideoEffect(int realHandle, int channel,
        ref uint bright, ref uint contrast,
        ref uint saturation, ref uint hueValue)
    {
        // Unlike the Client variants, which take only a handle, this reads the effect values for
        // an explicit channel; results again land in the ref arguments.
        if (CHCNetSDK.NET_DVR_GetVideoEffect(realHandle, channel, ref bright, ref contrast, ref saturation,
                ref hueValue))
        {
            return new HikDoResult();
        }
        return errorService.GetError();
    }

    /// <summary>
    /// 设置前端设备视频参数
    /// 亮度，对比度，饱和度，色度
    /// </summary>
    /// <param name="realHandle">通道号</param>
    /// <param name="channel"></param>
    /// <param name="bright">亮度值（0-255）</param>
    /// <param name="contrast">对比度值（0-255）</param>
    /// <param name="saturation">饱和度值（0-255）</param>
    /// <param name="hueValue">色度值（0-255）</param>
    /// <returns></returns>
    public HikDoResult SetVideoEffect(int realHandle, int channel,
        uint bright, uint contrast, uint saturation, uint hueValue)
    {
        // The four values are sent unchecked to the given channel, and success or failure comes
        // only from the native return flag.
        if (CHCNetSDK.NET_DVR_SetVideoEffect(realHandle, channel, bright, contrast, saturation,
                hueValue))
        {
            return new HikDoResult();
        }

        return errorService.GetError();
    }


    /// <summary>
    /// 设置SDK本地配置
    /// </summary>
    /// <param name="eT_SDK_LOCAL_CFG_TYPE">配置的类型</param>
    /// <param name="nET_DVR_LOCAL_GENERAL">具体的配置参数</param>
    /// <returns></returns>
    public HikDoResult SetSDKLocalCfg(CHCNetSDK.NET_SDK_LOCAL_CFG_TYPE eT_SDK_LOCAL_CFG_TYPE,
        ref CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG nET_DVR_LOCAL_GENERAL)
    {
        // The structure is passed by ref straight to the native call, so no manual buffer is
        // allocated and any changes the SDK makes are visible to the caller.
        if (CHCNetSDK.NET_DVR_SetSDKLocalCfg(eT_SDK_LOCAL_CFG_TYPE, ref nET_DVR_LOCAL_GENERAL))
        {
            return new HikDoResult();
        }
        return errorService.GetError();
    }

    /// <summary>
    /// 获取SDK本地配置
    /// </summary>
    /// <param name="eT_SDK_LOCAL_CFG_TYPE">SDK本地配置枚举类型</param>
    /// <param name="nET_DVR_LOCAL_GENERAL">具体的SDK本地配置参数</param>
    /// <returns></returns>
    public HikDoResult GetSDKLocalCfg(CHCNetSDK.NET_SDK_LOCAL_CFG_TYPE eT_SDK_LOCAL_CFG_TYPE,
        ref CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG nET_DVR_LOCAL_GENERAL)
    {
        // Uses the same by-ref pattern as SetSDKLocalCfg, so on success the caller's structure
        // holds the configuration that was read.
        if (CHCNetSDK.NET_DVR_GetSDKLocalCfg(eT_SDK_LOCAL_CFG_TYPE, ref nET_DVR_LOCAL_GENERAL))
        {
            return new HikDoResult();
        }

        return errorService.GetError();
    }

    /// <summary>
    /// 获取设备工作状态
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public HikDoResult GetDeviceWorkState(int userId)
    {
        // The condition structure is built with both search flags at 0 and its arrays allocated
        // before it is marshaled into unmanaged memory.
        CHCNetSDK.NET_DVR_GETWORKSTATE_COND byFindHardByCond = new CHCNetSDK.NET_DVR_GETWORKSTATE_COND()
        {
            byFindHardByCond = 0,
            dwFindHardStatus = new uint[33],
            byFindChanByCond = 0,
            dwFindChanNo = new uint[512]
        };
        // This is the size of the condition structure and is passed as the input-buffer length of
        // the call.
        int dwOutBufferSize = Marshal.SizeOf(byFindHardByCond);
        var ptrGetWorkState = Marshal.AllocHGlobal(dwOutBufferSize);
        try
        {
            Marshal.StructureToPtr(byFindHardByCond, ptrGetWorkState, true);
            CHCNetSDK.NET_DVR_WORKSTATE_V40 netDvrWorkStateV40 = new();
            int workStateSize = Marshal.SizeOf(netDvrWorkStateV40);
            var ptrWorkState = Marshal.AllocHGlobal(workStateSize);
            IntPtr statusList = IntPtr.Zero;
            try
            {
                Marshal.StructureToPtr(netDvrWorkStateV40, ptrWorkState, true);
                // A 4-byte buffer receives the status output of the call. It is freed in the inner
                // finally together with the work-state buffer.
                statusList = Marshal.AllocHGlobal(4);
                var result =
                    CHCNetSDK.NET_DVR_GetDeviceConfig(userId, CHCNetSDK.NET_DVR_GET_WORKSTATE_V40,
                        0, ptrGetWorkState, (uint)dwOutBufferSize,
                        statusList, ptrWorkState, (uint)workStateSize);
                if (result)
                {
                    // The work state is copied out of unmanaged memory before the finally blocks
                    // release it, so the result holds a managed copy.
                    netDvrWorkStateV40 = Marshal.PtrToStructure<CHCNetSDK.NET_DVR_WORKSTATE_V40>(ptrWorkState);
                    return new HikDoResult(netDvrWorkStateV40);
                }

                return errorService.GetError();
            }
            finally
            {
                Marshal.FreeHGlobal(ptrWorkState);
                Marshal.FreeHGlobal(statusList);
            }
        }
        finally
        {
            // The outer finally frees the condition buffer last, after the inner block has
            // released the output buffers.
            Marshal.FreeHGlobal(ptrGetWorkState);
        }
    }

    /// <summary>
    /// 获取设备网络参数
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public async Task<HikDoResult> GetDeviceNetParams(int userId)
    {
        // Runs on the thread pool, and ConfigureAwait(false) means the continuation does not
        // return to the caller's context.
        return await Task.Run(() =>
        {
            // Starting from IntPtr.Zero lets the finally block call FreeHGlobal safely even if
            // allocation never happened, because freeing IntPtr.Zero does nothing.
            IntPtr ptrNetCfgV30 = IntPtr.Zero;
            try
            {
                CHCNetSDK.NET_DVR_NETCFG_V30 netCfg = new();
                int dwOutBufferSize = Marshal.SizeOf(netCfg);
                ptrNetCfgV30 = Marshal.AllocHGlobal(dwOutBufferSize);

                Marshal.StructureToPtr(netCfg, ptrNetCfgV30, true);
                uint dwReturned = 0;
                var result = CHCNetSDK.NET_DVR_GetDVRConfig(userId,
                    CHCNetSDK.NET_DVR_GET_NETCFG_V30, 255,
                    ptrNetCfgV30, (uint)dwOutBufferSize, ref dwReturned);
                if (result)
                {
                    // The structure the SDK filled is copied back and returned inside the success
                    // result.
                    netCfg = Marshal.PtrToStructure<CHCNetSDK.NET_DVR_NETCFG_V30>(ptrNetCfgV30);
                    return new HikDoResult(netCfg);
                }
                return errorService.GetError();
            }
            finally
            {
                Marshal.FreeHGlobal(ptrNetCfgV30);
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// 设置设备网络参数
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="m_struNetCfg">网络参数</param>
    /// <returns></returns>
    public async Task<HikDoResult> SetDeviceNetParams(int userId, CHCNetSDK.NET_DVR_NETCFG_V30 m_struNetCfg)
    {
        return await Task.Run(() =>
        {
            // The set methods have no try/finally: the buffer is freed right after the native
            // call, and the result flag alone decides the outcome.
            int netCfgSize = Marshal.SizeOf(m_struNetCfg);
            var ptrNetCfg = Marshal.AllocHGlobal(netCfgSize);

            // The buffer is freshly allocated, so there is no old content to release before
            // copying the structure in.
            Marshal.StructureToPtr(m_struNetCfg, ptrNetCfg, false);
            var result = CHCNetSDK.NET_DVR_SetDVRConfig(userId,
                CHCNetSDK.NET_DVR_SET_NETCFG_V30, -1, ptrNetCfg, (uint)netCfgSize);
            Marshal.FreeHGlobal(ptrNetCfg);

            if (result) return new HikDoResult();

            return errorService.GetError();
        }).ConfigureAwait(false);
    }


    /// <summary>
    /// 通道压缩参数
    /// 获取压缩参数配置 子/主码流，码速，图像质量等
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    public async Task<HikDoResult> GetCompressCfg_V30(int userId, int channel)
    {
        // Reads the compression settings of one channel, following the same allocate, marshal,
        // call and copy-back sequence as GetDeviceNetParams.
        return await Task.Run(() =>
        {
            var ptrCompressionCfgV30 = IntPtr.Zero;
            try
            {
                CHCNetSDK.NET_DVR_COMPRESSIONCFG_V30 compressionCfgV30 = new();
                int dwSize = Marshal.SizeOf(compressionCfgV30);
                ptrCompressionCfgV30 = Marshal.AllocHGlobal(dwSize);
                Marshal.StructureToPtr(compressionCfgV30, ptrCompressionCfgV30, true);
                uint dwReturned = 0;
                var result = CHCNetSDK.NET_DVR_GetDVRConfig(userId,
                    CHCNetSDK.NET_DVR_GET_COMPRESSCFG_V30, channel,
                    ptrCompressionCfgV30, (uint)dwSize, ref dwReturned);
                if (result)
                {
                    // On success the filled structure is copied out before the finally block frees
                    // the buffer, so the returned value does not depend on unmanaged memory.
                    compressionCfgV30 =
                        Marshal.PtrToStructure<CHCNetSDK.NET_DVR_COMPRESSIONCFG_V30>(ptrCompressionCfgV30);
                    return new HikDoResult(compressionCfgV30);
                }
                return errorService.GetError();
            }
            finally
            {
                Marshal.FreeHGlobal(ptrCompressionCfgV30);
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// 设置通道压缩参数
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="channel"></param>
    /// <param name="compresscfg_V30"></param>
    /// <returns></returns>
    public async Task<HikDoResult> SetCompressCfg_V30(int userId, int channel,
        CHCNetSDK.NET_DVR_COMPRESSIONCFG_V30 compresscfg_V30)
    {
        // Writes the caller's compression settings to one channel. The structure goes in by value,
        // so the caller's copy stays unchanged.
        return await Task.Run(() =>
        {
            int dwSize = Marshal.SizeOf(compresscfg_V30);
            nint ptrCompresscfg_V30 = Marshal.AllocHGlobal(dwSize);
            Marshal.StructureToPtr(compresscfg_V30, ptrCompresscfg_V30, false);
            var result = CHCNetSDK.NET_DVR_SetDVRConfig(userId,
                CHCNetSDK.NET_DVR_SET_COMPRESSCFG_V30, channel, ptrCompresscfg_V30, (uint)dwSize);
            Marshal.FreeHGlobal(ptrCompresscfg_V30);
            if (result) return new HikDoResult();

            return errorService.GetError();
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取数字通道配置
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public HikDoResult GetIPParaCfg_V30(int userId)
    {
        // Runs synchronously on the caller's thread, unlike the other structure getters, and reads
        // the NET_DVR_IPPARACFG_V40 structure.
        IntPtr ptr = IntPtr.Zero;
        try
        {
            CHCNetSDK.NET_DVR_IPPARACFG_V40 ipParaCfg = new();
            uint dwSize = (uint)Marshal.SizeOf(ipParaCfg);
            ptr = Marshal.AllocHGlobal((int)dwSize);
            Marshal.StructureToPtr(ipParaCfg, ptr, false);
            uint dwReturned = 0;
            // The fixed index 0 is passed in the channel position of the config call.
            int index = 0;
            var result = CHCNetSDK.NET_DVR_GetDVRConfig(userId, CHCNetSDK.NET_DVR_GET_IPPARACFG_V40,
                index, ptr, dwSize, ref dwReturned);

            if (result)
            {
                ipParaCfg = Marshal.PtrToStructure<CHCNetSDK.NET_DVR_IPPARACFG_V40>(ptr);
                return new HikDoResult(ipParaCfg);
            }

            return errorService.GetError();
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    /// <summary>
    /// 获取图片状态参数
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    public async Task<HikDoResult> GetPicCfg_V30(int userId, int channel)
    {
        // Reads the picture configuration of one channel on the thread pool, with the buffer freed
        // in finally.
        return await Task.Run(() =>
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                CHCNetSDK.NET_DVR_PICCFG_V40 picCfg = new();
                int dwSize = Marshal.SizeOf(picCfg);
                ptr = Marshal.AllocHGlobal(dwSize);
                Marshal.StructureToPtr(picCfg, ptr, false);
                uint dwReturned = 0;
                var result = CHCNetSDK.NET_DVR_GetDVRConfig(userId,
                    CHCNetSDK.NET_DVR_GET_PICCFG_V40, channel, ptr, (uint)dwSize, ref dwReturned);
                if (result)
                {
                    picCfg = Marshal.PtrToStructure<CHCNetSDK.NET_DVR_PICCFG_V40>(ptr);
                    return new HikDoResult(picCfg);
                }
                return errorService.GetError();
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// 设置图片状态参数（保存参数）
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="channel"></param>
    /// <param name="m_struPicCfgV40"></param>
    /// <returns></returns>
    public async Task<HikDoResult> SetPicCfg_V30(int userId, int channel,
        CHCNetSDK.NET_DVR_PICCFG_V40 m_struPicCfgV40)
    {
        // Writes the picture configuration of one channel. The buffer is released right after the
        // native call, and any failure is taken from errorService.
        return await Task.Run(() =>
        {
            int dwSize = Marshal.SizeOf(m_struPicCfgV40);
            var ptrPicCfgV40 = Marshal.AllocHGlobal(dwSize);
            Marshal.StructureToPtr(m_struPicCfgV40, ptrPicCfgV40, false);
            var result = CHCNetSDK.NET_DVR_SetDVRConfig(userId,
                CHCNetSDK.NET_DVR_SET_PICCFG_V40, channel, ptrPicCfgV40, (uint)dwSize);
            Marshal.FreeHGlobal(ptrPicCfgV40);
            if (result) return new HikDoResult();

            return errorService.GetError();
        }).ConfigureAwait(false);
    }


}

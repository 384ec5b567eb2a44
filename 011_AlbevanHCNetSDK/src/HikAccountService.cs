/*
 * Initializes the SDK on construction and keeps track of device logins in a list of DvrDevice
 * entries. A login with the same address, port, user and password reuses the stored login id
 * instead of logging in again. A new session is added only after the SDK returns a non-negative
 * id. Login, logout and CleanUpAsync change the list under hikLock. Disposal only empties the
 * list.
 */
namespace Albevan.HCNetSDK;

public class HikAccountService : IHikAccountService, IDisposable
{
    /// <summary>
    /// The lock is static, so logins and logouts are serialized across instances as well.
    /// </summary>
    private static readonly object hikLock = new();

    private bool isDisposed;

    /// <summary>
    /// Both services are Lazy and resolve on first Value access; _paramsConfigModule is first used
    /// inside Init, during construction.
    /// </summary>
    private readonly Lazy<IErrorService> _errorService;

    private readonly Lazy<IParamsConfigModule> _paramsConfigModule;

    private List<DvrDevice> LoginedList { get; set; }
    ~HikAccountService()
    {
        Dispose(false);
    }

    private void Init()
    {
        if (!CHCNetSDK.NET_DVR_Init())
        {
            // A failed NET_DVR_Init throws, so the constructor fails and no instance is created;
            // the exception message is the numeric error code.
            throw new Exception(CHCNetSDK.NET_DVR_GetLastError().ToString());
        }

        BitConverter.GetBytes(CHCNetSDK.NET_DVR_GetSDKBuildVersion());
        BitConverter.GetBytes(PlayCtrlSDK.PlayM4_GetSdkVersion());

        CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG tempConfig = new CHCNetSDK.NET_DVR_LOCAL_GENERAL_CFG()
        {
            byNotSplitRecordFile = 1, // 不切割视频，从初始化刻开始到设备关闭视频为1个视频文件。
        };

        _paramsConfigModule.Value.SetSDKLocalCfg(CHCNetSDK.NET_SDK_LOCAL_CFG_TYPE.NET_DVR_LOCAL_CFG_TYPE_GENERAL, ref tempConfig);
    }
    public HikAccountService(Lazy<IErrorService> errorService, Lazy<IParamsConfigModule> paramsConfigModule)
    {
        LoginedList = new List<DvrDevice>();
        _errorService = errorService;
        _paramsConfigModule = paramsConfigModule;
        // Init reads _paramsConfigModule.Value, so both fields must be assigned before this call.
        Init();
    }
    public async Task<HikDoResult> TryLoginAsync(string ipaddress, int port, string account, string accountPwd)
    {
        return await Task.Run(() =>
        {
            lock (hikLock)
            {
                var tmpResult = TryGetDvrDevice(ipaddress, port, account, accountPwd);
                if (tmpResult != null)
                    return new HikDoResult(tmpResult.LoginId);

                DvrDevice device = new DvrDevice(ipaddress, port,account, accountPwd);
                device.LoginId = CHCNetSDK.NET_DVR_Login_V30(device.IPAddress, device.DPort, device.UserName, device.UserPwd, ref device.deviceInfo);
                // A negative id means the login failed and the device is not added, so a later
                // retry calls the SDK again.
                if (device.LoginId < 0)
                {
                    return _errorService.Value.GetError();
                }

                TryAddDvrDevice(device);
                return new HikDoResult(device.LoginId);
            }
        }).ConfigureAwait(false);
    }
    public async Task<HikDoResult> TryLoginOutAsync(int loginId)
    {
        return await Task.Run(() =>
        {
            lock (hikLock)
            {
                var device = TryGetDvrDevice(loginId);
                // An unknown login id succeeds without calling the SDK, so logging out twice
                // returns success both times.
                if (device == null)
                    return new HikDoResult();

                // If the SDK logout fails, the entry stays in the list and the error is returned.
                if (!CHCNetSDK.NET_DVR_Logout(device.LoginId))
                    return _errorService.Value.GetError();

                TryRemoveDvrDevice(device.LoginId);
                return new HikDoResult();
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs under hikLock and empties the list once every session is closed.
    /// </summary>
    public async Task<HikDoResult> CleanUpAsync()
    {
        await Task.Run(() =>
        {
            lock (hikLock)
            {
                foreach (var x in LoginedList)
                {
                    // The return value of each logout is ignored, and the list is cleared
                    // afterwards whatever they return.
                    CHCNetSDK.NET_DVR_Logout(x.LoginId);
                }
                LoginedList?.Clear();
            }
        }).ConfigureAwait(false);
        return await Task.FromResult(new HikDoResult());
    }

    private DvrDevice TryGetDvrDevice(string ipaddress, int port, string account, string accountPwd)
    {
        return LoginedList?.FirstOrDefault(t => t.IPAddress == ipaddress && t.DPort == port && t.UserName == account && t.UserPwd == accountPwd);
    }

    private DvrDevice TryGetDvrDevice(int loginId)
    {
        return LoginedList?.FirstOrDefault(t => t.LoginId == loginId);
    }

    public async Task<DvrDevice> TryGetDvrDeviceAsync(int loginId)
    {
        return await Task.Run(() => { return LoginedList?.FirstOrDefault(t => t.LoginId == loginId); }).ConfigureAwait(false);
    }

    /// <summary>
    /// Neither this method nor TryAddDvrDevice takes hikLock; TryLoginAsync and TryLoginOutAsync
    /// call them while already holding it.
    /// </summary>
    public int? TryRemoveDvrDevice(int loginId)
    {
        return LoginedList?.RemoveAll(t => t.LoginId == loginId);
    }

    public void TryAddDvrDevice(DvrDevice dvrDevice)
    {
        LoginedList?.Add(dvrDevice);
    }

    /// <summary>
    /// 异步DVR设备重启
    /// </summary>
    /// <param name="loginId"></param>
    /// <returns></returns>
    public async Task<HikDoResult> TryRebootDVRAsync(int loginId)
    {
        return await Task.Run(async () =>
        {
            // On success the stored list entry is left unchanged.
            if (CHCNetSDK.NET_DVR_RebootDVR(loginId))
            {
                await TryGetDvrDeviceAsync(loginId); 
                return new HikDoResult();
            }
            else
            {
                return _errorService.Value.GetError();
            }
        }).ConfigureAwait(false);
    }

    #region 释放
    /// <summary>
    /// 释放非托管或托管对象
    /// </summary>
    public virtual void Dispose()
    {
        Dispose(true);

        //阻止GC调用对象终结器
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool isDisposeing)
    {
        // Only an explicit Dispose does any work; the finalizer's call with false and any repeated
        // Dispose return here.
        if (!isDisposeing || isDisposed) return;

        isDisposed = isDisposeing;

        // This clears the list without calling NET_DVR_Logout; CleanUpAsync is the method that
        // logs sessions out.
        LoginedList?.Clear();
    }
    #endregion
}

// Stands in for the Hikvision LAN discovery library class SadpSDK (Sadp.dll, not available here): finds the one
// simulated device and changes its address and port when given its MAC and admin password. It writes no log file.
using System.Runtime.InteropServices;

namespace Albevan.HCNetSDK;

public static class SadpSDK
{
    public delegate void PDEVICE_FIND_CALLBACK_V40(SADP_DEVICE_INFO_V40 lpDeviceInfo, IntPtr pUserData);

    /// <summary>Kept here by the caller so the delegate lives while discovery runs.</summary>
    public static PDEVICE_FIND_CALLBACK_V40 OnPDEVICE_FIND_CALLBACK_V40;

    public struct SADP_DEVICE_INFO_V40 { public string szMAC, szIPv4Address; public ushort wPort; }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SADP_DEV_NET_PARAM { [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string szIPv4Address; public ushort wPort; }

    public struct SADP_DEV_RET_NET_PARAM { }

    const uint NOT_STARTED = 2001, REFUSED = 2002, PARAMETER = 2003;
    static PDEVICE_FIND_CALLBACK_V40 found;
    static IntPtr user;
    static bool reported;
    static uint lastError;

    public static int SADP_SetLogToFile(int nLogLevel, string strLogDir, int bAutoDel) => 1;

    public static int SADP_Start_V40(PDEVICE_FIND_CALLBACK_V40 pDeviceFindCallBack, int bInstallNPF, IntPtr pUserData)
    {
        lock (SimDevice.Lock)
        {
            (found, user, reported) = (pDeviceFindCallBack, pUserData, false);
            return Report();
        }
    }

    public static int SADP_Stop()
    {
        lock (SimDevice.Lock) found = null;
        return 1;
    }

    /// <summary>Forgets the devices reported, so the next inquiry reports them again.</summary>
    public static int SADP_Clearup()
    {
        lock (SimDevice.Lock) reported = false;
        return 1;
    }

    public static int SADP_SendInquiry()
    {
        lock (SimDevice.Lock) return Report();
    }

    static int Report()
    {
        if (found is not { } cb) return Error(NOT_STARTED);
        if (reported) return 1;
        reported = true;
        var info = new SADP_DEVICE_INFO_V40 { szMAC = SimDevice.Mac, szIPv4Address = SimDevice.Address, wPort = (ushort)SimDevice.Port };
        var u = user;
        ThreadPool.QueueUserWorkItem(_ => cb(info, u));
        return 1;
    }

    static int Error(uint code)
    {
        lastError = code;
        return 0;
    }

    public static uint SADP_GetLastError() => lastError;

    public static int SADP_ModifyDeviceNetParam_V40(string sMAC, string sPassword, IntPtr lpNetParam, IntPtr lpRetNetParam, uint dwOutBuffSize)
    {
        if (lpRetNetParam == IntPtr.Zero || dwOutBuffSize < Marshal.SizeOf<SADP_DEV_RET_NET_PARAM>()) return Error(PARAMETER);
        return SADP_ModifyDeviceNetParam(sMAC, sPassword, lpNetParam);
    }

    /// <summary>The device takes the new address and port and is reported again.</summary>
    public static int SADP_ModifyDeviceNetParam(string sMAC, string sPassword, IntPtr lpNetParam)
    {
        lock (SimDevice.Lock)
        {
            if (sMAC != SimDevice.Mac || sPassword != SimDevice.Password) return Error(REFUSED);
            var p = Marshal.PtrToStructure<SADP_DEV_NET_PARAM>(lpNetParam);
            if (string.IsNullOrEmpty(p.szIPv4Address) || p.wPort == 0) return Error(PARAMETER);
            (SimDevice.Address, SimDevice.Port, reported) = (p.szIPv4Address, p.wPort, false);
            if (found != null) Report();
            return 1;
        }
    }
}

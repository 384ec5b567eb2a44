/*
 * Holds one device's address, port, credentials, SDK login id and device info, and compares
 * devices only by address, port and credentials.
 */
namespace Albevan.HCNetSDK;

public class DvrDevice
{
    /// <summary>
    /// This is a public field rather than a property so that it can be passed by ref to
    /// NET_DVR_Login_V30.
    /// </summary>
    public CHCNetSDK.NET_DVR_DEVICEINFO_V30 deviceInfo;
    public string UserName { get; set; }
    public string UserPwd { get; set; }
    public string IPAddress { get; set; }
    public int DPort { get; set; }

    public int LoginId { get; set; }
    public override bool Equals(object obj)
    {
        if (obj is not DvrDevice device) return false;
        return device.UserName == UserName && device.UserPwd == UserPwd && device.IPAddress == IPAddress && device.DPort == DPort;
    }
    public override int GetHashCode()
    {
        return $"{UserName}|{UserPwd}|{IPAddress}|{DPort}".GetHashCode();
    }
    public DvrDevice(string ip, int port,string userName, string userPassword)
    {
        IPAddress = ip;
        DPort = port;
        UserName = userName;
        UserPwd = userPassword;
    }
}

/*
 * Forwards network availability changes to a registered INetChangeService and offers a direct
 * connection check through the WinINet API. The event subscriptions are made in the static
 * constructor, so they begin only when the class is first touched, for example when
 * netChangeService is assigned or NetState is called.
 */
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CybeLix.RenbeNor;

/// <summary>
/// 网络连接相关
/// </summary>
public static class NetworkChangeHelper
{
    static NetworkChangeHelper()
    {
        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
    }

    private static void NetworkChange_NetworkAddressChanged(object? sender, EventArgs e)
    {
    }

    private static void NetworkChange_NetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        Console.WriteLine("NetworkChange_NetworkAvailabilityChanged===IsAvailable  :  " + e.IsAvailable.ToString());
        // Nothing is forwarded while netChangeService is null.
        netChangeService?.NetworkAvailabilityChanged(e.IsAvailable);
    }

    public static INetChangeService? netChangeService;

    private const int INTERNET_CONNECTION_MODEM = 1;

    private const int INTERNET_CONNECTION_LAN = 2;

    private const int INTERNET_CONNECTION_PROXY = 4;

    private const int INTERNET_CONNECTION_MODEM_BUSY = 8;

    [DllImport("wininet.dll")]
    public extern static bool InternetGetConnectedState(ref int lpdwFlags, int dwReserved);

    public static bool NetState()
    {
        try
        {
            int dwFlag = new int();
            // A false return from InternetGetConnectedState means not connected. Once the call
            // returns true, the flag tests do not change the result: modem, LAN and every other
            // flag value all give true, and an exception gives false.
            if (!InternetGetConnectedState(ref dwFlag, 0))
            {
                return false;
            }
            else
            {
                if ((dwFlag & INTERNET_CONNECTION_MODEM) != 0)
                {
                    return true;
                }
                else if ((dwFlag & INTERNET_CONNECTION_LAN) > 0)
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        catch
        {
            return false;
        }
    }
}

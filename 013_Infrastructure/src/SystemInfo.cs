using System.Linq;
using System.Net.NetworkInformation;

namespace Infrastructure
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 获取本机网卡MAC地址(首个已启用的非回环网卡)
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(t => t.NetworkInterfaceType != NetworkInterfaceType.Loopback && t.GetPhysicalAddress().GetAddressBytes().Length > 0)
                .OrderBy(t => t.OperationalStatus == OperationalStatus.Up ? 0 : 1)
                .FirstOrDefault();
            return nic?.GetPhysicalAddress().ToString() ?? string.Empty;
        }
    }
}

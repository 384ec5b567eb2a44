using static Albevan.HCNetSDK.SadpSDK;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// SADP register:config module
    /// </summary>
    public interface ISadpModule
    {
        /// <summary>
        /// SDK启动设备侦测服务
        /// 开启监督。
        /// V40：该函数是枚举版本并支持枚举处理回调函数，枚举设备在线状态信息。枚举设备的在线信息包括：设备类型、IPv4地址、IPv6地址、子网掩码、命令端口、HTTP 端口、序列号、MAC 地址、软件版本、DSP 版本、启动时间、是否有加密狗、工作状态、设备是否支持蜂鸣器报警以及缺省网关等。
        /// NOTE:设备发送的 UPNP 探测帧被枚举到，不处理。
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> SADP_Start_V40(PDEVICE_FIND_CALLBACK_V40 deviceFindcallback);

        /// <summary>
        /// 停止设备查询
        /// 关闭监督
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> SADP_Stop();
        /// <summary>
        /// 发送查询局域网内指定类型的设备命令。
        /// sadp 监督启动后，才会返回监督的数据。
        /// </summary>
        /// <returns></returns>
        Task<HikDoResult> SADP_SendInquiry();
        /// <summary>
        ///  设备网络参数修改可用于修改设备网络参数(V40版本)
        /// </summary>
        /// <param name="macId"></param>
        /// <param name="sPassword"></param>
        /// <param name="devNetParam"></param>
        /// <param name="retNetParam"></param>
        /// <returns></returns>
        Task<HikDoResult> SADP_ModifyDeviceNetParam_V40(string macId, string sPassword, SADP_DEV_NET_PARAM devNetParam, SADP_DEV_RET_NET_PARAM retNetParam);
    }
}

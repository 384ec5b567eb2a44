namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 远程设备维护模块
    /// </summary>
    public interface IRemoteDeviceMaintenanceModule
    {
    }
}

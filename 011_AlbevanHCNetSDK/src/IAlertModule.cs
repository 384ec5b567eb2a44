namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 报警模块
    /// </summary>
    public interface IAlertModule
    {
    }
}

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 透明通道模块
    /// </summary>
    public interface IAlphaChannelModule
    {
    }
}

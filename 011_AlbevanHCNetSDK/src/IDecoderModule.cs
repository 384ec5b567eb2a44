namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 解码器模块
    /// </summary>
    public interface IDecoderModule
    {
    }
}

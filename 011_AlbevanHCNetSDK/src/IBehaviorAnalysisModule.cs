namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 行为分析模块
    /// </summary>
    public interface IBehaviorAnalysisModule
    {
    }
}

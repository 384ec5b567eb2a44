using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 软件版本更新
    /// </summary>
    public interface IVersionRepository
    {
        /// <summary>
        /// 检查更新
        /// </summary>
        Task<BaseDataResponse<VersionResponse>> CheckUpdate(int appCode, string appKey);
    }
}

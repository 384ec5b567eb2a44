using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// ETouch设备
    /// </summary>
    public interface IETouchRepository
    {
        /// <summary>
        /// 验证ETouch设备
        /// </summary>
        Task<BaseDataResponse<ETouchValidateDataResponse>> ETouchValidateAsync(int deviceId);
    }
}

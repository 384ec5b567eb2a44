using System.Threading.Tasks;
using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// The type value picks the purpose of the code, so send the matching type.
    /// </summary>
    public interface ISmsRepository
    {
        /// <summary>
        /// 发送短信验证码
        /// </summary>
        /// <param name="phone">电话</param>
        /// <param name="type">类型</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> SendSmsCodeAsync(string phone, SmsTypeEnum type);
    }
}

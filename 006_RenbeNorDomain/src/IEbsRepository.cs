/*
 * A single async call that returns an EbsConfig wrapped in BaseDataResponse.
 */
using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    public interface IEbsRepository
    {
        Task<BaseDataResponse<EbsConfig>> GetEbsConfigAsync();
    }
}

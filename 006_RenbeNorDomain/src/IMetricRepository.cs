/*
 * A single async upload that takes a file string and returns BaseDataResponse.
 */
using System.Threading.Tasks;
using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    public interface IMetricRepository
    {
        Task<BaseDataResponse> UploadAsync(string file);
    }
}

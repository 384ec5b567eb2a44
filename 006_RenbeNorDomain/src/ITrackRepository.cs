/*
 * Reports one TrackRequestModel asynchronously and returns a BaseDataResponse.
 */
using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    public interface ITrackRepository
    {
        Task<BaseDataResponse> ReportAsnync(TrackRequestModel requestModel);
    }
}

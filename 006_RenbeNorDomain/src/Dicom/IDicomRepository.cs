using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain.Dicom
{
    /// <summary>
    /// DICOM数据
    /// </summary>
    public interface IDicomRepository
    {
        /// <summary>
        /// The returned DicomConfig is the value the other three methods take.
        /// </summary>
        Task<BaseDataResponse<DicomConfig>> GetDicomConfigAsync(int cathlabId);

        /// <summary>
        /// The filters default to null, so callers pass only the ones they use.
        /// </summary>
        Task<DicomStudyPageResponse> GetDicomHistoryAsync(DicomConfig config, int page, int pageSize,
            string patientId = null, string patientName = null, string accessionNumber = null, string modality = null, string studyDate = null);

        Task<List<DicomRealtimeStudy>> GetDicomRealtimeAsync(DicomConfig config);

        Task<List<DicomSeries>> GetDicomSeriesAsync(DicomConfig config, string studyUid);
    }
}

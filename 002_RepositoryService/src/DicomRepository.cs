/*
 * Fetches DICOM data from two HTTP clients. The configuration for a cath lab comes from the main
 * backend through HttpServer. The history, realtime and series queries go to DicomHttpServer and
 * take that configuration as an argument. A caller therefore first obtains a DicomConfig from
 * GetDicomConfigAsync and then passes it to the other three methods. On failure every method logs,
 * and it returns an error response for the config call or an empty, non-null result for the
 * queries.
 */
using RenbeNor.Domain.Dicom;
using HttpUtil;
using NLog;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class DicomRepository : IDicomRepository
    {
        private readonly HttpServer _httpServer;
        /// <summary>
        /// A separate client for the DICOM queries. Only the config lookup uses _httpServer.
        /// </summary>
        private readonly DicomHttpServer _dicomHttpServer;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public DicomRepository(HttpServer httpServer, DicomHttpServer dicomHttpServer)
        {
            _httpServer = httpServer;
            _dicomHttpServer = dicomHttpServer;
        }

        /// <summary>
        /// 获取DICOM配置
        /// </summary>
        public async Task<RenbeNor.Domain.BaseDataResponse<DicomConfig>> GetDicomConfigAsync(int cathlabId)
        {
            try
            {
                // cathlabId is formatted into the URL template, and the request is sent as a GET.
                var url = string.Format(APIConst.DicomConfigAPI, cathlabId);
                var res = await _httpServer.GetDicData(url);
                return res.ToResponseEntity<RenbeNor.Domain.BaseDataResponse<DicomConfig>>();
            }
            catch (System.Exception ex)
            {
                _logger.Error($"GetDicomConfigAsync: cathlabId={cathlabId}, Exception={ex.Message}");
                return new RenbeNor.Domain.BaseDataResponse<DicomConfig>(ex.Message);
            }
        }

        /// <summary>
        /// 获取DICOM历史研究记录（分页）
        /// </summary>
        public async Task<DicomStudyPageResponse> GetDicomHistoryAsync(DicomConfig config, int page, int pageSize,
            string patientId = null, string patientName = null, string accessionNumber = null, string modality = null, string studyDate = null)
        {
            try
            {
                // Filters left null are passed through unchanged to DicomHttpServer.
                return await _dicomHttpServer.GetDicomHistoryAsync(config, page, pageSize, patientId, patientName, accessionNumber, modality, studyDate);
            }
            catch (System.Exception ex)
            {
                _logger.Error($"GetDicomHistoryAsync: Exception={ex.Message}");
                // The fallback page echoes the requested page and pageSize with no items and zero
                // totals. For example, page 3 with size 20 yields an empty page 3 of size 20 with
                // TotalPages 0.
                return new DicomStudyPageResponse { Items = new System.Collections.Generic.List<DicomStudy>(), TotalCount = 0, Page = page, PageSize = pageSize, TotalPages = 0 };
            }
        }

        /// <summary>
        /// 获取DICOM实时检查列表
        /// </summary>
        public async Task<System.Collections.Generic.List<DicomRealtimeStudy>> GetDicomRealtimeAsync(DicomConfig config)
        {
            try
            {
                return await _dicomHttpServer.GetDicomRealtimeAsync(config);
            }
            catch (System.Exception ex)
            {
                _logger.Error($"GetDicomRealtimeAsync: Exception={ex.Message}");
                // An empty list is returned on failure, so callers cannot tell an error from a
                // study with no realtime entries.
                return new System.Collections.Generic.List<DicomRealtimeStudy>();
            }
        }

        /// <summary>
        /// 获取DICOM序列列表
        /// </summary>
        public async Task<System.Collections.Generic.List<DicomSeries>> GetDicomSeriesAsync(DicomConfig config, string studyUid)
        {
            try
            {
                return await _dicomHttpServer.GetDicomSeriesAsync(config, studyUid);
            }
            catch (System.Exception ex)
            {
                _logger.Error($"GetDicomSeriesAsync: studyUid={studyUid}, Exception={ex.Message}");
                return new System.Collections.Generic.List<DicomSeries>();
            }
        }
    }
}

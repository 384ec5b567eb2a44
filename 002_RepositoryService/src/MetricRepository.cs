/*
 * Uploads a metrics file through HttpServer.UploadFileAsync and parses the backend's reply into a
 * BaseDataResponse. Exceptions are logged and returned as an error response.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class MetricRepository : IMetricRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public MetricRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse> UploadAsync(string file)
        {
            try
            {
                var data = await _httpUtil.UploadFileAsync(APIConst.MetricUploadAPI, file);
                // An empty or null reply returns null rather than an error response, so callers
                // must check for null.
                if (!string.IsNullOrEmpty(data))
                {
                    return data.ToResponseEntity<BaseDataResponse>();
                }
                return null;
            }
            catch (System.Exception ex)
            {
                _logger.Error("UploadAsync:" + ex.Message);
                // The error is returned as a subtype of BaseDataResponse that carries the
                // exception message.
                return new BaseDataResponse<User>(ex.Message);
            }
        }
    }
}

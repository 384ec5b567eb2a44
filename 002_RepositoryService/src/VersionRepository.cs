using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 软件版本更新
    /// </summary>
    public class VersionRepository : IVersionRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public VersionRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public Task<BaseDataResponse<VersionResponse>> CheckUpdate(int appCode, string appKey)
        {
            // The key names and the "application/json" type set the body the update endpoint
            // receives.
            var content = new Dictionary<string, object> { { "appCode", appCode }, { "appKey", appKey } };
            // The task is returned without awaiting, so the caller's await observes its result or
            // failure.
            return _httpUtil.RequestAsync<BaseDataResponse<VersionResponse>>(_logger, h => h.PostDicDataAsync(APIConst.CheckUpdateAPI, content, "application/json"));
        }
    }
}

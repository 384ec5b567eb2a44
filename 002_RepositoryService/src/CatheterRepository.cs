using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 导管室
    /// </summary>
    public class CatheterRepository : ICatheterRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public CatheterRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public Task<BaseDataResponse<List<CatheterRoom>>> GetCatheterListByIds(List<int> catheterIds)
        {
            // Ids go in a POST JSON body, not the query; an empty list is still sent, as [].
            var content = new Dictionary<string, object> { { "catheterIds", catheterIds } };
            return _httpUtil.RequestAsync<BaseDataResponse<List<CatheterRoom>>>(_logger, h => h.PostDicDataAsync(APIConst.CatheterListByIdsAPI, content, "application/json"));
        }
    }
}

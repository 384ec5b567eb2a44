/*
 * Loads the EBS configuration with a parameterless GET through the shared HttpServer. The parsed
 * response is returned as is, and exceptions are logged and reported as an error response.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// EBS专有云资料
    /// </summary>
    public class EbsRepository : IEbsRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public EbsRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse<EbsConfig?>> GetEbsConfigAsync()
        {
            try
            {
                // With no arguments, string.Format only unescapes doubled braces and throws a
                // FormatException if the template holds a placeholder; that exception would reach
                // the catch.
                var res = await _httpUtil.GetDicData(string.Format(APIConst.EbsCommunity) );
                // The reply is parsed as the non-nullable form. Nullable reference annotations do
                // not change the runtime type, so it can be returned directly.
                var resObj = res.ToResponseEntity<BaseDataResponse<EbsConfig>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetEbsConfig:" + ex.Message);
                return new BaseDataResponse<EbsConfig?>(ex.Message);
            }
        }

        
    }
}

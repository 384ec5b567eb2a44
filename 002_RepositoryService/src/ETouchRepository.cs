/*
 * Validates a touch-control device against the backend. It posts the device id through the shared
 * HttpServer and parses the reply into ETouchValidateDataResponse. Failures are logged and
 * returned as an error response that carries the exception text.
 */
using RenbeNor.Domain;
using System.Threading.Tasks;
using HttpUtil;
using NLog;
using System.Collections.Generic;

namespace RepositoryService
{
    public class ETouchRepository : RenbeNor.Domain.IETouchRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public ETouchRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse<ETouchValidateDataResponse>> ETouchValidateAsync(int deviceId)
        {
            try
            {
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "deviceId", deviceId }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.ETouchValidate, parms);
                // ToResponseEntity returns null when the body cannot be parsed, so resObj can be
                // null without an exception being thrown.
                var resObj = res.ToResponseEntity<BaseDataResponse<ETouchValidateDataResponse>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetSignalListAsync:" + ex.Message);
                return new BaseDataResponse<ETouchValidateDataResponse>(ex.Message);
            }
        }
    }
}

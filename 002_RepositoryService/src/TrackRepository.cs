/*
 * Posts a tracking report model to the report endpoint as a serialized object rather than a
 * dictionary, and maps the reply to a plain response.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog; 
using System;
using System.Threading.Tasks;

namespace RepositoryService
{
    public  class TrackRepository:ITrackRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public TrackRepository(HttpServer httpServer) { 
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse> ReportAsnync(TrackRequestModel requestModel)
        {
            try
            {
                var res = await _httpUtil.PostObjDataAsync(APIConst.TrackReport, requestModel, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e)
            {
                // The whole exception is passed to the logger, so its stack trace is recorded as
                // well as the text; only the message goes into the returned response.
                _logger.Error(e, "ReportAsnync error");
                return new BaseDataResponse(e.Message);
            }
        }
    }
}

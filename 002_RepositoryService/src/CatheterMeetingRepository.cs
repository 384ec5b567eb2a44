using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 导管室(当前登录账号)与会诊发起人的绑定及会议分配
    /// </summary>
    public class CatheterMeetingRepository : ICatheterMeetingRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public CatheterMeetingRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public Task<BaseDataResponse> Bind2MeetingInitiatorAsync(string catheterRoomUserPhone)
        {
            // The phone goes in the JSON body under the key userPhone.
            var content = new Dictionary<string, object> { { "userPhone", catheterRoomUserPhone } };
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.CatheterBindAPI, content, "application/json"));
        }

        /// <summary>
        /// Takes no parameters; only the headers HttpServer adds go with it, including the bearer
        /// token when one is set.
        /// </summary>
        public Task<BaseDataResponse<CatheterBindedConsulator>> GetCatheterBindedConsulatorsAsync()
        {
            return _httpUtil.RequestAsync<BaseDataResponse<CatheterBindedConsulator>>(_logger, h => h.GetDicData(APIConst.CatheterBindedConsulatorsAPI));
        }

        public Task<BaseDataResponse> InitMeetingAsync()
        {
            // No data is passed, and PostDicDataAsync replaces null with an empty dictionary, so
            // the body is {} rather than empty. The same applies to the two calls below.
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.CatheterMeetingInitAPI));
        }

        public Task<BaseDataResponse> EndMeetingAsync()
        {
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.CatheterMeetingEndAPI));
        }

        public Task<BaseDataResponse> UnBind2MeetingInitiatorAsync()
        {
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.CatheterUnBindAPI));
        }
    }
}

/*
 * Wraps the backend's consultation endpoints: creating, joining and destroying rooms, score lists
 * and remarks, creating video meetings, and looking up consultation status. Each method builds a
 * dictionary of request fields and sends it through the shared HttpServer, as a POST for most
 * calls or a GET for the message and status lookups. It then turns the reply string into a typed
 * response with ToResponseEntity. Exceptions are caught in each method and returned as a
 * BaseDataResponse built from the exception message. GetConduitMessageAsync returns null instead.
 * The class keeps no state beyond the injected HttpServer and a logger.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class ConduitRepository : IConduitRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Injected once through the constructor and used by every method in the class to send its
        /// request.
        /// </summary>
        private readonly HttpServer _httpUtil;
        public ConduitRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse> CreateRoomAsync(string groupId, uint roomId, string[] signals, int catheterId)
        {
            try
            {
                // The dictionary keys become the field names of the request body, so renaming a
                // key changes what the endpoint receives.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "groupId", groupId },
                    { "roomId", roomId },
                    { "signals", signals },
                    { "catheterId", catheterId }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.ConCreate, parms);
                // ToResponseEntity decrypts the data field when decryption is switched on. It
                // returns null when the body cannot be parsed, so resObj can be null even though
                // no exception was thrown.
                var resObj = res.ToResponseEntity<BaseDataResponse>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                // Failures of the request or of parsing come back as a response that carries the
                // exception text. This method does not log them.
                return new BaseDataResponse(ex.Message);
            }
        }

        public async Task<BaseDataResponse> DestoryRoomAsync(string groupId, string talkTime, string sdkAppId)
        {
            try
            {
                // notRequest is always posted as true, and callers have no way to change it.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "groupId", groupId },
                    { "talkTime", talkTime },
                    { "sdkAppId", sdkAppId },
                    { "notRequest", true }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.ConDestory, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                return new BaseDataResponse(ex.Message);
            }
        }

        public async Task<BaseDataResponse> EditScoreRemarkAsync(int scoreId, string remark)
        {
            try
            {
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "scoreId", scoreId },
                    { "remark", remark }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.EditScoreRemarkAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("EditScoreRemark:" + ex.Message);
                return new BaseDataResponse(ex.Message);
            }
        }

        public async Task<BaseDataResponse<System.Collections.Generic.List<ConsultationInfo>>> GetConduitMessageAsync(string userPhone)
        {
            try
            {
                var res = await _httpUtil.GetDicData(APIConst.ConduitMessageAPI, null);
                // The reply is parsed as a list of ConsultationInfo wrapped in the usual response
                // envelope.
                var resObj = res.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<ConsultationInfo>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetConduitMessage:" + ex.Message);
                // Unlike the other methods here, a failure returns null rather than an error
                // response, so callers must null-check the result.
                return null;
            }
        }

        public async Task<BaseDataResponse<PageResponse<ConsultatPoint>>> GetScoreListAsync(ScoreType scoreType = ScoreType.None, int hospitalId = 0, int disciplineId = 0, int catheterRoomId = 0, int provinceId = 0, int cityId = 0, int pageIndex = -1, int pageSize = 20)
        {
            try
            {
                // Every filter is posted even when it is left at its default. For example, a call
                // that sets only hospitalId = 5 still sends scoreType None, disciplineId 0,
                // catheterRoomId 0, provinceId 0, cityId 0, pageIndex -1 and pageSize 20.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "scoreType", scoreType },
                    { "hospitalId", hospitalId },
                    { "disciplineId", disciplineId },
                    { "catheterRoomId", catheterRoomId },
                    { "provinceId", provinceId },
                    { "cityId", cityId },
                    { "pageIndex", pageIndex },
                    { "pageSize", pageSize }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.ScoreListAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<PageResponse<ConsultatPoint>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetScoreList:" + ex.Message);
                return new BaseDataResponse<PageResponse<ConsultatPoint>>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<ScoreSearchListResponse>> GetScoreSelectAsync()
        {
            try
            {
                // Posts with no parameter dictionary, so the endpoint receives no filter fields.
                var res = await _httpUtil.PostDicDataAsync(APIConst.ScoreSelectAPI);
                var resObj = res.ToResponseEntity<BaseDataResponse<ScoreSearchListResponse>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetScoreSelect:" + ex.Message);
                return new BaseDataResponse<ScoreSearchListResponse>(ex.Message);
            }
        }

        public async Task<BaseDataResponse> JoinRoomAsync(string userPhone, uint roomId)
        {
            try
            {
                // roomId is a uint, matching the type used by CreateRoomAsync.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "userPhone", userPhone },
                    { "roomId", roomId }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.JoinRoomAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetScoreList:" + ex.Message);
                return new BaseDataResponse(ex.Message);
            }
        }

        public async Task<BaseDataResponse<CreateVideoMeeting>> CreateVideoMeetingAsync(string sender, int catheterId, System.Collections.Generic.List<int> signals, object content, System.Collections.Generic.List<string> receivers)
        {
            try
            {
                // Offline-push text, serialized as a nested object under the offlinePush field.
                var push = new { placeholder = "会诊提醒", msg = "您有新的会诊邀请" };
                // Besides the caller's values, the request carries fixed fields: TimSdkId from
                // APIConst, a fixed group name, groupType Private and senderType 1.
                var param = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "catheterId", catheterId },
                    { "signals", signals },
                    { "sdkAppId", APIConst.TimSdkId },
                    { "groupName", "星桥会诊" },
                    { "groupType", "Private" },
                    { "sender", sender },
                    { "receivers", receivers },
                    { "content", content },
                    { "offlinePush", push },
                    { "senderType", 1 }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.CreateVideoMeeting, param);
                var resObj = res.ToResponseEntity<BaseDataResponse<CreateVideoMeeting>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                return new BaseDataResponse<CreateVideoMeeting>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<PageResponse<ConsultationInfoEx>>> GetConsultationInfoExListAsync()
        {
            try
            {
                // Only the first page is requested, with at most 100 entries, so entries beyond
                // the first 100 are never fetched.
                var param = new System.Collections.Generic.Dictionary<string, object>();
                param.Add("pageIndex", 1);
                param.Add("pageSize", 100);
                var res = await _httpUtil.PostDicDataAsync(APIConst.GetConsultationInfoExList, param);
                var resObj = res.ToResponseEntity<BaseDataResponse<PageResponse<ConsultationInfoEx>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                return new BaseDataResponse<PageResponse<ConsultationInfoEx>>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<ConsulationStatusInfo>> GetConsulationStatusInfoAsync(int videoMeetingId)
        {
            try
            {
                // The video meeting id is formatted into the URL template, so it travels in the
                // URL rather than in a request body.
                var url = string.Format(APIConst.GetConsulationStatusInfo, videoMeetingId);
                var res = await _httpUtil.GetDicData(url);
                var resObj = res.ToResponseEntity<BaseDataResponse<ConsulationStatusInfo>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                return new BaseDataResponse<ConsulationStatusInfo>(ex.Message);
            }
        }
    }
}

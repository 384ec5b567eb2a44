/*
 * Calls the signal-light and operation-record endpoints: listing authorized users and rooms,
 * listing signals for one user, granting a user access to a set of devices, and paging through two
 * kinds of operation records. Reads go through GetDicData with either no parameters or a one-entry
 * dictionary, while grants and record queries post JSON dictionaries via PostDicDataAsync.
 * ToResponseEntity maps each reply into the method's typed response. ListAudioRecordAsync and
 * ListSignalRecordAsync hit the same endpoint and differ only in eventType and the event model
 * they read. Exceptions are logged and turned into a response built from the message.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// Client for signal-light authorization and operation records; failures come back as a
    /// failed response.
    /// </summary>
    public class SignalManageRepository: ISignalManageRepository
    {
        /// <summary>
        /// HTTP client passed in by the caller; every call in this class goes through it.
        /// </summary>
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public SignalManageRepository(HttpServer httpUtil)
        {
            _httpUtil = httpUtil;
        }

        public async Task<BaseDataResponse<List<User>>> GetAuthorizedUserListAsync()
        {
            try
            {
                // No parameters; the reply is read as a list of User.
                var res = await _httpUtil.GetDicData(APIConst.GetAuthorizedUserList, null);
                return res.ToResponseEntity<BaseDataResponse<List<User>>>();
            }
            catch (Exception e)
            {
                _logger.Error("GetAuthorizedUserListAsync:" + e.Message);
                return new BaseDataResponse<List<User>>(e.Message);
            }
        }

        /// <summary>
        /// 获取信号灯集合
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse<List<SignalAuthorizeModel>>> GetSignalListAsync(string userId)
        {
            try
            {
                // userId is the only parameter of the GET and is put in the dictionary unchanged,
                // including when it is null.
                var content = new Dictionary<string, object>
                {
                    { "userId", userId}
                };
                var res = await _httpUtil.GetDicData(APIConst.GetSignalList, content);
                return res.ToResponseEntity<BaseDataResponse<List<SignalAuthorizeModel>>>();
            }
            catch (Exception e)
            {
                _logger.Error("GetSignalListAsync:" + e.Message);
                return new BaseDataResponse<List<SignalAuthorizeModel>>(e.Message);
            }
        }

        /// <summary>
        /// 给予授权
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="devices"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse> GiveAuthorizeAsync(string userId, IEnumerable<SignalAuthorizeModel> devices)
        {
            try
            {
                // devices is stored as given, not copied into a list, so a lazily built sequence
                // is enumerated only when the body is serialized, not at this point.
                var content = new Dictionary<string, object>
                {
                    { "userId", userId},
                    {"devices",devices }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.GiveAuthorize, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e)
            {
                _logger.Error("GetSignalListAsync:" + e.Message);
                return new BaseDataResponse(e.Message);
            }
        }



        /// <summary>
        /// pageIndex defaults to 1 and pageSize to 20; neither is validated, so zero or negative
        /// values are sent as given.
        /// </summary>
        public async Task<BaseDataResponse<PageResponse<TrackCatheterEvent>>> ListAudioRecordAsync(int pageIndex=1, int pageSize=20)
        {
            try
            {
                // appName and eventType are fixed, so this method only asks for records with event
                // type 2003 under that app name.
                var content = new Dictionary<string, object>
                {
                    {"pageIndex",pageIndex },
                    {"pageSize",pageSize },
                    {"appName","obvodex" },
                    {"eventType",2003 }//语音短信
                };
                var  res= await _httpUtil.PostDicDataAsync(APIConst.ListOperationRecord, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse<PageResponse<TrackCatheterEvent>>>();
            }
            catch (Exception e)
            {
                _logger.Error("ListAudioRecordAsync:" + e.Message);
                return new BaseDataResponse<PageResponse<TrackCatheterEvent>>(e.Message);
            }
        }


        /// <summary>
        /// Lists authorized catheter rooms; no parameters are sent.
        /// </summary>
        public async Task<BaseDataResponse<List<AuthorizeCatheterRoomModel>>> ListAuthorizedCatheterAsync()
        {
            try
            {
                var  res= await _httpUtil.GetDicData(APIConst.ListAuthorizedCatheterAsync, null);
                return res.ToResponseEntity<BaseDataResponse<List<AuthorizeCatheterRoomModel>>>();
            }
            catch (Exception e)
            {
                _logger.Error("ListAuthorizedCatheterAsync:" + e.Message);
                return new BaseDataResponse<List<AuthorizeCatheterRoomModel>>(e.Message);
            }
        }

        public async Task<BaseDataResponse<PageResponse<TrackDeviceEvent>>> ListSignalRecordAsync(int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // Same request shape as ListAudioRecordAsync with eventType 2002 instead, and the
                // page items are read as TrackDeviceEvent rather than TrackCatheterEvent.
                var content = new Dictionary<string, object>
                {
                    {"pageIndex",pageIndex },
                    {"pageSize",pageSize },
                    {"appName","obvodex" },
                    {"eventType",2002 }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.ListOperationRecord, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse<PageResponse<TrackDeviceEvent>>>();
            }
            catch (Exception e)
            {
                // Errors here are logged under the voice-listing name.
                _logger.Error("ListAudioRecordAsync:" + e.Message);
                return new BaseDataResponse<PageResponse<TrackDeviceEvent>>(e.Message);
            }
        }
    }
}

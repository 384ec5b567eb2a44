using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 用户登录、注册与资料
    /// </summary>
    public class UserRepository : IUserRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each call goes through RequestAsync, and every POST body is JSON.
        /// </summary>
        public UserRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public Task<BaseDataResponse<AppAuthResponse>> CheckAppAuth(string appVersion, string firm)
        {
            return _httpUtil.RequestAsync<BaseDataResponse<AppAuthResponse>>(_logger, h => h.PostDicDataAsync(APIConst.AppAuthAPI, new Dictionary<string, object> { { "appVersion", appVersion }, { "firm", firm } }));
        }

        public Task<BaseDataResponse<TokenEntity>> UserPwdLoginAsync(string userPhone, string userPwd, ObvoDexUserType userType)
        {
            // userType is sent as its integer value, not its name.
            return _httpUtil.RequestAsync<BaseDataResponse<TokenEntity>>(_logger, h => h.PostDicDataAsync(APIConst.UserPwdLoginAPI, new Dictionary<string, object> { { "userPhone", userPhone }, { "userPwd", userPwd }, { "userType", (int)userType } }));
        }

        public Task<BaseDataResponse<TokenEntity>> UserSmsLoginAsync(string userPhone, string smsCode)
        {
            return _httpUtil.RequestAsync<BaseDataResponse<TokenEntity>>(_logger, h => h.PostDicDataAsync(APIConst.UserSmsLoginAPI, new Dictionary<string, object> { { "userPhone", userPhone }, { "smsCode", smsCode } }));
        }

        public Task<BaseDataResponse<TokenEntity>> ScanQrCodeLogin(string userPhone, string macAddress)
        {
            return _httpUtil.RequestAsync<BaseDataResponse<TokenEntity>>(_logger, h => h.PostDicDataAsync(APIConst.ScanQrCodeLoginAPI, new Dictionary<string, object> { { "userPhone", userPhone }, { "macAddress", macAddress } }));
        }

        public Task<BaseDataResponse<User>> GetUserInfoAsync()
        {
            // Null data adds no query string.
            return _httpUtil.RequestAsync<BaseDataResponse<User>>(_logger, h => h.GetDicData(APIConst.UserInfoAPI, null));
        }

        public Task<BaseDataResponse<TimConfig>> GetUserSignAsync(string userPhone)
        {
            // int.Parse runs inside the lambda, so a non-numeric or out-of-range TimSdkId becomes
            // a failure response rather than a throw. The id is sent as a JSON number.
            return _httpUtil.RequestAsync<BaseDataResponse<TimConfig>>(_logger, h => h.PostDicDataAsync(APIConst.UserSignAPI, new Dictionary<string, object> { { "sdkAppId", int.Parse(APIConst.TimSdkId) }, { "userPhone", userPhone } }));
        }

        public Task<BaseDataResponse> UserRegAsync(string userPhone, string userPwd, string smsCode)
        {
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.UserRegAPI, new Dictionary<string, object> { { "userPhone", userPhone }, { "userPwd", userPwd }, { "smsCode", smsCode } }));
        }

        public Task<BaseDataResponse> ForgetPasswordAsync(string userPhone, string smsCode, string userPwd)
        {
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.ForgetPasswordAPI, new Dictionary<string, object> { { "userPhone", userPhone }, { "smsCode", smsCode }, { "userPwd", userPwd } }));
        }

        public Task<BaseDataResponse> ProfileModifyAsync(ModifyProfileType modifyType, string value)
        {
            // modifyType is sent as its integer value.
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.ProfileModifyAPI, new Dictionary<string, object> { { "modifyType", (int)modifyType }, { "value", value } }));
        }

        public Task<BaseDataResponse<UploadAvatarResponse>> UploadImageAsync(string base64Image, string userPhone)
        {
            // The image travels as base64 text inside the JSON, about a third larger than the raw
            // bytes: 300 KB becomes 400 KB.
            return _httpUtil.RequestAsync<BaseDataResponse<UploadAvatarResponse>>(_logger, h => h.PostDicDataAsync(APIConst.UploadImageAPI, new Dictionary<string, object> { { "image", base64Image }, { "userPhone", userPhone } }));
        }

        public Task<BaseDataResponse<User>> GetUserByPhoneAsync(string userPhone)
        {
            // The phone goes in the query string, escaped, so a leading + becomes %2B.
            return _httpUtil.RequestAsync<BaseDataResponse<User>>(_logger, h => h.GetDicData(APIConst.UserByPhoneAPI, new Dictionary<string, object> { { "userPhone", userPhone } }));
        }

        public Task<BaseDataResponse<List<User>>> ListUserByIdsAsync(string[] userIds)
        {
            // userIds is sent as a JSON array; a null array is written as null.
            return _httpUtil.RequestAsync<BaseDataResponse<List<User>>>(_logger, h => h.PostDicDataAsync(APIConst.ListUserByIdsAPI, new Dictionary<string, object> { { "userIds", userIds } }));
        }
    }
}

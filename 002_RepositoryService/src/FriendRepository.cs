/*
 * Fetches one page of a user's friend list. It posts the SDK app id, the user phone, two sequence
 * numbers and a start index through the shared HttpServer, and returns the parsed
 * FriendListResponse or an error response on failure.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class FriendRepository : IFriendRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public FriendRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        /// <summary>
        /// The sequence numbers and the start index all default to 0 and are posted as given.
        /// </summary>
        public async Task<BaseDataResponse<FriendListResponse>> FriendListAsync(string userPhone, int standardSequence = 0, int customSequence = 0, int startIndex = 0)
        {
            try
            {
                // TimSdkId is a string constant parsed to an int here. A non-numeric value throws
                // a FormatException, which the catch turns into an error response.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "sdkAppId", int.Parse(APIConst.TimSdkId) },
                    { "userPhone", userPhone },
                    { "standardSequence", standardSequence },
                    { "customSequence", customSequence },
                    { "startIndex", startIndex }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.FriendListAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<FriendListResponse>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetConsultationSignalList:" + ex.Message);
                return new BaseDataResponse<FriendListResponse>(ex.Message);
            }
        }
    }
}

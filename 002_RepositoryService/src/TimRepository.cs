/*
 * Sends room-membership and messaging requests for ITimRepository, always adding the SDK app id
 * from APIConst to the body. Both methods post a JSON dictionary through HttpServer and map the
 * reply with ToResponseEntity. When an exception occurs they return a response built from its
 * message, without writing anything to the logger.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class TimRepository : ITimRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public TimRepository(HttpServer httpUtil) {
            _httpUtil = httpUtil;
        }

        public async Task<BaseDataResponse> RemoveUserAsync(int roomId, List<string> userIds)
        {
            try
            {
                // userIds is sent under toAccounts as the list itself, with no check for null or
                // empty.
                var content = new Dictionary<string, object>
                {
                    {"sdkAppId", APIConst.TimSdkId},
                    { "roomId", roomId },
                    {"toAccounts",userIds }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.RemoveTimUserAPI, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e) { return new BaseDataResponse(e.Message); }
        }

        public async Task<BaseDataResponse> SendTimMessageAsync(string sender, int msgType, List<string> receivers, object content)
        {
            try
            {
                // content may be any object and is placed in the body as is; nothing here checks
                // it against msgType.
                var reqContent = new Dictionary<string, object>
                {
                    {"sdkAppId", APIConst.TimSdkId},
                    {"sender", sender },
                    {"msgType",msgType },
                    {"receivers",receivers },
                    {"content",content }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.SendTimMsgAPI, reqContent, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e) { return new BaseDataResponse(e.Message); }
        }
    }
}

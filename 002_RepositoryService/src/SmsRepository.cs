/*
 * Requests an SMS verification code by posting the phone number and the numeric SMS type to the
 * captcha endpoint through HttpServer. The reply is mapped to a plain response, and any exception
 * is logged and returned as a response carrying its message.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class SmsRepository : ISmsRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public SmsRepository(HttpServer httpServer) {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse> SendSmsCodeAsync(string phone, SmsTypeEnum type)
        {
            try
            {
                // The phone string is added unchecked, and the enum is cast to int so the body
                // carries its numeric value rather than its name.
                var content = new Dictionary<string, object>();
                content.Add("userPhone", phone);
                content.Add("smsType", (int)type);
                var res = await _httpUtil.PostDicDataAsync(APIConst.UserCaptchaAPI, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e)
            {
                _logger.Error("SendSmsCode:" + e.Message);
                return new BaseDataResponse(e.Message);
            }
        }
    }
}

using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 新仓储共用的请求: 异常记日志并转为失败响应(BaseDataResponse(e.Message))
    /// </summary>
    internal static class RepositoryRequest
    {
        /// <summary>
        /// CallerMemberName fills name with the calling method, e.g. ApplyAuth, for the log line.
        /// </summary>
        internal static async Task<T> RequestAsync<T>(this HttpServer httpServer, ILogger logger, Func<HttpServer, Task<string>> send, [CallerMemberName] string name = "") where T : BaseDataResponse
        {
            try
            {
                var res = await send(httpServer);
                return res.ToResponseEntity<T>();
            }
            catch (Exception e)
            {
                logger.Error(name + ":" + e.Message);
                // T needs a public constructor taking one string; otherwise Activator throws from
                // inside this catch and the exception escapes.
                return (T)Activator.CreateInstance(typeof(T), e.Message);
            }
        }
    }
}

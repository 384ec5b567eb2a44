using RenbeNor.Domain;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace HttpUtil
{
    /// <summary>
    /// 后台接口请求: 每个请求带上登录令牌、版本号、租户与是否加密, 返回响应文本
    /// </summary>
    public class HttpServer
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// AccessToken is read on each request, not at construction.
        /// </summary>
        private readonly TokenEntity _tokenEntity;
        private readonly string _version;
        private readonly string _needDecrypt;
        private readonly string _tendantId;

        public HttpServer(HttpClient httpClient, TokenEntity tokenEntity, string version, string needDecrypt, string tendantId)
        {
            _httpClient = httpClient;
            _tokenEntity = tokenEntity;
            _version = version;
            _needDecrypt = needDecrypt;
            _tendantId = tendantId;
        }

        public Task<string> PostDicDataAsync(string url, Dictionary<string, object> data = null, string contentType = "application/json")
        {
            // Null data becomes an empty dictionary, so the body is {}.
            return SendAsync(HttpMethod.Post, url, JsonContent(data ?? new Dictionary<string, object>(), contentType));
        }

        /// <summary>
        /// There is no null substitution here, so null data is serialized as the body null.
        /// </summary>
        public Task<string> PostObjDataAsync(string url, object data, string contentType = "application/json")
        {
            return SendAsync(HttpMethod.Post, url, JsonContent(data, contentType));
        }

        /// <summary>
        /// query goes into the URL and data goes into the JSON body.
        /// </summary>
        public Task<string> PostAsync(string url, Dictionary<string, object> query, Dictionary<string, object> data, string contentType = "application/json")
        {
            return SendAsync(HttpMethod.Post, WithQuery(url, query), JsonContent(data ?? new Dictionary<string, object>(), contentType));
        }

        public Task<string> GetDicData(string url, Dictionary<string, object> data = null)
        {
            return SendAsync(HttpMethod.Get, WithQuery(url, data), null);
        }

        /// <summary>
        /// query is appended as given and is not escaped; a null or empty query adds no '?'.
        /// </summary>
        public Task<string> GetAsync(string url, string query)
        {
            return SendAsync(HttpMethod.Get, string.IsNullOrEmpty(query) ? url : url + "?" + query, null);
        }

        /// <summary>
        /// 以 multipart/form-data 上传文件 (字段名 file)
        /// </summary>
        public async Task<string> UploadFileAsync(string url, string filePath)
        {
            // The whole file is read into memory first, so a missing file throws before any
            // request is sent.
            using var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(await File.ReadAllBytesAsync(filePath)), "file", Path.GetFileName(filePath));
            return await SendAsync(HttpMethod.Post, url, content);
        }

        private static HttpContent JsonContent(object data, string contentType)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, contentType);
        }

        private static string WithQuery(string url, Dictionary<string, object> data)
        {
            // Null or empty data leaves the URL without a trailing '?'.
            if (data == null || data.Count == 0)
            {
                return url;
            }
            // The invariant culture keeps decimals as 1.5 rather than 1,5. A null value gives
            // key=, and keys are not escaped. For example, cityId 12 gives
            // api/region/hospitals?cityId=12.
            return url + "?" + string.Join("&", data.Select(d => d.Key + "=" + System.Uri.EscapeDataString(System.Convert.ToString(d.Value, CultureInfo.InvariantCulture) ?? "")));
        }

        private async Task<string> SendAsync(HttpMethod method, string url, HttpContent content)
        {
            // Disposing the request also disposes its content.
            using var request = new HttpRequestMessage(method, url) { Content = content };
            // An empty token sends no Authorization header at all.
            if (!string.IsNullOrEmpty(_tokenEntity.AccessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenEntity.AccessToken);
            }
            // Added on every request because each request is new; TryAddWithoutValidation skips
            // header format checks.
            request.Headers.TryAddWithoutValidation("version", _version);
            request.Headers.TryAddWithoutValidation("tenantId", _tendantId);
            request.Headers.TryAddWithoutValidation("needDecrypt", _needDecrypt);
            using var response = await _httpClient.SendAsync(request);
            // A non-2xx status throws HttpRequestException, which RequestAsync turns into a
            // failure response.
            response.EnsureSuccessStatusCode();
            // Returns raw text; parsing is left to the caller.
            return await response.Content.ReadAsStringAsync();
        }
    }
}

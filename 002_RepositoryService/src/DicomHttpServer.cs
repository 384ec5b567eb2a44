using RenbeNor.Domain.Dicom;
using Newtonsoft.Json;
using RepositoryService;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace HttpUtil
{
    /// <summary>
    /// DICOM 服务器请求: 地址为 config.Endpoint:Port, 带 ApiKey, 结果在 "data" 下
    /// </summary>
    public class DicomHttpServer
    {
        private readonly HttpClient _httpClient;

        public DicomHttpServer(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// page and pageSize are always sent; the optional filters are sent only when non-empty.
        /// </summary>
        public Task<DicomStudyPageResponse> GetDicomHistoryAsync(DicomConfig config, int page, int pageSize,
            string patientId = null, string patientName = null, string accessionNumber = null, string modality = null, string studyDate = null)
        {
            var query = new Dictionary<string, string>
            {
                { "page", page.ToString() },
                { "pageSize", pageSize.ToString() },
                { "patientId", patientId },
                { "patientName", patientName },
                { "accessionNumber", accessionNumber },
                { "modality", modality },
                { "studyDate", studyDate }
            };
            // Null or empty filters are dropped and the remaining values are escaped, e.g. page 2,
            // pageSize 20, modality CT gives dicom/studies?page=2&pageSize=20&modality=CT.
            var path = APIConst.DicomStudiesAPI + "?" + string.Join("&", query.Where(d => !string.IsNullOrEmpty(d.Value)).Select(d => d.Key + "=" + System.Uri.EscapeDataString(d.Value)));
            return GetDataAsync<DicomStudyPageResponse>(config, path);
        }

        public Task<List<DicomRealtimeStudy>> GetDicomRealtimeAsync(DicomConfig config)
        {
            return GetDataAsync<List<DicomRealtimeStudy>>(config, APIConst.DicomRealtimeAPI);
        }

        public Task<List<DicomSeries>> GetDicomSeriesAsync(DicomConfig config, string studyUid)
        {
            // Uri.EscapeDataString throws on a null studyUid, before any request is made.
            return GetDataAsync<List<DicomSeries>>(config, string.Format(APIConst.DicomSeriesAPI, System.Uri.EscapeDataString(studyUid)));
        }

        private async Task<T> GetDataAsync<T>(DicomConfig config, string path)
        {
            var host = Regex.Replace(config.Endpoint, "^https?://", "", RegexOptions.IgnoreCase);
            using var request = new HttpRequestMessage(HttpMethod.Get, $"http://{host}:{config.Port}/{path}");
            request.Headers.TryAddWithoutValidation("X-Api-Key", config.ApiKey);
            using var response = await _httpClient.SendAsync(request);
            // A non-2xx status throws HttpRequestException, and nothing in this class catches it,
            // unlike RequestAsync.
            response.EnsureSuccessStatusCode();
            // Only the Data field of the wrapper is returned.
            return JsonConvert.DeserializeObject<DicomDataResponse<T>>(await response.Content.ReadAsStringAsync()).Data;
        }
    }
}

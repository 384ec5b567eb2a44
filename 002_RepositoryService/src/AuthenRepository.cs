using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using HttpUtil;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    /// <summary>
    /// 医生身份认证: 省市医院、科室选择与认证申请
    /// </summary>
    public class AuthenRepository : IAuthenRepository
    {
        private readonly HttpServer _httpUtil;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// All calls go through RequestAsync, so failures come back as a response carrying the
        /// exception message.
        /// </summary>
        public AuthenRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public Task<BaseDataResponse<List<Provice>>> GetProviceListAsync()
        {
            return _httpUtil.RequestAsync<BaseDataResponse<List<Provice>>>(_logger, h => h.GetDicData(APIConst.ProviceListAPI));
        }

        public Task<BaseDataResponse<List<City>>> GetCityListAsync(int proviceId)
        {
            // Sent as a query string, e.g. proviceId 11 gives api/region/cities?provinceId=11.
            return _httpUtil.RequestAsync<BaseDataResponse<List<City>>>(_logger, h => h.GetDicData(APIConst.CityListAPI, new Dictionary<string, object> { { "provinceId", proviceId } }));
        }

        public Task<BaseDataResponse<List<Hospital>>> GetHospitalListAsync(int cityId)
        {
            return _httpUtil.RequestAsync<BaseDataResponse<List<Hospital>>>(_logger, h => h.GetDicData(APIConst.HospitalListAPI, new Dictionary<string, object> { { "cityId", cityId } }));
        }

        public Task<BaseDataResponse<List<DisciplineCategory>>> GetDisciplineCategoryListAsync()
        {
            return _httpUtil.RequestAsync<BaseDataResponse<List<DisciplineCategory>>>(_logger, h => h.GetDicData(APIConst.DisciplineCategoryListAPI));
        }

        /// <summary>
        /// A GET with no query; only the headers HttpServer adds go with it.
        /// </summary>
        public Task<BaseDataResponse<AuthResult>> QueryLastestAuth()
        {
            return _httpUtil.RequestAsync<BaseDataResponse<AuthResult>>(_logger, h => h.GetDicData(APIConst.LastestAuthAPI));
        }

        public Task<BaseDataResponse> ApplyAuth(string realName, string[] certUrls, int disciplineId, int doctorTitle, int cityId, int hospitalId, string hospitalName)
        {
            // Null values are written as JSON null, and certUrls is written as a JSON array.
            var content = new Dictionary<string, object>
            {
                { "realName", realName },
                { "certUrls", certUrls },
                { "disciplineId", disciplineId },
                { "doctorTitle", doctorTitle },
                { "cityId", cityId },
                { "hospitalId", hospitalId },
                { "hospitalName", hospitalName }
            };
            return _httpUtil.RequestAsync<BaseDataResponse>(_logger, h => h.PostDicDataAsync(APIConst.ApplyAuthAPI, content, "application/json"));
        }
    }
}

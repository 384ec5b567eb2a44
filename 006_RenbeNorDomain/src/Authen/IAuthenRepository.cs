using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain.Authen
{
    /// <summary>
    /// 医生身份认证
    /// </summary>
    public interface IAuthenRepository
    {
        /// <summary>
        /// 省份列表
        /// </summary>
        Task<BaseDataResponse<List<Provice>>> GetProviceListAsync();

        /// <summary>
        /// 城市列表
        /// </summary>
        Task<BaseDataResponse<List<City>>> GetCityListAsync(int proviceId);

        /// <summary>
        /// 医院列表
        /// </summary>
        Task<BaseDataResponse<List<Hospital>>> GetHospitalListAsync(int cityId);

        /// <summary>
        /// 科室分类列表
        /// </summary>
        Task<BaseDataResponse<List<DisciplineCategory>>> GetDisciplineCategoryListAsync();

        /// <summary>
        /// 查询最近一次认证结果
        /// </summary>
        Task<BaseDataResponse<AuthResult>> QueryLastestAuth();

        /// <summary>
        /// 提交认证
        /// </summary>
        Task<BaseDataResponse> ApplyAuth(string realName, string[] certUrls, int disciplineId, int doctorTitle, int cityId, int hospitalId, string hospitalName);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 导管室
    /// </summary>
    public interface ICatheterRepository
    {
        /// <summary>
        /// 根据导管室Id列表获取导管室
        /// </summary>
        Task<BaseDataResponse<List<CatheterRoom>>> GetCatheterListByIds(List<int> catheterIds);
    }
}

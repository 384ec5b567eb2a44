using System.Collections.Generic;
using System.Threading.Tasks;
using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 云转播场景服务
    /// </summary>
    public interface IRebroadcastRepository
    {
        /// <summary>
        /// 创建场景
        /// </summary>
        /// <param name="scene">场景信息</param>
        /// <returns></returns>
        Task<BaseDataResponse<Scene>> AddSceneAsync(Scene scene);

        /// <summary>
        /// 更新场景
        /// </summary>
        /// <param name="scene">场景信息</param>
        /// <returns></returns>
        Task<BaseDataResponse<Scene>> UpdateSceneAsync(Scene scene);

        /// <summary>
        /// 删除场景
        /// </summary>
        /// <param name="sceneId">云转播场景Id</param>
        /// <returns></returns>
        Task<BaseDataResponse> DeleteSceneAsync(int sceneId);

        /// <summary>
        /// 场景列表
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<List<Scene>>> ListSceneAsync();
    }
}

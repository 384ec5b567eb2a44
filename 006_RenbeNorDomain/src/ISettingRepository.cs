using System.Collections.Generic;
using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Settings and shortcuts for the current user; Create and Update return the stored copy, which
    /// should replace the local one to pick up server-assigned ids.
    /// </summary>
    public interface ISettingRepository
    {
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="shortcut">快捷方式</param>
        /// <returns>快捷方式</returns>
        Task<BaseDataResponse<ShortcutModel>> CreateShortcutAsync(ShortcutModel shortcut);

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        /// <param name="shortcutId">快捷方式Id</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> DeleteShortcutAsync(int shortcutId);

        /// <summary>
        /// 根据快捷方式Id获取单条信息
        /// </summary>
        /// <param name="shorcutId">快捷方式Id</param>
        /// <returns>快捷方式</returns>
        Task<BaseDataResponse<ShortcutModel>> CheckShortcutAsync(int shorcutId);

        /// <summary>
        /// 获取快捷方式列表
        /// </summary>
        /// <returns>快捷方式列表</returns>
        Task<BaseDataResponse<List<ShortcutModel>>> GetShortcutListAsync();

        /// <summary>
        /// 更新快捷方式
        /// </summary>
        /// <param name="shortcut">快捷方式</param>
        /// <returns>快捷方式</returns>
        Task<BaseDataResponse<ShortcutModel>> UpdateShortcutAsync(ShortcutModel shortcut);

        /// <summary>
        /// 查询设置
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<SettingModel>> GetSettingAsync();

        /// <summary>
        /// 更新设置
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<SettingModel>> UpdateSettingAsync(int screenType, int definitionType);
    }
}

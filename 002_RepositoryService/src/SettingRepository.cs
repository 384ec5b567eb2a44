/*
 * Wraps the settings and shortcut endpoints behind ISettingRepository. Each method builds a
 * request (a dictionary body, a formatted URL or nothing), sends it through the shared HttpServer,
 * and hands the reply to ToResponseEntity to get its typed response. The shortcut methods cover
 * create, update, delete, list and a single-item lookup, while GetSettingAsync and
 * UpdateSettingAsync read and change the screen and definition values. No state is kept between
 * calls beyond the injected HttpServer and the class logger. Every method catches any exception,
 * logs its message and returns a response built from that message instead of rethrowing.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class SettingRepository : ISettingRepository
    {
        /// <summary>
        /// Injected HTTP client used by every method here; the repository neither creates nor
        /// disposes it.
        /// </summary>
        private readonly HttpServer _httpUtil;
        /// <summary>
        /// Only the exception message is written through this logger in this class, not the stack
        /// trace.
        /// </summary>
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        public SettingRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        /// <summary>
        /// 添加快捷方式
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse<ShortcutModel>> CreateShortcutAsync(ShortcutModel shortcut)
        {
            try
            {
                // Projects each item to a camelCase pair holding only deviceId and number, e.g.
                // DeviceId 5, Number 2 becomes {deviceId: 5, number: 2}; if Items is null the ?.
                // leaves the list null and "items" is sent as null.
                var shortcutItemList=shortcut.Items?.Select(d=>new { deviceId=d.DeviceId,number=d.Number}).ToList();
                // ScreenType is cast to int so the enum goes out as its number, not its name.
                var content = new Dictionary<string, object>
                {
                    {"name",shortcut.Name },
                    {"screenType",(int)shortcut.ScreenType},
                    {"items",shortcutItemList}
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.CreateShortcutAPI, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse<ShortcutModel>>();
            }
            catch (Exception e)
            {
                _logger.Error("CreateShortcutAsync:" + e.Message);
                return new BaseDataResponse<ShortcutModel>(e.Message);
            }
        }

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        /// <param name="shortcutId"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse> DeleteShortcutAsync(int shortcutId)
        {
            try
            {
                // The id is inserted into the API template with string.Format, so the template
                // needs a {0} placeholder for the id to reach the URL; the POST that follows
                // carries no body.
                var url= string.Format(APIConst.DeleteShortcutAPI, shortcutId);
                var res = await _httpUtil.PostDicDataAsync(url, null, "application/json");
                return res.ToResponseEntity<BaseDataResponse>();
            }
            catch (Exception e)
            {
                _logger.Error("DeleteShortcutAsync:" + e.Message);
                return new BaseDataResponse(e.Message);
            }
        }


        /// <summary>
        /// 更新快捷方式
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse<ShortcutModel>> UpdateShortcutAsync(ShortcutModel shortcut)
        {
            try
            {
                var shortcutItemList = shortcut.Items?.Select(d => new { deviceId = d.DeviceId, number = d.Number }).ToList();
                // Same fields as the create body plus shortcutId, so the update carries the target
                // id; keep both item projections in step if item fields change.
                var content = new Dictionary<string, object>
                {
                    {"name",shortcut.Name },
                    {"screenType",(int)shortcut.ScreenType},
                    {"items",shortcutItemList},
                    {"shortcutId",shortcut.ShortcutId }
                };
                var res = await _httpUtil.PostDicDataAsync(APIConst.UpdateShortcutAPI, content, "application/json");
                return res.ToResponseEntity<BaseDataResponse<ShortcutModel>>();
            }
            catch (Exception e)
            {
                _logger.Error("UpdateShortcutAsync:" + e.Message);
                return new BaseDataResponse<ShortcutModel>(e.Message);
            }
        }



        /// <summary>
        /// 获取快捷方式集合
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDataResponse<List<ShortcutModel>>> GetShortcutListAsync()
        {
            try
            {
                // No query parameters are passed (null dictionary); the reply is mapped to a list
                // of shortcuts.
                var res = await _httpUtil.GetDicData(APIConst.ListShortcutAPI, null);
                return res.ToResponseEntity<BaseDataResponse<List<ShortcutModel>>>();
            }
            catch (Exception e)
            {
                _logger.Error("GetShortcutListAsync:" + e.Message);
                return new BaseDataResponse<List<ShortcutModel>>(e.Message);
            }
        }
        /// <summary>
        /// 检测快捷方式
        /// </summary>
        /// <param name="shortcutId"></param>
        /// <returns></returns>
        public async Task<BaseDataResponse<ShortcutModel>> CheckShortcutAsync(int shortcutId)
        {
            try
            {
                // The id is appended as a path segment, e.g. id 7 gives ShortcutAPI + "/7", and
                // the call uses plain GetAsync with an empty second argument rather than the
                // dictionary-based GET used by the list methods.
                var url = APIConst.ShortcutAPI+"/"+shortcutId.ToString();
                var res = await _httpUtil.GetAsync(url, "");
                return res.ToResponseEntity<BaseDataResponse<ShortcutModel>>();
            }
            catch (Exception e)
            {
                _logger.Error("CheckShortcutAsync:" + e.Message);
                return new BaseDataResponse<ShortcutModel>(e.Message);
            }
        }

        public async Task<BaseDataResponse<SettingModel>> GetSettingAsync()
        {
            try
            {
                // Reads the current settings with no parameters.
                var res = await _httpUtil.GetDicData(APIConst.GetSettingAPI, null);
                return res.ToResponseEntity<BaseDataResponse<SettingModel>>();
            }
            catch (Exception e)
            {
                _logger.Error("GetShortcutListAsync:" + e.Message);
                return new BaseDataResponse<SettingModel>(e.Message);
            }
        }

        public async Task<BaseDataResponse<SettingModel>> UpdateSettingAsync(int screenType, int definitionType)
        {
            try
            {
                // Both values are sent as raw ints with no range check in this method.
                var content = new Dictionary<string, object>
                {
                    {"screenType",screenType},
                    {"definitionType",definitionType},
                };
                // Uses PostAsync with null as the second argument and the dictionary as the third,
                // unlike the PostDicDataAsync calls in the shortcut methods.
                var res = await _httpUtil.PostAsync(APIConst.UpdateSettingAPI, null,content, "application/json");
                return res.ToResponseEntity<BaseDataResponse<SettingModel>>();
            }
            catch (Exception e)
            {
                _logger.Error("UpdateSettingAsync:" + e.Message);
                return new BaseDataResponse<SettingModel>(e.Message);
            }
        }
    }
}

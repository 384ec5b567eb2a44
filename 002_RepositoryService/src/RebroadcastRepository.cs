/*
 * Manages scenes on the backend: create, update, list and delete. Create and update post the Scene
 * object itself through PostObjDataAsync. Delete formats the scene id into the URL and posts
 * without a parameter dictionary, and list uses a GET. Every failure is logged together with the
 * full exception and returned as an error response carrying the message.
 */
using RenbeNor.Domain;
using HttpUtil;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RepositoryService
{
    public class RebroadcastRepository : IRebroadcastRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public RebroadcastRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse<Scene>> AddSceneAsync(Scene scene)
        {
            try
            {
                // The whole Scene is serialized as the request body, and the data field of the
                // reply is parsed back into a Scene.
                var res = await _httpUtil.PostObjDataAsync(APIConst.CreateScene, scene);
                var resObj = res.ToResponseEntity<BaseDataResponse<Scene>>();
                return resObj;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while adding scene");
                return new BaseDataResponse<Scene>(ex.Message);
            }
        }

        public async Task<BaseDataResponse> DeleteSceneAsync(int sceneId)
        {
            try
            {
                // sceneId travels only in the URL, because PostDicDataAsync is called without a
                // parameter dictionary.
                var res = await _httpUtil.PostDicDataAsync(string.Format(APIConst.DeleteScene, sceneId));
                var resObj = res.ToResponseEntity<BaseDataResponse>();
                return resObj;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while adding scene");
                return new BaseDataResponse(ex.Message);
            }
        }

        public async Task<BaseDataResponse<List<Scene>?>> ListSceneAsync()
        {
            try
            {
                var res = await _httpUtil.GetDicData(APIConst.GetSceneList);
                // Data is declared nullable, so even a successful reply may carry no list.
                var resObj = res.ToResponseEntity<BaseDataResponse<List<Scene>?>>();
                return resObj;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while listing scenes");
                return new BaseDataResponse<List<Scene>?>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<Scene>> UpdateSceneAsync(Scene scene)
        {
            try
            {
                // Uses the same body shape as AddSceneAsync but a different endpoint.
                var res = await _httpUtil.PostObjDataAsync(APIConst.UpdateScene, scene);
                var resObj = res.ToResponseEntity<BaseDataResponse<Scene>>();
                return resObj;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while updating scene");
                return new BaseDataResponse<Scene>(ex.Message);
            }
        }
    }

}

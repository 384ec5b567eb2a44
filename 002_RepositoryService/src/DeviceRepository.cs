/*
 * Queries the device backend for several things: device lists for a user or a catheter room,
 * consultation signal details by device id, and remote-control devices for a room. It also deletes
 * playback recordings over a time range. Each call posts a field dictionary through the shared
 * HttpServer and parses the reply with ToResponseEntity. Most failures are logged and returned as
 * an error response holding the exception message. GetETouchDeviceListAsync works differently: it
 * unwraps the device list of the first entry itself, and returns null on a non-success status, an
 * empty list or any exception.
 */
using RenbeNor.Domain;
using System.Linq;
using HttpUtil;
using NLog;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RepositoryService
{
    public class DeviceRepository : IDeviceRepository
    {
        private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly HttpServer _httpUtil;
        public DeviceRepository(HttpServer httpServer)
        {
            _httpUtil = httpServer;
        }

        public async Task<BaseDataResponse<List<DeviceV2Model>>> GetDeviceListAsync(string username, bool is_playback = false)
        {
            try
            {
                // isPlayBack is always posted as 0. The is_playback argument instead drives
                // ignoreWithoutBackDevice.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "userPhone", username },
                    { "isPlayBack", 0 },
                    // 是否忽略数采没有回放设备的项目
                    { "ignoreWithoutBackDevice", is_playback }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.DeviceListAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<DeviceV2Model>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetDeviceList:" + ex.Message);
                return new BaseDataResponse<System.Collections.Generic.List<DeviceV2Model>>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<System.Collections.Generic.List<DeviceModel>>> GetConsultationSignalListAsync(int[] signalArray)
        {
            try
            {
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "deviceIds", signalArray }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.ConsultationSignalListAPI, parms);
                // The null-conditional operator means a null reply string yields null directly,
                // without calling ToResponseEntity.
                var resObj = res?.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<DeviceModel>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetConsultationSignalList:" + ex.Message);
                return new BaseDataResponse<System.Collections.Generic.List<DeviceModel>>(ex.Message);
            }
        }

        public async Task<BaseDataResponse<System.Collections.Generic.List<RemoteControlDeviceModel>>> GetRemoteDeviceListAsync(int chatRoomId)
        {
            try
            {
                // The chatRoomId argument is posted under the field name catheterRoomId.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "catheterRoomId", chatRoomId }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.RemoteDeviceListAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<RemoteControlDeviceModel>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetConsultationSignalList:" + ex.Message);
                return new BaseDataResponse<System.Collections.Generic.List<RemoteControlDeviceModel>>(ex.Message);
            }
        }

        public async Task<BaseDataResponse> DeleteBackPlay(int[] deviceIds, string startDate, string endDate)
        {
            try
            {
                // startDate and endDate are passed through as strings without any format check,
                // and are sent as startTime and endTime.
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "deviceIds", deviceIds },
                    { "startTime", startDate },
                    { "endTime", endDate }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.DeleteBackPlay, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetConsultationSignalList:" + ex.Message);
                return new BaseDataResponse(ex.Message);
            }
        }

        /// <summary>
        /// deviceType defaults to BackDevice, so a call that passes only the catheter id asks for
        /// that type.
        /// </summary>
        public async Task<BaseDataResponse<System.Collections.Generic.List<DeviceModel>>> GetDeviceListByCatheterIdAsync(int catheterId, DeviceType deviceType = DeviceType.BackDevice)
        {
            try
            {
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "catheterRoomId", catheterId },
                    { "deviceType", deviceType }
                };

                var res = await _httpUtil.PostDicDataAsync(APIConst.GetDeviceListByCatheterIdAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<DeviceModel>>>();

                return resObj;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetDeviceList:" + ex.Message);
                return new BaseDataResponse<System.Collections.Generic.List<DeviceModel>>(ex.Message);
            }
        }
        /// <summary>
        /// Returns the device list of the first entry directly rather than a response envelope.
        /// Null stands for every failure case, so callers cannot tell a failure from an empty
        /// result.
        /// </summary>
        public async Task<System.Collections.Generic.List<ETouchDeviceModel>?> GetETouchDeviceListAsync(int catheterId, string userPhone, bool isPlayback = false)
        {
            try
            {
                var parms = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "catheterRoomId", catheterId },
                    { "userPhone", userPhone },
                    { "isPlayBack", 0 },
                    { "ignoreWithoutBackDevice", isPlayback }
                };

                // Uses the same endpoint as GetDeviceListAsync, but adds catheterRoomId and parses
                // the entries as ETouchDeviceV2Model.
                var res = await _httpUtil.PostDicDataAsync(APIConst.DeviceListAPI, parms);
                var resObj = res.ToResponseEntity<BaseDataResponse<System.Collections.Generic.List<ETouchDeviceV2Model>>>();
                // Only the status code "000000" counts as success. resObj is dereferenced here
                // without a null check, so a null parse result throws and lands in the catch,
                // which also returns null.
                if (resObj.StatusCode == "000000")
                {
                    if (resObj.Data?.Count > 0)
                    {
                        // Only the Devices of the first entry are returned. For example, a reply
                        // with two entries returns the devices of the first and drops the second.
                        return resObj.Data.First()!.Devices;
                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                _logger.Error("GetETouchDeviceList:" + ex.Message);
                return null;
            }
        }
    }
}

// Stands in for the product's backend (not available): devices, playback, signal authorisation, operation records,
// tracking, metrics and the EBS cloud settings.
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RepositoryService;

namespace Backend
{
    public partial class BackendServer
    {
        private DeviceModel Device(int deviceId) => Store.Devices.FirstOrDefault(d => d.DeviceId == deviceId) ?? throw Fail("设备不存在: " + deviceId);

        private IEnumerable<DeviceModel> DevicesOf(Account account) => Store.Devices.Where(d => account.DeviceIds.Contains(d.DeviceId));

        private void MapDevices()
        {
            // 用户的设备按导管室分组; ignoreWithoutBackDevice 时只留有回放设备的
            Map(APIConst.DeviceListAPI, c =>
            {
                var devices = DevicesOf(Acc(c.Str("userPhone")))
                    .Where(d => !c.Get<bool>("ignoreWithoutBackDevice") || d.BackDevice != null)
                    .Where(d => c.Body["catheterRoomId"] == null || d.CatheterRoomId == c.Int("catheterRoomId"));
                return devices.GroupBy(d => d.CatheterRoomId).Select(g =>
                {
                    var binding = Store.Bindings.GetValueOrDefault(g.Key);
                    return new DeviceV2Model
                    {
                        CatheterRoomId = g.Key.ToString(),
                        CatheterRoomName = g.First().CatheterRoomName,
                        Devices = g.OrderBy(d => d.Sort).ToList(),
                        InConsultation = binding?.InConsultation == true,
                        ConsultationTime = binding?.InConsultation == true ? binding.ConsultationTime?.ToString("yyyy-MM-dd HH:mm:ss") : null
                    };
                }).ToList();
            });
            Map(APIConst.ConsultationSignalListAPI, c => (c.Get<List<int>>("deviceIds") ?? new List<int>()).Select(Device).ToList());
            Map(APIConst.GetDeviceListByCatheterIdAPI, c => Store.Devices
                .Where(d => d.CatheterRoomId == c.Int("catheterRoomId") && (int)d.DeviceType == c.Int("deviceType")).ToList());
            Map(APIConst.RemoteDeviceListAPI, c => Store.RemoteDevices.GetValueOrDefault(c.Int("catheterRoomId")) ?? new List<RemoteControlDeviceModel>());
            // 删除回放: 时间段记为设备的隐藏时段
            Map(APIConst.DeleteBackPlay, c =>
            {
                var period = new HiddenPeriod { StartTime = c.Get<DateTime>("startTime"), EndTime = c.Get<DateTime>("endTime") };
                if (period.EndTime <= period.StartTime)
                {
                    throw Fail("时间段无效");
                }
                var devices = (c.Get<List<int>>("deviceIds") ?? new List<int>()).Select(Device).ToList();
                if (devices.Count == 0 || devices.Any(d => !c.Me.DeviceIds.Contains(d.DeviceId)))
                {
                    throw Fail("无权删除该设备的回放");
                }
                devices.ForEach(d => (d.HiddenPeriods ??= new List<HiddenPeriod>()).Add(period));
                return null;
            });
            Map(APIConst.ETouchValidate, c => new ETouchValidateDataResponse { HasPermission = c.Me.DeviceIds.Contains(c.Int("deviceId")) });

            // 信号授权: 授权人的设备按导管室成树, 已授给 userId 的打勾
            Map(APIConst.GetAuthorizedUserList, c => c.Me.Grants.Where(g => g.Value.Count > 0)
                .Select(g => Store.Accounts.Values.First(a => a.User.UserId == g.Key).User).ToList());
            Map(APIConst.GetSignalList, c =>
            {
                var userId = c.Str("userId");
                var granted = c.Me.Grants.GetValueOrDefault(userId ?? "") ?? new List<SignalAuthorizeModel>();
                return DevicesOf(c.Me).GroupBy(d => d.CatheterRoomId).Select(g =>
                {
                    var children = g.Select(d => granted.FirstOrDefault(s => s.DeviceId == d.DeviceId) is { } s
                        ? new SignalAuthorizeModel { DeviceId = d.DeviceId, Checked = true, Selected = true, GrantType = s.GrantType, StartTime = s.StartTime, EndTime = s.EndTime }
                        : new SignalAuthorizeModel { DeviceId = d.DeviceId, Checked = false }).ToList();
                    return new SignalAuthorizeModel { DeviceId = g.Key, Selected = children.All(d => d.Checked == true), Children = children };
                }).ToList();
            });
            Map(APIConst.GiveAuthorize, c =>
            {
                var userId = c.Str("userId");
                if (userId == null || !Store.Accounts.Values.Any(a => a.User.UserId == userId))
                {
                    throw Fail("用户不存在");
                }
                var devices = c.Get<List<SignalAuthorizeModel>>("devices") ?? new List<SignalAuthorizeModel>();
                if (devices.Any(d => !c.Me.DeviceIds.Contains(d.DeviceId)) || devices.Any(d => d.GrantType == 0 && !(d.StartTime < d.EndTime)))
                {
                    throw Fail("授权信息无效");
                }
                c.Me.Grants[userId] = devices;
                return null;
            });
            Map(APIConst.ListAuthorizedCatheterAsync, c => DevicesOf(c.Me).Where(d => d.TrtcChannel != null)
                .GroupBy(d => d.CatheterRoomId).Select(g => new AuthorizeCatheterRoomModel { TrtcChannel = g.First().TrtcChannel }).ToList());

            // 埋点上报与操作记录(2002 信号申请, 2003 语音对讲)
            Map(APIConst.TrackReport, c =>
            {
                var events = c.Body["events"] as JArray ?? throw Fail("没有事件");
                foreach (var e in events.OfType<JObject>())
                {
                    e["user"] = c.Body["user"];
                    e["appName"] = c.Body["header"]?["appName"];
                    Store.TrackEvents.Add(e);
                }
                return null;
            });
            Map(APIConst.ListOperationRecord, c =>
            {
                var eventName = c.Int("eventType") switch { 2002 => "device_request", 2003 => "intercom_request", _ => throw Fail("事件类型无效") };
                var events = Store.TrackEvents.Where(e => (string)e["eventName"] == eventName && (string)e["appName"] == c.Str("appName"))
                    .OrderByDescending(e => (long?)e["eventTime"]);
                return Page(events, c.Int("pageIndex"), c.Int("pageSize"));
            });
            Map(APIConst.MetricUploadAPI, c =>
            {
                var file = c.Files?.GetFile("file") ?? throw Fail("没有文件");
                using var stream = new MemoryStream();
                file.CopyTo(stream);
                Store.Files[$"metric/{c.Me.User.Mobile}/{file.FileName}"] = stream.ToArray();
                return null;
            });
            Map(APIConst.EbsCommunity, c => Store.Ebs ?? throw Fail("未配置"));
        }
    }
}

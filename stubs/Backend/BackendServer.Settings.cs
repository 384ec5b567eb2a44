// Stands in for the product's backend (not available): per-user settings, shortcuts, rebroadcast scenes, DICOM
// configuration, and the DICOM server's own routes (studies, realtime list, series; X-Api-Key checked).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RenbeNor.Domain.Dicom;
using RepositoryService;

namespace Backend
{
    public partial class BackendServer
    {
        /// <summary>
        /// 快捷方式的窗口带上当前的设备信息; 已不可用的设备报错
        /// </summary>
        private ShortcutModel Shortcut(Call c, int shortcutId)
        {
            var shortcut = c.Me.Shortcuts.FirstOrDefault(s => s.ShortcutId == shortcutId) ?? throw Fail("快捷方式不存在");
            shortcut.Items?.ForEach(d => d.Device = c.Me.DeviceIds.Contains(d.DeviceId) ? Device(d.DeviceId) : throw Fail("设备不可用: " + d.DeviceId));
            return shortcut;
        }

        private ShortcutModel ReadShortcut(Call c, int shortcutId)
        {
            var shortcut = new ShortcutModel { ShortcutId = shortcutId, Name = c.Str("name"), ScreenType = (ScreenType)c.Int("screenType"), Items = c.Get<List<ShortcutItemModel>>("items") };
            if (string.IsNullOrWhiteSpace(shortcut.Name) || c.Me.Shortcuts.Any(s => s.Name == shortcut.Name && s.ShortcutId != shortcutId))
            {
                throw Fail("快捷方式名称为空或已存在");
            }
            if (shortcut.Items?.Count > c.Int("screenType"))
            {
                throw Fail("窗口数超过分屏数");
            }
            return shortcut;
        }

        private Scene ReadScene(Call c, int sceneId)
        {
            var scene = c.Body.ToObject<Scene>();
            if (string.IsNullOrWhiteSpace(scene.Name))
            {
                throw Fail("场景名称不能为空");
            }
            scene.SceneId = sceneId;
            scene.Layouts?.Where(l => l.DeviceId != null).ToList().ForEach(l => l.Device = Device(l.DeviceId.Value));
            return scene;
        }

        private void MapSettings()
        {
            Map(APIConst.GetSettingAPI, c => c.Me.Setting);
            Map(APIConst.UpdateSettingAPI, c =>
            {
                if (c.Int("screenType") != 4 && c.Int("screenType") != 6)
                {
                    throw Fail("分屏数无效");
                }
                c.Me.Setting = new SettingModel { ScreenType = c.Int("screenType"), DefinitionType = c.Int("definitionType") };
                return c.Me.Setting;
            });
            Map(APIConst.ListShortcutAPI, c => c.Me.Shortcuts);
            Map(APIConst.ShortcutAPI + "/{id:int}", c => Shortcut(c, c.Int("id")));
            Map(APIConst.CreateShortcutAPI, c =>
            {
                var shortcut = ReadShortcut(c, Store.NextId++);
                c.Me.Shortcuts.Add(shortcut);
                return Shortcut(c, shortcut.ShortcutId);
            });
            Map(APIConst.UpdateShortcutAPI, c =>
            {
                var index = c.Me.Shortcuts.FindIndex(s => s.ShortcutId == c.Int("shortcutId"));
                c.Me.Shortcuts[index >= 0 ? index : throw Fail("快捷方式不存在")] = ReadShortcut(c, c.Int("shortcutId"));
                return Shortcut(c, c.Int("shortcutId"));
            });
            Map(string.Format(APIConst.DeleteShortcutAPI, "{id}"), c => c.Me.Shortcuts.RemoveAll(s => s.ShortcutId == c.Int("id")) > 0 ? null : throw Fail("快捷方式不存在"));

            Map(APIConst.GetSceneList, c => c.Me.Scenes);
            Map(APIConst.CreateScene, c =>
            {
                var scene = ReadScene(c, Store.NextId++);
                c.Me.Scenes.Add(scene);
                return scene;
            });
            Map(APIConst.UpdateScene, c =>
            {
                var index = c.Me.Scenes.FindIndex(s => s.SceneId == c.Int("sceneId"));
                return c.Me.Scenes[index >= 0 ? index : throw Fail("场景不存在")] = ReadScene(c, c.Int("sceneId"));
            });
            Map(string.Format(APIConst.DeleteScene, "{id}"), c => c.Me.Scenes.RemoveAll(s => s.SceneId == c.Int("id")) > 0 ? null : throw Fail("场景不存在"));

            Map(string.Format(APIConst.DicomConfigAPI, "{id}"), c => Store.DicomConfigs.FirstOrDefault(d => d.CatheterRoomId == c.Int("id")) ?? throw Fail("导管室未配置DICOM"));
        }

        /// <summary>
        /// DICOM 服务器: 结果在 {"data":…} 下
        /// </summary>
        private void MapDicom()
        {
            void Dicom(string route, Func<HttpRequest, object> handler) => App.MapGet(route, (HttpRequest request) =>
            {
                lock (Store)
                {
                    if (!Store.DicomConfigs.Any(d => d.ApiKey == request.Headers["X-Api-Key"].ToString()))
                    {
                        return Results.StatusCode(401);
                    }
                    return Results.Text(JsonConvert.SerializeObject(new { data = handler(request) }), "application/json");
                }
            });
            Dicom(APIConst.DicomStudiesAPI, r =>
            {
                bool Is(string value, string key, bool contains = false) => string.IsNullOrEmpty(r.Query[key]) || (contains ? value?.Contains(r.Query[key].ToString()) == true : value == r.Query[key]);
                var items = Store.Studies.Where(s => Is(s.PatientId, "patientId", true) && Is(s.PatientName, "patientName", true)
                    && Is(s.AccessionNumber, "accessionNumber") && Is(s.Modality, "modality") && Is(s.StudyDate, "studyDate"))
                    .OrderByDescending(s => s.StudyDate + s.StudyTime).ToList();
                int page = int.TryParse(r.Query["page"], out var p) && p > 0 ? p : 1, pageSize = int.TryParse(r.Query["pageSize"], out var z) && z > 0 ? z : 20;
                return new DicomStudyPageResponse
                {
                    Items = items.Skip((page - 1) * pageSize).Take(pageSize).ToList(),
                    TotalCount = items.Count,
                    Page = page,
                    PageSize = pageSize,
                    TotalPages = (items.Count + pageSize - 1) / pageSize
                };
            });
            // 实时: 今天的检查, 每个序列一项
            Dicom(APIConst.DicomRealtimeAPI, r => Store.Studies.Where(s => s.StudyDate == DateTime.Today.ToString("yyyyMMdd"))
                .SelectMany(s => (Store.Series.GetValueOrDefault(s.StudyInstanceUid) ?? new List<DicomSeries>()).Select(d => new DicomRealtimeStudy
                {
                    StudyInstanceUid = s.StudyInstanceUid,
                    PatientId = s.PatientId,
                    PatientName = s.PatientName,
                    SeriesInstanceUid = d.SeriesInstanceUid,
                    SeriesNumber = d.SeriesNumber,
                    Modality = d.Modality,
                    SeriesDescription = d.SeriesDescription,
                    NumberOfInstances = d.NumberOfInstances,
                    Thumbnail = d.Thumbnail
                })).ToList());
            Dicom(string.Format(APIConst.DicomSeriesAPI, "{uid}"), r => Store.Series.GetValueOrDefault(r.RouteValues["uid"]?.ToString() ?? "") ?? new List<DicomSeries>());
        }
    }
}

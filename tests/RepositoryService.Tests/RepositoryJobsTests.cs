using Backend;
using Infrastructure;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using RenbeNor.Domain.Dicom;
using Xunit;
using static RepositoryService.Tests.BackendFixture;

namespace RepositoryService.Tests
{
    /// <summary>
    /// 每个仓储功能经 012 的解析方式(HttpServer + BaseUrl 的 HttpClient)访问后台替身
    /// </summary>
    [Collection("backend")]
    public class RepositoryJobsTests
    {
        private const string Ok = "000000";
        private readonly BackendFixture fx;

        public RepositoryJobsTests(BackendFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public async Task PasswordLogin_TokenIsSentOnLaterCalls_AndSignIsIssued()
        {
            var users = fx.Get<IUserRepository>();
            // Clears the shared token so NotLoggedIn is reached whatever test ran before.
            fx.Get<TokenEntity>().AccessToken = null;
            Assert.Equal(BackendServer.NotLoggedIn, (await users.GetUserInfoAsync()).StatusCode);
            var wrong = await users.UserPwdLoginAsync(Admin, MD5Helper.MakeSign("bad"), default);
            Assert.Equal(BackendServer.Failed, wrong.StatusCode);
            // A refused login carries no data.
            Assert.Null(wrong.Data);

            await fx.LoginAsync(Admin, "pw1");
            Assert.Equal(Admin, (await users.GetUserInfoAsync()).Data.Mobile);
            var sign = await users.GetUserSignAsync(Admin);
            Assert.Equal(int.Parse(APIConst.TimSdkId), sign.Data.SdkAppId);
            Assert.NotEmpty(sign.Data.UserSign);
        }

        [Fact]
        public async Task Register_SmsLogin_AndFindPassword_UseTheCodeOfTheirType()
        {
            var sms = fx.Get<ISmsRepository>();
            var users = fx.Get<IUserRepository>();
            const string phone = "13900000009";
            Assert.Equal(Ok, (await sms.SendSmsCodeAsync(phone, SmsTypeEnum.Reg)).StatusCode);
            Assert.Equal(Ok, (await users.UserRegAsync(phone, MD5Helper.MakeSign("a"), fx.SmsCode(phone, SmsTypeEnum.Reg))).StatusCode);
            // Logging in with "a" shows registration stored the password.
            await fx.LoginAsync(phone, "a");

            await sms.SendSmsCodeAsync(phone, SmsTypeEnum.FindLoginPwd);
            var code = fx.SmsCode(phone, SmsTypeEnum.FindLoginPwd);
            Assert.Equal(Ok, (await users.UserSmsLoginAsync(phone, code)).StatusCode);

            await sms.SendSmsCodeAsync(phone, SmsTypeEnum.MemberFindPwd);
            var reset = await users.ForgetPasswordAsync(phone, fx.SmsCode(phone, SmsTypeEnum.MemberFindPwd), MD5Helper.MakeSign("b"));
            Assert.Equal(Ok, reset.StatusCode);
            // Logging in with "b" shows the reset took effect.
            await fx.LoginAsync(phone, "b");
        }

        [Fact]
        public async Task ProfileModify_AvatarUpload_AndUserLookups()
        {
            var users = fx.Get<IUserRepository>();
            await fx.LoginAsync(Expert, "pw2");
            Assert.Equal(Ok, (await users.ProfileModifyAsync(ModifyProfileType.ModifyNickName, "Dr")).StatusCode);
            Assert.Equal(Ok, (await users.ProfileModifyAsync(ModifyProfileType.ModifySign, "hi")).StatusCode);
            var upload = await users.UploadImageAsync("data:image/png;base64," + Convert.ToBase64String(new byte[] { 1, 2, 3 }), Expert);
            Assert.Equal(new byte[] { 1, 2, 3 }, await new HttpClient().GetByteArrayAsync(upload.Data.ImageUrl));

            var me = (await users.GetUserByPhoneAsync(Expert)).Data;
            Assert.Equal(("Dr", "hi", upload.Data.ImageUrl), (me.NickName, me.Sign, me.Avatar));
            // The unknown id "none" is skipped, not returned as an empty user.
            Assert.Equal(new[] { Expert }, (await users.ListUserByIdsAsync(new[] { me.UserId, "none" })).Data.Select(u => u.Mobile));
        }

        [Fact]
        public async Task AppAuthIsRefused_AndUpdateCheckFindsTheNewestVersion()
        {
            Assert.False((await fx.Get<IUserRepository>().CheckAppAuth("1.0.0", "firm")).Data.AppAuth);
            var versions = fx.Get<IVersionRepository>();
            // Current code 3 against seeded 4 and 5: the highest code, 5, comes back with its
            // status.
            var update = (await versions.CheckUpdate(3, "app")).Data;
            Assert.Equal((5L, UpdateStatusEnum.Important), (update.Code.Value, update.Status.Value));
        }

        [Fact]
        public async Task Shortcuts_CreateListCheckUpdateDelete_AndSettings()
        {
            await fx.LoginAsync(Admin, "pw1");
            var settings = fx.Get<ISettingRepository>();
            var shortcut = new ShortcutModel { Name = "s1", ScreenType = ScreenType._4SplitScreen, Items = new List<ShortcutItemModel> { new ShortcutItemModel { DeviceId = 1, Number = 1 } } };
            var created = (await settings.CreateShortcutAsync(shortcut)).Data;
            Assert.Equal("cam", created.Items[0].Device.DeviceName);
            Assert.Contains((await settings.GetShortcutListAsync()).Data, s => s.ShortcutId == created.ShortcutId);
            Assert.Equal(Ok, (await settings.CheckShortcutAsync(created.ShortcutId)).StatusCode);
            // Device 4 is not among Admin's devices (1, 2, 3), so the update is refused.
            created.Items[0].DeviceId = 4;
            Assert.NotEqual(Ok, (await settings.UpdateShortcutAsync(created)).StatusCode);
            Assert.Equal(Ok, (await settings.DeleteShortcutAsync(created.ShortcutId)).StatusCode);
            Assert.NotEqual(Ok, (await settings.CheckShortcutAsync(created.ShortcutId)).StatusCode);

            Assert.Equal(6, (await settings.UpdateSettingAsync(6, 1)).Data.ScreenType);
            // Reads twice because each tuple element needs its own field; both reads must see the
            // saved 6 and 1.
            Assert.Equal((6, 1), ((await settings.GetSettingAsync()).Data.ScreenType, (await settings.GetSettingAsync()).Data.DefinitionType));
        }

        [Fact]
        public async Task Devices_ByUser_ByCatheterRoom_AndPlaybackDeletion()
        {
            await fx.LoginAsync(Admin, "pw1");
            var devices = fx.Get<IDeviceRepository>();
            Assert.Equal(new[] { 1, 2, 3 }, (await devices.GetDeviceListAsync(Admin)).Data.Single().Devices.Select(d => d.DeviceId));
            // With true, only device 1 remains, the one deviceType 0 device among Admin's devices.
            Assert.Equal(new[] { 1 }, (await devices.GetDeviceListAsync(Admin, true)).Data.Single().Devices.Select(d => d.DeviceId));
            // Room 1 yields only device 3, the deviceType 2 one.
            Assert.Equal(new[] { 3 }, (await devices.GetDeviceListByCatheterIdAsync(1)).Data.Select(d => d.DeviceId));
            Assert.Equal(new[] { 1, 2, 3 }, (await devices.GetETouchDeviceListAsync(1, Admin)).Select(d => d.DeviceId));
            // A room without Admin's devices gives null, not an empty list.
            Assert.Null(await devices.GetETouchDeviceListAsync(2, Admin));
            Assert.Equal(2, (await devices.GetRemoteDeviceListAsync(1)).Data.Single().DeviceID);
            // Devices are returned in the order of the given ids, including device 4, which Admin
            // does not own.
            Assert.Equal(new[] { 2, 4 }, (await devices.GetConsultationSignalListAsync(new[] { 2, 4 })).Data.Select(d => d.DeviceId));

            Assert.Equal(Ok, (await devices.DeleteBackPlay(new[] { 3 }, "2024-01-01 08:00:00", "2024-01-01 09:00:00")).StatusCode);
            var hidden = (await devices.GetDeviceListByCatheterIdAsync(1)).Data.Single().HiddenPeriods.Single();
            // Hour 8 shows the start time is read back without a time-zone shift.
            Assert.Equal(8, hidden.StartTime.Hour);

            var etouch = fx.Get<IETouchRepository>();
            Assert.True((await etouch.ETouchValidateAsync(1)).Data.HasPermission);
        }

        [Fact]
        public async Task VideoMeeting_CreateJoinRemoveDestroy_AndStatus()
        {
            await fx.LoginAsync(Admin, "pw1");
            var conduit = fx.Get<IConduitRepository>();
            var meeting = (await conduit.CreateVideoMeetingAsync(Admin, 1, new List<int> { 1, 2 }, new { text = "x" }, new List<string> { Expert })).Data;
            var info = (await conduit.GetConsultationInfoExListAsync()).Data.Items.First(m => m.GroupId == meeting.GroupId);
            // RoomId is nullable; the seeded meeting always has one here.
            var roomId = (uint)meeting.RoomId.Value;
            Assert.Equal(Ok, (await conduit.CreateRoomAsync(meeting.GroupId, roomId, new[] { "1" }, 1)).StatusCode);
            Assert.Equal(Ok, (await conduit.JoinRoomAsync(Expert, roomId)).StatusCode);
            var tim = fx.Get<ITimRepository>();
            Assert.Equal(Ok, (await tim.SendTimMessageAsync(Admin, 1, new List<string> { Expert }, new { text = "hi" })).StatusCode);
            Assert.Equal(Ok, (await tim.RemoveUserAsync((int)roomId, new List<string> { Expert })).StatusCode);

            Assert.False((await conduit.GetConsulationStatusInfoAsync(info.VideoMeetingId)).Data.IsEnd);
            Assert.Equal(Ok, (await conduit.DestoryRoomAsync(meeting.GroupId, "60", APIConst.TimSdkId)).StatusCode);
            var status = (await conduit.GetConsulationStatusInfoAsync(info.VideoMeetingId)).Data;
            Assert.True(status.IsEnd);
            // The ended status keeps the TRTC room id, as a string.
            Assert.Equal(meeting.RoomId.ToString(), status.TrtcChannel.RoomId);
        }

        [Fact]
        public async Task Scores_FilterAndPage_FiltersAndRemark()
        {
            await fx.LoginAsync(Admin, "pw1");
            var conduit = fx.Get<IConduitRepository>();
            Assert.Equal(2, (await conduit.GetScoreListAsync()).Data.TotalCount);
            // cityId 1 alone already leaves only record 1.
            var day = (await conduit.GetScoreListAsync(ScoreType.Day, cityId: 1)).Data;
            Assert.Equal(1, day.Items.Single().ScoreRecordID);
            // Page 2 with size 1 holds the second of the two records.
            Assert.Single((await conduit.GetScoreListAsync(pageIndex: 2, pageSize: 1)).Data.Items);
            var filters = (await conduit.GetScoreSelectAsync()).Data;
            // Hospital 2 is listed although its city's province 9 does not exist.
            Assert.Equal(new[] { 1, 2 }, filters.Hospitals.Select(h => h.HospitalId));
            Assert.Equal(Ok, (await conduit.EditScoreRemarkAsync(2, "ok")).StatusCode);
            Assert.Equal("ok", (await conduit.GetScoreListAsync(hospitalId: 2)).Data.Items.Single().Remark);
        }

        [Fact]
        public async Task Friends_Scenes_EbsConfig_AndMetricUpload()
        {
            await fx.LoginAsync(Admin, "pw1");
            Assert.Equal(Expert, (await fx.Get<IFriendRepository>().FriendListAsync(Admin)).Data.Data.Single().UserPhone);

            var scenes = fx.Get<IRebroadcastRepository>();
            var scene = (await scenes.AddSceneAsync(new Scene { Name = "sc", Group = 1, Layouts = new List<SceneLayout> { new SceneLayout { Width = 1, DeviceId = 2 } } })).Data;
            Assert.Equal("signal", scene.Layouts[0].Device.DeviceName);
            scene.Name = "sc2";
            Assert.Equal("sc2", (await scenes.UpdateSceneAsync(scene)).Data.Name);
            Assert.Contains((await scenes.ListSceneAsync()).Data, s => s.SceneId == scene.SceneId && s.Name == "sc2");
            Assert.Equal(Ok, (await scenes.DeleteSceneAsync(scene.SceneId)).StatusCode);

            Assert.Equal("http://127.0.0.1/community", (await fx.Get<IEbsRepository>().GetEbsConfigAsync()).Data.CommunityWebSite);

            var file = Path.GetTempFileName();
            File.WriteAllText(file, "metric");
            Assert.Equal(Ok, (await fx.Get<IMetricRepository>().UploadAsync(file)).StatusCode);
            // Uploads are stored under metric/{phone}/{file name}.
            Assert.Equal("metric"u8.ToArray(), fx.Server.Store.Files[$"metric/{Admin}/{Path.GetFileName(file)}"]);
        }

        [Fact]
        public async Task SignalAuthorization_OperationRecords_FromTrackReports()
        {
            await fx.LoginAsync(Admin, "pw1");
            var signals = fx.Get<ISignalManageRepository>();
            // The expert's user id, built as "u" plus the phone number.
            var expertId = "u" + Expert;
            var tree = (await signals.GetSignalListAsync(expertId)).Data.Single();
            Assert.All(tree.Children, d => Assert.False(d.Checked));
            var grant = new[] { new SignalAuthorizeModel { DeviceId = 2, Checked = true, GrantType = 1 } };
            Assert.Equal(Ok, (await signals.GiveAuthorizeAsync(expertId, grant)).StatusCode);
            // Only the granted device 2 is checked afterwards.
            Assert.Equal(new[] { 2 }, (await signals.GetSignalListAsync(expertId)).Data.Single().Children.Where(d => d.Checked == true).Select(d => d.DeviceId));
            Assert.Equal(Expert, (await signals.GetAuthorizedUserListAsync()).Data.Single().Mobile);
            // "20001" is device 2's seeded TRTC room.
            Assert.Equal("20001", (await signals.ListAuthorizedCatheterAsync()).Data.Single().TrtcChannel.RoomId);

            var admin = (await fx.Get<IUserRepository>().GetUserInfoAsync()).Data;
            var report = new TrackRequestModel(admin, "1.0.0", "tenant")
            {
                Events = new List<object>
                {
                    new TrackDeviceRequestEvent { EventParam = new TrackDevices { Devices = new List<TrackDeviceInfo> { new TrackDeviceInfo { DeviceId = 2 } } } },
                    new TrackIntercomRequestEvent { EventParam = new TrackIntercomDevice { CatheterRoom = new TrackCatheterRoom { CatheterRoomId = 1 } } }
                }
            };
            // The device event gives a signal record; the intercom event gives an audio record.
            Assert.Equal(Ok, (await fx.Get<ITrackRepository>().ReportAsnync(report)).StatusCode);
            var record = (await signals.ListSignalRecordAsync()).Data.Items.First();
            Assert.Equal((2, Admin), (record.EventParam.Devices.Single().DeviceId, record.User.Mobile));
            Assert.Equal(1, (await signals.ListAudioRecordAsync()).Data.Items.First().EventParam.CatheterRoom.CatheterRoomId);
        }

        [Fact]
        public async Task Dicom_ConfigHistoryRealtimeSeries_FromTheConfiguredServer()
        {
            await fx.LoginAsync(Admin, "pw1");
            var dicom = fx.Get<IDicomRepository>();
            var config = (await dicom.GetDicomConfigAsync(1)).Data;
            var history = await dicom.GetDicomHistoryAsync(config, 1, 1);
            // Page size 1 over two studies gives 2 pages, with s1 on the first.
            Assert.Equal((2, 2, "s1"), (history.TotalCount, history.TotalPages, history.Items.Single().StudyInstanceUid));
            // "Bo" matches "Bob" as part of the name.
            Assert.Equal("s2", (await dicom.GetDicomHistoryAsync(config, 1, 10, patientName: "Bo")).Items.Single().StudyInstanceUid);
            // Only s1 falls on today, so its two series count as realtime.
            Assert.Equal(new[] { "s1.1", "s1.2" }, (await dicom.GetDicomRealtimeAsync(config)).Select(d => d.SeriesInstanceUid));
            Assert.Equal(3, (await dicom.GetDicomSeriesAsync(config, "s1"))[0].NumberOfInstances);

            config.ApiKey = "wrong";
            // A wrong API key gives an empty page rather than an exception.
            Assert.Empty((await dicom.GetDicomHistoryAsync(config, 1, 10)).Items);
        }

        [Fact]
        public async Task Authentication_ProvinceCityHospitalDiscipline_ApplyAndLatest()
        {
            await fx.LoginAsync(Expert, "pw2");
            var authen = fx.Get<IAuthenRepository>();
            // The expert has no application yet, so the data is null.
            Assert.Null((await authen.QueryLastestAuth()).Data);
            var province = (await authen.GetProviceListAsync()).Data.Single();
            // Single works because city 2's province 9 has no province record.
            var city = (await authen.GetCityListAsync(province.ProviceId)).Data.Single();
            var hospital = (await authen.GetHospitalListAsync(city.CityId)).Data.Single();
            var discipline = (await authen.GetDisciplineCategoryListAsync()).Data.Single().Disciplines.Single();
            Assert.Equal(("C1", "H1"), (city.CityName, hospital.HospitalName));

            Assert.Equal(Ok, (await authen.ApplyAuth("Doc", new[] { "u1" }, discipline.DisciplineId, 1, city.CityId, hospital.HospitalId, null)).StatusCode);
            var latest = (await authen.QueryLastestAuth()).Data;
            // A new application starts with status 0.
            Assert.Equal(("Doc", "H1", "Cardio", 0), (latest.RealName, latest.Hospital.HospitalName, latest.Discipline.DisciplineName, latest.Status));
        }

        [Fact]
        public async Task CatheterRooms_AndCatheterMeetingBinding()
        {
            await fx.LoginAsync(Admin, "pw1");
            // Id 5 does not exist and is skipped.
            Assert.Equal(new[] { "R2" }, (await fx.Get<ICatheterRepository>().GetCatheterListByIds(new List<int> { 2, 5 })).Data.Select(r => r.Name));

            var meetings = fx.Get<ICatheterMeetingRepository>();
            Assert.Equal(Ok, (await meetings.Bind2MeetingInitiatorAsync(Expert)).StatusCode);
            Assert.Equal(Ok, (await meetings.InitMeetingAsync()).StatusCode);
            var bound = (await meetings.GetCatheterBindedConsulatorsAsync()).Data;
            Assert.Equal((Expert, true), (bound.Specialist.Single().Mobile, bound.InConsultation.Value));
            // While the meeting runs, Admin's device list reports InConsultation.
            Assert.True((await fx.Get<IDeviceRepository>().GetDeviceListAsync(Admin)).Data.Single().InConsultation);
            Assert.Equal(Ok, (await meetings.EndMeetingAsync()).StatusCode);
            Assert.Equal(Ok, (await meetings.UnBind2MeetingInitiatorAsync()).StatusCode);
            Assert.Empty((await meetings.GetCatheterBindedConsulatorsAsync()).Data.Specialist);
        }
    }
}

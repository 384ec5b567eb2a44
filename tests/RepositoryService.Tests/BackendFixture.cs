using Autofac;
using Backend;
using HttpUtil;
using Infrastructure;
using RenbeNor.Domain;
using RepositoryService;
using Xunit;

namespace RepositoryService.Tests
{
    /// <summary>
    /// 在空闲端口启动后台替身, 设置 RENBENOR_BASE_URL, 按 012 RenbeNorModule 的方式注册 HttpServer 与仓储
    /// </summary>
    public sealed class BackendFixture : IAsyncLifetime
    {
        /// <summary>
        /// Both numbers must be keys under "accounts" in Seed.
        /// </summary>
        public const string Admin = "13900000001", Expert = "13900000002";
        public readonly BackendServer Server = new BackendServer(0);
        public IContainer Container;

        /// <summary>
        /// Raw literal with no interpolation: {port} and {today} stay as text and make the JSON
        /// invalid until InitializeAsync replaces them. Tests depend on these records, e.g. city 2
        /// points at province 9, which does not exist.
        /// </summary>
        private const string Seed = """
        {
          "accounts": {
            "13900000001": { "password": "pw1", "deviceIds": [1, 2, 3], "friends": [{ "userPhone": "13900000002", "star": "1" }],
              "scores": [
                { "scoreRecordId": 1, "scoreType": 1, "score": 5, "catheterRoomName": "R1", "hospitalId": 1, "cityId": 1, "catheterRoomId": 1 },
                { "scoreRecordId": 2, "scoreType": 0, "score": 3, "catheterRoomName": "R1", "hospitalId": 2, "cityId": 2, "catheterRoomId": 1 } ] },
            "13900000002": { "password": "pw2", "user": { "nickName": "Expert" }, "deviceIds": [4] }
          },
          "provinces": [{ "provinceId": 1, "provinceName": "P1" }],
          "cities": [{ "cityId": 1, "provinceId": 1, "cityName": "C1" }, { "cityId": 2, "provinceId": 9, "cityName": "C2" }],
          "hospitals": [{ "hospitalId": 1, "hospitalName": "H1", "cityId": 1 }, { "hospitalId": 2, "hospitalName": "H2", "cityId": 2 }],
          "disciplineCategories": [{ "Name": "D", "Disciplines": [{ "DisciplineId": 7, "DisciplineName": "Cardio" }] }],
          "catheterRooms": [{ "CatheterRoomId": 1, "Name": "R1", "UserPhone": "13900000001" }, { "CatheterRoomId": 2, "Name": "R2" }],
          "devices": [
            { "deviceId": 1, "deviceType": 0, "deviceName": "cam", "catheterRoomId": 1, "backDevice": { "deviceId": 3, "deviceType": 2 } },
            { "deviceId": 2, "deviceType": 1, "deviceName": "signal", "catheterRoomId": 1, "trtcChannel": { "roomId": "20001" } },
            { "deviceId": 3, "deviceType": 2, "deviceName": "back", "catheterRoomId": 1 },
            { "deviceId": 4, "deviceType": 0, "deviceName": "other", "catheterRoomId": 2 } ],
          "remoteDevices": { "1": [{ "deviceID": 2, "deviceName": "signal" }] },
          "versions": { "app": [{ "code": 4, "status": 0, "name": "4" }, { "code": 5, "status": 1, "name": "5" }] },
          "ebs": { "communityWebSite": "http://127.0.0.1/community" },
          "dicomConfigs": [{ "id": 1, "catheterRoomId": 1, "endpoint": "http://127.0.0.1", "port": {port}, "apiKey": "k1" }],
          "studies": [
            { "studyInstanceUid": "s1", "patientId": "P1", "patientName": "Ann", "modality": "XA", "studyDate": "{today}" },
            { "studyInstanceUid": "s2", "patientId": "P2", "patientName": "Bob", "modality": "CT", "studyDate": "20200101" } ],
          "series": { "s1": [{ "seriesInstanceUid": "s1.1", "numberOfInstances": 3 }, { "seriesInstanceUid": "s1.2" }] }
        }
        """;

        public async Task InitializeAsync()
        {
            // Starts first because the bound port is needed for the URL, the seed and the
            // environment variable.
            await Server.App.StartAsync();
            var url = Server.App.Urls.First();
            Environment.SetEnvironmentVariable("RENBENOR_BASE_URL", url + "/");
            // {today} as yyyyMMdd puts study s1 on the current date; s2 keeps a fixed past date.
            Server.Store.Seed(Seed.Replace("{port}", new Uri(url).Port.ToString()).Replace("{today}", DateTime.Today.ToString("yyyyMMdd")));
            var builder = new ContainerBuilder();
            builder.Register(ctx => new HttpClient() { BaseAddress = new Uri(APIConst.BaseUrl) }).SingleInstance();
            // WithParameter matches by constructor parameter name, so these strings must match
            // HttpServer's parameter names exactly.
            builder.RegisterType<HttpServer>().SingleInstance()
                .WithParameter("version", "1.0.0")
                .WithParameter("needDecrypt", APIConst.ApiNeedDecrypt)
                .WithParameter("tendantId", "tenant");
            // A single TokenEntity means the token written by LoginAsync is the one every resolved
            // HttpServer uses.
            builder.RegisterType<TokenEntity>().SingleInstance();
            builder.RegisterType<DicomHttpServer>().SingleInstance();
            // Registers every type in that assembly whose name ends in "Repository" under all its
            // interfaces, with a new instance per resolve.
            builder.RegisterAssemblyTypes(typeof(HttpServer).Assembly).Where(t => t.Name.EndsWith("Repository")).AsImplementedInterfaces();
            Container = builder.Build();
        }

        public Task DisposeAsync() => Server.App.StopAsync();

        public T Get<T>() => Container.Resolve<T>();

        /// <summary>
        /// 与 LoginViewModel 相同: 密码登录后把令牌写入单例 TokenEntity
        /// </summary>
        public async Task LoginAsync(string phone, string pwd)
        {
            var res = await Get<IUserRepository>().UserPwdLoginAsync(phone, MD5Helper.MakeSign(pwd), default);
            Assert.Equal("000000", res.StatusCode);
            // Later calls through any resolved repository carry this token.
            Get<TokenEntity>().Update(res.Data);
        }

        /// <summary>
        /// The store keys codes as "phone/number of the type", e.g. "13900000009/" followed by
        /// (int)SmsTypeEnum.Reg.
        /// </summary>
        public string SmsCode(string phone, SmsTypeEnum type) => Server.Store.SmsCodes[phone + "/" + (int)type];
    }

    /// <summary>
    /// Classes in the "backend" collection share one fixture and never run in parallel. The shared
    /// token is why each test logs in first.
    /// </summary>
    [CollectionDefinition("backend")]
    public class BackendCollection : ICollectionFixture<BackendFixture>
    {
    }
}

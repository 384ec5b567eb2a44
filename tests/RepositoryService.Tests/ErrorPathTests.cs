using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using HttpUtil;
using Infrastructure;
using LiteDB;
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RenbeNor.Domain.Dicom;
using Xunit;
using static RepositoryService.Tests.BackendFixture;

namespace RepositoryService.Tests
{
    [Collection("backend")]
    public class ErrorPathTests
    {
        private readonly BackendFixture fx;

        public ErrorPathTests(BackendFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public async Task UnreachableServer_GivesFailedResponses_NeverNull()
        {
            // Nothing listens on port 1, so every call fails at the connection.
            var http = new HttpServer(new HttpClient() { BaseAddress = new Uri("http://127.0.0.1:1/") }, new TokenEntity(), "1.0.0", "false", "tenant");
            var signals = new SignalManageRepository(http);
            // A failed connection gives a response with StatusCode E00001, never null.
            Assert.Equal("E00001", (await signals.ListAudioRecordAsync()).StatusCode);
            Assert.Equal("E00001", (await signals.ListSignalRecordAsync()).StatusCode);
            Assert.Equal("E00001", (await new ConduitRepository(http).GetScoreListAsync()).StatusCode);
            Assert.Equal("E00001", (await new UserRepository(http).GetUserInfoAsync()).StatusCode);
            var dicom = new DicomRepository(http, new DicomHttpServer(new HttpClient()));
            // The DICOM call returns an empty list rather than null or an exception.
            Assert.Empty(await dicom.GetDicomRealtimeAsync(new DicomConfig { Endpoint = "127.0.0.1", Port = 1 }));
        }

        /// <summary>
        /// RepositoryExtensions reads ApiNeedDecrypt once per process, so a second copy of the assembly is loaded
        /// with the setting "true"; its HttpServer asks the backend for SM4-encrypted data.
        /// </summary>
        [Fact]
        public async Task EncryptedData_IsDecoded_AndNullDataStillGivesTheResponse()
        {
            // A collectible load context gives the copy its own statics, separate from the copy
            // the fixture uses.
            var copy = new AssemblyLoadContext("decrypt", true).LoadFromAssemblyPath(typeof(HttpServer).Assembly.Location);
            Environment.SetEnvironmentVariable("RENBENOR_API_NEED_DECRYPT", "true");
            // Forces the copy's static constructor while the variable reads "true".
            RuntimeHelpers.RunClassConstructor(copy.GetType("RepositoryService.RepositoryExtensions").TypeHandle);
            // Cleared right after, so nothing else in the process sees the setting.
            Environment.SetEnvironmentVariable("RENBENOR_API_NEED_DECRYPT", null);
            var token = new TokenEntity();
            // dynamic is used because the copy's types are distinct from the compile-time types of
            // the same name.
            dynamic http = Activator.CreateInstance(copy.GetType("HttpUtil.HttpServer"), new HttpClient() { BaseAddress = new Uri(APIConst.BaseUrl) }, token, "1.0.0", "true", "tenant");
            dynamic users = Activator.CreateInstance(copy.GetType("RepositoryService.UserRepository"), (object)http);

            BaseDataResponse<TokenEntity> login = await users.UserPwdLoginAsync(Admin, MD5Helper.MakeSign("pw1"), default(ObvoDexUserType));
            token.Update(login.Data);
            string raw = await http.GetDicData(APIConst.UserInfoAPI, null);
            // The "data" field arrives as a JSON string (encrypted text) rather than an object.
            Assert.Equal(JTokenType.String, JObject.Parse(raw)["data"].Type);
            BaseDataResponse<User> info = await users.GetUserInfoAsync();
            Assert.Equal(Admin, info.Data.Mobile);
            BaseDataResponse modified = await users.ProfileModifyAsync(ModifyProfileType.ModifySign, "s");
            Assert.Equal("000000", modified.StatusCode);
        }
    }

    public class LocalDeviceRepositoryTests
    {
        [Fact]
        public async Task SaveAndLoad_WithPassword_AndAnEmptyListKeepsTheStore()
        {
            var repository = new LocalDeviceRepository();
            // A unique file per run, so no earlier store is reused.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xgf");
            Assert.True(await repository.SaveLocalDeviceAsync(new[] { new LocalDeviceModel { Name = "d1", IpAddress = "127.0.0.1", Port = 8000 } }, path));
            // An empty list returns false and leaves d1 in the store.
            Assert.False(await repository.SaveLocalDeviceAsync(new LocalDeviceModel[0], path));
            var loaded = await repository.GetLocalDevicesAsync(path);
            Assert.Equal("d1", loaded.Single().Name);
            Assert.NotEqual(Guid.Empty, loaded[0].Id);
            // Opening without the password throws, which shows the file is password-protected.
            Assert.Throws<LiteException>(() => new LiteDatabase(path).GetCollectionNames().ToList());
        }
    }
}

// Stands in for the product's backend (not available): its in-memory state, filled by seeding and by the routes.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using RenbeNor.Domain.Dicom;

namespace Backend
{
    public class Account
    {
        [JsonProperty("password")] public string Password;   // seed only: plain text, kept as its MD5 sign
        public string PwdSign;
        [JsonProperty("user")] public User User = new User();
        [JsonProperty("deviceIds")] public List<int> DeviceIds = new();
        [JsonProperty("friends")] public List<FriendListItem> Friends = new();
        [JsonProperty("scores")] public List<ScoreRecord> Scores = new();
        public SettingModel Setting = new SettingModel { ScreenType = 4, DefinitionType = 2 };
        public List<ShortcutModel> Shortcuts = new();
        public List<Scene> Scenes = new();
        public List<AuthResult> Auths = new();
        public Dictionary<string, List<SignalAuthorizeModel>> Grants = new();   // userId → devices granted by this account
    }

    public class ScoreRecord : ConsultatPoint
    {
        [JsonProperty("hospitalId")] public int HospitalId;
        [JsonProperty("disciplineId")] public int DisciplineId;
        [JsonProperty("catheterRoomId")] public int CatheterRoomId;
        [JsonProperty("provinceId")] public int ProvinceId;
        [JsonProperty("cityId")] public int CityId;
    }

    public class HospitalRecord : Hospital
    {
        [JsonProperty("cityId")] public int CityId;
    }

    public class Store
    {
        [JsonProperty("accounts")] public Dictionary<string, Account> Accounts = new();   // by phone
        [JsonProperty("provinces")] public List<Provice> Provinces = new();
        [JsonProperty("cities")] public List<City> Cities = new();
        [JsonProperty("hospitals")] public List<HospitalRecord> Hospitals = new();
        [JsonProperty("disciplineCategories")] public List<DisciplineCategory> DisciplineCategories = new();
        [JsonProperty("catheterRooms")] public List<CatheterRoom> CatheterRooms = new();
        [JsonProperty("devices")] public List<DeviceModel> Devices = new();
        [JsonProperty("remoteDevices")] public Dictionary<int, List<RemoteControlDeviceModel>> RemoteDevices = new();   // by catheter room
        [JsonProperty("versions")] public Dictionary<string, List<VersionResponse>> Versions = new();   // by app key
        [JsonProperty("ebs")] public EbsConfig Ebs;
        [JsonProperty("dicomConfigs")] public List<DicomConfig> DicomConfigs = new();
        [JsonProperty("studies")] public List<DicomStudy> Studies = new();
        [JsonProperty("series")] public Dictionary<string, List<DicomSeries>> Series = new();   // by study uid

        public Dictionary<string, string> Tokens = new();   // token → phone
        public Dictionary<string, string> SmsCodes = new();   // "phone/smsType" → code
        public Dictionary<string, string> QrConfirmed = new();   // mac → phone
        public Dictionary<int, CatheterBindedConsulator> Bindings = new();   // by catheter room
        public List<ConsultationInfoEx> Meetings = new();
        public List<JObject> TrackEvents = new();
        public List<JObject> ImMessages = new();
        public Dictionary<string, byte[]> Files = new();
        public int NextId = 1000;

        /// <summary>
        /// 以 JSON 合并种子数据(字段同上), 明文密码转为 MD5 签名
        /// </summary>
        public void Seed(string json)
        {
            lock (this)
            {
                JsonConvert.PopulateObject(json, this);
                foreach (var (phone, account) in Accounts)
                {
                    account.User.Mobile ??= phone;
                    account.User.UserId ??= "u" + phone;
                    account.User.NickName ??= phone;
                    if (account.Password != null)
                    {
                        account.PwdSign = Infrastructure.MD5Helper.MakeSign(account.Password);
                        account.Password = null;
                    }
                }
            }
        }
    }
}

// Stands in for the product's backend (not available): a loopback-only server answering every APIConst route with the
// envelope {"statusCode":"000000","statusMessage":…,"data":…}, computed from the request and the in-memory Store.
// "data" is SM4-encrypted (CBC, PKCS7, Base64) when the request's needDecrypt header is "true". App authorisation
// always refuses: it stands in for a licence server.
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using RenbeNor.Domain.Dicom;
using RepositoryService;

namespace Backend
{
    public class BackendException : Exception
    {
        public BackendException(string message) : base(message) { }
    }

    public class Call
    {
        public JObject Body;
        public Account Me;
        public HttpRequest Request;
        public IFormFileCollection Files;
        public T Get<T>(string key) => Body[key] is JToken t && t.Type != JTokenType.Null ? t.ToObject<T>() : default;
        public string Str(string key) => Get<string>(key);
        public int Int(string key) => Get<int>(key);
    }

    public partial class BackendServer
    {
        public const string Ok = "000000", Failed = "E10001", NotLoggedIn = "E10401";
        private static readonly byte[] _signSecret = RandomNumberGenerator.GetBytes(32);

        public Store Store { get; } = new Store();
        public WebApplication App { get; }
        private readonly Dictionary<string, WebSocket> _qrSockets = new();

        /// <summary>
        /// 只监听 127.0.0.1; 端口 0 由系统分配(启动后见 App.Urls)
        /// </summary>
        public BackendServer(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(Store).AddSingleton<VoiceRelay>();
            App = builder.Build();
            App.UseWebSockets();
            MapUser();
            MapDevices();
            MapConsultation();
            MapSettings();
            MapDicom();
            App.MapHub<VoiceHub>("/voice");
        }

        private static BackendException Fail(string message) => new BackendException(message);

        private Account Acc(string phone) => phone != null && Store.Accounts.TryGetValue(phone, out var a) ? a : throw Fail("用户不存在");

        private static object Page<T>(IEnumerable<T> items, int pageIndex, int pageSize)
        {
            var list = items.ToList();
            return new { totalCount = list.Count, items = pageIndex <= 0 ? list : list.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList() };
        }

        /// <summary>
        /// 注册一个路由(GET 与 POST): 请求体、查询串与路由值合为 Body; 除 open 外须携带登录令牌
        /// </summary>
        private void Map(string route, Func<Call, object> handler, bool open = false)
        {
            App.MapMethods(route, new[] { "GET", "POST" }, async (HttpContext http) =>
            {
                var call = new Call { Body = new JObject(), Request = http.Request };
                if (http.Request.HasFormContentType)
                {
                    call.Files = (await http.Request.ReadFormAsync()).Files;
                }
                else
                {
                    var text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                    if (!string.IsNullOrWhiteSpace(text) && JToken.Parse(text) is JObject body)
                    {
                        call.Body = body;
                    }
                }
                foreach (var q in http.Request.Query)
                {
                    call.Body[q.Key] = q.Value.ToString();
                }
                foreach (var r in http.Request.RouteValues)
                {
                    call.Body[r.Key] = r.Value?.ToString();
                }
                string code = Ok, message = "success";
                object data = null;
                lock (Store)
                {
                    var auth = http.Request.Headers.Authorization.ToString();
                    var token = auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
                    call.Me = token != null && Store.Tokens.TryGetValue(token, out var phone) ? Store.Accounts[phone] : null;
                    if (call.Me == null && !open)
                    {
                        code = NotLoggedIn;
                        message = "未登录或登录已失效";
                    }
                    else
                    {
                        try
                        {
                            data = handler(call);
                        }
                        catch (Exception e) when (e is BackendException || e is FormatException || e is JsonException || e is ArgumentException)
                        {
                            code = Failed;
                            message = e.Message;
                        }
                    }
                }
                JToken json = data == null ? JValue.CreateNull() : JToken.FromObject(data);
                if (data != null && string.Equals(http.Request.Headers["needDecrypt"], "true", StringComparison.OrdinalIgnoreCase))
                {
                    json = Encrypt(json.ToString(Formatting.None));
                }
                var envelope = new JObject { ["statusCode"] = code, ["statusMessage"] = message, ["data"] = json };
                return Results.Text(envelope.ToString(Formatting.None), "application/json", Encoding.UTF8);
            });
        }

        public static string Encrypt(string text)
        {
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()), new Pkcs7Padding());
            cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(RepositoryExtensions._sm4Key)), Encoding.UTF8.GetBytes(RepositoryExtensions._sm4IV)));
            return Convert.ToBase64String(cipher.DoFinal(Encoding.UTF8.GetBytes(text)));
        }

        private static string Sign(string text) => Convert.ToHexStringLower(HMACSHA256.HashData(_signSecret, Encoding.UTF8.GetBytes(text)));

        private string NewToken(Account account)
        {
            var token = Guid.NewGuid().ToString("N");
            Store.Tokens[token] = account.User.Mobile;
            return token;
        }

        /// <summary>
        /// 校验并消费短信验证码
        /// </summary>
        private void UseSmsCode(string phone, SmsTypeEnum type, string code)
        {
            var key = phone + "/" + (int)type;
            if (code == null || !Store.SmsCodes.TryGetValue(key, out var sent) || sent != code)
            {
                throw Fail("验证码错误");
            }
            Store.SmsCodes.Remove(key);
        }
    }
}

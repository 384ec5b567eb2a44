// Stands in for the product's backend (not available): accounts, sign-in, profile, authentication, versions,
// catheter rooms and the QR-code sign-in socket.
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using RepositoryService;

namespace Backend
{
    public partial class BackendServer
    {
        /// <summary>手机端扫码后通知桌面端(type: 4 扫码, 5 确认, 6 取消)</summary>
        public const string QrCodeScanAPI = "api/user/qrcode/scan";
        /// <summary>桌面端等待扫码结果的 WebSocket, {mac} 为本机 MAC</summary>
        public const string QrCodeSocket = "ws/qrcode/{mac}";

        private void MapUser()
        {
            Map(APIConst.AppAuthAPI, c => new AppAuthResponse { AppAuth = false, LogoAuth = false }, open: true);
            Map(APIConst.UserCaptchaAPI, c =>
            {
                var phone = c.Str("userPhone");
                var type = (SmsTypeEnum)c.Int("smsType");
                if (string.IsNullOrEmpty(phone))
                {
                    throw Fail("手机号不能为空");
                }
                if ((type == SmsTypeEnum.Reg) == Store.Accounts.ContainsKey(phone))
                {
                    throw Fail(type == SmsTypeEnum.Reg ? "该手机号已注册" : "该手机号未注册");
                }
                var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                Store.SmsCodes[phone + "/" + (int)type] = code;
                Console.WriteLine($"SMS to {phone} ({type}): {code}");
                return null;
            }, open: true);
            Map(APIConst.UserRegAPI, c =>
            {
                var phone = c.Str("userPhone");
                if (phone == null || Store.Accounts.ContainsKey(phone))
                {
                    throw Fail("该手机号已注册");
                }
                UseSmsCode(phone, SmsTypeEnum.Reg, c.Str("smsCode"));
                var user = new User { UserId = "u" + phone, Mobile = phone, NickName = phone, RegTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                Store.Accounts[phone] = new Account { PwdSign = c.Str("userPwd"), User = user };
                return null;
            }, open: true);
            Map(APIConst.UserPwdLoginAPI, c =>
            {
                var account = Store.Accounts.GetValueOrDefault(c.Str("userPhone") ?? "");
                if (account == null || account.PwdSign != c.Str("userPwd"))
                {
                    throw Fail("手机号或密码错误");
                }
                return new TokenEntity { AccessToken = NewToken(account) };
            }, open: true);
            Map(APIConst.UserSmsLoginAPI, c =>
            {
                var account = Acc(c.Str("userPhone"));
                UseSmsCode(account.User.Mobile, SmsTypeEnum.FindLoginPwd, c.Str("smsCode"));
                return new TokenEntity { AccessToken = NewToken(account) };
            }, open: true);
            Map(APIConst.ScanQrCodeLoginAPI, c =>
            {
                if (!Store.QrConfirmed.Remove(c.Str("macAddress") ?? "", out var phone) || phone != c.Str("userPhone"))
                {
                    throw Fail("二维码未确认");
                }
                return new TokenEntity { AccessToken = NewToken(Acc(phone)) };
            }, open: true);
            Map(APIConst.ForgetPasswordAPI, c =>
            {
                var account = Acc(c.Str("userPhone"));
                UseSmsCode(account.User.Mobile, SmsTypeEnum.MemberFindPwd, c.Str("smsCode"));
                account.PwdSign = c.Str("userPwd");
                return null;
            }, open: true);
            Map(APIConst.CheckUpdateAPI, c =>
            {
                var versions = Store.Versions.GetValueOrDefault(c.Str("appKey") ?? "") ?? new List<VersionResponse>();
                return versions.Where(v => v.Code > c.Int("appCode")).OrderByDescending(v => v.Code).FirstOrDefault();
            }, open: true);

            Map(APIConst.UserInfoAPI, c => c.Me.User);
            Map(APIConst.UserSignAPI, c =>
            {
                if (c.Str("userPhone") != c.Me.User.Mobile)
                {
                    throw Fail("只能获取本人的IM签名");
                }
                var sdkAppId = c.Int("sdkAppId");
                return new TimConfig { SdkAppId = sdkAppId, UserSign = Sign(sdkAppId + ":" + c.Me.User.Mobile) };
            });
            Map(APIConst.ProfileModifyAPI, c =>
            {
                var value = c.Str("value");
                switch ((ModifyProfileType)c.Int("modifyType"))
                {
                    case ModifyProfileType.ModifySign:
                        c.Me.User.Sign = value;
                        break;
                    case ModifyProfileType.ModifyNickName when !string.IsNullOrWhiteSpace(value):
                        c.Me.User.NickName = value;
                        break;
                    default:
                        throw Fail("修改内容无效");
                }
                return null;
            });
            Map(APIConst.UploadImageAPI, c =>
            {
                var match = Regex.Match(c.Str("image") ?? "", @"^data:image/(\w+);base64,(.+)$");
                if (!match.Success)
                {
                    throw Fail("图片格式错误");
                }
                var name = $"avatar/{Guid.NewGuid():N}.{match.Groups[1].Value}";
                Store.Files[name] = Convert.FromBase64String(match.Groups[2].Value);
                c.Me.User.Avatar = $"{c.Request.Scheme}://{c.Request.Host}/files/{name}";
                return new UploadAvatarResponse { ImageUrl = c.Me.User.Avatar };
            });
            App.MapGet("files/{*name}", (string name) =>
            {
                lock (Store)
                {
                    return Store.Files.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/" + Path.GetExtension(name).TrimStart('.')) : Results.NotFound();
                }
            });
            Map(APIConst.UserByPhoneAPI, c => Acc(c.Str("userPhone")).User);
            Map(APIConst.ListUserByIdsAPI, c =>
            {
                var ids = c.Get<List<string>>("userIds") ?? new List<string>();
                return Store.Accounts.Values.Select(a => a.User).Where(u => ids.Contains(u.UserId)).ToList();
            });

            // 认证
            Map(APIConst.ProviceListAPI, c => Store.Provinces);
            Map(APIConst.CityListAPI, c => Store.Cities.Where(d => d.ProvinceId == c.Int("provinceId")).ToList());
            Map(APIConst.HospitalListAPI, c => Store.Hospitals.Where(d => d.CityId == c.Int("cityId"))
                .Select(d => new Hospital { HospitalId = d.HospitalId, HospitalName = d.HospitalName }).ToList());
            Map(APIConst.DisciplineCategoryListAPI, c => Store.DisciplineCategories);
            Map(APIConst.LastestAuthAPI, c => c.Me.Auths.LastOrDefault());
            Map(APIConst.ApplyAuthAPI, c =>
            {
                var city = Store.Cities.FirstOrDefault(d => d.CityId == c.Int("cityId")) ?? throw Fail("城市不存在");
                var discipline = Store.DisciplineCategories.SelectMany(d => d.Disciplines ?? new List<Discipline>())
                    .FirstOrDefault(d => d.DisciplineId == c.Int("disciplineId")) ?? throw Fail("科室不存在");
                var hospital = Store.Hospitals.FirstOrDefault(d => d.HospitalId == c.Int("hospitalId") && d.CityId == city.CityId);
                var certUrls = c.Get<string[]>("certUrls");
                if (string.IsNullOrWhiteSpace(c.Str("realName")) || !(certUrls?.Length > 0) || (hospital == null && string.IsNullOrWhiteSpace(c.Str("hospitalName"))))
                {
                    throw Fail("认证资料不完整");
                }
                c.Me.Auths.Add(new AuthResult
                {
                    AuditId = Store.NextId++,
                    User = c.Me.User,
                    RealName = c.Str("realName"),
                    City = city,
                    Hospital = new Hospital { HospitalId = hospital?.HospitalId ?? 0, HospitalName = hospital?.HospitalName ?? c.Str("hospitalName") },
                    NewHospital = hospital == null ? c.Str("hospitalName") : null,
                    Discipline = discipline,
                    DoctorTitle = c.Int("doctorTitle"),
                    CertUrls = certUrls,
                    Status = 0,   // 待审核
                    UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
                return null;
            });

            // 导管室与会议分配
            Map(APIConst.CatheterListByIdsAPI, c =>
            {
                var ids = c.Get<List<int>>("catheterIds") ?? new List<int>();
                return Store.CatheterRooms.Where(r => ids.Contains(r.CatheterRoomId ?? 0)).ToList();
            });
            Map(APIConst.CatheterBindAPI, c =>
            {
                var binding = Binding(c);
                var user = Acc(c.Str("userPhone")).User;
                if (binding.Specialist.Any(u => u.UserId == user.UserId))
                {
                    throw Fail("该账号已绑定");
                }
                binding.Specialist.Add(user);
                return null;
            });
            Map(APIConst.CatheterBindedConsulatorsAPI, c => Binding(c));
            Map(APIConst.CatheterMeetingInitAPI, c =>
            {
                var binding = Binding(c);
                if (binding.Specialist.Count == 0)
                {
                    throw Fail("未绑定会诊发起人");
                }
                binding.InConsultation = true;
                binding.ConsultationTime = DateTime.Now;
                return null;
            });
            Map(APIConst.CatheterMeetingEndAPI, c =>
            {
                var binding = Binding(c);
                if (binding.InConsultation != true)
                {
                    throw Fail("当前没有进行中的会议");
                }
                binding.InConsultation = false;
                return null;
            });
            Map(APIConst.CatheterUnBindAPI, c =>
            {
                var binding = Binding(c);
                if (binding.Specialist.Count == 0)
                {
                    throw Fail("未绑定会诊发起人");
                }
                binding.Specialist.Clear();
                binding.InConsultation = false;
                return null;
            });

            // 扫码登录
            App.Map(QrCodeSocket, async (HttpContext http, string mac) =>
            {
                if (!http.WebSockets.IsWebSocketRequest)
                {
                    http.Response.StatusCode = 400;
                    return;
                }
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                lock (_qrSockets)
                {
                    _qrSockets[mac] = socket;
                }
                QrNotify(mac, 1, null);
                var buffer = new byte[1024];
                while (socket.State == WebSocketState.Open && !(await socket.ReceiveAsync(buffer, default)).CloseStatus.HasValue)
                {
                }
                lock (_qrSockets)
                {
                    _qrSockets.Remove(mac);
                }
            });
            Map(QrCodeScanAPI, c =>
            {
                var mac = c.Str("macAddress") ?? "";
                var type = c.Int("type");
                if (type < 4 || type > 6 || !QrNotify(mac, type, c.Me.User.Mobile))
                {
                    throw Fail("二维码已失效");
                }
                if (type == 5)
                {
                    Store.QrConfirmed[mac] = c.Me.User.Mobile;
                }
                return null;
            });
        }

        /// <summary>
        /// 向等待扫码的桌面端推送消息(Data 为扫码账号)
        /// </summary>
        private bool QrNotify(string mac, int type, string phone)
        {
            WebSocket socket;
            lock (_qrSockets)
            {
                if (!_qrSockets.TryGetValue(mac, out socket))
                {
                    return false;
                }
            }
            var msg = new JObject { ["Data"] = phone, ["MessagDateTime"] = DateTime.Now, ["Type"] = type };
            socket.SendAsync(Encoding.UTF8.GetBytes(msg.ToString(Newtonsoft.Json.Formatting.None)), WebSocketMessageType.Text, true, default).GetAwaiter().GetResult();
            return true;
        }

        /// <summary>
        /// 当前登录账号管理的导管室的绑定信息
        /// </summary>
        private CatheterBindedConsulator Binding(Call c)
        {
            var room = Store.CatheterRooms.FirstOrDefault(r => r.UserPhone == c.Me.User.Mobile) ?? throw Fail("当前账号未关联导管室");
            var id = room.CatheterRoomId ?? 0;
            if (!Store.Bindings.TryGetValue(id, out var binding))
            {
                Store.Bindings[id] = binding = new CatheterBindedConsulator { CatheterRoomId = id, CatheterRoomName = room.Name, InConsultation = false, Specialist = new List<User>() };
            }
            return binding;
        }
    }
}

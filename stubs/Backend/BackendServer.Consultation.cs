// Stands in for the product's backend (not available): video meetings and conduit rooms, scores, friends and the IM
// relay.
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RenbeNor.Domain;
using RepositoryService;

namespace Backend
{
    public partial class BackendServer
    {
        private ConsultationInfoEx Meeting(Func<ConsultationInfoEx, bool> match) => Store.Meetings.FirstOrDefault(match) ?? throw Fail("会议不存在");

        private static bool Involves(ConsultationInfoEx m, Account a) => m.Sender == a.User.Mobile || m.Receivers?.Contains(a.User.Mobile) == true;

        private void MapConsultation()
        {
            Map(APIConst.CreateVideoMeeting, c =>
            {
                var sender = Acc(c.Str("sender"));
                var receivers = c.Get<List<string>>("receivers") ?? new List<string>();
                receivers.ForEach(r => Acc(r));
                var id = Store.NextId++;
                var meeting = new ConsultationInfoEx
                {
                    VideoMeetingId = id,
                    GroupId = "group" + id,
                    RoomId = 100000 + id,
                    CatheterId = c.Int("catheterId"),
                    Signals = c.Get<List<int>>("signals"),
                    Sender = sender.User.Mobile,
                    Sponsor = sender.User.Mobile,
                    SponsorName = sender.User.NickName,
                    UserPhone = sender.User.Mobile,
                    NickName = sender.User.NickName,
                    Receivers = receivers,
                    SenderType = (ConsultationSenderType)c.Int("senderType"),
                    BeginTime = DateTime.Now,
                    AllowCallBack = true,
                    IsEnd = false
                };
                Store.Meetings.Add(meeting);
                return new CreateVideoMeeting { GroupId = meeting.GroupId, RoomId = meeting.RoomId };
            });
            Map(APIConst.ConCreate, c =>
            {
                var meeting = Meeting(m => m.GroupId == c.Str("groupId"));
                meeting.RoomId = c.Int("roomId");
                meeting.CatheterId = c.Int("catheterId");
                meeting.Signals = c.Get<List<int>>("signals");
                return null;
            });
            Map(APIConst.JoinRoomAPI, c =>
            {
                var meeting = Meeting(m => m.RoomId == c.Int("roomId") && m.IsEnd != true);
                var phone = Acc(c.Str("userPhone")).User.Mobile;
                if (meeting.Sender != phone && !meeting.Receivers.Contains(phone))
                {
                    meeting.Receivers.Add(phone);
                }
                meeting.AnswerStatus = true;
                meeting.EnterTime ??= DateTime.Now;
                return null;
            });
            Map(APIConst.ConDestory, c =>
            {
                var meeting = Meeting(m => m.GroupId == c.Str("groupId"));
                if (meeting.IsEnd == true)
                {
                    throw Fail("会议已结束");
                }
                meeting.IsEnd = true;
                meeting.AllowCallBack = false;
                meeting.ExitTime = DateTime.Now;
                meeting.TalkTime = long.TryParse(c.Str("talkTime"), out var t) ? t : (long)(DateTime.Now - meeting.BeginTime.Value).TotalSeconds;
                return null;
            });
            Map(APIConst.ConduitMessageAPI, c => Store.Meetings.Where(m => Involves(m, c.Me)).Select(m => new ConsultationInfo
            {
                VideoMeetingId = m.VideoMeetingId,
                SponsorName = m.SponsorName,
                TalkTime = (int)m.TalkTime,
                AddTime = m.BeginTime,
                EndTime = m.ExitTime,
                AnswerStatus = m.AnswerStatus,
                UserPhone = m.UserPhone,
                NickName = m.NickName,
                IsEnd = m.IsEnd
            }).ToList());
            Map(APIConst.GetConsultationInfoExList, c => Page(Store.Meetings.Where(m => Involves(m, c.Me)).OrderByDescending(m => m.BeginTime), c.Int("pageIndex"), c.Int("pageSize")));
            Map(string.Format(APIConst.GetConsulationStatusInfo, "{id}"), c =>
            {
                var meeting = Meeting(m => m.VideoMeetingId == c.Int("id"));
                return new ConsulationStatusInfo
                {
                    VideoMeetingId = meeting.VideoMeetingId,
                    IsEnd = meeting.IsEnd,
                    AllowCallBack = meeting.AllowCallBack,
                    SenderType = meeting.SenderType,
                    TrtcChannel = new TrtcChannel { RoomId = meeting.RoomId.ToString(), StrRoomId = meeting.GroupId, TimIdentifier = meeting.Sender }
                };
            });

            // 积分: 条件为 0 表示不限
            Map(APIConst.ScoreListAPI, c =>
            {
                bool Is(int value, string key) => c.Int(key) == 0 || value == c.Int(key);
                var scores = c.Me.Scores.Where(s => Is((int)s.ScoreType, "scoreType") && Is(s.HospitalId, "hospitalId") && Is(s.DisciplineId, "disciplineId")
                    && Is(s.CatheterRoomId, "catheterRoomId") && Is(s.ProvinceId, "provinceId") && Is(s.CityId, "cityId"));
                return Page(scores, c.Int("pageIndex"), c.Int("pageSize"));
            });
            Map(APIConst.ScoreSelectAPI, c =>
            {
                var s = c.Me.Scores;
                return new ScoreSearchListResponse
                {
                    ScoreTypes = s.Select(d => (int)d.ScoreType).Distinct().Select(d => new ScoreTypeSearch { ScoreTypeId = d }).ToList(),
                    CatheterRooms = s.Select(d => d.CatheterRoomId).Distinct().Select(d => new CatheterRoomSearch { CatheterRoomId = d }).ToList(),
                    Hospitals = s.Select(d => d.HospitalId).Distinct().Select(d => new HospitalSearch { HospitalId = d }).ToList(),
                    Disciplines = s.Select(d => d.DisciplineId).Distinct().Select(d => new DisciplineSearch { DisciplineId = d }).ToList(),
                    Provinces = s.Select(d => d.ProvinceId).Distinct().Select(d => new ProvinceSearch { ProvinceId = d }).ToList(),
                    Citys = s.Select(d => d.CityId).Distinct().Select(d => new CitySearch { CityId = d }).ToList()
                };
            });
            Map(APIConst.EditScoreRemarkAPI, c =>
            {
                var score = c.Me.Scores.FirstOrDefault(s => s.ScoreRecordID == c.Int("scoreId")) ?? throw Fail("积分记录不存在");
                score.Remark = c.Str("remark");
                return null;
            });

            Map(APIConst.FriendListAPI, c => new FriendListResponse { Data = Acc(c.Str("userPhone")).Friends.Skip(c.Int("startIndex")).ToList() });
            Map(APIConst.RemoveTimUserAPI, c =>
            {
                var accounts = c.Get<List<string>>("toAccounts") ?? new List<string>();
                var room = c.Int("roomId").ToString();
                if (!Store.Meetings.Any(m => m.RoomId == c.Int("roomId") && m.IsEnd != true) && Store.Devices.Any(d => d.TrtcChannel?.RoomId == room))
                {
                    // 导管室语音房间: 被移除用户发往该房间的连接收到 7(小主机退出), 会话关闭
                    var relay = App.Services.GetRequiredService<VoiceRelay>();
                    var kicked = relay.Hosts.Where(h => h.Value == room && accounts.Contains(relay.Users.GetValueOrDefault(h.Key))).Select(h => h.Key).ToList();
                    if (kicked.Count == 0)
                    {
                        throw Fail("用户不在会议中");
                    }
                    kicked.ForEach(k => relay.Hosts.TryRemove(k, out _));
                    App.Services.GetRequiredService<IHubContext<VoiceHub>>().Clients.Clients(kicked).SendAsync("ReceiveClientMessage", room, 7u).Wait();
                    return null;
                }
                var meeting = Meeting(m => m.RoomId == c.Int("roomId") && m.IsEnd != true);
                if (accounts.Count == 0 || meeting.Receivers.RemoveAll(accounts.Contains) == 0)
                {
                    throw Fail("用户不在会议中");
                }
                return null;
            });
            Map(APIConst.SendTimMsgAPI, c =>
            {
                Acc(c.Str("sender"));
                var receivers = c.Get<List<string>>("receivers");
                if (!(receivers?.Count > 0))
                {
                    throw Fail("没有接收人");
                }
                receivers.ForEach(r => Acc(r));
                Store.ImMessages.Add(c.Body);
                return null;
            });
        }
    }
}

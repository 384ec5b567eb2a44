// Stands in for the product's backend (not available): the SignalR relay at EbsConfig.TrtcVoiceChannelUrl (/voice) between
// clients and catheter-room hosts, each connection known by its ?trtc_user=. A host that is not connected itself is
// answered for by the backend from the in-memory Store (a device's TRTC room or a running meeting's room).
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;

namespace Backend
{
    /// <summary>
    /// 连接 → trtc_user, 连接 → 它最近发往的小主机
    /// </summary>
    public class VoiceRelay
    {
        public readonly ConcurrentDictionary<string, string> Users = new();
        public readonly ConcurrentDictionary<string, string> Hosts = new();
    }

    public class VoiceHub : Hub
    {
        public const uint Consultation = 1, HostOffline = 8, Reject = 15;
        private readonly VoiceRelay _relay;
        private readonly Store _store;

        public VoiceHub(VoiceRelay relay, Store store)
        {
            _relay = relay;
            _store = store;
        }

        private string Me => _relay.Users.GetValueOrDefault(Context.ConnectionId);

        public override async Task OnConnectedAsync()
        {
            var user = Context.GetHttpContext()?.Request.Query["trtc_user"].ToString() ?? "";
            _relay.Users[Context.ConnectionId] = user;
            await Groups.AddToGroupAsync(Context.ConnectionId, user);
        }

        /// <summary>
        /// 某 trtc_user 的最后一个连接断开: 以它为小主机的连接收到 8(小主机不在线)
        /// </summary>
        public override async Task OnDisconnectedAsync(Exception exception)
        {
            _relay.Users.TryRemove(Context.ConnectionId, out var user);
            _relay.Hosts.TryRemove(Context.ConnectionId, out _);
            if (!_relay.Users.Values.Contains(user))
            {
                var paired = _relay.Hosts.Where(h => h.Value == user).Select(h => h.Key).ToList();
                await Clients.Clients(paired).SendAsync("ReceiveClientMessage", user, HostOffline);
            }
        }

        /// <summary>
        /// 发给 target(小主机的 trtc_user); target 为自己时发给自己最近发往的小主机(心跳应答);
        /// 转给已连接的小主机或后台代答 1 时才与它配对
        /// </summary>
        public async Task SendToHost(string target, uint code)
        {
            var me = Me;
            if (target == me && !_relay.Hosts.TryGetValue(Context.ConnectionId, out target))
            {
                return;
            }
            if (_relay.Users.Any(u => u.Value == target && u.Key != Context.ConnectionId))
            {
                _relay.Hosts[Context.ConnectionId] = target;
                await Clients.GroupExcept(target, Context.ConnectionId).SendAsync("ReceiveClientMessage", me, code);
                return;
            }
            var answer = HostAnswer(target, code);
            if (answer == Consultation)
            {
                _relay.Hosts[Context.ConnectionId] = target;
            }
            if (answer != null)
            {
                await Clients.Caller.SendAsync("ReceiveClientMessage", target, answer.Value);
            }
        }

        /// <summary>
        /// 正与该房间小主机对讲/会诊的用户
        /// </summary>
        public Task GetUserListAsync(string roomId) => Clients.Caller.SendAsync("OnReceiveUserListMessageAsync",
            _relay.Hosts.Where(h => h.Value == roomId).Select(h => _relay.Users.GetValueOrDefault(h.Key)).Where(u => u != null).Distinct().ToArray());

        /// <summary>
        /// 未连接的小主机由后台代答 1(请求接入): 会议房间 —— 会议未结束且允许回拨则 1, 否则 15;
        /// 导管室设备房间 —— 该导管室已在会诊中则 15, 否则 1; 其它码不应答; 未知的小主机答 8
        /// </summary>
        private uint? HostAnswer(string host, uint code)
        {
            lock (_store)
            {
                var meeting = _store.Meetings.FirstOrDefault(m => m.RoomId.ToString() == host);
                var device = _store.Devices.FirstOrDefault(d => d.TrtcChannel?.RoomId == host);
                if (meeting == null && device == null)
                {
                    return HostOffline;
                }
                if (code != Consultation)
                {
                    return null;
                }
                if (meeting != null)
                {
                    return meeting.IsEnd != true && meeting.AllowCallBack == true ? Consultation : Reject;
                }
                return _store.Meetings.Any(m => m.IsEnd != true && m.CatheterId == device.CatheterRoomId) ? Reject : Consultation;
            }
        }
    }
}

// Stands in for the KVM box's signalling server (a SignalR hub): answers the methods LorvaVel invokes with the
// messages LorvaVel handles, for simulated boxes held in memory. Loopback only; a person runs it with
// `dotnet run --project stubs/ETouchHub` (http://127.0.0.1:9905/hub, the native stand-in's default).
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace ETouchHub
{
    /// <summary>One simulated KVM box: its conf, COM ports, input sources and the HID bytes it received.</summary>
    public sealed class KvmBox
    {
        public string Conf { get; set; } = "{\"name\":\"kvm\",\"baudRate\":115200}";
        public string[] ComPorts { get; set; } = { "/dev/ttyS0", "/dev/ttyUSB0" };
        public object[] Inputs { get; set; } =
        {
            new { PrimaryScreen = true, Width = 1920, Height = 1080, RateX = 1.0, RateY = 1.0, Wheel = 1.0, TimeInterval = 20 },
            new { PrimaryScreen = false, Width = 1280, Height = 720, RateX = 1.5, RateY = 1.5, Wheel = 1.0, TimeInterval = 20 },
        };
        public int InputIndex { get; set; }
        public ConcurrentQueue<byte[]> Hid { get; } = new();

        public static readonly ConcurrentDictionary<string, KvmBox> Boxes = new();
        public static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> Rooms = new();
    }

    public class ETouchHub : Hub
    {
        /// <summary>The connection id a box has in a room, as room events report it.</summary>
        public static string BoxConnectionId(string deviceId) => "box:" + deviceId;

        public Task SendGetDeviceListAsync() => Clients.Caller.SendAsync("ReceiveGetDeviceListAsync", KvmBox.Boxes.Keys.OrderBy(k => k).ToArray());

        public Task SendDevicePortAsync(string deviceId) => Clients.Caller.SendAsync("ReceiveDevicePortAsync", Box(deviceId)?.ComPorts ?? Array.Empty<string>());

        public Task GetDeviceConfAsync(string deviceId) => Clients.Caller.SendAsync("ReceiveDeviceConfAsync", Box(deviceId)?.Conf ?? "");

        /// <summary>Stores the conf; a set has no answer.</summary>
        public Task SetDeviceConfAsync(string deviceId, string jsonStr)
        {
            if (Box(deviceId) is { } box) box.Conf = jsonStr;
            return Task.CompletedTask;
        }

        public Task SendRestartServerAsync(string deviceId) => Task.CompletedTask;

        public Task SendRebootAsync(string deviceId) => Task.CompletedTask;

        public Task SendKvmSwitchInputCommandAsync(string deviceId, int inputIndex)
        {
            var box = Box(deviceId);
            if (box == null) return Clients.Caller.SendAsync("OnReceiveKvmSwitchInputResultAsync", 1, "device offline", "");
            if (inputIndex < 0 || inputIndex >= box.Inputs.Length) return Clients.Caller.SendAsync("OnReceiveKvmSwitchInputResultAsync", 2, "no such input", "");
            box.InputIndex = inputIndex;
            return Clients.Caller.SendAsync("OnReceiveKvmSwitchInputResultAsync", 0, "switched", JsonSerializer.Serialize(box.Inputs[inputIndex]));
        }

        public Task SendGetInputSourceParamsAsync(string deviceId, int inputIndex)
        {
            var box = Box(deviceId);
            var json = box != null && inputIndex >= 0 && inputIndex < box.Inputs.Length ? JsonSerializer.Serialize(box.Inputs[inputIndex]) : "";
            return Clients.Caller.SendAsync("OnReceiveInputSourceParamsAsync", json);
        }

        public Task SendKvmMouseMoveAsync(string deviceId, int inputIndex) => Task.CompletedTask;

        /// <summary>Makes sure the room exists: a room left open by an earlier preview of the box is used again.</summary>
        public async Task CreateRoomAsyncV2(string roomId)
        {
            var created = KvmBox.Rooms.TryAdd(roomId, new ConcurrentDictionary<string, bool>());
            await Clients.Caller.SendAsync("CreateRoomCallBackAsyncV2", true, created ? "room created" : "room open");
        }

        public async Task JoinRoomAsync(string roomId)
        {
            var room = KvmBox.Rooms.GetOrAdd(roomId, _ => new ConcurrentDictionary<string, bool>());
            room[Context.ConnectionId] = true;
            await Groups.AddToGroupAsync(Context.ConnectionId, roomId);
            await Clients.Caller.SendAsync("OnSelfJoinRoomAsync");
            await Clients.OthersInGroup(roomId).SendAsync("OnUserJoinRoomAsync", roomId, Context.ConnectionId);
        }

        /// <summary>The box joins the room named by its device id.</summary>
        public async Task InviteDeviceJoinRoomAsync(string deviceId)
        {
            if (Box(deviceId) == null) { await Clients.Caller.SendAsync("ReceiveInviteDeviceJoinRoomCallBackAsync", 1, "device offline"); return; }
            if (!KvmBox.Rooms.TryGetValue(deviceId, out var room)) { await Clients.Caller.SendAsync("ReceiveInviteDeviceJoinRoomCallBackAsync", 3, "room not found"); return; }
            room[BoxConnectionId(deviceId)] = true;
            await Clients.Caller.SendAsync("ReceiveInviteDeviceJoinRoomCallBackAsync", 0, "device joined");
            await Clients.Group(deviceId).SendAsync("OnUserJoinRoomAsync", deviceId, BoxConnectionId(deviceId));
        }

        public async Task ExitRoomAsync(string deviceId)
        {
            if (KvmBox.Rooms.TryGetValue(deviceId, out var room) && room.TryRemove(BoxConnectionId(deviceId), out _))
                await Clients.Group(deviceId).SendAsync("OnUserLeaveRoomAsync", BoxConnectionId(deviceId));
        }

        public async Task DestroyRoomAsync(string roomId)
        {
            if (KvmBox.Rooms.TryRemove(roomId, out _))
                await Clients.Group(roomId).SendAsync("ReceiveDestroyRoomAsync", roomId);
        }

        /// <summary>The simulated boxes have no media engine: offers, answers and candidates end here.</summary>
        public Task SendSdpMsgAsync(string deviceId, int type, string content) => Task.CompletedTask;

        public Task SendIceCandidateAsync(string deviceId, string sdpMid, int sdpMlineIndex, string content) => Task.CompletedTask;

        public Task SendHidCommandAsync(string deviceId, byte[] datas)
        {
            Box(deviceId)?.Hid.Enqueue(datas);
            return Task.CompletedTask;
        }

        private static KvmBox Box(string deviceId) => deviceId != null && KvmBox.Boxes.TryGetValue(deviceId, out var box) ? box : null;
    }

    public static class Program
    {
        /// <summary>Builds the hub on a loopback URL (port 0 picks a free port) with the given simulated boxes.</summary>
        public static WebApplication Create(string url, params string[] deviceIds)
        {
            foreach (var id in deviceIds) KvmBox.Boxes.TryAdd(id, new KvmBox());
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddSignalR();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            app.MapHub<ETouchHub>("/hub");
            return app;
        }

        public static void Main(string[] args)
        {
            var url = Environment.GetEnvironmentVariable("ETOUCH_HUB_URL") ?? "http://127.0.0.1:9905";
            Create(url, "kvm-001").Run();
        }
    }
}

using System.Reflection;
using System.Text.Json;
using ETouchHub;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LorvaVel.Tests
{
    /// <summary>
    /// One instance serves every test in ETouchNativeTests. It starts an in-process hub, writes the
    /// config file and registers itself as the callback before InitAsync runs.
    /// </summary>
    public sealed class HubFixture : IAsyncLifetime, IETouchCallback
    {
        public WebApplication Hub;
        public int InitResult;
        /// <summary>
        /// Joined and Left are created once per fixture, so only the first join and the first leave
        /// are ever recorded. TrySetResult drops later events instead of throwing.
        /// </summary>
        public TaskCompletionSource<(string, string)> Joined = new();
        public TaskCompletionSource<string> Left = new();

        public async Task InitializeAsync()
        {
            // Port 0 lets the OS choose a free port; the real URL is known only once StartAsync
            // has bound it. The device id must equal the tests' Device constant.
            Hub = ETouchHub.Program.Create("http://127.0.0.1:0", "kvm-001");
            await Hub.StartAsync();
            // Read by the native config stand-in when ETouchNative is first used.
            File.WriteAllText("ETouchConfig.json", JsonSerializer.Serialize(new { dataChannel = "HidCommand", iceServer = "stun:127.0.0.1:3478", turnServer = "turn:127.0.0.1:3478", turnUserName = "u", turnPassword = "p", signalrUrl = Hub.Urls.First() + "/hub" }));
            // The callback is registered before InitAsync, so events arriving right after
            // connecting reach this fixture.
            ETouchNative.SetETouchCallback(this);
            InitResult = await ETouchNative.InitAsync();
        }

        public async Task DisposeAsync()
        {
            // Uninitialises while the hub is still running, the reverse of the start order.
            await ETouchNative.UnInitAsync();
            await Hub.StopAsync();
            File.Delete("ETouchConfig.json");
        }

        /// <summary>
        /// Returns the TrySetResult flag as a completed task. A second join event is ignored rather
        /// than failing the callback.
        /// </summary>
        public Task OnUserJoinRoomCallBack(string roomId, string connectionId) => Task.FromResult(Joined.TrySetResult((roomId, connectionId)));
        public Task OnUserLeaveRoomCallBack(string connectionId) => Task.FromResult(Left.TrySetResult(connectionId));
    }

    public class ETouchNativeTests : IClassFixture<HubFixture>
    {
        private const string Device = "kvm-001";
        private readonly HubFixture _hub;

        public ETouchNativeTests(HubFixture hub) => _hub = hub;

        /// <summary>Sends a request and waits for the callback the hub's answer triggers.</summary>
        private static async Task<T> Answer<T>(Func<Func<T, Task>, Task> request)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // thread that runs the callback.
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The answer may come before or after the request task completes; the
            // TaskCompletionSource covers both.
            await request(value => Task.FromResult(answer.TrySetResult(value)));
            // Turns a missing answer into a TimeoutException after 5 s instead of a hung test.
            return await answer.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task InitsFromTheNativeConfigAndQueriesTheDevice()
        {
            Assert.Equal(ErrorCode.Success, _hub.InitResult);
            Assert.Equal(new[] { Device }, await Answer<string[]>(cb => ETouchNative.GetDeviceListAsync(cb)));
            Assert.Contains("/dev/ttyUSB0", await Answer<string[]>(cb => ETouchNative.GetComPortNamesAsync(Device, cb)));
            Assert.Contains("baudRate", await Answer<string>(cb => ETouchNative.GetDeviceConfAsync(Device, cb)));
            // Writing 4800 and then 9600 shows that a later read returns the last value written.
            await ETouchNative.SetDeviceConfAsync(Device, "{\"baudRate\":4800}");
            await ETouchNative.SetDeviceConfAsync(Device, "{\"baudRate\":9600}");
            Assert.Equal("{\"baudRate\":9600}", await Answer<string>(cb => ETouchNative.GetDeviceConfAsync(Device, cb)));
            await ETouchNative.RestartServerAsync(Device);
            await ETouchNative.RestartRebootAsync(Device);
        }

        [Fact]
        public async Task SwitchesTheKvmInput()
        {
            var (code, _, screenJson) = await Answer<(int, string, string)>(cb => ETouchNative.SendKvmSwitchCommandAsync(Device, 1, (c, m, s) => cb((c, m, s))));
            Assert.Equal(0, code);
            Assert.False(JsonDocument.Parse(screenJson).RootElement.GetProperty("PrimaryScreen").GetBoolean());
            var source = await Answer<string>(cb => ETouchNative.SendInputSourceParamsAsync(Device, 0, cb));
            Assert.Equal(1920, JsonDocument.Parse(source).RootElement.GetProperty("Width").GetInt32());
            await ETouchNative.SendCalibratePositionCommandAsync(Device, 0);
        }

        [Fact]
        public async Task CreatesJoinsAndLeavesRooms()
        {
            Assert.Equal((0, "room created"), await Answer<(int, string)>(cb => ETouchNative.CreateRoomAsyncV2(Device, (c, m) => cb((c, m)))));
            Assert.Equal(0, (await Answer<(int, string)>(cb => ETouchNative.JoinRoomAsync(Device, (c, m) => cb((c, m))))).Item1);
            Assert.Equal(0, (await Answer<(int, string)>(cb => ETouchNative.InviteDeviceJoinRoomAsync(Device, (c, m) => cb((c, m))))).Item1);
            // The box joins under the id from BoxConnectionId, and the callback receives that same
            // id.
            Assert.Equal((Device, ETouchHub.ETouchHub.BoxConnectionId(Device)), await _hub.Joined.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            await ETouchNative.ExitRoomAsync(Device);
            Assert.Equal(ETouchHub.ETouchHub.BoxConnectionId(Device), await _hub.Left.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // Opening the box's preview again after closing it (ExitRoom, the room stays) creates the room again.
            Assert.Equal(0, (await Answer<(int, string)>(cb => ETouchNative.CreateRoomAsyncV2(Device, (c, m) => cb((c, m))))).Item1);
            // Destroys the room so the hub keeps no room from this test.
            await ETouchNative.DestroyRoomAsync(Device);
        }

        [Fact]
        public async Task PreviewFailsWithoutTheMediaEngineAndHidGoesThroughTheHub()
        {
            var frames = 0;
            // Preview returns false, and frames staying 0 shows the frame callback never fired.
            Assert.False(await ETouchNative.StartPreviewAsync(Device, (_, _) => frames++));
            // Sent as is and compared byte for byte with what the box received.
            byte[] hid = { 0x57, 0xAB, 0x01, 0, 0, 4, 0, 0, 0, 0, 0 };
            Assert.Equal(0, await ETouchNative.SendHidCommandAsync(Device, hid));
            var box = KvmBox.Boxes[Device];
            // HID delivery to the box is asynchronous to the returned code, so this polls up to 50
            // × 100 ms = 5 s.
            for (int i = 0; i < 50 && !box.Hid.Any(b => b.SequenceEqual(hid)); i++) await Task.Delay(100);
            Assert.Contains(box.Hid, b => b.SequenceEqual(hid));
            Assert.Equal(0, frames);
        }

        [Fact]
        public async Task UnInitThenInitAgainWorks()
        {
            Assert.Equal(0, await ETouchNative.UnInitAsync());
            // Nothing listens on port 1, so init reports -1.
            Assert.Equal(-1, await ETouchNative.InitAsync("http://127.0.0.1:1/hub"));
            // Clears the failed attempt before the next init.
            await ETouchNative.UnInitAsync();
            Assert.Equal(0, await ETouchNative.InitAsync());
            // A second init while connected keeps the live connection and its handlers.
            Assert.Equal(0, await ETouchNative.InitAsync());
            Assert.Equal(new[] { Device }, await Answer<string[]>(cb => ETouchNative.GetDeviceListAsync(cb)));
            // Reads the private static field by name; renaming _signalrNative breaks this line.
            var signalr = (ETouchSignalrNative)typeof(ETouchNative).GetField("_signalrNative", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.NotNull(signalr.OnReceiveRemoteSdpMsgCallback);
            Assert.NotNull(signalr.OnReceiveRemoteIceMsgCallback);
        }

        [Fact]
        public void SessionManagerStaysUsableAfterDispose()
        {
            var sessions = new SessionManager();
            sessions.AddSession(Device, new RtcSession(Device, null));
            // Dispose empties the manager (Count 0), yet AddSession and TryGet still work
            // afterwards.
            sessions.Dispose();
            Assert.Equal(0, sessions.Count);
            sessions.AddSession(Device, new RtcSession(Device, null));
            Assert.Equal(Device, sessions.TryGet(0).DeviceId);
        }
    }
}

using System.Collections.Concurrent;
using Albevan.Abp.HCNetSDK;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;
using static Albevan.HCNetSDK.PlayCtrlSDK;

namespace Albevan.HCNetSDK.Tests;

/// <summary>The modules as 012 gets them: HCNetSDKModule started by ABP on Autofac, against the simulated device.</summary>
public class HCNetSDKModuleTests : IAsyncLifetime
{
    const string Ip = "127.0.0.1", User = "admin", Pwd = "hik12345";
    const int Port = 8000;
    readonly string dir = Directory.CreateTempSubdirectory("hik").FullName;
    IAbpApplicationWithInternalServiceProvider app;

    static HCNetSDKModuleTests() => Environment.SetEnvironmentVariable("Abp__Telemetry__IsEnabled", "false");

    public async Task InitializeAsync() => app = await Start();

    public async Task DisposeAsync()
    {
        await app.ShutdownAsync();
        app.Dispose();
        Directory.Delete(dir, true);
    }

    static async Task<IAbpApplicationWithInternalServiceProvider> Start()
    {
        var a = await AbpApplicationFactory.CreateAsync<HCNetSDKModule>(o => o.UseAutofac());
        await a.InitializeAsync();
        return a;
    }

    T Get<T>() => app.ServiceProvider.GetRequiredService<T>();

    string Temp() => Path.Combine(dir, Guid.NewGuid() + ".mp4");

    async Task<int> Login() => (int)(await Get<IHikAccountService>().TryLoginAsync(Ip, Port, User, Pwd)).Data;

    static async Task Until(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) await Task.Delay(10);
        Assert.True(done());
    }

    async Task<IRealPlayModule> Live(int channel, Action<int, FRAME_INFO> frame = null)
    {
        var play = Get<IRealPlayModule>();
        int frames = 0;
        Assert.True((await play.StartRealPlayV40(await Login(), channel, (int p, IntPtr b, int n, ref FRAME_INFO i, int r1, int r2) =>
        {
            frame?.Invoke(n, i);
            frames++;
        })).Success);
        await Until(() => frames > 0);
        return play;
    }

    [Fact]
    public async Task Login_is_kept_per_account_and_failures_give_their_text()
    {
        var accounts = Get<IHikAccountService>();
        var first = await accounts.TryLoginAsync(Ip, Port, User, Pwd);
        Assert.Equal(first.Data, (await accounts.TryLoginAsync(Ip, Port, User, Pwd)).Data);
        Assert.Equal(Ip, (await accounts.TryGetDvrDeviceAsync((int)first.Data)).IPAddress);
        var wrong = await accounts.TryLoginAsync(Ip, Port, User, "nope");
        Assert.Equal((false, "用户名密码错误"), (wrong.Success, wrong.Message));
        Assert.True((await accounts.TryLoginOutAsync((int)first.Data)).Success);
        Assert.Null(await accounts.TryGetDvrDeviceAsync((int)first.Data));
        Assert.NotEqual(first.Data, (await accounts.TryLoginAsync(Ip, Port, User, Pwd)).Data);
        await accounts.CleanUpAsync();
        Assert.Equal((byte)1, (await Get<IRealPlayModule>().CheckSignalStaticAsync(await Login(), 4)).Data);
    }

    [Fact]
    public async Task Live_view_delivers_YV12_frames_records_and_closes()
    {
        var sizes = new ConcurrentBag<int>();
        var play = await Live(1, (n, i) => sizes.Add(n - i.nWidth * i.nHeight * 3 / 2));
        Assert.All(sizes, d => Assert.Equal(0, d));
        Assert.InRange((await play.GetSystemTimeAsync()).Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
        var file = Temp();
        Assert.True((await play.StartSaveDataAsync(file)).Success);
        await Task.Delay(200);
        Assert.True((await play.StopSaveDataAsync()).Success);
        Assert.True(new FileInfo(file).Length > 0);
        Assert.True((await play.ClosePreviewAsync()).Success);
        Assert.False(play.GetPlayStatus());
    }

    [Fact]
    public async Task Snapshots_hold_just_the_picture()
    {
        var play = await Live(1);
        var jpeg = (byte[])(await play.PlayM4JPEGPictureAsync()).Data;
        Assert.Equal([0xFF, 0xD8], jpeg[..2]);
        Assert.Equal([0xFF, 0xD9], jpeg[^2..]);
        var bmp = (byte[])(await play.PlayM4BMPPictureAsync()).Data;
        Assert.Equal("BM"u8.ToArray(), bmp[..2]);
        Assert.Equal(BitConverter.ToInt32(bmp, 2), bmp.Length);
        await play.ClosePreviewAsync();
        Assert.Equal("请先预览资源", (await play.PlayM4JPEGPictureAsync()).Message);
    }

    [Fact]
    public async Task Signal_check_reports_the_channel_state()
    {
        var play = Get<IRealPlayModule>();
        var login = await Login();
        Assert.Equal((byte)1, (await play.CheckSignalStaticAsync(login, 4)).Data);
        Assert.Equal("通道有误", (await play.CheckSignalStaticAsync(login, 99)).Message);
    }

    [Fact]
    public async Task Reboot_reaches_the_exception_callback_with_the_stream()
    {
        var play = await Live(1);
        var got = new TaskCompletionSource<(uint, int)>();
        Assert.True((await play.SetExceptionCallBack((type, user, handle, p) => got.TrySetResult((type, handle)))).Success);
        Assert.True((await Get<IHikAccountService>().TryRebootDVRAsync(await Login())).Success);
        Assert.Equal(((uint)ExceptionEnum.EXCEPTION_PREVIEW, play.GetPlayHandler()), await got.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task Playback_by_time_plays_the_range_at_the_speed_set()
    {
        var login = await Login();
        var back = Get<IRemoteBackPlayModule>();
        var frames = new ConcurrentQueue<(DateTime at, int stamp)>();
        var start = DateTime.Now.AddHours(-2);
        Assert.True((await back.PlayBackByTimeV40(login, 1, start, start.AddHours(1), (int p, IntPtr b, int n, ref FRAME_INFO i, int r1, int r2) => frames.Enqueue((DateTime.Now, i.nStamp)))).Success);
        async Task<double> Rate()
        {
            var a = frames.Last();
            await Task.Delay(1200);
            var z = frames.Last();
            return (z.stamp - a.stamp) / (z.at - a.at).TotalMilliseconds;
        }
        await Until(() => frames.Count > 2);
        Assert.InRange(await Rate(), 0.5, 1.6);
        Assert.True((await back.SlowPlayAsync()).Success);
        Assert.True((await back.SlowPlayAsync()).Success);
        Assert.InRange(await Rate(), 0.1, 0.4);
        Assert.True((await back.FastPlayAsync()).Success);
        Assert.True((await back.FastPlayAsync()).Success);
        Assert.InRange(await Rate(), 0.5, 1.6);
        Assert.InRange((await back.GetSystemTimeAsync()).Value, start.AddSeconds(-1), start.AddMinutes(1));
        Assert.True((await back.ClosePreviewAsync()).Success);
    }

    [Fact]
    public async Task File_playback_reaches_its_end_and_a_file_it_cannot_open_leaves_it_idle()
    {
        var live = await Live(1);
        var file = Temp();
        await live.StartSaveDataAsync(file);
        await Task.Delay(1500);
        await live.StopSaveDataAsync();
        var player = Get<IFilePreviewModule>();
        int frames = 0;
        var end = new TaskCompletionSource();
        Assert.True((await player.PlayFile(file, (int p, IntPtr b, int n, ref FRAME_INFO i, int r1, int r2) => frames++, (port, user) => end.TrySetResult())).Success);
        Assert.Equal(1u, player.PlayM4_GetFileTime().Data);
        Assert.False((await player.SetPlayedTimeEx(60000)).Success);
        await end.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.True(frames > 25);
        Assert.True((await player.ClosePreviewAsync()).Success);
        File.WriteAllText(file, "no recording");
        var bad = Get<IFilePreviewModule>();
        Assert.Equal("打开文件失败", (await bad.PlayFile(file, null)).Message);
        Assert.False(bad.GetPlayStatus());
    }

    [Fact]
    public async Task Download_by_time_reports_progress_to_100_and_gives_a_playable_file()
    {
        var login = await Login();
        var down = Get<IDownloadModule>();
        var file = Temp();
        var start = DateTime.Now.AddHours(-3);
        var handle = (int)(await down.DownloadFileByTimeAsync(login, 1, file, start, start.AddSeconds(20))).Data;
        var seen = new List<int>();
        await Until(() => (seen = [.. seen, (int)down.GetDownloadPos(handle).Data])[^1] == 100);
        Assert.True(seen.Count > 1);
        Assert.True((await down.StopDownloadFileAsync(handle)).Success);
        var player = Get<IFilePreviewModule>();
        Assert.True((await player.PlayFile(file, null)).Success);
        Assert.Equal(20u, player.PlayM4_GetFileTime().Data);
        await player.ClosePreviewAsync();
    }

    [Fact]
    public async Task PTZ_moves_with_speed_and_goes_to_a_preset()
    {
        var ptz = Get<IPTZControlModule>();
        var live = await Live(1);
        Assert.True((await ptz.PTZControlWithSpeedAsync(live.GetPlayHandler(), (uint)PTZControlOption.Left, 0, 4)).Success);
        Assert.True(ptz.PTZControlWithSpeed(live.GetPlayHandler(), (uint)PTZControlOption.Left, 1).Success);
        Assert.True((await ptz.PTZControlPresetAsync(live.GetPlayHandler())).Success);
    }

    [Fact]
    public async Task Capture_gives_the_channel_picture_as_JPEG()
    {
        var capture = Get<IDeviceCaptureModule>();
        var login = await Login();
        var jpeg = (byte[])(await capture.CapturePicture_V50Async(login, 1, 0)).Data;
        Assert.Equal([0xFF, 0xD8], jpeg[..2]);
        Assert.Equal([0xFF, 0xD9], jpeg[^2..]);
    }

    [Fact]
    public async Task Voice_talk_sends_and_receives_audio_and_a_busy_channel_is_refused()
    {
        var login = await Login();
        var pcm = new short[640];
        for (int i = 0; i < pcm.Length; i++) pcm[i] = (short)(Math.Sin(i / 20.0) * 8000);
        async Task<short[]> Talk(IVoiceMrModule voice, uint channel, int bytes)
        {
            var received = new TaskCompletionSource<byte[]>();
            ((VoiceModule)voice).ReceivedVoiceDataAction = (data, n) => received.TrySetResult(data);
            Assert.True((await voice.OpenVoice(login, channel)).Success);
            voice.SendDataToDvr(System.Runtime.InteropServices.MemoryMarshal.AsBytes(pcm.AsSpan()).ToArray()[..bytes]);
            var back = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            return System.Runtime.InteropServices.MemoryMarshal.Cast<byte, short>(back).ToArray();
        }
        var g711 = Get<G711VoiceMRModule>();
        var back711 = await Talk(g711, 1, 320);
        Assert.All(Enumerable.Range(0, 160), i => Assert.InRange(back711[i] - pcm[i], -300, 300));
        Assert.Equal(640, (await Talk(Get<G722VoiceMRModule>(), 2, 1280)).Length);
        // 012's intercom opens IVoiceModule: the SDK session that carries the sound itself.
        var intercom = Assert.IsType<VoiceIntercomMdoule>(Get<IVoiceModule>());
        Assert.Equal("服务器语音对讲被占用", (await intercom.OpenVoice(login, 1)).Message);
        Assert.True((await g711.CloseVoice()).Success);
        Assert.True((await g711.CloseVoice()).Success);
        Assert.False(g711.GetVoiceHandle().Success);
        Assert.True((await intercom.OpenVoice(login, 1)).Success);
        // Disposing an open intercom ends its session, so the channel is free again.
        intercom.Dispose();
        Assert.True((await g711.OpenVoice(login, 1)).Success);
    }

    [Fact]
    public async Task Parameters_set_on_a_channel_read_back_there_only()
    {
        var cfg = Get<IParamsConfigModule>();
        var login = await Login();
        var pic = new CHCNetSDK.NET_DVR_PICCFG_V40 { sChanName = new byte[32] };
        "Gate"u8.CopyTo(pic.sChanName);
        Assert.True((await cfg.SetPicCfg_V30(login, 2, pic)).Success);
        Assert.Equal(pic.sChanName, ((CHCNetSDK.NET_DVR_PICCFG_V40)(await cfg.GetPicCfg_V30(login, 2)).Data).sChanName);
        Assert.All(((CHCNetSDK.NET_DVR_PICCFG_V40)(await cfg.GetPicCfg_V30(login, 1)).Data).sChanName, b => Assert.Equal(0, b));
        Assert.True(cfg.SetVideoEffect(login, 1, 10, 20, 30, 40).Success);
        uint bright = 0, contrast = 0, saturation = 0, hue = 0;
        Assert.True(cfg.GetVideoEffect(login, 1, ref bright, ref contrast, ref saturation, ref hue).Success);
        Assert.Equal((10u, 20u, 30u, 40u), (bright, contrast, saturation, hue));
    }

    [Fact]
    public async Task SADP_finds_the_device_and_changes_its_address()
    {
        var sadp = Get<ISadpModule>();
        var found = new ConcurrentQueue<SadpSDK.SADP_DEVICE_INFO_V40>();
        Assert.Equal(1, (await sadp.SADP_Start_V40((info, user) => found.Enqueue(info))).Data);
        await Until(() => found.Any(d => d.szIPv4Address == Ip && d.wPort == Port));
        var mac = found.First().szMAC;
        try
        {
            Assert.False((await sadp.SADP_ModifyDeviceNetParam_V40(mac, "wrong", new() { szIPv4Address = "127.0.0.8", wPort = 8001 }, new())).Success);
            Assert.True((await sadp.SADP_ModifyDeviceNetParam_V40(mac, Pwd, new() { szIPv4Address = "127.0.0.9", wPort = 8001 }, new())).Success);
            await Until(() => found.Any(d => d.szIPv4Address == "127.0.0.9" && d.wPort == 8001));
            Assert.True((await Get<IHikAccountService>().TryLoginAsync("127.0.0.9", 8001, User, Pwd)).Success);
        }
        finally
        {
            await sadp.SADP_ModifyDeviceNetParam_V40(mac, Pwd, new() { szIPv4Address = Ip, wPort = Port }, new());
            await sadp.SADP_Stop();
        }
        Assert.True((await Get<IHikAccountService>().TryLoginAsync(Ip, Port, User, Pwd)).Success);
    }

    [Fact]
    public async Task Shutdown_releases_the_SDK_and_its_logins()
    {
        var login = await Login();
        await Live(1);
        await app.ShutdownAsync();
        Assert.Equal("没有初始化异常,请重新播放", (await Get<IRealPlayModule>().StartRealPlayV40(login, 1, null)).Message);
        app = await Start();
        Get<IHikAccountService>();
        Assert.Equal("用户不存在", (await Get<IRealPlayModule>().StartRealPlayV40(login, 1, null)).Message);
    }
}

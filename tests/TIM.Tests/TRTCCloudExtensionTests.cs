using System.Collections.Concurrent;
using ManageLiteAV;
using Xunit;

namespace TIM.Tests
{
    public class TRTCCloudExtensionTests
    {
        [Fact]
        public void Room_raises_the_actions_from_enter_to_exit()
        {
            // Instance is shared, so the handlers assigned here replace any set before.
            var trtc = TRTCCloudExtension.Instance;
            var events = new BlockingCollection<string>();
            // Each take waits up to 5000 ms. A missing event becomes the string "timeout", so the
            // sequence assertion shows where it stopped.
            string Next() => events.TryTake(out var e, 5000) ? e : "timeout";

            trtc.OnEnterRoomCallBackAction = ok => events.Add("enter " + ok);
            trtc.OnUserEnterRoomAction = user => events.Add("user " + user);
            trtc.OnRenderVideoFrameAction = (user, type, frame) => events.Add($"frame {user} {frame.width}x{frame.height}");
            trtc.OnConnectionLostAction = () => events.Add("lost");
            trtc.OnConnectionRecoveryAction = () => events.Add("recovered");
            trtc.OnUserExitAction = (user, reason) => events.Add($"exit {user} {reason}");
            trtc.EnterRoom(1400000001, 1001, "rita", "sig");
            // The remote events are raised in the same order the assertion below expects them.
            TRTCRoomService.RemoteEnter(1001, "sam");
            TRTCRoomService.RemoteFrame(1001, "sam", new TRTCVideoFrame { data = new byte[16], width = 2, height = 2 });
            TRTCRoomService.SetConnected(false);
            TRTCRoomService.SetConnected(true);
            TRTCRoomService.RemoteExit(1001, "sam", 0);
            Assert.Equal(new[] { "enter True", "user sam", "frame sam 2x2", "lost", "recovered", "exit sam 0" }, Enumerable.Range(0, 6).Select(_ => Next()));

            // The callbacks above ran after onEnterRoom on the SDK's one thread, so it has cleared its handler by now.
            trtc.OnEnterRoomCallBackAction = ok => events.Add("enter " + ok);
            // An empty sig makes entering fail, which is reported as False.
            trtc.EnterRoom(1400000001, 1001, "rita", "");
            Assert.Equal("enter False", Next());

            trtc.ExitRoom();
            trtc.Destroy();
        }
    }
}

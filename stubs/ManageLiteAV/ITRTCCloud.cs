// Stand-in for ManageLiteAV (Tencent TRTC SDK, Windows C++/CLI): the shared cloud instance joins rooms of the
// in-process TRTCRoomService and answers on its own thread through the registered callbacks.
using System.Diagnostics;

namespace ManageLiteAV
{
    public class ITRTCCloud
    {
        private static ITRTCCloud share;
        private readonly List<ITRTCCloudCallback> callbacks = new List<ITRTCCloudCallback>();
        private readonly Dictionary<string, ITRTCVideoRenderCallback> renders = new Dictionary<string, ITRTCVideoRenderCallback>();
        private readonly HashSet<string> views = new HashSet<string>();
        private Task queue = Task.CompletedTask;
        private bool destroyed;
        internal uint RoomId;

        public static ITRTCCloud getTRTCShareInstance()
        {
            lock (TRTCRoomService.Gate) return share ??= new ITRTCCloud();
        }

        public static void destroyTRTCShareInstance()
        {
            lock (TRTCRoomService.Gate)
            {
                if (share == null) return;
                share.Leave();
                share.destroyed = true;
                share = null;
            }
        }

        internal static ITRTCCloud Current => share;

        internal static ITRTCCloud InRoom(uint roomId) => share != null && share.RoomId == roomId && roomId != 0 ? share : null;

        private void Check()
        {
            if (destroyed) throw new ObjectDisposedException(nameof(ITRTCCloud));
        }

        /// <summary>Runs a callback on the SDK thread, in the order raised.</summary>
        internal void Raise(Action<ITRTCCloudCallback> action)
        {
            lock (TRTCRoomService.Gate) queue = queue.ContinueWith(_ =>
            {
                ITRTCCloudCallback[] list;
                lock (TRTCRoomService.Gate) list = callbacks.ToArray();
                foreach (var c in list) action(c);
            });
        }

        /// <summary>Hands a remote frame to the render callback of a user whose view is started, in order with the callbacks.</summary>
        internal void Render(string userId, TRTCVideoFrame frame)
        {
            lock (TRTCRoomService.Gate) queue = queue.ContinueWith(_ =>
            {
                ITRTCVideoRenderCallback cb;
                lock (TRTCRoomService.Gate) if (!views.Contains(userId) || !renders.TryGetValue(userId, out cb)) return;
                cb.onRenderVideoFrame(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, frame);
            });
        }

        public void addCallback(ITRTCCloudCallback callback)
        {
            Check();
            lock (TRTCRoomService.Gate) if (!callbacks.Contains(callback)) callbacks.Add(callback);
        }

        public void removeCallback(ITRTCCloudCallback callback)
        {
            Check();
            lock (TRTCRoomService.Gate) callbacks.Remove(callback);
        }

        public void enterRoom(ref TRTCParams param, TRTCAppScene scene)
        {
            Check();
            if (param == null || param.sdkAppId == 0 || param.roomId == 0 || string.IsNullOrEmpty(param.userId) || string.IsNullOrEmpty(param.userSig))
            {
                Raise(c => c.onEnterRoom((int)TXLiteAVError.ERR_ENTER_ROOM_PARAM_NULL));
                return;
            }
            var watch = Stopwatch.StartNew();
            string[] others;
            lock (TRTCRoomService.Gate)
            {
                Leave();
                RoomId = param.roomId;
                others = TRTCRoomService.Members(RoomId).ToArray();
            }
            Raise(c => c.onEnterRoom((int)Math.Max(1, watch.ElapsedMilliseconds)));
            foreach (var other in others)
            {
                Raise(c => { c.onRemoteUserEnterRoom(other); c.onUserVideoAvailable(other, true); });
            }
        }

        public void exitRoom()
        {
            Check();
            lock (TRTCRoomService.Gate)
            {
                if (RoomId == 0) return;
                Leave();
            }
            Raise(c => c.onExitRoom(0));
        }

        private void Leave()
        {
            RoomId = 0;
            views.Clear();
            renders.Clear();
        }

        // Camera, microphone, speaker and encoder settings: no devices here, so these only check the instance is alive.
        public void setVideoEncoderParam(ref TRTCVideoEncParam param) => Check();
        public void setNetworkQosParam(ref TRTCNetworkQosParam param) => Check();
        public void setDefaultStreamRecvMode(bool autoRecvAudio, bool autoRecvVideo) => Check();
        public void callExperimentalAPI(string jsonStr) => Check();
        public void muteLocalAudio(bool mute) => Check();
        public void muteLocalVideo(bool mute) => Check();
        public void muteAllRemoteAudio(bool mute) => Check();
        public void startLocalAudio() => Check();
        public void stopLocalAudio() => Check();
        public void startLocalPreview(IntPtr rendHwnd) => Check();
        public void stopLocalPreview() => Check();
        public void setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback) => Check();

        public uint getCurrentSpeakerVolume()
        {
            Check();
            // The volume is always 100 in this stub, while the SDK reports the current system
            // speaker volume.
            return 100;
        }

        public void startRemoteView(string userId, IntPtr rendHwnd)
        {
            Check();
            // The window handle is ignored here, so frames reach only the render callback, while
            // the SDK draws the remote video into that window.
            lock (TRTCRoomService.Gate) views.Add(userId);
        }

        public void stopRemoteView(string userId)
        {
            Check();
            lock (TRTCRoomService.Gate) views.Remove(userId);
        }

        public void stopAllRemoteView()
        {
            Check();
            lock (TRTCRoomService.Gate) views.Clear();
        }

        public void setRemoteVideoRenderCallback(string userId, TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback)
        {
            Check();
            lock (TRTCRoomService.Gate)
            {
                if (callback == null) renders.Remove(userId);
                else renders[userId] = callback;
            }
        }
    }
}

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
        private ITRTCVideoRenderCallback localRender;
        private Task queue = Task.CompletedTask;
        private bool destroyed, localAudio, audioMuted, videoMuted, allRemoteAudioMuted, preview, recvAudio = true, recvVideo = true;
        private TRTCVideoEncParam encParam;
        private TRTCNetworkQosParam qosParam;
        internal uint RoomId;
        internal string UserId;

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

        internal static ITRTCCloud InRoom(uint roomId) => share != null && share.RoomId == roomId ? share : null;

        private void Check()
        {
            if (destroyed) throw new ObjectDisposedException(nameof(ITRTCCloud));
        }

        /// <summary>Runs a callback on the SDK thread, in the order raised.</summary>
        internal void Raise(Action<ITRTCCloudCallback> action)
        {
            queue = queue.ContinueWith(_ =>
            {
                ITRTCCloudCallback[] list;
                lock (TRTCRoomService.Gate) list = callbacks.ToArray();
                foreach (var c in list) action(c);
            });
        }

        internal void Render(string userId, TRTCVideoFrame frame)
        {
            if (!views.Contains(userId) || !renders.TryGetValue(userId, out var cb)) return;
            queue = queue.ContinueWith(_ => cb.onRenderVideoFrame(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, frame));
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
                UserId = param.userId;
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
            UserId = null;
            views.Clear();
            renders.Clear();
        }

        public void setVideoEncoderParam(ref TRTCVideoEncParam param) { Check(); encParam = param; }
        public void setNetworkQosParam(ref TRTCNetworkQosParam param) { Check(); qosParam = param; }
        public void setDefaultStreamRecvMode(bool autoRecvAudio, bool autoRecvVideo) { Check(); recvAudio = autoRecvAudio; recvVideo = autoRecvVideo; }
        public void callExperimentalAPI(string jsonStr) { Check(); }
        public uint getCurrentSpeakerVolume() { Check(); return allRemoteAudioMuted ? 0u : 100u; }
        public void muteLocalAudio(bool mute) { Check(); audioMuted = mute; }
        public void muteLocalVideo(bool mute) { Check(); videoMuted = mute; }
        public void muteAllRemoteAudio(bool mute) { Check(); allRemoteAudioMuted = mute; }
        public void startLocalAudio() { Check(); localAudio = true; }
        public void stopLocalAudio() { Check(); localAudio = false; }
        public void startLocalPreview(IntPtr rendHwnd) { Check(); preview = true; }
        public void stopLocalPreview() { Check(); preview = false; }

        public void setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback)
        {
            Check();
            localRender = callback;
        }

        public void startRemoteView(string userId, IntPtr rendHwnd)
        {
            Check();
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

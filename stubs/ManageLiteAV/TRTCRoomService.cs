// Stand-in for ManageLiteAV (Tencent TRTC SDK): the in-process room service that stands in for TRTC's cloud.
// The other people in a room are played through it: they enter, send frames and leave; the network can drop.
namespace ManageLiteAV
{
    public static class TRTCRoomService
    {
        internal static readonly object Gate = new object();
        private static readonly Dictionary<uint, HashSet<string>> rooms = new Dictionary<uint, HashSet<string>>();
        private static bool connected = true;

        internal static HashSet<string> Members(uint roomId)
        {
            if (!rooms.TryGetValue(roomId, out var members)) rooms[roomId] = members = new HashSet<string>();
            return members;
        }

        public static void RemoteEnter(uint roomId, string userId)
        {
            lock (Gate)
            {
                if (!Members(roomId).Add(userId)) return;
                ITRTCCloud.InRoom(roomId)?.Raise(c => { c.onRemoteUserEnterRoom(userId); c.onUserVideoAvailable(userId, true); });
            }
        }

        public static void RemoteExit(uint roomId, string userId, int reason)
        {
            lock (Gate)
            {
                if (!Members(roomId).Remove(userId)) return;
                ITRTCCloud.InRoom(roomId)?.Raise(c => { c.onUserVideoAvailable(userId, false); c.onRemoteUserLeaveRoom(userId, reason); });
            }
        }

        public static void RemoteFrame(uint roomId, string userId, TRTCVideoFrame frame)
        {
            lock (Gate)
            {
                if (Members(roomId).Contains(userId)) ITRTCCloud.InRoom(roomId)?.Render(userId, frame);
            }
        }

        public static void SetConnected(bool up)
        {
            lock (Gate)
            {
                if (connected == up) return;
                connected = up;
                ITRTCCloud.InRoom(ITRTCCloud.Current?.RoomId ?? 0)?.Raise(c => { if (up) c.onConnectionRecovery(); else c.onConnectionLost(); });
            }
        }
    }
}

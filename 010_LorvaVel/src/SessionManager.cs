/*
 * Holds RtcSession instances keyed by device id in a ConcurrentDictionary, so sessions can be
 * added, found and removed from several threads. Lookups and removal return null when the id is
 * absent.
 */
using System.Collections.Concurrent;

namespace LorvaVel
{
    public sealed class SessionManager
    {
        ConcurrentDictionary<string, RtcSession> sessionDic;

        public SessionManager()
        {
            sessionDic = new ConcurrentDictionary<string, RtcSession>();
        }

        public int? Count => sessionDic?.Count; 

        internal void AddSession(string deviceId, RtcSession rtcSession)
        {
            // TryAdd ignores a duplicate id: the first session stays, and the new one is not
            // stored.
            sessionDic.TryAdd(deviceId, rtcSession);
        }

        internal RtcSession TryRemove(string deviceId)
        {
            sessionDic.TryRemove(deviceId,out var rtcSession);
            return rtcSession;
        }

        internal RtcSession TryGet(string deviceId)
        {
            sessionDic.TryGetValue(deviceId, out var rtcSession);
            return rtcSession;
        }

        /// <summary>
        /// The position follows the dictionary's enumeration order, which need not match insertion
        /// order; an index out of range gives null.
        /// </summary>
        internal RtcSession TryGet(int index)
        {
            return sessionDic.ElementAtOrDefault(index).Value;
        }

        /// <summary>
        /// Empties the map without disposing the sessions, so the manager can be used again.
        /// </summary>
        public void Dispose()
        {
            sessionDic.Clear();
        }
    }
}

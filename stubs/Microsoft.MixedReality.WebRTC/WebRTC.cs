// Stands in for Microsoft.MixedReality.WebRTC (not served): the members LorvaVel and ETouchPlayer call. The native
// media engine is absent here, so a peer connection fails to initialize as the wrapper does without its engine.
namespace Microsoft.MixedReality.WebRTC
{
    public enum SdpSemantic { PlanB = 0, UnifiedPlan = 1 }
    public enum SdpMessageType : int { Offer = 1, Answer = 2 }
    public enum IceConnectionState : int { New = 0, Checking = 1, Connected = 2, Completed = 3, Failed = 4, Disconnected = 5, Closed = 6 }
    public enum IceGatheringState : int { New = 0, Gathering = 1, Complete = 2 }

    public class IceServer
    {
        public List<string> Urls = new List<string>();
        public string TurnUserName = string.Empty;
        public string TurnPassword = string.Empty;
    }

    public class PeerConnectionConfiguration
    {
        public List<IceServer> IceServers = new List<IceServer>();
        public SdpSemantic SdpSemantic = SdpSemantic.UnifiedPlan;
    }

    public class SdpMessage
    {
        public SdpMessageType Type;
        public string Content;
    }

    public class IceCandidate
    {
        public string SdpMid;
        public int SdpMlineIndex;
        public string Content;
    }

    public struct I420AVideoFrame
    {
        public uint width;
        public uint height;
        public IntPtr dataY;
        public IntPtr dataU;
        public IntPtr dataV;
        public IntPtr dataA;
        public int strideY;
        public int strideU;
        public int strideV;
        public int strideA;
    }

    public delegate void I420AVideoFrameDelegate(I420AVideoFrame frame);

    public class Transceiver
    {
        public string Name { get; internal set; }
    }

    public class RemoteVideoTrack
    {
        public string Name { get; internal set; }
        public event I420AVideoFrameDelegate I420AVideoFrameReady;
    }

    public class DataChannel
    {
        public enum ChannelState { Connecting = 0, Open = 1, Closing = 2, Closed = 3 }
        public int ID { get; internal set; }
        public ChannelState State { get; internal set; }
        /// <summary>
        /// This always throws, whatever State says, while the wrapper sends the message once the
        /// channel is open.
        /// </summary>
        public void SendMessage(byte[] message) => throw new InvalidOperationException("The data channel is not open.");
    }

    public class PeerConnection : IDisposable
    {
        public bool Initialized { get; private set; }
        public bool IsConnected { get; private set; }

        public event Action Connected;
        public event Action RenegotiationNeeded;
        public event Action<Transceiver> TransceiverAdded;
        public event Action<RemoteVideoTrack> VideoTrackAdded;
        public event Action<Transceiver, RemoteVideoTrack> VideoTrackRemoved;
        public event Action<DataChannel> DataChannelAdded;
        public event Action<DataChannel> DataChannelRemoved;
        public event Action<IceCandidate> IceCandidateReadytoSend;
        public event Action<IceGatheringState> IceGatheringStateChanged;
        public event Action<IceConnectionState> IceStateChanged;
        public event Action<SdpMessage> LocalSdpReadytoSend;

        /// <summary>Loading the native engine fails, as with the real wrapper when its engine library is missing.</summary>
        public Task InitializeAsync(PeerConnectionConfiguration config = null, CancellationToken token = default)
            => Task.FromException(new DllNotFoundException("The native WebRTC media engine is not available on this machine."));

        public Task<DataChannel> AddDataChannelAsync(string label, bool ordered, bool reliable, CancellationToken cancellationToken = default)
            => Task.FromException<DataChannel>(NotInitialized());

        public Task SetRemoteDescriptionAsync(SdpMessage message) => Task.FromException(NotInitialized());

        public bool CreateAnswer() => throw NotInitialized();

        public void AddIceCandidate(IceCandidate candidate) => throw NotInitialized();

        public void Close() => Initialized = IsConnected = false;

        public void Dispose() => Close();

        private static InvalidOperationException NotInitialized() => new InvalidOperationException("The peer connection is not initialized.");
    }
}

// Stand-in for ManageLiteAV (Tencent TRTC SDK, Windows C++/CLI): the parameter, frame and enum types the callers use.
namespace ManageLiteAV
{
    public enum TRTCAppScene { TRTCAppSceneVideoCall = 0, TRTCAppSceneLIVE = 1, TRTCAppSceneAudioCall = 2, TRTCAppSceneVoiceChatRoom = 3 }
    public enum TRTCVideoStreamType { TRTCVideoStreamTypeBig = 0, TRTCVideoStreamTypeSmall = 1, TRTCVideoStreamTypeSub = 2 }
    /// <summary>
    /// Only 640x360 is declared here, while the SDK's enum lists many more resolutions.
    /// </summary>
    public enum TRTCVideoResolution { TRTCVideoResolution_640_360 = 108 }
    public enum TRTCVideoResolutionMode { TRTCVideoResolutionModeLandscape = 0, TRTCVideoResolutionModePortrait = 1 }
    public enum TRTCQosControlMode { TRTCQosControlModeClient = 0, TRTCQosControlModeServer = 1 }
    public enum TRTCVideoQosPreference { TRTCVideoQosPreferenceSmooth = 1, TRTCVideoQosPreferenceClear = 2 }
    public enum TRTCQuality { Network_Excellent = 1, Network_Good = 2, Network_Poor = 3, Network_Bad = 4, Network_Vbad = 5, Network_Down = 6 }
    public enum TRTCVideoPixelFormat { TRTCVideoPixelFormat_Unknown = 0, TRTCVideoPixelFormat_BGRA32 = 3 }
    public enum TRTCVideoBufferType { TRTCVideoBufferType_Unknown = 0, TRTCVideoBufferType_Buffer = 1 }
    /// <summary>
    /// This is empty here, while the SDK names camera, microphone and speaker.
    /// </summary>
    public enum TRTCDeviceType { }
    public enum TRTCDeviceState { }
    public enum TXLiteAVError { ERR_NULL = 0, ERR_ENTER_ROOM_PARAM_NULL = -3316 }
    public enum TXLiteAVWarning { }

    public class TRTCParams
    {
        public uint sdkAppId;
        public uint roomId;
        public string userId;
        public string userSig;
    }

    public class TRTCVideoEncParam
    {
        public TRTCVideoResolution videoResolution;
        public TRTCVideoResolutionMode resMode;
        public uint videoFps;
        public uint videoBitrate;
    }

    public class TRTCNetworkQosParam
    {
        public TRTCVideoQosPreference preference;
        public TRTCQosControlMode controlMode;
    }

    public class TRTCVideoFrame
    {
        public byte[] data;
        public uint width;
        public uint height;
    }

    public class TRTCQualityInfo
    {
        public string userId;
        public TRTCQuality quality;
    }

    public class TRTCVolumeInfo { }
    public class TRTCSpeedTestResult { }
    public class TRTCStatistics { }

    public interface ITRTCVideoRenderCallback
    {
        void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame);
    }

    public interface ITRTCCloudCallback
    {
        void onEnterRoom(int result);
        void onExitRoom(int reason);
        void onRemoteUserEnterRoom(string userId);
        void onRemoteUserLeaveRoom(string userId, int reason);
        void onUserVideoAvailable(string userId, bool available);
        void onConnectionLost();
        void onConnectionRecovery();
    }
}

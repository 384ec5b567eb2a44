/*
 * Wraps one WebRTC peer connection for a single device id and forwards its traffic both ways. The
 * owner constructs it with the device id and a frame callback, calls SetCallBack to supply
 * signalling senders, then calls CreatePeerConnectionAsync to initialise the connection and open a
 * data channel. Remote SDP and ICE come in through SetRemoteSdpMsg and AddCandidateAsync, local
 * SDP and ICE leave through the callbacks tagged with the device id, and decoded remote video
 * frames go to the frame callback. Dispose drops the callbacks and closes the connection.
 */
using Microsoft.MixedReality.WebRTC;

namespace LorvaVel
{
    /// <summary>
    /// 视频流回调
    /// </summary>
    /// <param name="deviceId">设备Id</param>
    /// <param name="videoFrame">视频数据</param>
    public delegate void ETouchAvFrameCallBack(string deviceId, I420AVideoFrame videoFrame);

    /// <summary>
    /// 连接断开回调
    /// </summary>
    public delegate void ConnectionDisconnectedCallBack(string deviceId);

    /// <summary>
    /// RTC连接会话
    /// </summary>

    public class RtcSession : IDisposable
    {
        private bool _disposed;

        private string _deviceId;
        public string DeviceId => _deviceId;

        private ETouchAvFrameCallBack _avFrameCallback;

        /// <summary>
        /// These stay null until SetCallBack; events raised before then are logged but not
        /// forwarded.
        /// </summary>
        private Func<string, IceCandidate, Task>? onIceCandidateReadytoSendCallback;
        private Func<string, SdpMessage, Task>? onLocalSdpReadyToSendCallback;
        private Func<string, IceConnectionState, Task>? onIceStateChangedCallback;

        private PeerConnection? _peerConnection;
        private DataChannel? _defaultDataChannel;
        /// <summary>
        /// True only when a channel exists and is Open; SendData drops bytes otherwise, including
        /// while the channel is still connecting.
        /// </summary>
        public bool HasDataChannel => _defaultDataChannel is not null && _defaultDataChannel.State == DataChannel.ChannelState.Open;

        public RtcSession(string deviceId, ETouchAvFrameCallBack callback)
        {
            _deviceId = deviceId;
            _avFrameCallback = callback;
        }

        internal void SetCallBack(Func<string, IceCandidate, Task> onIceCandidateReadytoSendEvent,
            Func<string, SdpMessage, Task> onLocalSdpReadyToSendEvent, Func<string, IceConnectionState, Task> onIceStateChangedEvent)
        {
            onIceCandidateReadytoSendCallback = onIceCandidateReadytoSendEvent;
            onLocalSdpReadyToSendCallback = onLocalSdpReadyToSendEvent;
            onIceStateChangedCallback = onIceStateChangedEvent;
        }

        internal async Task<bool> CreatePeerConnectionAsync(PeerConnectionConfiguration peerConfiguration, DataChannelOption channelOption)
        {
            try
            {
                // A peer that is already connected is reused and true is returned. Otherwise a
                // fresh PeerConnection replaces the field and has all its handlers attached before
                // initialisation begins.
                if (_peerConnection is not null && _peerConnection.IsConnected) return true;

                _peerConnection = new PeerConnection();
                _peerConnection.Connected += OnConnected;
                _peerConnection.VideoTrackAdded += OnVideoTrackAdded;
                _peerConnection.VideoTrackRemoved += OnVideoTrackRemoved;

                _peerConnection.DataChannelAdded += OnDataChannelAdded;
                _peerConnection.DataChannelRemoved += OnDataChannelRemoved;

                _peerConnection.IceCandidateReadytoSend += OnIceCandidateReadytoSend;
                _peerConnection.IceGatheringStateChanged += OnIceGatheringStateChanged;
                _peerConnection.IceStateChanged += OnIceStateChanged;

                _peerConnection.LocalSdpReadytoSend += OnLocalSdpReadytoSendAsync;

                _peerConnection.RenegotiationNeeded += OnRenegotiationNeeded;
                _peerConnection.TransceiverAdded += OnTransceiverAdded;

                await _peerConnection.InitializeAsync(peerConfiguration);

                // Success is read from Initialized after the await, and the data channel is added
                // only when it is true; any exception, including one from adding the channel,
                // returns false.
                var res = _peerConnection.Initialized;

                if (res) await CreateDataChannelAsync(channelOption);

                LogHelper.Info($"CreatePeerConnectionAsync,Result:{res}");

                return res;
            }
            catch (Exception ex)
            {
                LogHelper.Error("CreatePeerConnectionAsync Exception:" + ex.Message);
                return false;
            }
        }

        internal async Task CreateDataChannelAsync(DataChannelOption channelOption)
        {
            if (_peerConnection is not null)
            {
                // The channel takes the option's Name, Ordered and Reliable settings, and the
                // returned channel becomes the one SendData uses, replacing any earlier one.
                var dataChannel = await _peerConnection.AddDataChannelAsync(channelOption.Name, channelOption.Ordered, channelOption.Reliable);
                _defaultDataChannel = dataChannel;
                LogHelper.Info($"CreateDataChannelAsync label:{channelOption.Name},ordered:{channelOption.Ordered} reliable:{channelOption.Reliable} dataChannel?.ID:{_defaultDataChannel?.ID}");
            }
        }

        private void OnConnected()
        {
            LogHelper.Info("OnConnected event triggered");
        }

        private void OnVideoTrackRemoved(Transceiver transceiver, RemoteVideoTrack track)
        {
            LogHelper.Info("OnVideoTrackRemoved event triggered. track.Name:" + track.Name);

            track.I420AVideoFrameReady -= null;
        }

        private void OnVideoTrackAdded(RemoteVideoTrack track)
        {
            LogHelper.Info("OnVideoTrackAdded event triggered. RemoteVideoTrack Name: " + track.Name);

            // A handler is attached per added track, and each frame goes to the frame callback
            // with this session's device id; the field is checked per frame, so frames arriving
            // after Dispose has cleared it are skipped.
            track.I420AVideoFrameReady += (frame) =>
            {
                if (_avFrameCallback is not null)
                {
                    _avFrameCallback(_deviceId, frame);
                }
            };
        }

        private void OnDataChannelRemoved(DataChannel channel)
        {
            LogHelper.Info("OnDataChannelRemoved event triggered.");
        }

        private void OnDataChannelAdded(DataChannel channel)
        {
            LogHelper.Info($"OnDataChannelAdded event triggered.:channel ID:{channel.ID}");
        }

        private void OnIceCandidateReadytoSend(IceCandidate ice)
        {
            LogHelper.Info($"OnIceCandidateReadytoSend _RoomId:{_deviceId},SdpMid:{ice.SdpMid},Content:{ice.Content}");

            // The forwarder's Task is not awaited, so this event handler returns while the send
            // may still be running.
            onIceCandidateReadytoSendCallback?.Invoke(_deviceId, ice);
        }

        private void OnIceGatheringStateChanged(IceGatheringState newState)
        {
            LogHelper.Info($"OnIceGatheringStateChanged. newState:{newState}");
        }

        private void OnIceStateChanged(IceConnectionState newState)
        {
            LogHelper.Info($"OnIceStateChanged event triggered. New state: {newState}");

            // Passes each ICE state change on to the owner with the device id, without awaiting
            // it.
            onIceStateChangedCallback?.Invoke(_deviceId, newState);
        }

        private void OnLocalSdpReadytoSendAsync(SdpMessage sdp)
        {
            LogHelper.Info($"SendSdpMsgAsync _RoomId:{_deviceId},Type:{sdp.Type},Content:{sdp.Content}");

            // The answer created in SetRemoteSdpMsg surfaces here and is passed on with the device
            // id.
            onLocalSdpReadyToSendCallback?.Invoke(_deviceId, sdp);
        }

        private void OnRenegotiationNeeded()
        {
            LogHelper.Info("OnRenegotiationNeeded event triggered.");
        }

        private void OnTransceiverAdded(Transceiver transceiver)
        {
            LogHelper.Info("OnTransceiverAdded event triggered." + transceiver.Name);
        }
        #region dispose
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposed)
        {
            try
            {
                // Work runs only when called with true on a session not yet disposed; the
                // callbacks are cleared first, so events raised while closing are not forwarded.
                if (disposed && !_disposed)
                {
                    onIceCandidateReadytoSendCallback = null;
                    onLocalSdpReadyToSendCallback = null;
                    onIceStateChangedCallback = null;

                    if (_peerConnection != null)
                    {
                        _peerConnection.Close();
                        _peerConnection.Dispose();
                        _peerConnection = null;
                    }

                    _avFrameCallback = null;

                    // Assigned last, so an exception from Close or Dispose leaves the flag false
                    // and a later call tries again; the exception is only logged.
                    _disposed = disposed;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Dispose:" + ex.Message);
            }
        }

        #endregion

        internal async Task AddCandidateAsync(string sdpMid, int sdpMlineIndex, string content)
        {
            // Candidates that arrive before CreatePeerConnectionAsync, or after Dispose, are
            // dropped because no connection exists.
            if (_peerConnection is not null)
            {
                _peerConnection.AddIceCandidate(new IceCandidate() { SdpMid = sdpMid, SdpMlineIndex = sdpMlineIndex, Content = content });
                await Task.CompletedTask;
            }
        }

        public async Task SetRemoteSdpMsg(SdpMessage sdp)
        {
            LogHelper.Info($"设置 SetRemoteDescriptionAsync,_peerConnection is not null:{_peerConnection is not null}");

            if (_peerConnection is not null)
            {
                // The remote description must be applied before CreateAnswer. An answer-type
                // message needs nothing more, and with no peer connection the message is ignored.
                await _peerConnection.SetRemoteDescriptionAsync(sdp);
                if (sdp.Type == SdpMessageType.Offer)
                {
                    LogHelper.Info("执行 CreateAnswer");

                    _peerConnection?.CreateAnswer();
                }
            }
        }

        internal void SendData(byte[] datas)
        {
            if (HasDataChannel)
            {
                _defaultDataChannel.SendMessage(datas);
            }
        }
    }
}

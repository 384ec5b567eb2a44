// Stands in for the Hikvision network SDK class CHCNetSDK (HCNetSDK.dll, not available here): the functions,
// structs, delegates and constants the code calls, answered by the one simulated device in SimDevice.
using System.Runtime.InteropServices;
using NAudio.Codecs;

namespace Albevan.HCNetSDK;

public static unsafe class CHCNetSDK
{
    public const uint NET_DVR_PLAYSTART = 1;
    public const uint NET_DVR_GET_NETCFG_V30 = 1200, NET_DVR_SET_NETCFG_V30 = 1201, NET_DVR_GET_PICCFG_V40 = 1202, NET_DVR_SET_PICCFG_V40 = 1203,
        NET_DVR_GET_COMPRESSCFG_V30 = 1204, NET_DVR_SET_COMPRESSCFG_V30 = 1205, NET_DVR_GET_IPPARACFG_V40 = 1206, NET_DVR_GET_WORKSTATE_V40 = 1208;
    /// <summary>The number ParamsConfigModule passes for the audio compression of voice talk.</summary>
    const uint GetCompressAudio = 1058;
    // Error numbers, as HikError names them.
    const int PASSWORD = 1, NOINIT = 3, CHANNEL = 4, CONNECT = 7, ORDER = 12, PARAMETER = 17, NOSUPPORT = 23,
        VOICEOPENED = 31, NOSPECFILE = 33, CREATEFILE = 34, NOENOUGHBUF = 43, USERNOTEXIST = 47;
    const uint EXCEPTION_AUDIOEXCHANGE = 0x8001, EXCEPTION_PREVIEW = 0x8003, EXCEPTION_PLAYBACK = 0x8010;

    public delegate void EXCEPYIONCALLBACK(uint dwType, int lUserID, int lHandle, IntPtr pUser);
    public delegate void REALDATACALLBACK(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);
    public delegate void PLAYDATACALLBACK(int lPlayHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);
    public delegate void VOICEDATACALLBACKV30(int lVoiceComHandle, IntPtr pRecvDataBuffer, uint dwBufSize, byte byAudioFlag, IntPtr pUser);

    public enum NET_SDK_LOCAL_CFG_TYPE { NET_DVR_LOCAL_CFG_TYPE_GENERAL }

    public struct NET_DVR_TIME { public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond; }
    public struct NET_DVR_DEVICEINFO_V30 { }
    public struct NET_DVR_LOCAL_GENERAL_CFG { public byte byNotSplitRecordFile; }
    public struct NET_DVR_PREVIEWINFO
    {
        public int lChannel; public uint dwStreamType, dwLinkMode; public IntPtr hPlayWnd; public bool bBlocked;
        public uint dwDisplayBufNum; public byte byPreviewMode;
    }
    public struct NET_DVR_STREAM_INFO { public uint dwChannel; }
    public struct NET_DVR_VOD_PARA
    {
        public uint dwSize; public NET_DVR_STREAM_INFO struIDInfo; public NET_DVR_TIME struBeginTime, struEndTime;
        public IntPtr hWnd; public byte byStreamType;
    }
    public struct NET_DVR_PLAYCOND { public uint dwChannel; public NET_DVR_TIME struStartTime, struStopTime; }
    public struct NET_DVR_JPEGPARA { public ushort wPicSize, wPicQuality; }
    public struct NET_DVR_PICPARAM_V50 { public NET_DVR_JPEGPARA struJpegPara; public byte byPicFormat, byCapturePicType; }
    public struct NET_DVR_CHANNELSTATE_V30 { public byte bySignalStatic; public uint dwChannelNo; }
    public struct NET_DVR_WORKSTATE_V30 { [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public NET_DVR_CHANNELSTATE_V30[] struChanStatic; }
    public struct NET_DVR_WORKSTATE_V40 { [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] byAudioInChanStatus; }
    public struct NET_DVR_GETWORKSTATE_COND
    {
        public byte byFindHardByCond; [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)] public uint[] dwFindHardStatus;
        public byte byFindChanByCond; [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)] public uint[] dwFindChanNo;
    }
    public struct NET_DVR_COMPRESSION_AUDIO { }
    public struct NET_DVR_NETCFG_V30 { }
    public struct NET_DVR_COMPRESSIONCFG_V30 { }
    public struct NET_DVR_IPPARACFG_V40 { }
    public struct NET_DVR_PICCFG_V40 { [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] sChanName; }

    /// <summary>A stream from the device: live view, playback by time or download by time.</summary>
    sealed class Feed
    {
        public int Handle, Login, Channel, Frames = -1;
        public bool Live, Download;
        public DateTime Begin;
        public byte[] Header;
        public Action<int, uint, IntPtr, uint, IntPtr> Data;
        public IntPtr User;
        public FileStream Target, Save;
        public volatile bool Stopped, Started;
        public volatile int Pos;

        public void Send(uint type, byte[] bytes)
        {
            lock (this)
            {
                if (Save != null) SimDevice.Write(Save, type, bytes);
                if (Target != null) SimDevice.Write(Target, type, bytes);
            }
            fixed (byte* p = bytes) Data?.Invoke(Handle, type, (IntPtr)p, (uint)bytes.Length, User);
        }

        public void Start()
        {
            Started = true;
            new Thread(Run) { IsBackground = true }.Start();
        }

        /// <summary>Live view runs in real time; playback goes as fast as the receiver takes it; a download in 100 steps.</summary>
        void Run()
        {
            if (!Live) Send(1, Header);
            for (int no = 0; !Stopped && (Live || no < Frames); no++)
            {
                if (Live) Thread.Sleep(1000 / SimDevice.Fps);
                if (Stopped) break;
                Send(2, SimDevice.Frame(no, Live ? DateTime.Now : Begin.AddSeconds((double)no / SimDevice.Fps)));
                if (!Download) continue;
                Pos = Math.Min(99, (no + 1) * 100 / Frames);
                if (no % Math.Max(1, Frames / 100) == 0) Thread.Sleep(1);
            }
            if (!Download || Stopped) return;
            Close();
            Pos = 100;
        }

        public void Close()
        {
            lock (this) { Save?.Dispose(); Save = null; Target?.Dispose(); Target = null; }
        }

        public void Stop()
        {
            Stopped = true;
            Close();
        }
    }

    sealed record Voice(int Login, uint Channel, VOICEDATACALLBACKV30 Callback, IntPtr User);

    static volatile int lastError;
    static bool inited;
    static int nextId = -1;
    static readonly Dictionary<int, string> logins = new();
    static readonly Dictionary<int, Feed> feeds = new();
    static readonly Dictionary<int, Voice> voices = new();
    static readonly Dictionary<(uint, int), byte[]> config = new();
    static readonly Dictionary<(bool client, int id), uint[]> effects = new();
    static readonly Dictionary<int, (uint command, uint value)> ptz = new();
    static readonly uint[] ptzCommands = [2, 3, 11, 12, 21, 22, 23, 24, 25, 26, 27, 28, 29];
    static readonly uint[] deviceWide = [NET_DVR_GET_NETCFG_V30, NET_DVR_GET_IPPARACFG_V40, GetCompressAudio];
    static readonly uint[] gets = [.. deviceWide, NET_DVR_GET_PICCFG_V40, NET_DVR_GET_COMPRESSCFG_V30];
    static readonly uint[] sets = [NET_DVR_SET_NETCFG_V30, NET_DVR_SET_PICCFG_V40, NET_DVR_SET_COMPRESSCFG_V30];
    static NET_DVR_LOCAL_GENERAL_CFG localCfg;
    static EXCEPYIONCALLBACK exceptionCallBack;
    static IntPtr exceptionUser;

    static object Lock => SimDevice.Lock;

    static bool Fail(int code)
    {
        lastError = code;
        return false;
    }

    static int FailId(int code) => Fail(code) ? 0 : -1;

    static bool Ready(int login) => !inited ? Fail(NOINIT) : logins.ContainsKey(login) || Fail(USERNOTEXIST);

    static bool ChannelOk(long channel, int count = SimDevice.Channels) => channel is >= 1 && channel <= count || Fail(CHANNEL);

    static Feed Find(int handle, bool live, bool download = false) =>
        feeds.TryGetValue(handle, out var f) && f.Live == live && f.Download == download ? f : null;

    static void Raise(uint type, int login, int handle)
    {
        var cb = exceptionCallBack; var user = exceptionUser;
        if (cb != null) ThreadPool.QueueUserWorkItem(_ => cb(type, login, handle, user));
    }

    static DateTime? ToDateTime(NET_DVR_TIME t)
    {
        try { return new DateTime((int)t.dwYear, (int)t.dwMonth, (int)t.dwDay, (int)t.dwHour, (int)t.dwMinute, (int)t.dwSecond); }
        catch (ArgumentException) { return null; }
    }

    /// <summary>A time range clipped to the recordings, as a new playback or download feed.</summary>
    static Feed Recording(int login, uint channel, NET_DVR_TIME start, NET_DVR_TIME stop, uint streamType)
    {
        if (!Ready(login) || !ChannelOk(channel)) return null;
        if (ToDateTime(start) is not { } b || ToDateTime(stop) is not { } e)
        {
            Fail(PARAMETER);
            return null;
        }
        if (b < SimDevice.RecordStart) b = SimDevice.RecordStart;
        if (e > DateTime.Now) e = DateTime.Now;
        int frames = (int)((e - b).TotalSeconds * SimDevice.Fps);
        if (frames <= 0)
        {
            Fail(NOSPECFILE);
            return null;
        }
        var (w, h) = SimDevice.Size(streamType);
        var f = new Feed { Handle = ++nextId, Login = login, Channel = (int)channel, Begin = b, Frames = frames, Header = SimDevice.Header(w, h, channel != SimDevice.NoSignalChannel) };
        return feeds[f.Handle] = f;
    }

    public static bool NET_DVR_Init()
    {
        lock (Lock) inited = true;
        return true;
    }

    public static bool NET_DVR_Cleanup()
    {
        lock (Lock)
        {
            foreach (var f in feeds.Values) f.Stop();
            feeds.Clear(); voices.Clear(); logins.Clear();
            inited = false;
        }
        return true;
    }

    public static int NET_DVR_GetLastError() => lastError;

    /// <summary>
    /// A fixed number in this stub, unlike the SDK, which reports the build of the loaded library.
    /// </summary>
    public static uint NET_DVR_GetSDKBuildVersion() => 0x01000000;

    public static bool NET_DVR_SetSDKLocalCfg(NET_SDK_LOCAL_CFG_TYPE enumType, ref NET_DVR_LOCAL_GENERAL_CFG lpInBuff)
    {
        lock (Lock) localCfg = lpInBuff;
        return true;
    }

    public static bool NET_DVR_GetSDKLocalCfg(NET_SDK_LOCAL_CFG_TYPE enumType, ref NET_DVR_LOCAL_GENERAL_CFG lpOutBuff)
    {
        lock (Lock) lpOutBuff = localCfg;
        return true;
    }

    public static int NET_DVR_Login_V30(string sDVRIP, int wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO_V30 lpDeviceInfo)
    {
        // lpDeviceInfo is left as passed in this stub, while the SDK fills it with the device's
        // details, such as its serial number and channel count.
        lock (Lock)
        {
            if (!inited) return FailId(NOINIT);
            if (sDVRIP != SimDevice.Address || wDVRPort != SimDevice.Port) return FailId(CONNECT);
            if (sUserName != SimDevice.User || sPassword != SimDevice.Password) return FailId(PASSWORD);
            logins[++nextId] = sUserName;
            return nextId;
        }
    }

    public static bool NET_DVR_Logout(int lUserID)
    {
        lock (Lock)
        {
            if (!Ready(lUserID)) return false;
            foreach (var f in feeds.Values.Where(f => f.Login == lUserID).ToList()) { f.Stop(); feeds.Remove(f.Handle); }
            foreach (var v in voices.Where(v => v.Value.Login == lUserID).ToList()) voices.Remove(v.Key);
            return logins.Remove(lUserID);
        }
    }

    /// <summary>The device restarts: every stream and talk ends with an exception message, logins stay.</summary>
    public static bool NET_DVR_RebootDVR(int lUserID)
    {
        lock (Lock)
        {
            if (!Ready(lUserID)) return false;
            foreach (var f in feeds.Values.ToList())
            {
                f.Stop();
                if (f.Download) { f.Pos = 200; continue; }
                feeds.Remove(f.Handle);
                Raise(f.Live ? EXCEPTION_PREVIEW : EXCEPTION_PLAYBACK, f.Login, f.Handle);
            }
            foreach (var v in voices) Raise(EXCEPTION_AUDIOEXCHANGE, v.Value.Login, v.Key);
            voices.Clear();
            return true;
        }
    }

    public static bool NET_DVR_SetExceptionCallBack_V30(uint nMessage, IntPtr hWnd, EXCEPYIONCALLBACK fExceptionCallBack, IntPtr pUser)
    {
        // nMessage and hWnd are ignored in this stub; the SDK can post exception messages to that
        // window when no callback is given.
        lock (Lock) { exceptionCallBack = fExceptionCallBack; exceptionUser = pUser; }
        return true;
    }

    /// <summary>The stream header goes to the callback as the stream opens, before this returns.</summary>
    public static int NET_DVR_RealPlay_V40(int lUserID, ref NET_DVR_PREVIEWINFO lpPreviewInfo, REALDATACALLBACK fRealDataCallBack_V30, IntPtr pUser)
    {
        Feed f;
        lock (Lock)
        {
            if (!Ready(lUserID) || !ChannelOk(lpPreviewInfo.lChannel)) return -1;
            // hPlayWnd, dwLinkMode and bBlocked are ignored and nothing is drawn, while the SDK
            // renders the picture into hPlayWnd when one is given.
            var (w, h) = SimDevice.Size(lpPreviewInfo.dwStreamType);
            f = new Feed { Handle = ++nextId, Login = lUserID, Channel = lpPreviewInfo.lChannel, Live = true, Data = fRealDataCallBack_V30 == null ? null : fRealDataCallBack_V30.Invoke, User = pUser, Header = SimDevice.Header(w, h, lpPreviewInfo.lChannel != SimDevice.NoSignalChannel) };
            feeds[f.Handle] = f;
        }
        f.Send(1, f.Header);
        f.Start();
        return f.Handle;
    }

    public static bool NET_DVR_StopRealPlay(int lRealHandle) => StopFeed(lRealHandle, true, false);

    static bool StopFeed(int handle, bool live, bool download)
    {
        lock (Lock)
        {
            if (Find(handle, live, download) is not { } f) return Fail(PARAMETER);
            f.Stop();
            return feeds.Remove(handle);
        }
    }

    static bool StartSave(int handle, bool live, string file)
    {
        lock (Lock)
        {
            if (Find(handle, live) is not { } f) return Fail(PARAMETER);
            lock (f)
            {
                if (f.Save != null) return Fail(ORDER);
                try { f.Save = File.Create(file); }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException) { return Fail(CREATEFILE); }
                SimDevice.Write(f.Save, 1, f.Header);
            }
            return true;
        }
    }

    static bool StopSave(int handle, bool live)
    {
        lock (Lock)
        {
            if (Find(handle, live) is not { } f) return Fail(PARAMETER);
            lock (f)
            {
                if (f.Save == null) return Fail(ORDER);
                f.Save.Dispose(); f.Save = null;
            }
            return true;
        }
    }

    public static bool NET_DVR_SaveRealData_V30(int lRealHandle, uint dwTransType, string sFileName) => StartSave(lRealHandle, true, sFileName);

    public static bool NET_DVR_StopSaveRealData(int lRealHandle) => StopSave(lRealHandle, true);

    public static bool NET_DVR_PlayBackSaveData(int lPlayHandle, string sFileName) => StartSave(lPlayHandle, false, sFileName);

    public static bool NET_DVR_StopPlayBackSave(int lPlayHandle) => StopSave(lPlayHandle, false);

    public static bool NET_DVR_GetDVRWorkState_V30(int lUserID, IntPtr lpWorkState)
    {
        lock (Lock)
        {
            if (!Ready(lUserID)) return false;
            var s = new NET_DVR_WORKSTATE_V30 { struChanStatic = new NET_DVR_CHANNELSTATE_V30[64] };
            for (int i = 0; i < s.struChanStatic.Length; i++)
                s.struChanStatic[i] = new() { dwChannelNo = i < SimDevice.Channels ? (uint)i + 1 : uint.MaxValue, bySignalStatic = (byte)(i + 1 == SimDevice.NoSignalChannel ? 1 : 0) };
            Marshal.StructureToPtr(s, lpWorkState, false);
            return true;
        }
    }

    public static int NET_DVR_PlayBackByTime_V40(int lUserID, ref NET_DVR_VOD_PARA pVodPara)
    {
        // hWnd is ignored in this stub; the SDK plays the recording into that window when one is
        // given.
        lock (Lock) return Recording(lUserID, pVodPara.struIDInfo.dwChannel, pVodPara.struBeginTime, pVodPara.struEndTime, pVodPara.byStreamType)?.Handle ?? -1;
    }

    public static bool NET_DVR_SetPlayDataCallBack_V40(int lPlayHandle, PLAYDATACALLBACK fPlayDataCallBack_V40, IntPtr pUser)
    {
        lock (Lock)
        {
            if (Find(lPlayHandle, false) is not { } f) return Fail(PARAMETER);
            f.Data = fPlayDataCallBack_V40 == null ? null : fPlayDataCallBack_V40.Invoke;
            f.User = pUser;
            return true;
        }
    }

    public static bool NET_DVR_PlayBackControl_V40(int lPlayHandle, uint dwControlCode, IntPtr lpInBuffer, uint dwInValueLen, IntPtr lpOutBuffer, ref uint lpOutValueLen)
    {
        lock (Lock)
        {
            // Only NET_DVR_PLAYSTART is accepted here; the SDK also takes control codes such as
            // pause, fast and slow, which fail in this stub with PARAMETER.
            if ((Find(lPlayHandle, false) ?? Find(lPlayHandle, false, true)) is not { } f || dwControlCode != NET_DVR_PLAYSTART) return Fail(PARAMETER);
            if (!f.Started) f.Start();
            return true;
        }
    }

    public static bool NET_DVR_StopPlayBack(int lPlayHandle) => StopFeed(lPlayHandle, false, false);

    public static int NET_DVR_GetFileByTime_V40(int lUserID, string sSavedFileName, ref NET_DVR_PLAYCOND pDownloadCond)
    {
        lock (Lock)
        {
            if (Recording(lUserID, pDownloadCond.dwChannel, pDownloadCond.struStartTime, pDownloadCond.struStopTime, 0) is not { } f) return -1;
            f.Download = true;
            try { f.Target = File.Create(sSavedFileName); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
            {
                feeds.Remove(f.Handle);
                return FailId(CREATEFILE);
            }
            return f.Handle;
        }
    }

    public static int NET_DVR_GetDownloadPos(int lFileHandle)
    {
        lock (Lock) return Find(lFileHandle, false, true)?.Pos ?? FailId(PARAMETER);
    }

    public static bool NET_DVR_StopGetFile(int lFileHandle) => StopFeed(lFileHandle, false, true);

    public static bool NET_DVR_PTZControlWithSpeed(int lRealHandle, uint dwPTZCommand, uint dwStop, uint dwSpeed)
    {
        lock (Lock)
        {
            if (Find(lRealHandle, true) is not { } f) return Fail(ORDER);
            if (!ptzCommands.Contains(dwPTZCommand) || dwStop > 1 || dwSpeed is < 1 or > 7) return Fail(PARAMETER);
            ptz[f.Channel] = dwStop == 0 ? (dwPTZCommand, dwSpeed) : (0, 0);
            return true;
        }
    }

    /// <summary>Command 39 turns the camera to the preset given.</summary>
    public static bool NET_DVR_PTZPreset(int lRealHandle, uint dwPTZPresetCmd, uint dwPresetIndex)
    {
        lock (Lock)
        {
            if (Find(lRealHandle, true) is not { } f) return Fail(ORDER);
            if (dwPTZPresetCmd != 39 || dwPresetIndex is < 1 or > 255) return Fail(PARAMETER);
            ptz[f.Channel] = (dwPTZPresetCmd, dwPresetIndex);
            return true;
        }
    }

    /// <summary>JPEG of the channel's current main-stream picture; quality 0, 1, 2 is high, middle, low.</summary>
    public static bool NET_DVR_CapturePicture_V50(int lUserID, int lChannel, NET_DVR_PICPARAM_V50 lpPicParam, byte[] sPicBuffer, int dwPicSize, ref uint lpSizeReturned)
    {
        lock (Lock)
        {
            if (!Ready(lUserID) || !ChannelOk(lChannel)) return false;
            if (lpPicParam.byPicFormat != 0 || lpPicParam.struJpegPara.wPicQuality > 2) return Fail(PARAMETER);
        }
        var (w, h) = SimDevice.Size(0);
        var jpeg = SimDevice.Encode(SimDevice.Render(w, h, (int)(DateTime.Now.TimeOfDay.TotalSeconds * SimDevice.Fps), lChannel != SimDevice.NoSignalChannel),
            w, h, true, 90 - 20 * lpPicParam.struJpegPara.wPicQuality);
        if (jpeg.Length > dwPicSize || jpeg.Length > sPicBuffer.Length) return Fail(NOENOUGHBUF);
        jpeg.CopyTo(sPicBuffer, 0);
        lpSizeReturned = (uint)jpeg.Length;
        return true;
    }

    public static int NET_DVR_StartVoiceCom_MR_V30(int lUserID, uint dwVoiceChan, VOICEDATACALLBACKV30 fVoiceDataCallBack, IntPtr pUser) =>
        StartVoice(lUserID, dwVoiceChan, fVoiceDataCallBack, pUser);

    public static int NET_DVR_StartVoiceCom_V30(int lUserID, uint dwVoiceChan, bool bNeedCBNoEncData, VOICEDATACALLBACKV30 fVoiceDataCallBack, IntPtr pUser) =>
        StartVoice(lUserID, dwVoiceChan, fVoiceDataCallBack, pUser);

    static int StartVoice(int login, uint channel, VOICEDATACALLBACKV30 cb, IntPtr user)
    {
        lock (Lock)
        {
            if (!Ready(login) || !ChannelOk(channel, SimDevice.AudioChannels)) return -1;
            if (voices.Values.Any(v => v.Channel == channel)) return FailId(VOICEOPENED);
            voices[++nextId] = new Voice(login, channel, cb, user);
            return nextId;
        }
    }

    public static bool NET_DVR_StopVoiceCom(int lVoiceComHandle)
    {
        lock (Lock) return voices.Remove(lVoiceComHandle) || Fail(PARAMETER);
    }

    /// <summary>The device's microphone hears its speaker: each frame sent comes back as device audio (flag 1).</summary>
    public static bool NET_DVR_VoiceComSendData(int lVoiceComHandle, byte* pSendBuf, uint dwBufSize)
    {
        Voice v;
        lock (Lock) if (!voices.TryGetValue(lVoiceComHandle, out v)) return Fail(PARAMETER);
        var data = new ReadOnlySpan<byte>(pSendBuf, (int)dwBufSize).ToArray();
        if (v.Callback != null)
            ThreadPool.QueueUserWorkItem(_ =>
            {
                fixed (byte* p = data) v.Callback(lVoiceComHandle, (IntPtr)p, (uint)data.Length, 1, v.User);
            });
        return true;
    }

    /// <summary>G.711 frame: 160 samples of 16-bit PCM to 160 bytes; type 0 is mu-law, 1 is A-law.</summary>
    public static bool NET_DVR_EncodeG711Frame(uint iType, IntPtr pInBuffer, byte* pOutBuffer)
    {
        var pcm = (short*)pInBuffer;
        for (int i = 0; i < 160; i++) pOutBuffer[i] = iType == 0 ? MuLawEncoder.LinearToMuLawSample(pcm[i]) : ALawEncoder.LinearToALawSample(pcm[i]);
        return true;
    }

    public static bool NET_DVR_DecodeG711Frame(uint iType, IntPtr pInBuffer, byte* pOutBuffer)
    {
        var code = (byte*)pInBuffer; var pcm = (short*)pOutBuffer;
        for (int i = 0; i < 160; i++) pcm[i] = iType == 0 ? MuLawDecoder.MuLawToLinearSample(code[i]) : ALawDecoder.ALawToLinearSample(code[i]);
        return true;
    }

    public static IntPtr NET_DVR_InitG722Encoder() => GCHandle.ToIntPtr(GCHandle.Alloc(new G722CodecState(64000, G722Flags.None)));

    public static IntPtr NET_DVR_InitG722Decoder(int nBitrate) => GCHandle.ToIntPtr(GCHandle.Alloc(new G722CodecState(64000, G722Flags.None)));

    public static void NET_DVR_ReleaseG722Encoder(IntPtr pEncodeHandle) => GCHandle.FromIntPtr(pEncodeHandle).Free();

    public static void NET_DVR_ReleaseG722Decoder(IntPtr pDecHandle) => GCHandle.FromIntPtr(pDecHandle).Free();

    /// <summary>G.722 frame: 640 samples of 16-bit PCM to 80 bytes, coding every fourth sample at 64 kbit/s.</summary>
    public static bool NET_DVR_EncodeG722Frame(IntPtr pEncodeHandle, IntPtr pInBuffer, byte* pOutBuffer)
    {
        var pcm = new short[160];
        for (int i = 0; i < pcm.Length; i++) pcm[i] = ((short*)pInBuffer)[i * 4];
        var code = new byte[80];
        new G722Codec().Encode((G722CodecState)GCHandle.FromIntPtr(pEncodeHandle).Target, code, pcm, pcm.Length);
        code.CopyTo(new Span<byte>(pOutBuffer, code.Length));
        return true;
    }

    public static bool NET_DVR_DecodeG722Frame(IntPtr pDecHandle, IntPtr pInBuffer, byte* pOutBuffer)
    {
        var pcm = new short[160];
        new G722Codec().Decode((G722CodecState)GCHandle.FromIntPtr(pDecHandle).Target, pcm, new ReadOnlySpan<byte>((byte*)pInBuffer, 80).ToArray(), 80);
        for (int i = 0; i < 640; i++) ((short*)pOutBuffer)[i] = pcm[i / 4];
        return true;
    }

    /// <summary>Device-wide settings ignore the channel; the others are kept per channel.</summary>
    static bool ConfigKey(int login, uint get, int channel, out (uint, int) key)
    {
        key = (get, deviceWide.Contains(get) ? 0 : channel);
        if (!Ready(login)) return false;
        if (!gets.Contains(get)) return Fail(NOSUPPORT);
        return key.Item2 == 0 || ChannelOk(channel);
    }

    public static bool NET_DVR_GetDVRConfig(int lUserID, uint dwCommand, int lChannel, IntPtr lpOutBuffer, uint dwOutBufferSize, ref uint lpBytesReturned)
    {
        lock (Lock)
        {
            if (!ConfigKey(lUserID, dwCommand, lChannel, out var key)) return false;
            // A setting never set reads back as zeros, and the whole buffer counts as returned
            // whatever its size, while the device returns its actual configuration.
            var bytes = new byte[dwOutBufferSize];
            if (config.TryGetValue(key, out var stored)) stored.AsSpan(0, Math.Min(stored.Length, bytes.Length)).CopyTo(bytes);
            Marshal.Copy(bytes, 0, lpOutBuffer, bytes.Length);
            lpBytesReturned = dwOutBufferSize;
            return true;
        }
    }

    public static bool NET_DVR_SetDVRConfig(int lUserID, uint dwCommand, int lChannel, IntPtr lpInBuffer, uint dwInBufferSize)
    {
        lock (Lock)
        {
            if (!sets.Contains(dwCommand)) return Fail(NOSUPPORT);
            if (!ConfigKey(lUserID, dwCommand - 1, lChannel, out var key)) return false;
            var bytes = new byte[dwInBufferSize];
            Marshal.Copy(lpInBuffer, bytes, 0, bytes.Length);
            config[key] = bytes;
            return true;
        }
    }

    /// <summary>Work state V40: which audio channels are in a talk.</summary>
    public static bool NET_DVR_GetDeviceConfig(int lUserID, uint dwCommand, uint dwCount, IntPtr lpInBuffer, uint dwInBufferSize, IntPtr lpStatusList, IntPtr lpOutBuffer, uint dwOutBufferSize)
    {
        lock (Lock)
        {
            if (!Ready(lUserID)) return false;
            if (dwCommand != NET_DVR_GET_WORKSTATE_V40) return Fail(NOSUPPORT);
            var s = new NET_DVR_WORKSTATE_V40 { byAudioInChanStatus = new byte[16] };
            foreach (var v in voices.Values) s.byAudioInChanStatus[v.Channel - 1] = 1;
            if (dwOutBufferSize < Marshal.SizeOf(s)) return Fail(NOENOUGHBUF);
            Marshal.StructureToPtr(s, lpOutBuffer, false);
            return true;
        }
    }

    static bool GetEffect((bool, int) key, ref uint bright, ref uint contrast, ref uint saturation, ref uint hue)
    {
        var e = effects.GetValueOrDefault(key, [128, 128, 128, 128]);
        (bright, contrast, saturation, hue) = (e[0], e[1], e[2], e[3]);
        return true;
    }

    static bool SetEffect((bool, int) key, params uint[] values)
    {
        if (values.Any(v => v > 255)) return Fail(PARAMETER);
        effects[key] = values;
        return true;
    }

    public static bool NET_DVR_ClientGetVideoEffect(int lRealHandle, ref uint pBrightValue, ref uint pContrastValue, ref uint pSaturationValue, ref uint pHueValue)
    {
        lock (Lock) return (Find(lRealHandle, true) != null || Fail(ORDER)) && GetEffect((true, lRealHandle), ref pBrightValue, ref pContrastValue, ref pSaturationValue, ref pHueValue);
    }

    public static bool NET_DVR_ClientSetVideoEffect(int lRealHandle, uint dwBrightValue, uint dwContrastValue, uint dwSaturationValue, uint dwHueValue)
    {
        lock (Lock) return (Find(lRealHandle, true) != null || Fail(ORDER)) && SetEffect((true, lRealHandle), dwBrightValue, dwContrastValue, dwSaturationValue, dwHueValue);
    }

    public static bool NET_DVR_GetVideoEffect(int lUserID, int lChannel, ref uint pBrightValue, ref uint pContrastValue, ref uint pSaturationValue, ref uint pHueValue)
    {
        lock (Lock) return Ready(lUserID) && ChannelOk(lChannel) && GetEffect((false, lChannel), ref pBrightValue, ref pContrastValue, ref pSaturationValue, ref pHueValue);
    }

    public static bool NET_DVR_SetVideoEffect(int lUserID, int lChannel, uint dwBrightValue, uint dwContrastValue, uint dwSaturationValue, uint dwHueValue)
    {
        lock (Lock) return Ready(lUserID) && ChannelOk(lChannel) && SetEffect((false, lChannel), dwBrightValue, dwContrastValue, dwSaturationValue, dwHueValue);
    }
}

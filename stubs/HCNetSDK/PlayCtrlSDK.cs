// Stands in for the Hikvision player library class PlayCtrlSDK (PlayCtrl.dll, not available here): ports that take
// the simulated device's stream or a file recorded from it, decode it to YV12 frames for the decode callback,
// and play at a speed, paused or frame by frame, with BMP/JPEG snapshots of the last picture.
namespace Albevan.HCNetSDK;

public static unsafe class PlayCtrlSDK
{
    public delegate void DECCBFUN(int nPort, IntPtr pBuf, int nSize, ref FRAME_INFO pFrameInfo, int nReserved1, int nReserved2);
    public delegate void FILEENDCALLBACK(int nPort, IntPtr pUser);

    public struct FRAME_INFO { public int nWidth, nHeight, nStamp; }

    sealed class Player
    {
        /// <summary>0 plays a real-time stream as it comes; 1 (stream of a recording, or a file) at the frame rate.</summary>
        public uint Mode;
        public int W, H, Fps;
        public bool Signal, Opened;
        public readonly Queue<byte[]> Input = new();
        public List<byte[]> File;
        public volatile int Index;
        public DECCBFUN Dec;
        public FILEENDCALLBACK End;
        public IntPtr EndUser;
        public Thread Thread;
        public volatile bool Running, Paused, Stepping;
        public volatile int Speed, Steps;
        public byte[] Frame;
        public int Time;
    }

    const int MaxPorts = 500, InputPackets = 50;
    static readonly Dictionary<int, Player> ports = new();

    static Player P(int port)
    {
        lock (ports) return ports.GetValueOrDefault(port);
    }

    public static uint PlayM4_GetSdkVersion() => 0x01000000;

    public static bool PlayM4_GetPort(ref int nPort)
    {
        lock (ports)
        {
            for (int i = 0; i < MaxPorts; i++)
                if (!ports.ContainsKey(i))
                {
                    ports[i] = new Player();
                    nPort = i;
                    return true;
                }
            return false;
        }
    }

    public static bool PlayM4_FreePort(int nPort)
    {
        if (P(nPort) is not { } p) return false;
        Halt(p);
        lock (ports) return ports.Remove(nPort);
    }

    public static bool PlayM4_SetStreamOpenMode(int nPort, uint nMode)
    {
        if (P(nPort) is not { Opened: false } p) return false;
        p.Mode = nMode;
        return true;
    }

    public static bool PlayM4_OpenStream(int nPort, IntPtr pFileHeadBuf, uint nSize, uint nBufPoolSize)
    {
        // nBufPoolSize is ignored; instead, PlayM4_InputData refuses input once InputPackets
        // packets are queued.
        if (P(nPort) is not { Opened: false } p || !SimDevice.ReadHeader(new ReadOnlySpan<byte>((byte*)pFileHeadBuf, (int)nSize).ToArray(), out p.W, out p.H, out p.Fps, out p.Signal)) return false;
        return p.Opened = true;
    }

    public static bool PlayM4_CloseStream(int nPort) => Close(nPort, false);

    public static bool PlayM4_OpenFile(int nPort, string sFileName)
    {
        if (P(nPort) is not { Opened: false } p || SimDevice.Read(sFileName) is not { Count: > 0 } packets || packets[0].type != 1
            || !SimDevice.ReadHeader(packets[0].data, out p.W, out p.H, out p.Fps, out p.Signal)) return false;
        p.File = packets.Where(x => x.type == 2).Select(x => x.data).ToList();
        p.Index = 0;
        p.Mode = 1;
        return p.Opened = true;
    }

    public static bool PlayM4_CloseFile(int nPort) => Close(nPort, true);

    static bool Close(int port, bool file)
    {
        if (P(port) is not { Opened: true } p || (p.File != null) != file) return false;
        Halt(p);
        p.File = null;
        p.Opened = false;
        return true;
    }

    public static bool PlayM4_InputData(int nPort, IntPtr pBuf, uint nSize)
    {
        if (P(nPort) is not { Opened: true, File: null } p) return false;
        lock (p.Input)
        {
            if (p.Input.Count >= InputPackets) return false;
            p.Input.Enqueue(new ReadOnlySpan<byte>((byte*)pBuf, (int)nSize).ToArray());
        }
        return true;
    }

    public static bool PlayM4_ResetBuffer(int nPort, uint nBufType)
    {
        if (P(nPort) is not { } p) return false;
        // nBufType is ignored and the input queue is always emptied, while the library clears only
        // the buffer type named.
        lock (p.Input) p.Input.Clear();
        return true;
    }

    public static bool PlayM4_SetDisplayBuf(int nPort, uint nNum) => P(nPort) != null;

    /// <summary>Each port keeps its own clock here, so a sync group is only accepted.</summary>
    public static bool PlayM4_SetSycGroup(int nPort, int nGroupIndex) => P(nPort) != null;

    public static bool PlayM4_SetDecCallBack(int nPort, DECCBFUN DecCBFun)
    {
        if (P(nPort) is not { } p) return false;
        p.Dec = DecCBFun;
        return true;
    }

    public static bool PlayM4_SetFileEndCallback(int nPort, FILEENDCALLBACK FileEndCallback, IntPtr pUser)
    {
        if (P(nPort) is not { } p) return false;
        (p.End, p.EndUser) = (FileEndCallback, pUser);
        return true;
    }

    /// <summary>Starts decoding, or returns a playing port to normal speed.</summary>
    public static bool PlayM4_Play(int nPort, IntPtr hWnd)
    {
        // hWnd is ignored in this stub; the library draws the decoded picture into that window
        // when one is given.
        if (P(nPort) is not { Opened: true } p) return false;
        (p.Speed, p.Paused, p.Stepping) = (0, false, false);
        if (p.Running) return true;
        p.Running = true;
        p.Thread = new Thread(() => Run(nPort, p)) { IsBackground = true };
        p.Thread.Start();
        return true;
    }

    public static bool PlayM4_Stop(int nPort)
    {
        if (P(nPort) is not { } p) return false;
        Halt(p);
        return true;
    }

    static void Halt(Player p)
    {
        p.Running = false;
        if (p.Thread is { } t && t != Thread.CurrentThread) t.Join(1000);
        p.Thread = null;
        lock (p.Input) p.Input.Clear();
    }

    public static bool PlayM4_Pause(int nPort, uint nPause)
    {
        if (P(nPort) is not { Running: true } p) return false;
        p.Paused = nPause != 0;
        return true;
    }

    /// <summary>Each call doubles the speed, up to 16 times.</summary>
    public static bool PlayM4_Fast(int nPort)
    {
        if (P(nPort) is not { Running: true, Mode: 1, Speed: < 4 } p) return false;
        p.Speed++;
        return true;
    }

    /// <summary>Each call halves the speed, down to a sixteenth.</summary>
    public static bool PlayM4_Slow(int nPort)
    {
        if (P(nPort) is not { Running: true, Mode: 1, Speed: > -4 } p) return false;
        p.Speed--;
        return true;
    }

    public static bool PlayM4_OneByOne(int nPort)
    {
        if (P(nPort) is not { Running: true } p) return false;
        p.Stepping = true;
        p.Steps++;
        return true;
    }

    /// <summary>Only in frame-by-frame play of a file.</summary>
    public static bool PlayM4_OneByOneBack(int nPort)
    {
        if (P(nPort) is not { Stepping: true, File: not null, Index: >= 2 } p) return false;
        p.Index -= 2;
        p.Steps++;
        return true;
    }

    /// <summary>Decodes on its own thread; recordings keep to the frame rate times the speed, catching up short delays.</summary>
    static void Run(int port, Player p)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double due = 0;
        while (p.Running)
        {
            byte[] packet = null;
            if (!p.Paused && (!p.Stepping || p.Steps > 0))
            {
                if (p.File is { } file)
                {
                    if (p.Index >= file.Count)
                    {
                        p.Running = false;
                        p.End?.Invoke(port, p.EndUser);
                        break;
                    }
                    packet = file[p.Index++];
                }
                else lock (p.Input) p.Input.TryDequeue(out packet);
            }
            if (packet is not { Length: 8 })
            {
                Thread.Sleep(2);
                continue;
            }
            if (p.Stepping) p.Steps--;
            int no = BitConverter.ToInt32(packet, 0);
            var frame = SimDevice.Render(p.W, p.H, no, p.Signal);
            lock (p) (p.Frame, p.Time) = (frame, BitConverter.ToInt32(packet, 4));
            var info = new FRAME_INFO { nWidth = p.W, nHeight = p.H, nStamp = no * 1000 / p.Fps };
            fixed (byte* b = frame) p.Dec?.Invoke(port, (IntPtr)b, frame.Length, ref info, 0, 0);
            if (p.Mode != 1) continue;
            double now = clock.Elapsed.TotalMilliseconds;
            due = Math.Max(due, now - 100) + 1000.0 / p.Fps / Math.Pow(2, p.Speed);
            if (due > now) Thread.Sleep((int)(due - now));
        }
    }

    public static bool PlayM4_GetPictureSize(int nPort, ref int pWidth, ref int pHeight)
    {
        if (P(nPort) is not { Frame: not null } p) return false;
        (pWidth, pHeight) = (p.W, p.H);
        return true;
    }

    public static bool PlayM4_GetBMP(int nPort, byte[] pBitmap, uint nBufSize, ref uint pBmpSize) => Snapshot(nPort, false, pBitmap, nBufSize, ref pBmpSize);

    public static bool PlayM4_GetJPEG(int nPort, byte[] pJpeg, uint nBufSize, ref uint pJpegSize) => Snapshot(nPort, true, pJpeg, nBufSize, ref pJpegSize);

    static bool Snapshot(int port, bool jpeg, byte[] buffer, uint size, ref uint written)
    {
        if (P(port) is not { Frame: not null } p) return false;
        byte[] frame;
        lock (p) frame = p.Frame;
        var image = SimDevice.Encode(frame, p.W, p.H, jpeg, 85);
        if (image.Length > size || image.Length > buffer.Length) return false;
        image.CopyTo(buffer, 0);
        written = (uint)image.Length;
        return true;
    }

    /// <summary>Device time of the picture shown, in seconds since 2000; 0 before the first picture.</summary>
    public static int PlayM4_GetSpecialData(int nPort) => P(nPort)?.Time ?? 0;

    public static DateTime ConverUiTimeToDateTime(int time) => SimDevice.Epoch.AddSeconds(time);

    /// <summary>Length of the open file in seconds.</summary>
    public static uint PlayM4_GetFileTime(int nPort) => P(nPort) is { File: { } f } p ? (uint)(f.Count / p.Fps) : 0;

    /// <summary>Seconds played of the open file.</summary>
    public static uint PlayM4_GetPlayedTime(int nPort) => P(nPort) is { File: not null } p ? (uint)(p.Index / p.Fps) : 0;

    /// <summary>Moves to the given millisecond of the open file; past its end fails.</summary>
    public static bool PlayM4_SetPlayedTimeEx(int nPort, uint nTime)
    {
        if (P(nPort) is not { File: { } f } p || nTime > (long)f.Count * 1000 / p.Fps) return false;
        p.Index = (int)(nTime * (long)p.Fps / 1000);
        return true;
    }
}

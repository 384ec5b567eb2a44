// Stands in for the hardware behind the Hikvision SDK classes: one simulated recorder with an admin account,
// four channels (channel 4 has no camera), recordings from yesterday 00:00 until now, two audio channels, and
// the stream and file format that CHCNetSDK sends and PlayCtrlSDK plays.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace Albevan.HCNetSDK;

internal static class SimDevice
{
    public static readonly object Lock = new();
    /// <summary>Where the device answers; HIK_SIM_ADDRESS sets it, SADP may change it and the port.</summary>
    public static string Address = Environment.GetEnvironmentVariable("HIK_SIM_ADDRESS") ?? "127.0.0.1";
    public static int Port = 8000;
    public const string Mac = "02-00-00-00-00-01", User = "admin";
    public const string Password = "hik12345";
    public const int Channels = 4, NoSignalChannel = 4, AudioChannels = 2, Fps = 25;
    public static DateTime RecordStart => DateTime.Today.AddDays(-1);
    public static readonly DateTime Epoch = new(2000, 1, 1);

    public static (int w, int h) Size(uint streamType) => streamType == 0 ? (640, 360) : (320, 180);

    public static int ToTime(DateTime t) => (int)(t - Epoch).TotalSeconds;

    /// <summary>Header packet: "SIMV", width, height, frame rate, signal.</summary>
    public static byte[] Header(int w, int h, bool signal) =>
        [.. "SIMV"u8, .. BitConverter.GetBytes(w), .. BitConverter.GetBytes(h), .. BitConverter.GetBytes(Fps), .. BitConverter.GetBytes(signal ? 1 : 0)];

    public static bool ReadHeader(byte[] b, out int w, out int h, out int fps, out bool signal)
    {
        bool ok = b.Length == 20 && b.AsSpan(0, 4).SequenceEqual("SIMV"u8);
        w = ok ? BitConverter.ToInt32(b, 4) : 0; h = ok ? BitConverter.ToInt32(b, 8) : 0;
        fps = ok ? BitConverter.ToInt32(b, 12) : 0; signal = ok && BitConverter.ToInt32(b, 16) == 1;
        return ok;
    }

    /// <summary>Frame packet: frame number and device time (seconds since 2000).</summary>
    public static byte[] Frame(int no, DateTime time) => [.. BitConverter.GetBytes(no), .. BitConverter.GetBytes(ToTime(time))];

    /// <summary>Recorded files are the packets in sequence, each as type, length and bytes.</summary>
    public static void Write(Stream s, uint type, byte[] data)
    {
        s.Write(BitConverter.GetBytes(type)); s.Write(BitConverter.GetBytes(data.Length)); s.Write(data); s.Flush();
    }

    public static List<(uint type, byte[] data)> Read(string path)
    {
        try
        {
            using var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var r = new BinaryReader(s);
            var list = new List<(uint, byte[])>();
            while (s.Position < s.Length)
            {
                uint type = r.ReadUInt32(); int len = r.ReadInt32();
                if (len < 0 || len > s.Length - s.Position) return null;
                list.Add((type, r.ReadBytes(len)));
            }
            return list;
        }
        catch (IOException) { return null; }
    }

    /// <summary>YV12 picture of frame no: a moving diagonal ramp, or plain blue without signal.</summary>
    public static byte[] Render(int w, int h, int no, bool signal)
    {
        var f = new byte[w * h * 3 / 2];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) f[y * w + x] = signal ? (byte)((x + y + no * 4) & 0xFF) : (byte)41;
        f.AsSpan(w * h, w * h / 4).Fill(signal ? (byte)128 : (byte)110);
        f.AsSpan(w * h * 5 / 4).Fill(signal ? (byte)128 : (byte)240);
        return f;
    }

    public static byte[] Encode(byte[] f, int w, int h, bool jpeg, int quality)
    {
        var rgb = new byte[w * h * 3];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int c = f[y * w + x] - 16, i = y / 2 * (w / 2) + x / 2, e = f[w * h + i] - 128, d = f[w * h * 5 / 4 + i] - 128, o = (y * w + x) * 3;
                rgb[o] = Clip((298 * c + 409 * e + 128) >> 8);
                rgb[o + 1] = Clip((298 * c - 100 * d - 208 * e + 128) >> 8);
                rgb[o + 2] = Clip((298 * c + 516 * d + 128) >> 8);
            }
        using var img = Image.LoadPixelData<Rgb24>(rgb, w, h);
        using var ms = new MemoryStream();
        if (jpeg) img.SaveAsJpeg(ms, new JpegEncoder { Quality = quality });
        else img.SaveAsBmp(ms, new BmpEncoder { BitsPerPixel = BmpBitsPerPixel.Pixel24 });
        return ms.ToArray();
    }

    static byte Clip(int v) => (byte)Math.Clamp(v, 0, 255);
}

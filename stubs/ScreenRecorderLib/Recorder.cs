// Stand-in for ScreenRecorderLib's audio device listing (Recorder.GetSystemAudioDevices): the system's active audio
// endpoints, through Windows Core Audio (NAudio) on Windows and ALSA's /proc/asound/pcm elsewhere.
using System.Runtime.InteropServices;
using NAudio.CoreAudioApi;

namespace ScreenRecorderLib
{
    public enum AudioDeviceSource
    {
        InputDevices,
        OutputDevices
    }

    /// <summary>
    /// One audio endpoint: DeviceName identifies it, FriendlyName is for display.
    /// </summary>
    public class AudioDevice
    {
        public AudioDevice(string deviceName, string friendlyName)
        {
            DeviceName = deviceName;
            FriendlyName = friendlyName;
        }

        public string DeviceName { get; }
        public string FriendlyName { get; }
    }

    public static class Recorder
    {
        public static List<AudioDevice> GetSystemAudioDevices(AudioDeviceSource source)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                using var enumerator = new MMDeviceEnumerator();
                var flow = source == AudioDeviceSource.InputDevices ? DataFlow.Capture : DataFlow.Render;
                return enumerator.EnumerateAudioEndPoints(flow, DeviceState.Active)
                    .Select(d => new AudioDevice(d.ID, d.FriendlyName)).ToList();
            }
            // ALSA: "01-00: ALC892 Analog : ALC892 Analog : playback 1 : capture 1"
            const string pcm = "/proc/asound/pcm";
            if (!File.Exists(pcm)) return new List<AudioDevice>();
            var kind = source == AudioDeviceSource.InputDevices ? "capture" : "playback";
            return File.ReadAllLines(pcm)
                .Select(l => l.Split(':').Select(p => p.Trim()).ToArray())
                .Where(p => p.Length >= 3 && p.Skip(3).Any(x => x.StartsWith(kind)))
                .Select(p => new AudioDevice("hw:" + string.Join(",", p[0].Split('-').Select(int.Parse)), p[1]))
                .ToList();
        }
    }
}

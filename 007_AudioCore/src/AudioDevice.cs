/*
 * Reads and sets the master volume of Windows audio endpoints through NAudio's Core Audio wrapper,
 * for both output (render) and microphone (capture) devices. Each method creates its own
 * MMDeviceEnumerator and queries the devices again, so calls share no state and a device change is
 * seen on the next call. Devices are listed and chosen by FriendlyName. Volumes go in and out as
 * integer percentages and are mapped to and from the endpoint's 0 to 1 scalar.
 */
using System;
using System.Linq;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NLog;

namespace AudioCore
{
    /// <summary>
    /// 音频设备管理
    /// </summary>
    public class AudioDevice
    {
        /// <summary>
        /// Gets trace messages from the microphone and by-name volume methods when a device is
        /// missing or not matched.
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 获取所有的扬声器设备
        /// </summary>
        /// <returns></returns>
        public string[] GetSpeakerDevices()
        {
            MMDeviceEnumerator MM = new MMDeviceEnumerator();
            // Only Active endpoints are listed, so disabled or unplugged devices are left out and
            // their names can't be used by SetSpeakerDeviceVolume.
            MMDeviceCollection render = MM.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
            if (render == null)
                return null;

            // Names come back in enumeration order. If two devices share a FriendlyName, both
            // appear, but only the first of them can be reached by name.
            return render.Select(t => t.FriendlyName).ToArray();
        }

        /// <summary>
        /// 获取当前的扬声器音量
        /// 注意这里获取扬声器音量和这个扬声器人无关
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSpeakerVolume()
        {
            
            var volume = 0;
            MMDeviceEnumerator MM = new MMDeviceEnumerator();
            // Works on the default output for the Multimedia role, not on a device chosen by name,
            // so the result follows whatever the system default is at call time.
            MMDevice info = MM.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            if (info != null)
            {
                // The 0 to 1 scalar is scaled to a percentage, and Convert rounds to the nearest
                // value instead of truncating: 0.426 gives 42.6, which becomes 43.
                volume = Convert.ToInt16(info.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }
            return volume;
        }

        /// <summary>
        /// 设置当前扬声器的音量
        /// 注意这里获取扬声器音量和这个扬声器人无关
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool SetCurrentSpeakerVolume(int? volume)
        {
            MMDeviceEnumerator MM = new MMDeviceEnumerator();
            MMDevice info = MM.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            if (info != null)
            {
                // A percentage maps linearly to the scalar, so 75 becomes 0.75. The caller's value
                // is passed on without clamping.
                info.AudioEndpointVolume.MasterVolumeLevelScalar = volume.Value / 100f;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置扬声器设备的音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool SetSpeakerDeviceVolume(string speakerDeviceName, int volume)
        {
            // The name list is taken first only to check that some active output exists; the
            // endpoints are then enumerated again to get the device objects themselves.
            if (GetSpeakerDevices().Count() > 0)
            {
                var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).ToArray();

                if (devices.Count() > 0)
                {
                    // The match is exact and case-sensitive on FriendlyName. With duplicate names,
                    // the first device in enumeration order is the one changed.
                    var device = devices?.FirstOrDefault(t => t.FriendlyName == speakerDeviceName);

                    if (device != null)
                    {
                        device.AudioEndpointVolume.MasterVolumeLevelScalar = volume / 100f;
                        return true;
                    }

                    // Reached when output devices exist but none has the requested name, which is
                    // logged apart from the no-device case below.
                    logger.Trace("SetSpeakerDeviceVolume:设置失败");

                    return false;
                }
            }

            logger.Trace("SetSpeakerDeviceVolume:设备不存在");

            return false;
        }

        /// <summary>
        /// 获取所有麦克风设备
        /// </summary>
        /// <returns></returns>
        public string[] GetMicDevices()
        {
            MMDeviceEnumerator MM = new MMDeviceEnumerator();
            MMDeviceCollection capture = MM.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
            if (capture == null) return null;
            return capture.Select(t => t.FriendlyName).ToArray();
        }

        /// <summary>
        /// 获取当前的麦克风音量
        /// </summary>
        /// <returns></returns>
        public int GetCurrentMicVolume()
        {
            var volume = 0;
            MMDeviceEnumerator MM = new MMDeviceEnumerator();
            // Uses the default capture endpoint for the Multimedia role, whatever names
            // GetMicDevices reports.
            MMDevice info = MM.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
            if (info != null)
            {
                volume = Convert.ToInt16(info.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
            }

            logger.Trace("GetCurrentMicVolume:麦克风不存在");

            return volume;
        }

        /// <summary>
        /// 设置当前麦克风的音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool SetCurrentMicVolume(int? volume)
        {
            // Checks that at least one active microphone exists before touching the default
            // endpoint; otherwise it logs and returns false.
            if (GetMicDevices().Count() > 0)
            {
                MMDeviceEnumerator MM = new MMDeviceEnumerator();
                MMDevice info = MM.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                if (info != null)
                {
                    // Uses the same percentage mapping as the speaker setter, so 30 becomes 0.3.
                    info.AudioEndpointVolume.MasterVolumeLevelScalar = volume.Value / 100f;

                    return true;
                }
            }

            logger.Trace("SetCurrentMicVolume:设备不存在");
            return false;
        }

        /// <summary>
        /// 设定麦克风设备的音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public bool SetMicDeviceVolume(string micDeviceName, int volume)
        {
            // Unlike SetSpeakerDeviceVolume, there is no separate name-list check here: one
            // enumeration both tests for devices and supplies the match.
            var devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();

            if (devices.Count() > 0)
            {
                var device = devices?.FirstOrDefault(t => t.FriendlyName == micDeviceName);

                if (device != null)
                {
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = volume / 100f;

                    return true;
                }

                logger.Trace("SetMicDeviceVolume:设置失败");
                return false;
            }

            logger.Trace("SetMicDeviceVolume:设备不存在");

            return false;
        }
    }
}

/*
 * Device data exchanged as JSON. It covers devices with an address, credentials and channel,
 * nested voice and TRTC channels, a logo mark, hidden time periods and an optional backup device.
 * Devices are grouped per catheter room, and the file also defines a device record without JSON
 * mapping and a remote-control device with broker connection settings. VoiceChannel defines value
 * equality over its five connection fields, so instances taken from separate responses compare
 * equal when every field matches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Holds logo mark settings. The time window, position and size are nullable and stay null when
    /// their keys are absent, while Visible defaults to false.
    /// </summary>
    public class DeviceMarkModel
    {
        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("position")]
        public int? Position { get; set; }

        [JsonProperty("size")]
        public int? Size { get; set; }

        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }
    }

    /// <summary>
    /// Groups a room's devices with its consultation state. The room id and consultation time are
    /// strings here, whereas DeviceModel and CatheterBindedConsulator hold the room id as a number
    /// and the time as a DateTime.
    /// </summary>
    public class DeviceV2Model
    {
        [JsonProperty("catheterRoomId")]
        public string CatheterRoomId { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }

        [JsonProperty("devices")]
        public List<DeviceModel> Devices { get; set; }

        [JsonProperty("inConsultation")]
        public bool InConsultation { get; set; }

        [JsonProperty("consultationTime")]
        public string ConsultationTime { get; set; }
    }

    public class DeviceModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate field, so binary
        /// serialization skips any subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty("deviceType")]
        public DeviceType DeviceType { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }

        [JsonProperty("catheterRoomId")]
        public int CatheterRoomId { get; set; }

        [JsonProperty("ipAddress")]
        public string IPAddress { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("sort")]
        public int Sort { get; set; }

        [JsonProperty("voiceChannel")]
        public VoiceChannel VoiceChannel { get; set; }

        [JsonProperty("trtcChannel")]
        public TrtcChannel TrtcChannel { get; set; }

        [JsonProperty("voiceChannelType")]
        public int VoiceChannelType { get; set; }

        [JsonProperty("monitorType")]
        public int MonitorType { get; set; }

        [JsonProperty("remoteUrl")]
        public string RemoteUrl { get; set; }

        [JsonProperty("ratio")]
        public int Ratio { get; set; }

        /// <summary>
        /// BackDevice nests another DeviceModel, so the JSON can carry a chain of devices. It stays
        /// null when the key is absent.
        /// </summary>
        [JsonProperty("backDevice")]
        public DeviceModel BackDevice { get; set; }

        /// <summary>
        /// Period times are non-nullable, so a period whose JSON lacks startTime or endTime keeps
        /// DateTime.MinValue for that bound.
        /// </summary>
        [JsonProperty("hiddenPeriods")]
        public List<HiddenPeriod> HiddenPeriods { get; set; }

        [JsonProperty("deviceMark")]
        public DeviceMarkModel DeviceMark { get; set; }

        [JsonProperty("permission")]
        public PermissionType Permission { get; set; }
    }

    /// <summary>
    /// Both room ids are kept as strings. CreateVideoMeeting, by contrast, carries its room id as a
    /// nullable long.
    /// </summary>
    public class TrtcChannel
    {
        [JsonProperty("roomId")]
        public string RoomId { get; set; }

        [JsonProperty("strRoomId")]
        public string StrRoomId { get; set; }

        [JsonProperty("timIdentifier")]
        public string TimIdentifier { get; set; }
    }

    public class HiddenPeriod
    {
        [JsonProperty("startTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime EndTime { get; set; }
    }

    public class VoiceChannel
    {
        [JsonProperty("ipAddress")]
        public string IPAddress { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("channel")]
        public int Channel { get; set; }

        /// <summary>
        /// Two channels are equal only when all five fields match. Strings compare ordinally with
        /// null equal to null, so two instances with port 554, channel 1 and matching strings are
        /// equal even though they are separate objects. For a non-VoiceChannel argument, including
        /// null, reference equality applies, and that returns false because this instance cannot be
        /// that object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is VoiceChannel other)
            {
                return (string.Equals(other.IPAddress, this.IPAddress) && other.Port.Equals(this.Port) && string.Equals(other.UserName, this.UserName) && string.Equals(other.Password, this.Password) && other.Channel.Equals(this.Channel));
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Combines the same five fields that Equals compares, so equal channels share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(IPAddress, Port, UserName, Password, Channel);
    }

    /// <summary>
    /// Device record with no JSON key mapping, identified by a Guid, whose channel may be null.
    /// </summary>
    public class LocalDeviceModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public DeviceType DeviceType { get; set; }

        public string IpAddress { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string SerialNo { get; set; }

        public int? Channel { get; set; }

        /// <summary>
        /// New instances start online. Because the initializer runs on construction, deserializing
        /// JSON without this key also leaves it true.
        /// </summary>
        public bool IsOnLine { get; set; } = true;

        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Remote-control device that combines network credentials with broker settings: instance id,
    /// broker URL, access and secret keys, parent topic and client id. Its id key is deviceID, not
    /// the deviceId that DeviceModel uses.
    /// </summary>
    public class RemoteControlDeviceModel
    {
        [JsonProperty("deviceID")]
        public int DeviceID { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("ipAddress")]
        public string IpAddress { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("sort")]
        public int Sort { get; set; }

        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        [JsonProperty("brokerUrl")]
        public string BrokerUrl { get; set; }

        [JsonProperty("accessKey")]
        public string AccessKey { get; set; }

        [JsonProperty("secretKey")]
        public string SecretKey { get; set; }

        [JsonProperty("parentTopic")]
        public string ParentTopic { get; set; }

        [JsonProperty("clientId")]
        public string ClientId { get; set; }
    }
}

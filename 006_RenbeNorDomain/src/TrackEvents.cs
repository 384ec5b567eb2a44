namespace RenbeNor.Domain
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 埋点上报的设备与应用信息
    /// </summary>
    public class TrackRequestHeader
    {
        [JsonProperty("appName")]
        public string AppName { get; set; }

        [JsonProperty("appVersion")]
        public string AppVersion { get; set; }

        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("deviceModel")]
        public string DeviceModel { get; set; }

        [JsonProperty("osName")]
        public string OsName { get; set; }

        [JsonProperty("osVersion")]
        public string OsVersion { get; set; }

        [JsonProperty("screenWidth")]
        public int ScreenWidth { get; set; }

        [JsonProperty("screenHeight")]
        public int ScreenHeight { get; set; }
    }

    /// <summary>
    /// 埋点事件：事件名、发生时间(毫秒时间戳)与参数
    /// </summary>
    public class TrackEvent<T> where T : class
    {
        /// <summary>
        /// The timestamp is taken at construction, not when the event is sent.
        /// </summary>
        public TrackEvent(string eventName)
        {
            EventName = eventName;
            // Unix milliseconds do not depend on the local time zone. For example, 1970-01-01
            // 00:00:01 UTC gives 1000.
            EventTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        [JsonProperty("eventName")]
        public string EventName { get; set; }

        [JsonProperty("eventTime")]
        public long EventTime { get; set; }

        /// <summary>
        /// Null until assigned. T is limited to reference types.
        /// </summary>
        [JsonProperty("eventParam")]
        public T EventParam { get; set; }
    }

    /// <summary>
    /// 信号源请求事件
    /// </summary>
    public class TrackDeviceRequestEvent : TrackEvent<TrackDevices>
    {
        /// <summary>
        /// The event name is fixed here. TrackDeviceEvent inherits it, so it also reports
        /// "device_request".
        /// </summary>
        public TrackDeviceRequestEvent() : base("device_request") { }
    }

    /// <summary>
    /// 信号操作记录(含操作人)
    /// </summary>
    public class TrackDeviceEvent : TrackDeviceRequestEvent
    {
        /// <summary>
        /// Adds "user" alongside eventName, eventTime and eventParam.
        /// </summary>
        [JsonProperty("user")]
        public TrackRequestUser User { get; set; }
    }

    /// <summary>
    /// 对讲请求事件
    /// </summary>
    public class TrackIntercomRequestEvent : TrackEvent<TrackIntercomDevice>
    {
        /// <summary>
        /// TrackCatheterEvent inherits this name, so it also reports "intercom_request".
        /// </summary>
        public TrackIntercomRequestEvent() : base("intercom_request") { }
    }

    /// <summary>
    /// 导管室与专家交互记录(含操作人)
    /// </summary>
    public class TrackCatheterEvent : TrackIntercomRequestEvent
    {
        [JsonProperty("user")]
        public TrackRequestUser User { get; set; }
    }

    public class TrackDevices
    {
        [JsonProperty("devices")]
        public List<TrackDeviceInfo> Devices { get; set; }
    }

    public class TrackDeviceInfo
    {
        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Without a converter, Newtonsoft writes this enum as its number.
        /// </summary>
        [JsonProperty("deviceType")]
        public DeviceType DeviceType { get; set; }

        [JsonProperty("catheterRoomId")]
        public int CatheterRoomId { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }
    }

    public class TrackIntercomDevice
    {
        [JsonProperty("catheterRoom")]
        public TrackCatheterRoom CatheterRoom { get; set; }
    }

    public class TrackCatheterRoom
    {
        [JsonProperty("catheterRoomId")]
        public int CatheterRoomId { get; set; }

        [JsonProperty("catheterRoomName")]
        public string CatheterRoomName { get; set; }
    }
}

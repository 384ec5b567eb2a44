namespace RenbeNor.Domain
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 导管室及其ETouch设备
    /// </summary>
    public class ETouchDeviceV2Model
    {
        /// <summary>
        /// Null, not empty, when the JSON has no "devices" field.
        /// </summary>
        [JsonProperty("devices")]
        public List<ETouchDeviceModel> Devices { get; set; }
    }

    /// <summary>
    /// 可远程控制的ETouch设备
    /// </summary>
    public class ETouchDeviceModel
    {
        /// <summary>
        /// JsonProperty fixes the wire names, so C# properties can be renamed but the quoted names
        /// must match the server.
        /// </summary>
        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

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

        /// <summary>
        /// A missing numeric field stays 0, which cannot be told apart from a real 0.
        /// </summary>
        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("remoteUrl")]
        public string RemoteUrl { get; set; }

        [JsonProperty("ratio")]
        public int Ratio { get; set; }

        /// <summary>
        /// 设备输入序号
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// 导管室当前输入序号
        /// </summary>
        [JsonProperty("catheterRoomIndex")]
        public int CatheterRoomIndex { get; set; }

        /// <summary>
        /// 是否可控
        /// </summary>
        [JsonProperty("controlled")]
        public bool Controlled { get; set; }
    }

    /// <summary>
    /// ETouch权限验证结果
    /// </summary>
    public class ETouchValidateDataResponse
    {
        /// <summary>
        /// False when the field is absent, because that is the bool default.
        /// </summary>
        [JsonProperty("hasPermission")]
        public bool HasPermission { get; set; }
    }
}

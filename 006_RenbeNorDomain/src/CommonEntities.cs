namespace RenbeNor.Domain
{
    using System.ComponentModel;

    /// <summary>
    /// Explicit values are sent as integers; keep them fixed when adding members.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// 摄像
        /// </summary>
        [Description("摄像")]
        Camera = 0,

        /// <summary>
        /// 设备
        /// </summary>
        [Description("设备")]
        Device = 1,

        /// <summary>
        /// 回放
        /// </summary>
        [Description("回放")]
        BackDevice = 2,
    }

    /// <summary>
    /// 会诊发起方类型
    /// </summary>
    public enum ConsultationSenderType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,

        /// <summary>
        /// 快速会诊，可以添加身份
        /// </summary>
        New = 1,
    }

    /// <summary>
    /// 用户终端角色类型
    /// </summary>
    public enum ObvoDexUserType
    {
        /// <summary>
        /// Explicit 0 and 1 are relied on when the value is stored or sent as an integer.
        /// </summary>
        Catheter = 0,
        Expert = 1
    }
}

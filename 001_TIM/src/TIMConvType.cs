using System.ComponentModel;

namespace TIM
{
    /// <summary>
    /// 会话类型
    /// </summary>
    public enum TIMConvType
    {
        /// <summary>
        /// 无效会话
        /// </summary>
        [Description("无效会话")]
        kTIMConv_Invalid = 0,
        /// <summary>
        /// 个人会话
        /// </summary>
        [Description("个人会话")]
        kTIMConv_C2C = 1,
        /// <summary>
        /// 群组会话
        /// </summary>
        [Description("群组会话")]
        kTIMConv_Group = 2,
        /// <summary>
        /// 系统会话
        /// </summary>
        [Description("系统会话")]
        kTIMConv_System = 3,
        TIM_C2C = kTIMConv_C2C,
        TIM_GROUP = kTIMConv_Group,
        V2TIM_GROUP = kTIMConv_Group,
    }
}

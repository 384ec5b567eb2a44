namespace RenbeNor.Domain
{
    using System;

    /// <summary>
    /// 管路评分类型
    /// </summary>
    public enum ScoreType
    {
        None = 0,
        Day = 1,
    }

    /// <summary>
    /// 设备权限
    /// </summary>
    [Flags]
    public enum PermissionType
    {
        /// <summary>
        /// 对讲
        /// </summary>
        Speak = 1,
    }

    /// <summary>
    /// 短信验证码类型
    /// </summary>
    public enum SmsTypeEnum
    {
        /// <summary>
        /// 注册
        /// </summary>
        Reg = 1,

        /// <summary>
        /// 找回登录密码
        /// </summary>
        FindLoginPwd = 2,

        /// <summary>
        /// 会员找回密码
        /// </summary>
        MemberFindPwd = 3,
    }

    /// <summary>
    /// 版本更新状态
    /// </summary>
    public enum UpdateStatusEnum
    {
        /// <summary>
        /// 无更新
        /// </summary>
        None = 0,

        /// <summary>
        /// 重要更新(拒绝则退出)
        /// </summary>
        Important = 1,
    }

    /// <summary>
    /// 分屏类型(值为分屏数)
    /// </summary>
    public enum ScreenType
    {
        _4SplitScreen = 4,
        _6SplitScreen = 6,
    }

    /// <summary>
    /// 个人资料修改类型
    /// </summary>
    public enum ModifyProfileType
    {
        ModifySign,
        ModifyNickName,
    }

    /// <summary>
    /// 语音通道类型(与DeviceModel.VoiceChannelType比较)
    /// </summary>
    public static class VoicChannelType
    {
        public const int Dahua = 0;
        public const int Trtc = 1;
    }
}

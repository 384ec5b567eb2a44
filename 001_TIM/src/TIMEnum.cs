using System.ComponentModel;

namespace TIM
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum TIMLogLevel
    {
        /// <summary>
        /// Numeric order follows severity as listed, with Off lowest at 0.
        /// </summary>
        kTIMLog_Off = 0,
        kTIMLog_Test = 1,
        kTIMLog_Verbose = 2,
        kTIMLog_Debug = 3,
        kTIMLog_Info = 4,
        kTIMLog_Warn = 5,
        kTIMLog_Error = 6,
        kTIMLog_Assert = 7,
    }

    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum TIMNetworkStatus
    {
        /// <summary>
        /// Connected is 0, so an unset or default value reads as connected.
        /// </summary>
        kTIMConnected = 0,
        kTIMDisconnected = 1,
        kTIMConnecting = 2,
        kTIMConnectFailed = 3,
    }

    /// <summary>
    /// 加好友验证方式
    /// </summary>
    public enum TIMProfileAddPermission
    {
        kTIMProfileAddPermission_Unknown = 0,
        kTIMProfileAddPermission_AllowAny = 1,
        kTIMProfileAddPermission_NeedConfirm = 2,
        kTIMProfileAddPermission_DenyAny = 3,
    }

    /// <summary>
    /// 性别
    /// </summary>
    public enum TIMGenderType
    {
        kTIMGenderType_Unknown = 0,
        kTIMGenderType_Male = 1,
        kTIMGenderType_Female = 2,
    }

    /// <summary>
    /// 群组类型
    /// </summary>
    public enum TIMGroupType
    {
        /// <summary>
        /// Public is 0, so an unset group type means Public, not unknown.
        /// </summary>
        kTIMGroup_Public = 0,
        kTIMGroup_Private = 1,
        kTIMGroup_ChatRoom = 2,
        kTIMGroup_BChatRoom = 3,
        kTIMGroup_AVChatRoom = 4,
    }

    /// <summary>
    /// 加群选项
    /// </summary>
    public enum TIMGroupAddOption
    {
        /// <summary>
        /// Forbid is 0, so an unset option means adding is forbidden.
        /// </summary>
        kTIMGroupAddOpt_Forbid = 0,
        kTIMGroupAddOpt_Auth = 1,
        kTIMGroupAddOpt_Any = 2,
    }

    /// <summary>
    /// 群成员信息标识
    /// </summary>
    public enum TIMGroupMemberInfoFlag
    {
        /// <summary>
        /// Bit flags that combine with |, e.g. JoinTime | MemberRole = 0x01 | 0x08 = 9. Without
        /// [Flags], ToString on a combination prints the number.
        /// </summary>
        kTIMGroupMemberInfoFlag_None = 0x00,
        kTIMGroupMemberInfoFlag_JoinTime = 0x01,
        kTIMGroupMemberInfoFlag_MsgFlag = 0x01 << 1,
        kTIMGroupMemberInfoFlag_MsgSeq = 0x01 << 2,
        kTIMGroupMemberInfoFlag_MemberRole = 0x01 << 3,
        kTIMGroupMemberInfoFlag_ShutupUntill = 0x01 << 4,
        kTIMGroupMemberInfoFlag_NameCard = 0x01 << 5,
    }

    /// <summary>
    /// 群成员角色标识
    /// </summary>
    public enum TIMGroupMemberRoleFlag
    {
        /// <summary>
        /// All is 0 and has no bit, so test for it with == rather than &amp;.
        /// </summary>
        kTIMGroupMemberRoleFlag_All = 0x00,
        kTIMGroupMemberRoleFlag_Owner = 0x01,
        kTIMGroupMemberRoleFlag_Admin = 0x01 << 1,
        kTIMGroupMemberRoleFlag_Member = 0x01 << 2,
    }

    /// <summary>
    /// 群成员角色
    /// </summary>
    public enum TIMGroupMemberRole
    {
        /// <summary>
        /// Values are spaced by 100 and rise with rank; casting any other integer gives an unnamed
        /// value.
        /// </summary>
        kTIMMemberRole_None = 0,
        kTIMMemberRole_Normal = 200,
        kTIMMemberRole_Admin = 300,
        kTIMMemberRole_Owner = 400,
    }

    /// <summary>
    /// 群资料变更标识
    /// </summary>
    public enum TIMGroupTipGroupChangeFlag
    {
        kTIMGroupTipChangeFlag_Unknown = 0,
        kTIMGroupTipChangeFlag_Name = 1,
        kTIMGroupTipChangeFlag_Introduction = 2,
        kTIMGroupTipChangeFlag_Notification = 3,
        kTIMGroupTipChangeFlag_FaceUrl = 4,
        kTIMGroupTipChangeFlag_Owner = 5,
        kTIMGroupTipChangeFlag_Custom = 6,
    }

    /// <summary>
    /// 好友类型
    /// </summary>
    public enum TIMFriendType
    {
        FriendTypeSingle = 0,
        FriendTypeBoth = 1,
    }

    /// <summary>
    /// 好友申请未决类型
    /// </summary>
    public enum TIMFriendPendencyType
    {
        FriendPendencyTypeComeIn = 0,
        FriendPendencyTypeSendOut = 1,
        FriendPendencyTypeBoth = 2,
        /// <summary>
        /// This is an alias of ComeIn with the same value 0. Which name ToString returns for 0 is
        /// not defined, and the two cannot both be case labels in one switch.
        /// </summary>
        TimPendencyTypeComeIn = FriendPendencyTypeComeIn,
    }

    /// <summary>
    /// 好友申请处理动作
    /// </summary>
    public enum TIMFriendResponseAction
    {
        /// <summary>
        /// Agree is 0, so an unset action reads as agree.
        /// </summary>
        TIM_RESPONSE_ACTION_AGREE = 0,
        TIM_RESPONSE_ACTION_AGREE_AND_ADD = 1,
        TIM_RESPONSE_ACTION_REJECT = 2,
    }

    /// <summary>
    /// 关系链变更类型
    /// </summary>
    public enum TIMFriendChangeType
    {
        /// <summary>
        /// Written to JSON as integers by default, so renumbering changes what is sent and read.
        /// </summary>
        kTIMFriendChange_None = 0,
        kTIMFriendChange_FriendAdd = 1,
        kTIMFriendChange_FriendDel = 2,
        kTIMFriendChange_PendencyAdd = 3,
        kTIMFriendChange_PendencyDel = 4,
        kTIMFriendChange_BlackListAdd = 5,
        kTIMFriendChange_BlackListDel = 6,
        kTIMFriendChange_PendencyReadedReport = 7,
        kTIMFriendChange_FriendProfileUpdate = 8,
        kTIMFriendChange_FriendGroupAdd = 9,
        kTIMFriendChange_FriendGroupDel = 10,
        kTIMFriendChange_FriendGroupModify = 11,
    }

    /// <summary>
    /// 接口返回值
    /// </summary>
    public enum TIMResult
    {
        /// <summary>
        /// Only 0 is success; every failure code is negative.
        /// </summary>
        [Description("成功")]
        TIM_SUCC = 0,
        [Description("SDK未初始化")]
        TIM_ERR_SDKUNINIT = -1,
        [Description("未登录")]
        TIM_ERR_NOTLOGIN = -2,
        [Description("错误的Json格式")]
        TIM_ERR_JSON = -3,
        [Description("参数错误")]
        TIM_ERR_PARAM = -4,
        [Description("无效的会话")]
        TIM_ERR_CONV = -5,
        [Description("无效的群组")]
        TIM_ERR_GROUP = -6,
    }

    /// <summary>
    /// 回调错误码
    /// </summary>
    public enum TIMEROORCODE
    {
        ERR_SUCC = 0,
    }

    /// <summary>
    /// 与整数比较的成功码
    /// </summary>
    public static class TIMErrorCode
    {
        /// <summary>
        /// As a const, this value is fixed into referencing code when that code is built, so
        /// rebuild dependents if TIM_SUCC changes.
        /// </summary>
        public const int TIM_SUCC = (int)TIMResult.TIM_SUCC;
    }

    public static class COMMON_ERROR
    {
        /// <summary>
        /// Same value as TIMErrorCode.TIM_SUCC; both equal TIMResult.TIM_SUCC.
        /// </summary>
        public const int TIM_SUCCESS = (int)TIMResult.TIM_SUCC;
    }
}

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 获取用户资料时传给 TIMProfileGetUserProfileList 的 module，回调（ShellViewModel.GetUserProfileList）凭它分发
    /// </summary>
    public enum GetUseProfileTypeModel
    {
        /// <summary>
        /// 登录后获取自己的资料
        /// </summary>
        TIMGetUseProfileType_LocalAndCloud = 1,

        /// <summary>
        /// 新加好友的资料（TimMessageWorkerThread 好友新增通知）
        /// </summary>
        TIMGetUseProfileType_FriendshipPendencyRequest = 2,

        /// <summary>
        /// 按手机号搜索用户（AddFriendViewModel）
        /// </summary>
        EBSConsultation = 3,

        /// <summary>
        /// 会诊成员资料（VideoViewModel）
        /// </summary>
        ChatCustomWatermark = 5,
    }
}

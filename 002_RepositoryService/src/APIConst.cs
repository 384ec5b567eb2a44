using System;

namespace RepositoryService
{
    /// <summary>
    /// 后台接口地址与设置
    /// </summary>
    public static class APIConst
    {
        // 设置: 环境变量优先, 默认指向本机
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("RENBENOR_BASE_URL") ?? "http://127.0.0.1:5080/";
        /// <summary>
        /// Like BaseUrl, this is read once when the type initializes, so later environment changes
        /// are not seen. It is kept as text and never parsed here.
        /// </summary>
        public static readonly string ApiNeedDecrypt = Environment.GetEnvironmentVariable("RENBENOR_API_NEED_DECRYPT") ?? "false";
        /// <summary>
        /// Must parse as an int, because GetUserSignAsync calls int.Parse on it. The int maximum is
        /// 2,147,483,647, which is above the fallback of 1,400,000,000.
        /// </summary>
        public static readonly string TimSdkId = Environment.GetEnvironmentVariable("RENBENOR_TIM_SDK_ID") ?? "1400000000";

        // 用户
        public const string AppAuthAPI = "api/app/auth";
        /// <summary>
        /// Paths carry no leading slash. Against a base address ending in '/', they extend its
        /// path, while a leading '/' would replace that path.
        /// </summary>
        public const string UserPwdLoginAPI = "api/user/login";
        public const string UserSmsLoginAPI = "api/user/login/sms";
        public const string ScanQrCodeLoginAPI = "api/user/login/qrcode";
        public const string UserInfoAPI = "api/user/info";
        public const string UserSignAPI = "api/user/sign";
        public const string UserRegAPI = "api/user/register";
        public const string ForgetPasswordAPI = "api/user/password/reset";
        public const string ProfileModifyAPI = "api/user/profile";
        public const string UploadImageAPI = "api/user/avatar";
        public const string UserByPhoneAPI = "api/user/by-phone";
        public const string ListUserByIdsAPI = "api/user/by-ids";
        public const string UserCaptchaAPI = "api/user/captcha";
        public const string CheckUpdateAPI = "api/version/check";
        // 认证
        public const string ProviceListAPI = "api/region/provinces";
        public const string CityListAPI = "api/region/cities";
        public const string HospitalListAPI = "api/region/hospitals";
        public const string DisciplineCategoryListAPI = "api/discipline/categories";
        public const string LastestAuthAPI = "api/authen/latest";
        public const string ApplyAuthAPI = "api/authen/apply";
        // 导管室
        public const string CatheterListByIdsAPI = "api/catheter/by-ids";
        public const string CatheterBindAPI = "api/catheter-meeting/bind";
        public const string CatheterUnBindAPI = "api/catheter-meeting/unbind";
        public const string CatheterBindedConsulatorsAPI = "api/catheter-meeting/consulators";
        public const string CatheterMeetingInitAPI = "api/catheter-meeting/init";
        public const string CatheterMeetingEndAPI = "api/catheter-meeting/end";
        // 设备
        public const string DeviceListAPI = "api/device/list";
        public const string ConsultationSignalListAPI = "api/device/consultation-signals";
        public const string RemoteDeviceListAPI = "api/device/remote";
        public const string GetDeviceListByCatheterIdAPI = "api/device/by-catheter";
        public const string DeleteBackPlay = "api/device/playback/delete";
        public const string ETouchValidate = "api/etouch/validate";
        // 会诊
        public const string ConCreate = "api/conduit/create";
        public const string ConDestory = "api/conduit/destroy";
        public const string JoinRoomAPI = "api/conduit/join";
        public const string ConduitMessageAPI = "api/conduit/messages";
        public const string CreateVideoMeeting = "api/meeting/create";
        public const string GetConsultationInfoExList = "api/meeting/list";
        /// <summary>
        /// This is a format string; fill {0} with string.Format before sending.
        /// </summary>
        public const string GetConsulationStatusInfo = "api/meeting/status/{0}";
        public const string ScoreListAPI = "api/score/list";
        public const string ScoreSelectAPI = "api/score/filters";
        public const string EditScoreRemarkAPI = "api/score/remark";
        // 好友与IM
        public const string FriendListAPI = "api/friend/list";
        public const string RemoveTimUserAPI = "api/im/remove-user";
        public const string SendTimMsgAPI = "api/im/send";
        // 设置与快捷方式
        public const string GetSettingAPI = "api/setting";
        public const string UpdateSettingAPI = "api/setting/update";
        public const string ShortcutAPI = "api/shortcut";
        public const string ListShortcutAPI = "api/shortcut/list";
        public const string CreateShortcutAPI = "api/shortcut/create";
        public const string UpdateShortcutAPI = "api/shortcut/update";
        /// <summary>
        /// This is a format string, like DeleteScene and DicomConfigAPI; fill {0} with
        /// string.Format.
        /// </summary>
        public const string DeleteShortcutAPI = "api/shortcut/delete/{0}";
        // 转播场景
        public const string GetSceneList = "api/scene/list";
        public const string CreateScene = "api/scene/create";
        public const string UpdateScene = "api/scene/update";
        public const string DeleteScene = "api/scene/delete/{0}";
        // 信号授权与操作记录
        public const string GetAuthorizedUserList = "api/signal/authorized-users";
        public const string GetSignalList = "api/signal/list";
        public const string GiveAuthorize = "api/signal/authorize";
        public const string ListAuthorizedCatheterAsync = "api/signal/authorized-catheters";
        public const string ListOperationRecord = "api/track/records";
        public const string TrackReport = "api/track/report";
        public const string MetricUploadAPI = "api/metric/upload";
        // EBS 与 DICOM
        public const string EbsCommunity = "api/ebs/config";
        public const string DicomConfigAPI = "api/dicom/config/{0}";
        // DICOM 服务器 (config.Endpoint:Port)
        public const string DicomStudiesAPI = "dicom/studies";
        public const string DicomRealtimeAPI = "dicom/realtime";
        /// <summary>
        /// {0} is the study UID, which GetDicomSeriesAsync escapes before formatting.
        /// </summary>
        public const string DicomSeriesAPI = "dicom/studies/{0}/series";
    }
}

/*
 * Holds the client's shared constants in one static class: user-facing messages and menu labels,
 * notification sound paths, pack URIs for bundled images, layout sizes, string keys named for menu
 * geometries, and two numeric fields that start at zero. Other code reads the members directly.
 * The class has no methods, and the only setup it does is run its static field initializers.
 */
using System.Windows;

namespace CybeLix.RenbeNor
{
    public static class ConstValue
    {
        /// <summary>
        /// Members declared const are copied into every calling assembly at compile time, so an
        /// edited text only takes effect in callers that are recompiled. The public static fields
        /// further down are read at runtime instead and can be reassigned.
        /// </summary>
        public const string OFFlineMessge = "您的账号已经在其他地方登录";

        public const string ObvoDex_RemoteControl_Name = "ETouch";

        public const string ObvoDex_Menu_Name = "E-Lab";

        public const string Contact_Menu_Name = "联系人";

        public const string Message_Menu_Name = "消息";

        public const string Conf_Record_Menu_Name = "会诊记录";

        public const string Person_Profile_Menu_Name = "个人资料";

        public const string Format_Data_Menu_Name = "格式化设备记录";

        public const string My_Menu_Name = "我的";

        public const string EBS_Community = "E-BS社区";

        public const string Setting_Menu_Name = "设置";

        public const string Score_Menu_Name = "积分";

        public const string Clound_Win_Name = "云台控制";

        public const string Mark_Win_Name = "标记";

        public const string About_Obvodex_Win_Name = "关于E-Lab";

        public const string Help_Value = "请求帮助";

        public const string Voice_Talk_Value = "语音通话";

        public const string Please_Open_Video = "请先打开资源文件";

        public const string No_Voice_Channel = "未配置语音通道";

        public const string No_TRTC_Channel = "未配置TRTC语音通道";

        public const string No_TRTC_ROOMID = "未配置房间号";

        public const string No_RemoteControl_Channel = "未配置远程操控参数";

        public const string Screenshot_Saved = "截图已保存";

        public const string Screen_Compare_Start = "视频对比开启";

        public const string Screen_Compare_End = "视频对比结束";

        public const string Screen_Compare_Failed = "视频对比失败";

        public const string Record_Content = "屏幕录制";

        public const string Record_Start = "录制已开始";

        public const string Record_Fail = "录制失败";

        public const string Record_Component_Not_Exist = "录制组件不存在";

        public const string Record_Closed = "录制已经关闭";

        public const string Record_Finsh = "结束录制";

        public const string Offline = "您的账户已在另外一个地方上登录,您已下线";

        public const string UserSigExpired = "用户票据过期,请重新登录";

        public const string Un_Support_Mark = "视频暂不支持标记";

        public const string Avatar_Upload_Loading_Value = "头像上传中...";

        public const string Please_Wait_Loading_Value = "请稍等...";

        public const string Default_Load_Value = "";

        public const string Login_Loading_Value = "登录中...";

        public const string Register_Loading_Value = "注册中...";

        public const string Set_Pwd_Loading_Value = "设置中...";

        public const string Avatar_Upload_Success = "头像上传成功";

        public const string Avatar_Upload_Fail = "头像上传失败";

        /// <summary>
        /// Unlike the neighbouring texts, these three login labels are mutable static fields. Code
        /// elsewhere may replace them at runtime, and every reader then sees the new value.
        /// </summary>
        public static string PasswordLoginTypeContentValue = "账号登录";

        public static string QrCodeLoginTypeContentValue = "扫码登录";

        public static string LoginButtonValue = "登录";

        public const string SmsCode_Btn_Content = "发送验证码";

        public const string SmsCode_Sended = "验证码已发送";

        public const string Login_Fail = "登录失败";

        public const string Register_Success = "注册成功";

        public const string Set_Pwd_Success = "密码设置成功";

        public const string No_Material_Please_Add = "暂时没有可以标记的素材,请先添加";

        public const string Please_Input_User_Phone = "请输入用户手机号码";

        public const string No_Signal_List = "暂无信号列表";

        public const string Tim_User_Sign_Error = "初始化IM失败";

        /// <summary>
        /// These paths are built by string concatenation once, when the static fields are first
        /// initialized. They are based on the process working directory rather than the
        /// executable's folder, and they keep the directory current at that moment instead of
        /// following later changes.
        /// </summary>
        public static string ConMsgWav = System.Environment.CurrentDirectory + @"\wav\ring.wav";

        public static string MsgWav = System.Environment.CurrentDirectory + @"\wav\msg.wav";

        public static string CallWav = System.Environment.CurrentDirectory + @"\wav\ringback.wav";

        /// <summary>
        /// Pack URIs load from the RenbeNor assembly's embedded resources. The file must be built as
        /// a Resource, or loading fails at runtime.
        /// </summary>
        public static string Logo_Big = "pack://application:,,,/RenbeNor;component/Resources/image/logo_small.jpg";

        public static string Logo_Small = "pack://application:,,,/RenbeNor;component/Resources/image/logo_small.jpg";

        public static string Demo1 = "pack://application:,,,/RenbeNor;component/Resources/image/demo1.jpg";

        public static string Demo2 = "pack://application:,,,/RenbeNor;component/Resources/image/demo2.jpg";

        public static string Demo3 = "pack://application:,,,/RenbeNor;component/Resources/image/demo3.jpg";

        public static string Authenfailed = "pack://application:,,,/RenbeNor;component/Resources/authenfailed.png";

        public static string Authed = "pack://application:,,,/RenbeNor;component/Resources/authed.png";

        public static string Authening = "pack://application:,,,/RenbeNor;component/Resources/authening.png";

        public static string QrCode_404 = "pack://application:,,,/RenbeNor;component/Resources/image/qrcode404.png";

        public static string ScanCodeSuccess = "pack://application:,,,/RenbeNor;component/Resources/image/scancodesuccess.png";

        public static double LeftMenuWidth = 64d;

        public static double SpareValue = 4d;

        /// <summary>
        /// The double constructor of GridLength yields a Pixel-unit length, so these rows are fixed
        /// at 50 and 60 device-independent units rather than star or auto sized.
        /// </summary>
        public static GridLength CameraHeaderHeight = new GridLength(50);

        public static GridLength CameraButtomHeight = new GridLength(60);

        /// <summary>
        /// These are plain string keys rather than geometry objects, so they only resolve to shapes
        /// where other code looks them up by name.
        /// </summary>
        public static string Path_Geometry_Menu_Signal = "menu_signal";

        public static string Path_Geometry_Menu_Home = "menu_home";

        public static string Path_Geometry_Menu_Message = "menu_message";

        public static string Path_Geometry_Menu_Personcenter = "menu_personcenter";

        public static string Path_Geometry_Menu_EBSCommunity = "menu_ebscommunity";

        public static string Path_Geometry_Menu_Setting = "menu_setting";

        /// <summary>
        /// Kept as a const pair with the name below, so the id is fixed at compile time in every
        /// caller.
        /// </summary>
        public const int LocalShortcut_Id = -1;

        public const string LocalShortcut_Name = "恢复播放";

        /// <summary>
        /// Both start at 0 and, as public mutable statics, form process-wide state: any write
        /// changes the value that every reader of ConstValue sees.
        /// </summary>
        public static double Max_Time_Bar = 0;

        public static double Max_Con_Time_Bar = 0;
    }
}

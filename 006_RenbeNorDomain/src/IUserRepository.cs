using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// 用户登录、注册与资料
    /// </summary>
    public interface IUserRepository
    {
        /// <summary>
        /// 验证软件权限
        /// </summary>
        Task<BaseDataResponse<AppAuthResponse>> CheckAppAuth(string appVersion, string firm);

        /// <summary>
        /// 密码登录(密码为MD5签名)
        /// </summary>
        Task<BaseDataResponse<TokenEntity>> UserPwdLoginAsync(string userPhone, string userPwd, ObvoDexUserType userType);

        /// <summary>
        /// 短信验证码登录
        /// </summary>
        Task<BaseDataResponse<TokenEntity>> UserSmsLoginAsync(string userPhone, string smsCode);

        /// <summary>
        /// 扫码登录
        /// </summary>
        Task<BaseDataResponse<TokenEntity>> ScanQrCodeLogin(string userPhone, string macAddress);

        /// <summary>
        /// 获取当前登录用户信息
        /// </summary>
        Task<BaseDataResponse<User>> GetUserInfoAsync();

        /// <summary>
        /// 获取IM签名
        /// </summary>
        Task<BaseDataResponse<TimConfig>> GetUserSignAsync(string userPhone);

        /// <summary>
        /// 注册
        /// </summary>
        Task<BaseDataResponse> UserRegAsync(string userPhone, string userPwd, string smsCode);

        /// <summary>
        /// 找回密码
        /// </summary>
        Task<BaseDataResponse> ForgetPasswordAsync(string userPhone, string smsCode, string userPwd);

        /// <summary>
        /// 修改个人资料
        /// </summary>
        Task<BaseDataResponse> ProfileModifyAsync(ModifyProfileType modifyType, string value);

        /// <summary>
        /// 上传头像(data:image/...;base64,...)
        /// </summary>
        Task<BaseDataResponse<UploadAvatarResponse>> UploadImageAsync(string base64Image, string userPhone);

        /// <summary>
        /// 根据手机号查询用户
        /// </summary>
        Task<BaseDataResponse<User>> GetUserByPhoneAsync(string userPhone);

        /// <summary>
        /// 根据用户Id列表查询用户
        /// </summary>
        Task<BaseDataResponse<List<User>>> ListUserByIdsAsync(string[] userIds);
    }
}

using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// module identifies the failing part when the fetch did not fully succeed.
    /// </summary>
    public interface ITIMProfileCallback {
        /// <summary>
        /// 获取用户资料回调
        /// </summary>
        /// <param name="userProfiles">用户资料信息</param>
        /// <param name="module">失败Kit内的模块</param>
        void GetUserProfileList(List<UserProfile> userProfiles, int module);
    }
}

/*
 * Holds mutable static state shared across consultation features: user profile and avatar
 * dictionaries plus two camera device lists. GetUserNickName reads the profile dictionary, and
 * Clear resets only part of this state.
 */
using RenbeNor.Domain;
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 会诊辅助方法类
    /// </summary>
    public static class ConferenceUtils
    {

        /// <summary>
        /// Clear sets this to null, so readers must handle a null dictionary.
        /// </summary>
        public static Dictionary<string, string> UserListAvatarDic;

        /// <summary>
        /// 所有用户列表Dic
        /// </summary>
        public static Dictionary<string, UserProfileInfoEntity> AllUserProfileListDic;

        /// <summary>
        /// 真实的摄像头列表
        /// </summary>
        public static List<DeviceModel> RealDeviceList { get; set; }

        /// <summary>
        /// 后台的摄像头列表
        /// </summary>
        public static List<DeviceModel> BackDeviceList { get; set; }

        /// <summary>
        /// 获取用户昵称
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns>用户昵称</returns>
        public static string GetUserNickName(string userId)
        {
            // If the dictionary is null or lacks the id, the entity stays null and the id itself
            // is returned; for example, an unknown id "abc" yields "abc".
            UserProfileInfoEntity userProfileInfoEntity = null;
            AllUserProfileListDic?.TryGetValue(userId, out userProfileInfoEntity);
            if (userProfileInfoEntity != null)
            {
                return userProfileInfoEntity.GetNickName();
            }

            return userId;
        }

        /// <summary>
        /// 清除会诊设备
        /// </summary>
        internal static void Clear()
        {
            // AllUserProfileListDic and RealDeviceList are left untouched here.
            UserListAvatarDic = null;
            BackDeviceList = null;
        }
    }
}

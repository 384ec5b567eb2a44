/*
 * Looks up vector icon geometries by key in the application-wide WPF resources. Each named getter
 * wraps GetGeometry with a fixed key.
 */
using System.Windows;
using System.Windows.Media;

namespace CybeLix.RenbeNor
{
    public static class ResourceHelper
    {
        public static Geometry GetGeometry(string key)
        {
            // Requires a running Application. A key that is not found gives null, while a resource
            // of another type makes the cast throw InvalidCastException.
            return (Geometry)Application.Current.Resources[key];
        }
        /// <summary>
        /// 获取会议外左侧麦克风图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetConRequestMicGeometry()
        {
            // These keys must match the keys defined in the application's resources. Renaming one
            // side alone makes the getter return null.
            return GetGeometry("con_request_mic");
        }
        /// <summary>
        /// 获取会议外左侧摄像头图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetConRequestCameraGeometry()
        {
            return GetGeometry("con_request_camera");
        }
        /// <summary>
        /// 获取会议外侧边栏联系人图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetMenuContactGeometry()
        {
            return GetGeometry("menu_contact");
        }
        /// <summary>
        /// 获取会议外侧边栏个人中心图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetMenuPersonCenterGeometry()
        {
            return GetGeometry("menu_personcenter");
        }

        /// <summary>
        /// 获取会议外个人中心中间图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetMenuPersonConGeometry()
        {
            return GetGeometry("person_con");
        }

        /// <summary>
        /// 获取会议外个人中心底栏分数图标
        /// </summary>
        /// <returns></returns>
        public static Geometry GetMenuPersonScoreGeometry()
        {
            return GetGeometry("person_score");
        }
    }
}

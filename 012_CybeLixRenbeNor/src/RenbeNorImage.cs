/*
 * Supplies brand-dependent strings, visibility flags, booleans and images as static read-only
 * properties, most of them chosen from Resource.AppKey. Nothing is cached: each get reads the key
 * again, and image getters build a new BitmapImage each time, so a change to the key shows on the
 * next read. RenbeNor_CalmeRoDo, RenbeNor_Fentavel and RenbeNor_Zalribex get their own values in
 * some members. Any other key, including an unknown one, usually takes the default branch. A few
 * members ignore the key and return a fixed value.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 獲取登录平台选择背景图片
    /// </summary>
    public class RenbeNorImage
    {
        #region 菜单 
        /// <summary>
        /// Maps each brand AppKey to its configuration key; unknown keys fall back to "RenbeNor".
        /// </summary>
        public static string GetConfigKey
        {
            get
            {
                // String switches here use an exact, case-sensitive match, so a key such as
                // renbenor_fentavel falls through to the default value.
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        return "Calmero";
                    case "RenbeNor_Fentavel":
                        return "Fentavel";
                    case "RenbeNor_Zalribex":
                        return "Zalribex";
                }
                return "RenbeNor";
            }
        }

        /// <summary>
        /// EBS社区
        /// </summary>
        public static Visibility HasEbs
        {
            get
            {
                // Hides the community entry for all three named brands and shows it for any other
                // key. For example, RenbeNor_Zalribex gives Collapsed and RenbeNor gives Visible.
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        return Visibility.Collapsed;
                    case "RenbeNor_Fentavel":
                        return Visibility.Collapsed;
                    case "RenbeNor_Zalribex":
                        return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Only CalmeRoDo gets its own label; every other key, including unknown ones, gets the
        /// default.
        /// </summary>
        public static string EbsTitle
        {
            get
            {
                // The == on strings compares by value and is case-sensitive, the same matching the
                // switches use.
                if (Resource.AppKey == "RenbeNor_CalmeRoDo")
                {
                    return "医生圈";
                }
                else
                {
                    return "E-BS社区";
                }
            }
        }

        /// <summary>
        /// 是否存在预警
        /// </summary>
        public static bool HasGuide
        {
            get
            {
                // Zalribex is not listed here, so unlike in HasEbs it takes the default and gets
                // true.
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        return false;
                    case "RenbeNor_Fentavel":
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 平台对应的租户映射id
        /// </summary>
        public static string GetTenantId
        {
            get
            {
                // This starting value is overwritten in every branch of the switch below,
                // including default.
                string tenantId = "YOUR_DEFAULT_TENANT_ID";
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        tenantId = "YOUR_PARTNER_A_TENANT_ID";
                        break;
                    case "RenbeNor_Fentavel":
                        tenantId = "YOUR_PARTNER_B_TENANT_ID";
                        break;
                    case "RenbeNor_Zalribex":
                        // Zalribex gets the same id as the default branch, so listing it does not
                        // change the result.
                        tenantId = "YOUR_DEFAULT_TENANT_ID";
                        break;
                    default:
                        tenantId = "YOUR_DEFAULT_TENANT_ID";
                        break;
                }
                return tenantId;
            }
        }
        #endregion

        /// <summary>
        /// 標題配置
        /// </summary>
        public static string Title
        {
            get
            {
                string title = "E-Lab MC";
                // Only two brands are listed, so RenbeNor_Zalribex and unknown keys both get the
                // default title.
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        title = "Calmero-LINK";
                        break;
                    case "RenbeNor_Fentavel":
                        title = "示例诊疗平台";
                        break;
                    default:
                        title = "E-Lab MC";
                        break;
                }
                return title;
            }
        }

        /// <summary>
        /// 关于标题
        /// </summary>
        public static string About
        {
            get
            {
                // Same two-brand mapping as Title, but the CalmeRoDo text names a different
                // product than Title does.
                string about = "关于E-Lab";
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        about = "关于Exin-LINK";
                        break;
                    case "RenbeNor_Fentavel":
                        about = "关于示例诊疗平台";
                        break;
                    default:
                        about = "关于E-Lab";
                        break;
                }
                return about;
            }
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        public static string Help
        {
            get
            {
                // Each About string with a help suffix and a full-width colon added, chosen from
                // the same two brand cases.
                string title = "关于E-Lab帮助：";
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        title = "关于Exin-LINK帮助：";
                        break;
                    case "RenbeNor_Fentavel":
                        title = "关于示例诊疗平台帮助：";
                        break;
                    default:
                        title = "关于E-Lab帮助：";
                        break;
                }
                return title;
            }
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        public static string HelpContent
        {
            get
            {
                // Returns exactly the same strings as Help for every key.
                string title = "关于E-Lab帮助：";
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        title = "关于Exin-LINK帮助：";
                        break;
                    case "RenbeNor_Fentavel":
                        title = "关于示例诊疗平台帮助：";
                        break;
                    default:
                        title = "关于E-Lab帮助：";
                        break;
                }
                return title;
            }
        }

        /// <summary>
        /// 录制窗体弹窗标题
        /// </summary>
        public static string RecordTitle
        {
            get
            {
                // A short brand name. The default E-Lab covers Zalribex and unknown keys.
                string title = "E-Lab";
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        title = "Calmero";
                        break;
                    case "RenbeNor_Fentavel":
                        title = "示例诊疗平台";
                        break;
                    default:
                        title = "E-Lab";
                        break;
                }
                return title;
            }
        }

        /// <summary>
        /// Logo
        /// </summary>
        public static ImageSource GetLogo
        {
            get
            {
                // The AppKey itself is the resource folder name. For example, RenbeNor_Fentavel
                // resolves to Resources/RenbeNor_Fentavel/logo.png in the RenbeNor assembly, so
                // every key in use needs a folder with that name.
                string folderName = Resource.AppKey;
                // A new BitmapImage is created on every read, so two reads give two separate
                // objects.
                return new BitmapImage(new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/logo.png"));
            }
        }
        /// <summary>
        /// WinformLogo
        /// </summary>
        public static ImageSource GetLogoIco
        {
            get
            {
                // Same folder rule as GetLogo, but it points at the icon file logo.ico.
                string folderName = Resource.AppKey;
                return new BitmapImage(new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/logo.ico"));
            }
        }

        /// <summary>
        /// 左边Logo
        /// </summary>
        public static ImageSource GetLeftLogin
        {
            get
            {
                // As in GetLogo, the file name is fixed and only the folder depends on the key.
                string folderName = Resource.AppKey;
                return new BitmapImage(new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/left_login.png"));
            }
        }

        /// <summary>
        /// 角落标记
        /// </summary>
        public static ImageSource GetCornerMarkers
        {
            get
            {
                // Same per-key folder rule, for cornermarker.png.
                string folderName = Resource.AppKey;
                return new BitmapImage(new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/cornermarker.png"));
            }
        }

        /// <summary>
        /// 无数据
        /// </summary>
        public static ImageSource GetNoDatas
        {
            get
            {
                // Same per-key folder rule, for no_datas.png.
                string folderName = Resource.AppKey;
                return
                    new BitmapImage(
                        new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/no_datas.png"));
            }
        }

        #region 版权信息

        /// <summary>
        /// 格式化模块显示
        /// </summary>
        public static Visibility FormatModuleVisibility
        {
            get
            {
                // Always Collapsed; AppKey is not consulted.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 互动直播界面的：请求转播显示
        /// </summary>
        public static Visibility RebroadcastVisibility
        {
            get
            {
                // Always Collapsed, whatever the brand.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 版权信息
        /// </summary>
        public static string Copyright
        {
            get
            {
                string copyright;
                string folderName = Resource.AppKey;
                // Only CalmeRoDo gets the first company name. All other keys, known or not, get
                // the second.
                if (folderName == "RenbeNor_CalmeRoDo")
                {
                    copyright = "示例甲方公司";
                }
                else
                {
                    copyright = "示例乙方公司";
                }
                return copyright;
            }
        }

        /// <summary>
        /// 自述
        /// </summary>
        public static string CopyrightDesc
        {
            get
            {
                string desc;
                // Three paragraphs that differ only in the product name. Zalribex and unknown keys
                // get the E-Lab text.
                switch (Resource.AppKey)
                {
                    case "RenbeNor_CalmeRoDo":
                        desc =
                            "Calmero-Link是首个基于互联网+的移动医院，可实现患者—医生—医院直接的生命信息、静动态医学图像、救治现场视频双向实时互联互通，同时支持专家端通过固定或移动终端(电脑、iPAD、手机APP、救护车车载终端)在线会诊。Calmero-Link可改变急危重病人的救治模式：由转诊患者或派出会诊专家改变为专家随时随地在线会诊、手术与技术指导等，从而实现全天候、跨地域、同品质诊治，可大幅度缩短患者发病、治疗时间、提高救治成功率。";
                        break;
                    case "RenbeNor_Fentavel":
                        desc =
                            "示例诊疗平台是首个基于互联网+的移动医院，可实现患者—医生—医院直接的生命信息、静动态医学图像、救治现场视频双向实时互联互通，同时支持专家端通过固定或移动终端(电脑、iPAD、手机APP、救护车车载终端)在线会诊。示例诊疗平台可改变急危重病人的救治模式：由转诊患者或派出会诊专家改变为专家随时随地在线会诊、手术与技术指导等，从而实现全天候、跨地域、同品质诊治，可大幅度缩短患者发病、治疗时间、提高救治成功率。";
                        break;
                    default:
                        desc =
                            "E-Lab是首个基于互联网+的移动医院，可实现患者—医生—医院直接的生命信息、静动态医学图像、救治现场视频双向实时互联互通，同时支持专家端通过固定或移动终端(电脑、iPAD、手机APP、救护车车载终端)在线会诊。E-Lab可改变急危重病人的救治模式：由转诊患者或派出会诊专家改变为专家随时随地在线会诊、手术与技术指导等，从而实现全天候、跨地域、同品质诊治，可大幅度缩短患者发病、治疗时间、提高救治成功率。";
                        break;
                }
                return desc;
            }
        }

        /// <summary>
        /// 隐藏版权信息
        /// </summary>
        public static Visibility CopyrightInfoVisibility
        {
            get
            {
                if (Resource.AppKey == "RenbeNor_Fentavel")
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取页面背景图片
        /// </summary>
        public static ImageSource BackgroundImage
        {
            get
            {
                // Same per-key folder rule, but the file is a .jpg, unlike the .png files above.
                string folderName = Resource.AppKey;
                return
                    new BitmapImage(
                        new Uri($"pack://application:,,,/RenbeNor;component/Resources/{folderName}/background.jpg"));
            }
        }

        public static bool EnableAppSecurity
        {
            get
            {
                // Read from Resource.EnableAppSecurity rather than AppKey. TryParse leaves result
                // false when parsing fails, so null, empty or any text that is not true or false
                // gives false. Both "True" and "true" give true.
                bool.TryParse(Resource.EnableAppSecurity, out var result);
                return result;
            }
        }

        /// <summary>
        /// 行政模块不显示
        /// </summary>
        public static bool AdminManageVisibility
        {
            get
            {
                // Returns a bool, not a Visibility; false hides the admin module for CalmeRoDo
                // only.
                if (Resource.AppKey == "RenbeNor_CalmeRoDo")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// 右上角未处理事件和提示下拉图标和弹窗
        /// </summary>
        public static Visibility PravicyProtectVisibility
        {
            get
            {
                // Exact match on "RenbeNor": only the default brand shows it, and an unknown key
                // hides it, unlike most other members where unknown keys behave as default.
                if (Resource.AppKey == "RenbeNor")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 发起会诊图标及弹窗
        /// </summary>
        public static Visibility InitConsulationVisibility
        {
            // Always Collapsed, whatever AppKey holds.
            get
            {
                return Visibility.Collapsed;
            }
        }
    }
}

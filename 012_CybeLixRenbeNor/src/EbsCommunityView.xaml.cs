/*
 * Declares the E-BS community module. It has a WPF user control that only loads its XAML, and a
 * view model that passes its services to the base module constructor and then sets its sort order,
 * window mode, title and menu icon.
 */
using Autofac;
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// EbsCommunityView.xaml 的交互逻辑
    /// </summary>
    public partial class EbsCommunityView : System.Windows.Controls.UserControl
    {
        public EbsCommunityView()
        {
            // Builds the visual tree declared in the matching XAML file, so named elements exist
            // only after this call.
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// 基层医院转诊 业务视图模型
    /// </summary>
    public class EbsCommunityViewModel : BaseModuleViewModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lifetimeScope">IoC生命周期</param>
        /// <param name="eventAggregator">事件聚合</param>
        /// <param name="windowManager">弹窗</param>
        public EbsCommunityViewModel(ILifetimeScope lifetimeScope, IEventAggregator eventAggregator
            , IWindowManager windowManager)
            : base(lifetimeScope, eventAggregator, windowManager)
        {
            // These assignments run after the base constructor has finished, so they are the
            // values that this module ends up with.
            ModuleSort = 1;
            IsWindow = true;
            DisplayName = "E-BS社区";
            // The icon geometry is looked up from resources by a constant key each time a view
            // model is built.
            PathData = ResourceHelper.GetGeometry(ConstValue.Path_Geometry_Menu_EBSCommunity);
        }
    }
}

/*
 * Abstract base for module screens that conduct a collection of child screens, one active at a
 * time. It exposes bindable display settings: badge count, span, menu visibility, sort order,
 * tooltip, icon geometry and a window flag. Activation subscribes the instance to the injected
 * event aggregator on the UI thread and deactivation unsubscribes it, so a module's handlers
 * receive events only while it is active. Go2HomeAsync asks a ShellViewModel parent to activate
 * its first module.
 */
using Autofac;
using Caliburn.Micro;
using Infrastructure;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 关于碎片外观、行为处理
    /// </summary>
    public abstract class BaseModuleViewModel : Conductor<Screen>.Collection.OneActive, IHaveDisplayName, IHaveBadge, IHavePathData, IModuleSort, IHaveBack2Home
    {
        #region 1、字段
        /// <summary>
        /// 小红点提示
        /// </summary>
        private int badge;

        /// <summary>
        /// 图标跨度
        /// </summary>
        private int span;

        /// <summary>
        /// 菜单是否显示
        /// </summary>
        private Visibility showmenu;

        /// <summary>
        /// 排序规则
        /// </summary>
        private int _moduleSort;

        /// <summary>
        /// 关于图标提示
        /// </summary>
        private string _toolTip;

        /// <summary>
        /// 绘图路径
        /// </summary>
        private Geometry _pathData;

        /// <summary>
        /// 窗口显示
        /// </summary>
        private bool _isWindow;

        #endregion

        #region 2、属性
        /// <summary>
        /// 小红点提示
        /// </summary>
        public int Badge
        {
            get => badge;
            set
            {
                // Equality guard: assigning the same value raises no PropertyChanged. Every setter
                // in this class follows the same pattern.
                if (badge.Equals(value))
                    return;
                badge = value;
                NotifyOfPropertyChange(nameof(Badge));
            }
        }

        /// <summary>
        /// Span holds the icon span. It is stored and notified exactly like Badge.
        /// </summary>
        public int Span
        {
            get => span;
            set
            {
                if (span.Equals(value))
                    return;
                span = value;
                NotifyOfPropertyChange(nameof(Span));
            }
        }

        public Visibility ShowMenu
        {
            get => showmenu;
            set
            {
                if (showmenu.Equals(value))
                    return;
                showmenu = value;
                NotifyOfPropertyChange(nameof(ShowMenu));
            }
        }

        /// <summary>
        /// 排序规则
        /// </summary>
        public int ModuleSort
        {
            get => _moduleSort;
            set
            {
                if (_moduleSort.Equals(value))
                    return;
                _moduleSort = value;
                NotifyOfPropertyChange(nameof(ModuleSort));
            }
        }

        /// <summary>
        /// 关于图标提示
        /// </summary>
        public string ToolTip
        {
            get => _toolTip;
            set
            {
                if (string.Equals(_toolTip, value, StringComparison.Ordinal))
                    return;
                _toolTip = value;
                NotifyOfPropertyChange(nameof(ToolTip));
            }
        }

        /// <summary>
        /// 绘图路径
        /// </summary>
        public Geometry PathData
        {
            get => _pathData;
            set
            {
                // The static Equals accepts a null current or new geometry without throwing.
                if (Equals(_pathData, value))
                    return;
                _pathData = value;
                NotifyOfPropertyChange(nameof(PathData));
            }
        }

        /// <summary>
        /// 窗口显示
        /// </summary>
        public bool IsWindow
        {
            get => _isWindow;
            set
            {
                if (_isWindow.Equals(value))
                    return;
                _isWindow = value;
                NotifyOfPropertyChange(nameof(IsWindow));
            }
        }

        #endregion

        #region 3、依赖注入

        /// <summary>
        /// 事件聚合器
        /// </summary>
        public readonly IEventAggregator eventAggregator;
        /// <summary>
        /// 生命周期
        /// </summary>
        public readonly ILifetimeScope lifetimeScope;
        /// <summary>
        /// 窗口管理器
        /// </summary>
        public readonly IWindowManager windowManager;
        #endregion
        #region 4、构造函数
        /// <summary>
        /// 页面重构函数
        /// </summary>
        public BaseModuleViewModel(ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            // Kept in public readonly fields so that derived modules reuse the same aggregator,
            // scope and window manager.
            this.eventAggregator = eventAggregator;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
        }
        #endregion
        #region 5、方法

        /// <summary>
        /// 页面加载时调用的方法
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {

            // Logs the concrete type, so debug output shows which derived module activated.
            // Subscribing here and unsubscribing on deactivation keeps the subscription balanced
            // however often modules are switched.
            ConsoleManager.WriteDebug($"{this.GetType()}===OnActivate");
            // 注册事件
            eventAggregator.SubscribeOnUIThread(this);
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        ///页面卸载时的方法
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Logs the concrete type, so deactivation lines pair with the activation lines.
            ConsoleManager.WriteDebug($"{this.GetType()}===OnDeactivate");
            // 取消事件
            eventAggregator.Unsubscribe(this);
            // The base deactivation runs only after unsubscribing, so a module that has been
            // switched away stops handling published events.
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// 回到首页
        /// </summary>
        public virtual async Task Go2HomeAsync()
        {
            // Does nothing unless the parent is a ShellViewModel holding at least one item. The
            // first item is treated as the home module.
            if (this.Parent is ShellViewModel shellViewModel)
            {
                // Items?.Count > 0 is false when Items is null, so a null list and an empty list
                // both skip activation.
                if (shellViewModel.Items?.Count > 0)
                {
                    // 首页默认模块高亮
                    await shellViewModel.ActivateItemAsync(shellViewModel.Items.FirstOrDefault());
                }
            }
        }
        #endregion
    }
}

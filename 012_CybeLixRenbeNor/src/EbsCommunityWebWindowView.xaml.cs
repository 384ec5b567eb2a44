/*
 * Hosts a web page in a WebView2 control inside a custom window. When the view loads, the view
 * model builds the URL from the configured site and access token, creates a WebView2 environment
 * with a shared cache folder, attaches two handlers and starts core initialization. The
 * initialization handler then navigates and turns off several browser features. The navigation
 * handler clears the loading text and injects a scrollbar style. Deactivation disposes the browser
 * and publishes a close message, and after that refresh does nothing.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Markup;
using Caliburn.Micro;
using RenbeNor.Domain;
using NLog;
using CybeLix.CustomCtlLibrary;
using CybeLix.RenbeNor.EventBus;

namespace CybeLix.RenbeNor
{
    /// <summary> 
    /// EbsCommunityWebWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class EbsCommunityWebWindowView : CustomWindow
    {
        public EbsCommunityWebWindowView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// A Caliburn screen tied to the window view. It keeps the browser control it found by name, so
    /// its browser features only work while that view is loaded.
    /// </summary>
    public class EbsCommunityWebWindowViewModel : Screen
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        private readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region 属性
        private string _webUrl;
        public string WebUrl
        {
            get
            {
                return _webUrl;
            }
            set
            {
                // The ordinal comparison skips the change notification when the same URL is
                // assigned again. Because null equals null, clearing it twice raises only one
                // notification.
                if (string.Equals(_webUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                _webUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(WebUrl)));
            }
        }

        /// <summary>
        /// 提示数据
        /// </summary>
        private string _processText;
        public string ProcessText
        {
            get
            {
                return _processText;
            }
            set
            {
                if (string.Equals(_processText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _processText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProcessText)));
            }
        }
        #endregion

        private readonly TokenEntity _tokenEntity;
        private readonly EbsConfig _ebsConfig;
        /// <summary>
        /// Set in OnViewLoaded and cleared on deactivation. The refresh method and both event
        /// handlers read it.
        /// </summary>
        private Microsoft.Web.WebView2.Wpf.WebView2 _communityWebBrowser = null;
        private readonly IEventAggregator _aggregator;
        public EbsCommunityWebWindowViewModel(TokenEntity tokenEntity,
          EbsConfig ebsConfig, IEventAggregator aggregator)
        {
            _tokenEntity = tokenEntity;
            _ebsConfig = ebsConfig;
            _aggregator = aggregator;
        }

        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Shown until the first navigation completes, when the navigation handler clears it.
            ProcessText = "加载中...";
            WebUrl = _ebsConfig?.CommunityWebSite + "?token=" + _tokenEntity.AccessToken;
            if (view is EbsCommunityWebWindowView thisView)
            {
                // Found by the name used in the XAML. A missing element, or one of another type,
                // yields null.
                _communityWebBrowser = thisView.FindName("communityWebBrowser") as Microsoft.Web.WebView2.Wpf.WebView2;
                //初始化WebView2运行环境
                //文件保存在dataPath中
                var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null,
                    ConfigPath.WebViewCachePublicPath);
                // Without the control there is nothing to wire up, so no handler is attached and
                // navigation never starts.
                if (_communityWebBrowser == null)
                {
                    return;
                }
                // Both handlers are attached before EnsureCoreWebView2Async is awaited, so the
                // initialization event cannot be missed. Navigation is started from that handler,
                // not here.
                _communityWebBrowser.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
                _communityWebBrowser.NavigationCompleted += _communityWebBrowser_NavigationCompleted;
                //设置公共缓存库
                await _communityWebBrowser.EnsureCoreWebView2Async(env);
            }
        }

        /// <summary>
        /// Runs after every navigation, including reloads from ViewRefresh, so the script is
        /// injected again on each page load.
        /// </summary>
        private async void _communityWebBrowser_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            ProcessText = "";
            // Keeps the body scrollable while hiding WebKit-style scrollbars, by appending a style
            // element to the body.
            await _communityWebBrowser.ExecuteScriptAsync("document.querySelector('body').style.overflow='scroll';var style=document.createElement('style');style.type='text/css';style.innerHTML='::-webkit-scrollbar{display:none}';document.getElementsByTagName('body')[0].appendChild(style)");
        }

        /// <summary>
        /// WebView初始化
        /// </summary>
        private void WebView_CoreWebView2InitializationCompleted(object sender,
            Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            // Exceptions from navigation or from changing settings become a toast message instead
            // of escaping the event handler.
            try
            {
                if (_communityWebBrowser == null)
                {
                    return;
                }
                // CoreWebView2 stays null when initialization did not succeed. In that case the
                // page is not opened and no message is shown.
                if (_communityWebBrowser.CoreWebView2 != null)
                {
                    // Uses the URL that OnViewLoaded stored before initialization began.
                    _communityWebBrowser.CoreWebView2.Navigate(WebUrl);
                    //禁用右键菜单
                    _communityWebBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    //禁用开发者工具
                    _communityWebBrowser.CoreWebView2.Settings.AreDevToolsEnabled = false;
                    //禁用使用 Ctrl + 鼠标滚轮 缩放页面
                    _communityWebBrowser.CoreWebView2.Settings.IsZoomControlEnabled = false;
                }
            }
            catch (System.Exception exception)
            {
                _aggregator.PublishOnUIThreadAsync(new ToastMsg(exception.Message));
            }
        }

        /// <summary>
        /// Runs whether or not close is true. Once the browser is disposed, the field is null and
        /// ViewRefresh does nothing.
        /// </summary>
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (_communityWebBrowser != null)
            {
                // 这会导致所有释放方法被执行  
                _communityWebBrowser.Dispose();
                // Clearing the field makes a second deactivation skip both disposal and the close
                // message.
                _communityWebBrowser = null;
                // Published only when a browser was present, so subscribers get one close message
                // per loaded browser.
                _aggregator.PublishOnUIThreadAsync(new EbsMsg() { IsClose = true });
            }
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            return base.OnActivateAsync(cancellationToken);
        }

        public void ViewRefresh()
        {
            // The null-conditional call does nothing before the view has loaded or after
            // deactivation.
            _communityWebBrowser?.Reload();
        }

        public void Show()
        {
            // Brings the existing window to the front only when the attached view is this window
            // type. Otherwise nothing happens.
            if (this.GetView() is CybeLix.RenbeNor.EbsCommunityWebWindowView view)
            {
                view.Activate();
            }
        }
    }
}

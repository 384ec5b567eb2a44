// Stands in for Caliburn.Micro's WPF platform (Caliburn.Micro.Platform): the bootstrapper and the WPF platform provider.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://caliburnmicro.com", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://caliburnmicro.com", "cal")]

namespace Caliburn.Micro
{
    /// <summary>Starts the framework inside the running WPF application.</summary>
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>The WPF application the bootstrapper serves.</summary>
        protected Application Application { get; set; }

        /// <summary>Installs the WPF platform provider and IoC hooks, then prepares the application.</summary>
        public void Initialize()
        {
            if (isInitialized)
                return;
            isInitialized = true;
            PlatformProvider.Current = new XamlPlatformProvider();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
            Configure();
            if (useApplication && (Application = Application.Current) != null)
                PrepareApplication();
        }

        protected virtual void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.DispatcherUnhandledException += OnUnhandledException;
            Application.Exit += OnExit;
        }

        protected virtual void Configure() { }

        protected virtual object GetInstance(Type service, string key) =>
            Activator.CreateInstance(service == typeof(IWindowManager) ? typeof(WindowManager) : service);

        protected virtual IEnumerable<object> GetAllInstances(Type service) => new[] { GetInstance(service, null) };

        protected virtual void BuildUp(object instance) { }

        protected virtual void OnStartup(object sender, StartupEventArgs e) { }

        protected virtual void OnExit(object sender, EventArgs e) { }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) { }
    }

    /// <summary>Runs framework work on the WPF dispatcher and ties view life to WPF elements.</summary>
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(System.Action action) => dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) =>
            dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(System.Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>The view itself, or the content of a window the window manager generated around it.</summary>
        public object GetFirstNonGeneratedView(object view) =>
            view is DependencyObject d && (bool)d.GetValue(View.IsGeneratedProperty) && view is System.Windows.Controls.ContentControl host ? host.Content : view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is not FrameworkElement element || element.IsLoaded)
            {
                handler(view);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) => { element.Loaded -= loaded; handler(view); };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is not FrameworkElement element)
            {
                handler(view);
                return;
            }
            EventHandler updated = null;
            updated = (s, e) => { element.LayoutUpdated -= updated; handler(view); };
            element.LayoutUpdated += updated;
        }

        /// <summary>A child of a conductor is closed by its conductor; a model whose view is a window closes that window.</summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if (viewModel is IChild { Parent: IConductor conductor })
                return ct => conductor.CloseItemAsync(viewModel, ct);
            var window = views.OfType<Window>().FirstOrDefault();
            if (window != null)
                return ct => { WindowManager.Close(window, dialogResult); return Task.CompletedTask; };
            return ct => Task.CompletedTask;
        }
    }
}

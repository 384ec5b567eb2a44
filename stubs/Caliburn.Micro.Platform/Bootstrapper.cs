// Stands in for Caliburn.Micro's WPF platform (Caliburn.Micro.Platform): the bootstrapper and the WPF platform provider.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://caliburnmicro.com", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://caliburnmicro.com", "cal")]

namespace Caliburn.Micro
{
    /// <summary>Starts the framework inside the running WPF application; the program's own bootstrapper derives from it.</summary>
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool started;

        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>The WPF application being served, taken from <see cref="Application.Current"/>.</summary>
        protected Application Application { get; private set; }

        /// <summary>Once only: WPF becomes Core's platform, <see cref="IoC"/> asks <see cref="GetInstance"/>, and the application's start and exit are listened to.</summary>
        public void Initialize()
        {
            if (started)
                return;
            started = true;
            PlatformProvider.Current = new WpfPlatform();
            IoC.GetInstance = GetInstance;
            Application = useApplication ? Application.Current : null;
            if (Application != null)
                PrepareApplication();
        }

        protected virtual void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.Exit += OnExit;
        }

        /// <summary>The service of the given type, for <see cref="IoC.Get{T}"/>.</summary>
        protected abstract object GetInstance(Type service, string key);

        protected virtual void OnStartup(object sender, StartupEventArgs e) { }

        protected virtual void OnExit(object sender, EventArgs e) { }
    }

    /// <summary>Core's view of WPF: the dispatcher, element load and layout moments, unwrapping made windows, closing shown windows.</summary>
    internal sealed class WpfPlatform : IPlatformProvider
    {
        private readonly Dispatcher ui = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(System.Action action) => ui.BeginInvoke(action);

        public void OnUIThread(System.Action action) => ui.Invoke(action);

        public Task OnUIThreadAsync(Func<Task> action) => ui.CheckAccess() ? action() : ui.InvokeAsync(action).Task.Unwrap();

        /// <summary>For a window the window manager made around a view, that view.</summary>
        public object GetFirstNonGeneratedView(object view) => WindowTie.Of(view) is { WrapsView: true } ? ((Window)view).Content : view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (view is not FrameworkElement { IsLoaded: false } element)
            {
                handler(view);
                return;
            }
            RoutedEventHandler next = null;
            next = (s, e) =>
            {
                element.Loaded -= next;
                handler(view);
            };
            element.Loaded += next;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (view is not FrameworkElement element)
            {
                handler(view);
                return;
            }
            EventHandler next = null;
            next = (s, e) =>
            {
                element.LayoutUpdated -= next;
                handler(view);
            };
            element.LayoutUpdated += next;
        }

        /// <summary>Closing a model closes the window the window manager showed it in (a dialog hands the result on); other views are left to Core.</summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            var tie = views.Select(WindowTie.Of).FirstOrDefault(t => t != null);
            return ct =>
            {
                tie?.Close(dialogResult);
                return Task.CompletedTask;
            };
        }
    }
}

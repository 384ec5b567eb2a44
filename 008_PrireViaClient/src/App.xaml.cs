/*
 * Builds the dependency-injection container at startup, then uses the command-line arguments to
 * choose between showing the update window and showing an error alert and exiting. There must be
 * at least five arguments, and the first must be "elabupdate". Positions 1 to 4 go to AppName,
 * CurVersion, Version and DownloadUrl, and an optional sixth fills NewInfo. MainWindow is resolved
 * through a factory that attaches a fresh MainWindowViewModel as its DataContext.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace PrireVia.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Typed shortcut, so other classes can reach ServiceProvider through App.Current without
        /// casting.
        /// </summary>
        public static new App Current => (App)Application.Current;

        public IServiceProvider ServiceProvider { get; private set; }

        public App()
        {
            Startup += new StartupEventHandler(App_Startup);
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Built before either branch because both branches resolve windows from it, and the
            // view model later resolves MessageWindow through it.
            ServiceProvider = ConfigureService();

            //开启消息窗口
            if (e.Args.Length<5|| e.Args[0] != "elabupdate")
            {
                var msg = ServiceProvider.GetService<MessageWindow>();
                // Alert is modal, so Shutdown runs only after the user dismisses it.
                msg.Alert("更新信息错误");
                App.Current.Shutdown();
            }
            else
            {
                var main = ServiceProvider.GetService<MainWindow>();
                // The cast succeeds because the factory in ConfigureService assigns the view model
                // as DataContext.
                var vm =main.DataContext as MainWindowViewModel;
                if(vm != null)
                {
                    vm.AppName = e.Args[1];
                    vm.Version = e.Args[3];
                    vm.CurVersion = e.Args[2];
                    vm.DownloadUrl = e.Args[4];
                    if (e.Args.Length > 5)
                        vm.NewInfo = e.Args[5];
                }
                main.Show();
            }
            
        }

        private static IServiceProvider ConfigureService()
        {
            IServiceCollection services = new ServiceCollection();
            services.AddTransient<MainWindowViewModel>();
            services.AddTransient((provider) =>
            {
                var window = new MainWindow
                {
                    DataContext = provider.GetService<MainWindowViewModel>()
                };
                return window;
            });
            services.AddTransient<MessageWindow>();
            return services.BuildServiceProvider();
        }
    }

}

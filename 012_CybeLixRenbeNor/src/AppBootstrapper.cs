/*
 * Starts and stops the WPF program around an ABP application that hosts the services and view
 * models. The constructor hooks the global exception handlers. On startup the ABP host is built on
 * a pool thread, the app permission check runs, the login window is resolved from the ABP
 * container and shown, and an update check follows. Caliburn's IoC lookups are answered from that
 * same container, so nothing can be resolved before InitAsync has set the host. On exit the host
 * is shut down and the action file is deleted.
 */
using RenbeNor.Domain;
using CybeLix.RenbeNor;
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Volo.Abp;
using Volo.Abp.Autofac;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 这是整个项目的启动类,所有ViewModel和Service的创建都交由它管理
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        /// <summary>
        /// The ABP host: null until InitAsync succeeds, and every service lookup in this class goes
        /// through it.
        /// </summary>
        private IAbpApplicationWithInternalServiceProvider _abpApplication;


        public AppBootstrapper()
            : base(useApplication: true)
        {
            // Initialize binds to Application.Current and, through PrepareApplication, to its
            // Startup and Exit events; Application is only set by this call, so the lines below
            // must come after it.
            Initialize();
            // Closing the main window ends the process even if other windows are still open.
            Application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            //异常
            Application.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            // Exceptions from tasks that nobody awaited arrive here when the task is finalized;
            // they are logged instead of escalating.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private async Task<bool> InitAsync()
        {
            // StartNew with an async lambda returns a task of a task: the await unwraps the outer
            // one, and .Result then blocks until the inner one yields its bool, so the host is
            // fully initialized when this method returns. TaskScheduler.Default runs the host
            // start-up on a pool thread.
            return (await Task.Factory.StartNew(async () =>
            {
                try
                {
                    // The logger is created first so that the start message and any fatal start-up
                    // error below are written to the file.
                    CreateLogger();

                    Log.Information("Starting RenbeNor Host.");

                    var application = await AbpApplicationFactory.CreateAsync<RenbeNorModule>(options =>
                    {
                        options.UseAutofac();
                        // dispose: true makes the logging provider dispose the Serilog logger when
                        // the host's services are disposed.
                        options.Services.AddLogging(loggingBuilder => loggingBuilder.AddSerilog(dispose: true));
                    });

                    _abpApplication = application;
                    await _abpApplication.InitializeAsync();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure in building or initializing the host is logged and returned as
                    // false instead of thrown, and OnStartup turns that into a shutdown.
                    Log.Fatal(ex, "Host terminated unexpectedly!");
                    return false;
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default)).Result;
        }

        /// <summary>
        /// 配置日志打印，使用Serilog
        /// </summary>
        private void CreateLogger()
        {
            // The path is relative, so the Logs folder is resolved against the current working
            // directory; with daily rolling, Serilog writes one date-stamped file per day from
            // this base name.
            var LogPath = "Logs/logs.txt";
            Log.Logger = new LoggerConfiguration()
                       .MinimumLevel.Information()
                       .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
                       .WriteTo.File(LogPath, rollingInterval: RollingInterval.Day)
                       .CreateLogger();

        }

        /// <summary>
        /// Caliburn's IoC (PortraitTrackAttribute's IoC.Get) resolves from the ABP container.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            // Throws if the type is not registered, and needs InitAsync to have set
            // _abpApplication first.
            return _abpApplication.Services.GetRequiredService(service);
        }

        protected override void PrepareApplication()
        {

            base.PrepareApplication();

            // Runs inside Initialize, before OnStartup and before the ABP host exists.
            CheckDumpRegistry();

        }

        /// <summary>
        /// 检查用于保存Dump文件的注册表项
        /// </summary>
        private void CheckDumpRegistry()
        {

            // The dump registry entries are only checked and written when the process runs as
            // administrator; otherwise the step is skipped without notice.
            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                if (!RetainedDumpHelper.IsDumpRegistryExist())
                {
                    RetainedDumpHelper.SetRegistryData();
                }
            }
        }


        /// <summary>
        /// 程序启动时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void OnStartup(object sender, StartupEventArgs e)
        {

            //初始化Abp
            var abpInitRes = await InitAsync();
            // If ABP fails to start, no login window is shown and the program ends.
            if (abpInitRes)
            {
                //验证应用权限
                await CheckAppAuth();
                // The await covers only the queuing and run of the delegate up to its first await,
                // because an async void lambda returns there, so CheckUpdate can start before the
                // login window is up.
                await base.Application.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    // 从Autofac依赖注入中取得窗口对象，并展示
                    LoginViewModel login = _abpApplication?.Services.GetRequiredService<LoginViewModel>();
                    var winManager = _abpApplication?.Services.GetRequiredService<IWindowManager>();
                    await winManager.ShowWindowAsync(login);
                }));
            }
            else
            {
                Application.Shutdown();
                return;
            }

            //检查更新
            await CheckUpdate();

        }

        protected override async void OnExit(object sender, EventArgs e)
        {
            //退出程序时调用
            // ABP's shutdown (004 logs out of the devices and cleans up the SDKs) runs to its end before the process exits.
            if (_abpApplication != null)
            {
                // Task.Run moves the shutdown off the UI thread, and Wait blocks until it ends, so
                // the async work never needs to resume on the dispatcher that Wait is holding.
                Task.Run(() => _abpApplication.ShutdownAsync()).Wait();
            }
            // The file removed here is the one PortraitTrackAttribute appends tracked actions to,
            // so its records last for one run of the program.
            DeleteActionFile();
            base.OnExit(sender, e);
        }
      
        private void DeleteActionFile()
        {
            if (System.IO.File.Exists(System.IO.Path.Combine(ConfigPath.ActionPath, ConfigPath.ActionFileName)))
            {
                System.IO.File.Delete(System.IO.Path.Combine(ConfigPath.ActionPath, ConfigPath.ActionFileName));
            }
        }

        /// <summary>
        /// 验证应用权限
        /// </summary>
        /// <returns></returns>
        private async Task CheckAppAuth()
        {
            //暂时添加软件权限的验证
            if (bool.Parse(Resource.NeedAuth))
            {
                var appVersion = AssemblyHelper.GetAssemableVersion();

                // Startup is only stopped when a response arrives whose AppAuth is false; a null
                // response or null Data lets the program go on.
                var appAuthRes = await _abpApplication.Services.GetRequiredService<IUserRepository>().CheckAppAuth(appVersion, Resource.Firm);
                if (appAuthRes != null && appAuthRes.Data != null && !appAuthRes.Data.AppAuth)
                {
                    MessageBox.Show("当前软件无权限", "提示", MessageBoxButton.OK); Application.Current.Shutdown();
                    // Kill ends the process at once after the Shutdown request, so nothing after
                    // CheckAppAuth in OnStartup runs.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();

                }
            }
        }

        /// <summary>
        /// 检查软件更新
        /// </summary>
        /// <returns></returns>
        private async Task CheckUpdate()
        {
            try
            {
                // Resource.AppCode must parse as an int. A FormatException here is caught like any
                // other error, and startup simply goes on without an update.
                var res = await this._abpApplication.Services.GetRequiredService<IVersionRepository>().
                    CheckUpdate(int.Parse(Resource.AppCode), Resource.AppKey);
                if (res == null || res.Data == null)
                {
                    return;
                }

                var data = res.Data;
                if (data.Status == UpdateStatusEnum.None)
                {
                    return;
                }
                // If the updater executable is missing from the update folder, the check ends
                // quietly, even for an important update.
                var updateFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "PrireVia.Client.exe");
                if (!System.IO.File.Exists(updateFile))
                {
                    return;
                }
                // Declining an Important update exits the program with code 0; declining an update
                // of any other status keeps it running.
                if (MessageBox.Show($"E-Lab MC发现新的版本{data?.Name},是否立即升级?", "提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    if (data.Status == UpdateStatusEnum.Important)
                    {
                        Environment.Exit(0);
                    }
                    return;
                }

                // "runas" with UseShellExecute asks for elevation. If the prompt is refused,
                // Process.Start throws, and the catch below leaves the program running.
                var startInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = updateFile,
                    UseShellExecute = true,
                    Verb = "runas"
                };
                // The updater receives six positional arguments in this order: two fixed tokens,
                // the current version, the new version's name, its download URL and its content
                // text. Null values become empty strings, so the count stays six.
                startInfo.ArgumentList.Add("elabupdate");
                startInfo.ArgumentList.Add("Obvodex");
                startInfo.ArgumentList.Add(Resource.VersionNum ?? string.Empty);
                startInfo.ArgumentList.Add(data?.Name ?? string.Empty);
                startInfo.ArgumentList.Add(data?.DownloadUrl ?? string.Empty);
                startInfo.ArgumentList.Add(data?.Content ?? string.Empty);
                System.Diagnostics.Process.Start(startInfo);
                // The program exits as soon as the updater has been launched.
                Environment.Exit(0);

            }
            catch (Exception)
            {
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //无法捕获的异常
            ExceptionHandler(e.ExceptionObject as Exception);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            //task线程内未捕获异常处理事件
            e.SetObserved();
            // SetObserved stops the exception from escalating; only the first inner exception of
            // the AggregateException is logged.
            ExceptionHandler(e.Exception.InnerException);
        }

        private void ExceptionHandler(Exception ex)
        {
            Log.Error("调用堆栈：\n" + ex.StackTrace + "\n\n\n异常信息：\n" + ex.Message);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the program running after the message box; the
            // exception is then logged with its full details.
            e.Handled = true;

            MessageBox.Show("异常信息：\n" + e.Exception.Message);
            Log.Error(e.Exception, "Unhandled exception!");

        }
    }
}

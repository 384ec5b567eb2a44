/*
 * Runs the update download. When the window loads, it creates update_tmp in the application's base
 * directory, names the file from AppName and Version, and streams DownloadUrl into it on a
 * background task, while a progress handler pushes percentages to DownloadProgress on the UI
 * thread. When the transfer ends, DownloadCompelet offers installation, then either launches the
 * file elevated or deletes it, and shuts the application down. Cancel stays enabled while progress
 * is below 100. AppName, Version and DownloadUrl must be set before the window loads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Windows;

namespace PrireVia.Client
{
    public partial class MainWindowViewModel : ObservableObject
    {
        [ObservableProperty]
        private string _version;

        [ObservableProperty]
        private string _curVersion;

        public string DownloadUrl { get; set; }

        /// <summary>
        /// Setting the generated DownloadProgress property also re-evaluates CancelCommand's
        /// CanExecute, so cancelling is disabled once progress reaches 100.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
        private int _downloadProgress;

        public string AppName { get; set; }

        private readonly string _saveDir = $"{AppDomain.CurrentDomain.BaseDirectory}update_tmp";

        private string _savePath;

        [ObservableProperty]
        private string _newInfo;

        public MainWindowViewModel()
        {

        }

        private async Task DownloadAsync()
        {
            try
            {
                if (!Directory.Exists(_saveDir))
                    Directory.CreateDirectory(_saveDir);
                // For example, AppName "Tool" and Version "2.1" give update_tmp\Tool_2.1.exe; any
                // earlier file of that name is removed first.
                _savePath = Path.Combine(_saveDir, AppName + "_" + Version + ".exe");
                if (File.Exists(_savePath))
                    File.Delete(_savePath);

                // 创建 HttpClient 实例
                //使用HttpClient的new HttpClient(new ProgressMessageHandler())重载函数创建的实例，
                //发送请求后，服务端侧会返回响应头，ProgressMessageHandler 是根据响应包的大小计算的。

                ProgressMessageHandler progress = new ProgressMessageHandler(new HttpClientHandler());
                progress.HttpReceiveProgress += (s, e) =>
                {
                    // The handler runs off the UI thread, so the bound property is set through the
                    // dispatcher; ProgressPercentage comes from the response's reported length.
                    App.Current.Dispatcher.Invoke(() => { DownloadProgress = e.ProgressPercentage; });
                };//请求进度回调监听

                // The task is started and not awaited, so DownloadAsync returns at once; the
                // continuation runs whether the transfer succeeds or faults and passes IsFaulted
                // on.
                Task.Run(async () =>
                {
                    using HttpClient client = new HttpClient(progress);
                    using var fs = new FileStream(_savePath, FileMode.Create);
                    await (await client.GetStreamAsync(DownloadUrl)).CopyToAsync(fs);
                }).ContinueWith((d) =>
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        DownloadCompelet(d.IsFaulted);
                    });
                });
            }
            catch
            {
            }

            await Task.CompletedTask;
        }

        private void DownloadCompelet(bool failed)
        {
            var msg = App.Current.ServiceProvider.GetService<MessageWindow>();
            // A failed download skips the prompt by short-circuit and goes to the delete branch.
            var confirm = !failed && msg.Confirm("下载完成，是否安装？");
            if (confirm)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = _savePath;
                // The "runas" verb with UseShellExecute asks Windows to start the installer
                // elevated; a declined prompt or a missing file makes Process.Start throw.
                startInfo.Verb = "runas";
                startInfo.UseShellExecute = true;
                try
                {
                    Process.Start(startInfo);
                }
                catch
                {
                    msg.Alert("启动安装程序失败");
                    App.Current.Shutdown();
                    return;
                }
            }
            else
            {
                try
                {
                    File.Delete(_savePath);
                }
                catch { }
            }
            // Reached after launching the installer or after cleanup, so the updater closes in
            // both cases.
            App.Current.Shutdown();
        }

        [RelayCommand]
        private async void WindowLoaded()
        {
            await DownloadAsync();
        }

        [RelayCommand(CanExecute = nameof(CanCancel))]
        private void Cancel()
        {
            var msg = App.Current.ServiceProvider.GetService<MessageWindow>();
            var confirm = msg.Confirm("正在更新中，确认取消吗？");
            if (confirm)
                Environment.Exit(0);
        }

        private bool CanCancel()
        {
            return DownloadProgress < 100;
        }
    }
}

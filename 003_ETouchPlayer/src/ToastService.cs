/*
 * Shows each toast on its own STA thread with its own dispatcher, apart from the application's UI
 * thread. ShowAsync first reads, on the application dispatcher, the screen point 40 units below
 * the top centre of the active window (or the main window) and that window's DPI. It then starts a
 * background thread that creates a ToastWindow, registers it in toastWindows, passes it the point
 * converted to 96-DPI units, and runs a dispatcher loop. The window's Closed handler calls Remove
 * and shuts that loop down, which lets the thread end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using LorvaVel;

namespace ETouch.Player
{
    /// <summary>
    /// toast弹窗 调用者必须是在UI线程
    /// 这是一个异步的静态类，等待show任务
    /// </summary>  
    public static class ToastService
    {
        /// <summary>
        /// Open toasts. The count gives each new toast its stacking slot. The list is touched from
        /// several toast threads, so every access locks on the list.
        /// </summary>
        internal static readonly List<ToastWindow> toastWindows = [];

        /// <summary>
        /// 非阻塞，异步方式
        /// </summary>
        /// <param name="msg">弹出信息</param>
        /// <param name="toastType">信息类型</param> 
        /// <param name="duration">显示持续时间 单位 毫秒</param>
        /// <returns>无返回结果的异步任务</returns>
        public static async Task ShowAsync(string msg, ToastType toastType = ToastType.None, int duration = 2000)
        {
            LogHelper.Info($"创建Toast之前 总线程数:{Process.GetCurrentProcess().Threads.Count}");
            Point? position = default;
            var dpi = (96u, 96u);
            int? totalNum = 0;
            await Application.Current.Dispatcher.InvokeAsync(
                () =>
                {
                    var currentApp = Application.Current;
                    var ownerWindow = currentApp.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
                        ?? currentApp.MainWindow;
                    position = ownerWindow?.PointToScreen(new Point((ownerWindow?.ActualWidth ?? 0) / 2D, 40));
                    dpi = DpiHelper.GetDpiFromHwnd(new WindowInteropHelper(ownerWindow).Handle);
                    lock (toastWindows) totalNum = toastWindows?.Count;
                });

            var thread = new Thread(() =>
            {
                var toastWindow = new ToastWindow();
                // The slot is the count read under the same lock as the add, so two toasts started
                // together get different slots.
                lock (toastWindows) { totalNum = toastWindows.Count; toastWindows.Add(toastWindow); }
                toastWindow.SetParams(
                    toastType,
                    msg,
                    (position?.X ?? 0) * 96d / dpi.Item1,
                    (position?.Y ?? 0) * 96d / dpi.Item2,
                    duration,
                    totalNum);
                toastWindow.Show();
                // Blocks this thread in a message loop until ToastWindow_Closed calls
                // InvokeShutdown.
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            LogHelper.Info($"创建Toast之后 总线程数:{Process.GetCurrentProcess().Threads.Count}");
            await Task.Yield();
        }

        internal static void Remove(ToastWindow view)
        {
            lock (toastWindows) toastWindows?.Remove(view);
        }
    }
}

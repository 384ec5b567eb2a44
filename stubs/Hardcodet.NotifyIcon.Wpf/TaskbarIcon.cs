// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon and BalloonIcon; the tray icon itself is H.NotifyIcon.Wpf's.
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Balloon symbol of a tray notification.
    /// </summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Tray icon (H.NotifyIcon.Wpf's) with the balloon call the program makes.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var icon = symbol switch
            {
                BalloonIcon.Info => NotificationIcon.Info,
                BalloonIcon.Warning => NotificationIcon.Warning,
                BalloonIcon.Error => NotificationIcon.Error,
                _ => NotificationIcon.None
            };
            ShowNotification(title, message, icon);
        }
    }
}

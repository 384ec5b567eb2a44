using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 加载提示：通过主窗口（Shell）的等待遮罩显示/隐藏“加载中...”
    /// </summary>
    public static class ToastLoadingExtensions
    {
        public static Task ToastLoading(this Screen screen, bool show)
        {
            if (Application.Current?.MainWindow?.DataContext is IHandle<ShowProcessWaitMsg> shell)
            {
                return shell.HandleAsync(new ShowProcessWaitMsg(show ? "加载中..." : ""), CancellationToken.None);
            }
            return Task.CompletedTask;
        }
    }
}

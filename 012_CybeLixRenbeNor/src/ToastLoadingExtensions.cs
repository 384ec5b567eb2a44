using System.Threading.Tasks;
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 加载提示：通过 ShowProcessWaitMsg 显示/隐藏主窗口的“加载中...”遮罩
    /// </summary>
    public static class ToastLoadingExtensions
    {
        public static Task ToastLoading(this Screen screen, bool show)
        {
            return IoC.Get<IEventAggregator>().PublishOnUIThreadAsync(new ShowProcessWaitMsg(show ? "加载中..." : ""));
        }
    }
}

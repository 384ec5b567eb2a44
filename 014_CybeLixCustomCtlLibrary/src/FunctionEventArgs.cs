using System.Windows;

namespace CybeLix.CustomCtlLibrary
{
    /// <summary>
    /// 携带一个值的路由事件参数
    /// </summary>
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info)
        {
            Info = info;
        }

        public FunctionEventArgs(RoutedEvent routedEvent, object source, T info) : base(routedEvent, source)
        {
            Info = info;
        }

        public T Info { get; set; }
    }
}

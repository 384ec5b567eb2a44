using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 信号管理
    /// </summary>
    public abstract class BaseSignalManageModule : Screen
    {
        /// <summary>
        /// 页签序号
        /// </summary>
        public abstract int Index { get; }
    }
}

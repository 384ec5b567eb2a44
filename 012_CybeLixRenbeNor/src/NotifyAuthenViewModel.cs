/*
 * Prompts the user to authenticate. ShowAuthenWinAsync resolves a fresh AuthenViewModel from the
 * scope, shows it as a modal dialog, and closes this prompt only after that dialog is dismissed.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// NotifyAuthenViewModel：提示认证业务视图模型
    /// </summary>
    public class NotifyAuthenViewModel : Screen
    {
        #region 1、字段

        private readonly ILifetimeScope _lifetimeScope;

        private readonly IWindowManager _windowManager;
        #endregion

        #region 2、构造函数
        /// <summary>
        /// 重构函数
        /// </summary>
        public NotifyAuthenViewModel(ILifetimeScope lifetimeScope, IWindowManager windowManager)
        {
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
        }
        #endregion

        #region 3、方法

        /// <summary>
        /// 显示认证窗口
        /// </summary>
        public async Task ShowAuthenWinAsync()
        {
            var authenViewModel = _lifetimeScope.Resolve<AuthenViewModel>();
            await _windowManager.ShowDialogAsync(authenViewModel);
            // Reached only once the authentication dialog's await completes, so the prompt stays
            // open behind it until then.
            await TryCloseAsync();
        }
        #endregion
    }
}

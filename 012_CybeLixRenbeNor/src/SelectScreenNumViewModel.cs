/*
 * Backs the screen-count picker dialog. On load it shows the cached current screen type. When a
 * type is chosen, it stores that type in the cache, awaits the caller-supplied SelectScreenAction
 * and then closes the dialog.
 */
using Caliburn.Micro;
using System;
using System.Threading.Tasks;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class SelectScreenNumViewModel: Screen
    {
        #region 属性
        private ScreenType _selectedScreenType;
        public ScreenType SelectedScreenType
        {
            get
            {
                return _selectedScreenType;
            }
            set
            {
                if (_selectedScreenType == value) return;
                _selectedScreenType = value;
                NotifyOfPropertyChange(() => SelectedScreenType);
            }
        }

        private bool _isShowOneScreenButton;

        public bool IsShowOneScreenButton
        {
            get
            {
                return _isShowOneScreenButton;
            }

            set
            {
                if (_isShowOneScreenButton == value) return;
                _isShowOneScreenButton = value;
                NotifyOfPropertyChange(() => IsShowOneScreenButton);
            }
        }
        #endregion

        #region 方法
        public async Task SelectScreenNum(ScreenType screenType)
        {
            // The cache is updated before the callback runs, so the choice is kept even when no
            // callback is set; a null callback is replaced by a completed task so the await still
            // works.
            _cacheAccessor.CurScreenType = screenType;
            await (SelectScreenAction?.Invoke(screenType) ?? Task.CompletedTask);
            await this.TryCloseAsync();
        }
        #endregion

        /// <summary>
        /// False when the app key is "RenbeNor" and true otherwise, which is the reverse of what the
        /// name suggests.
        /// </summary>
        public bool IsRenbeNor
        {
            get
            {
                if (Resource.AppKey == "RenbeNor")
                {
                    return false;
                }
                return true;
            }
        }

        #region 选择屏幕类型回调
        /// <summary>
        /// Set by whoever opens the dialog before a choice is made; without it, the dialog still
        /// records the type and closes.
        /// </summary>
        public Func<ScreenType, Task> SelectScreenAction;
        #endregion

        private readonly CacheAccessor _cacheAccessor;
        public SelectScreenNumViewModel(CacheAccessor cacheAccessor)
        {
            this._cacheAccessor = cacheAccessor;
        }
        protected override void OnViewLoaded(object view)
        {
            // The selection is read from the cache at each view load rather than in the
            // constructor, so it reflects the latest stored type.
            this.SelectedScreenType = _cacheAccessor.CurScreenType;
            base.OnViewLoaded(view);
        }
    }
}

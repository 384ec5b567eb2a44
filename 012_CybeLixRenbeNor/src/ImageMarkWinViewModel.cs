/*
 * Runs a marking window that hosts a marking menu and a screen-mark child, keeping both active
 * together, and steps through a list of image paths by a 1-based CurrentNum. The constructor
 * points the menu at the same screen-mark instance and hands it ExitEvent as its exit callback.
 * SetImageViewParams must run before the view loads, because OnViewLoaded calls SetDefaultImage,
 * which reads the list at CurrentNum - 1. Moving to the previous or next image clears the marks
 * before switching, and a toast is posted instead when the end is reached. Deactivation resets the
 * position and image and closes and drops both children.
 */
using Caliburn.Micro;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows;
using System.ComponentModel;
using Infrastructure;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 添加标记
    /// </summary>
    public class ImageMarkWinViewModel : Conductor<Screen>.Collection.AllActive
    {
        /// <summary>
        /// Image being marked, built from a file URI by BitmapFrame.Create.
        /// </summary>
        private System.Windows.Media.ImageSource _markImageSource;

        /// <summary>
        /// 标记的图片源
        /// </summary>
        public System.Windows.Media.ImageSource MarkImageSource
        {
            get { return _markImageSource; }
            set
            {
                if (Equals(_markImageSource, value))
                    return;
                _markImageSource = value;
                NotifyOfPropertyChange(() => MarkImageSource);
            }
        }

        /// <summary>
        /// Row height of the marking menu: 55 from the constructor, or 0 when SetImageViewParams
        /// hides the mark tool.
        /// </summary>
        private GridLength _menuHeight;

        /// <summary>
        /// 标记菜单的高度
        /// </summary>
        public GridLength MenuHeight
        {
            get
            {
                return _menuHeight;
            }
            set
            {
                if (this._menuHeight == value)
                {
                    return;
                }

                this._menuHeight = value;
                this.NotifyOfPropertyChange(() => this.MenuHeight);
            }
        }

        /// <summary>
        /// Starts true and changes only through SetImageViewParams.
        /// </summary>
        private bool _isShowScreenMark = true;

        /// <summary>
        /// 是否显示标记工具
        /// </summary>
        public bool IsShowScreenMark
        {
            get
            {
                return this._isShowScreenMark;
            }

            set
            {
                if (this._isShowScreenMark == value)
                {
                    return;
                }

                this._isShowScreenMark = value;
                this.NotifyOfPropertyChange(() => this.IsShowScreenMark);
            }
        }

        private MarkMenuViewModel markMenuModel;

        /// <summary>
        /// 标记菜单模型
        /// </summary>
        public MarkMenuViewModel MarkMenuModel
        {
            get { return markMenuModel; }
            set
            {
                if (Equals(markMenuModel, value))
                    return;
                markMenuModel = value;
                NotifyOfPropertyChange(() => MarkMenuModel);
            }
        }

        private ScreenMarkViewModel markImageModel;

        /// <summary>
        /// 屏幕标记模型
        /// </summary>
        public ScreenMarkViewModel ScreenMarkModel
        {
            get { return markImageModel; }
            set
            {
                if (Equals(markImageModel, value))
                    return;
                markImageModel = value;
                NotifyOfPropertyChange(() => ScreenMarkModel);
            }
        }

        /// <summary>
        /// 事件通知
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// 1-based position in CompareFileCollections, so 3 shows the entry at index 2; reset to 0
        /// on deactivation.
        /// </summary>
        private int currentNum;

        /// <summary>
        /// 当前标记的第几张
        /// </summary>
        public int CurrentNum
        {
            get { return currentNum; }
            set
            {
                if (currentNum == value)
                    return;
                currentNum = value;
                NotifyOfPropertyChange(() => CurrentNum);
            }
        }

        /// <summary>
        /// Each entry is passed to new System.Uri, so it must be a string Uri accepts, such as an
        /// absolute file path.
        /// </summary>
        private BindableCollection<string> compareFileCollections;

        /// <summary>
        /// 标记图片列表
        /// </summary>
        public BindableCollection<string> CompareFileCollections
        {
            get { return compareFileCollections; }
            set
            {
                if (Equals(compareFileCollections, value))
                    return;
                compareFileCollections = value;
                NotifyOfPropertyChange(() => CompareFileCollections);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="markMenuViewModel"></param>
        /// <param name="screenMarkViewModel"></param>
        public ImageMarkWinViewModel(IEventAggregator eventAggregator, MarkMenuViewModel markMenuViewModel,
            ScreenMarkViewModel screenMarkViewModel)
        {
            DisplayName = "标记";
            this.MenuHeight = new GridLength(55);
            this.eventAggregator = eventAggregator;
            MarkMenuModel = markMenuViewModel;
            ScreenMarkModel = screenMarkViewModel;
            // The menu draws on the same screen-mark instance that this window shows.
            MarkMenuModel.MarkScreen = ScreenMarkModel;
            // The menu's Exit calls this, which closes this window.
            MarkMenuModel.ScreenMarkExitAction = ExitEvent;
            ActivateItemAsync(MarkMenuModel);
            ActivateItemAsync(ScreenMarkModel);
        }

        /// <summary>
        /// 销毁菜单
        /// </summary>
        /// <param name="close"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Clears the position, list and image so no old state stays on this instance.
            CurrentNum = 0;
            CompareFileCollections = null;
            MarkImageSource = null;
            // The children are closed before their references are dropped, which runs
            // MarkMenuViewModel's own deactivation: it clears its callbacks and the marks.
            await this.DeactivateItemAsync(MarkMenuModel, true);
            await this.DeactivateItemAsync(ScreenMarkModel, true);
            MarkMenuModel = null;
            ScreenMarkModel = null;
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// 退出事件
        /// </summary>
        public async void ExitEvent()
        {
            // async void so the method fits the parameterless Action the menu stores.
            await TryCloseAsync();
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            // Needs CompareFileCollections and a CurrentNum of at least 1 already set; with a null
            // list or CurrentNum 0 the lookup throws.
            this.SetDefaultImage();
            if (view is ImageMarkWinView obj)
            {
                // Gives the menu the view's element, which it renders when saving a marked image.
                this.MarkMenuModel.ScreenMarkItemControl = obj.ImageMarkItemControl;
            }
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// 设置默认图片
        /// </summary>
        private void SetDefaultImage()
        {
            // Converts the 1-based position to the 0-based index ElementAt needs.
            string url = CompareFileCollections.ElementAt(CurrentNum - 1);
            MarkImageSource = BitmapFrame.Create(new System.Uri(url));
        }

        /// <summary>
        /// 上一张图片
        /// </summary>
        public void PreImageEvent()
        {
            // On the first image, only a toast is posted and the position stays the same.
            if (CurrentNum == 1)
            {
                eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已经是第一个资源啦!", "", "", 0));
            }
            else
            {
                // Marks are cleared before the image changes so they do not carry over to the next
                // image.
                MarkMenuModel.ClearMark();
                CurrentNum--;
                // For example, CurrentNum 4 becomes 3 and the entry at index 2 is loaded.
                string url = CompareFileCollections.ElementAt(CurrentNum - 1);
                MarkImageSource = BitmapFrame.Create(new System.Uri(url));
            }
        }

        /// <summary>
        /// 下一张图片
        /// </summary>
        public void NextImageEvent()
        {
            // The count equals the last 1-based position, so with 5 images this branch runs at
            // CurrentNum 5.
            if (CurrentNum == CompareFileCollections.Count())
            {
                eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已经是最后一个资源啦!", "", "", 0));
            }
            else
            {
                MarkMenuModel.ClearMark();
                CurrentNum++;
                string url = CompareFileCollections.ElementAt(CurrentNum - 1);
                MarkImageSource = BitmapFrame.Create(new System.Uri(url));
            }
        }

        /// <summary>
        /// 设置展示Image参数数据
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="isShowScreenMark"></param>
        /// <param name="data"></param>
        /// <param name="currentNum"></param>
        internal void SetImageViewParams(string displayName, bool isShowScreenMark, string[] data, int currentNum)
        {
            this.DisplayName = displayName;
            this.IsShowScreenMark = isShowScreenMark;
            // With the tool hidden, the menu row shrinks to zero height; true leaves the current
            // height unchanged.
            if (!this.IsShowScreenMark)
            {
                this.MenuHeight = new GridLength(0);
            }
            // The array is copied into a new bindable list, which replaces any previous one.
            CompareFileCollections = new BindableCollection<string>(data);
            // currentNum is 1-based, and SetDefaultImage later reads index currentNum - 1.
            CurrentNum = currentNum;
        }
    }
}

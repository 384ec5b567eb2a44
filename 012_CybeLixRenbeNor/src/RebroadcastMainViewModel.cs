/*
 * Drives a rebroadcast screen that shows one video material per device in the selected scene's
 * layout, along with a background image, a screen mark overlay and a voice call window. When
 * activated, it loads the scene list from the repository and applies the first scene.
 * ChangeSceneAsync closes materials whose device is not in the new layout, moves and re-animates
 * the ones already shown, and resolves, activates and starts new ones from the Autofac scope. All
 * materials live in the conductor's Items, so deactivation stops their playback before closing
 * them. OpenVoiceCall reads the bound IsOpenVoiceCall flag to decide whether to open or tear down
 * the single voice window it holds.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Media;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AllActive keeps every material in Items active at the same time. Closing one through
    /// DeactivateItemAsync with close set to true also removes it from Items.
    /// </summary>
    public class RebroadcastMainViewModel: Conductor<BaseMaterialViewModel>.Collection.AllActive
    {
        private readonly IRebroadcastRepository _rebroadcastRepository;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Supplies HikRealplayMaterialViewModel and RebroadcastVoiceViewModel instances, resolved
        /// on demand by ChangeSceneAsync and OpenVoiceCall.
        /// </summary>
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;

        private string _backgroundImageUrl;
        private bool _canDropSource; //当前是否能拖动
        private BindableCollection<Scene> _scenes;
        private Scene _selectedScene;
        /// <summary>
        /// Holds the one open voice window, or null. OpenVoiceCall deactivates, closes and disposes
        /// it before replacing or dropping it.
        /// </summary>
        private RebroadcastVoiceViewModel voiceMRViewModel;
        private ScreenMarkViewModel _markView; //标识
        private bool _isShowScreenMarkView; //是否显示标识
        private BaseMaterialViewModel _selectedMaterial; //当前选中的
        private bool _isOpenVoiceCall; //是否开启通话

        /// <summary>
        /// Holds either the bundled pack URI set when the view loads or a local file path picked in
        /// ChangeBackgroundImageUrl. The ordinal comparison skips the change notification when the
        /// text is identical.
        /// </summary>
        public string BackgroundImageUrl { 
            get {
                return this._backgroundImageUrl; 
            }
            set{
                if (string.Equals(
                        this._backgroundImageUrl,
                        value,
                        StringComparison.Ordinal))
                    return;

                this._backgroundImageUrl = value;
                this.NotifyOfPropertyChange(nameof(BackgroundImageUrl));
            }
        }

        public bool CanDropSource {
            get
            {
                return this._canDropSource;
            }
            set {
                if (this._canDropSource == value)
                    return;
                this._canDropSource = value;
                this.NotifyOfPropertyChange(nameof(CanDropSource));
            }
        }

        public BindableCollection<Scene> Scenes {
            get
            {
                return this._scenes;
            }
            set
            {
                if (Equals(this._scenes, value))
                    return;
                this._scenes = value;
                this.NotifyOfPropertyChange(nameof(Scenes));
            }
        }

        public Scene SelectedScene {
            get {
                return this._selectedScene;
            }
            set {
                if (Equals((object)this._selectedScene, (object)value))
                    return;
                this._selectedScene = value;
                this.NotifyOfPropertyChange(nameof(SelectedScene));
            }
        }

        #region 标识
        public ScreenMarkViewModel MarkView {
            get { return _markView; }
            set
            {
                if (Equals(_markView, value)) return;
                _markView = value;
                NotifyOfPropertyChange(nameof(MarkView));
            }
        }

        public bool IsShowScreenMarkView {
            get { return _isShowScreenMarkView; }
            set {
                if (_isShowScreenMarkView == value)
                    return;
                _isShowScreenMarkView = value;
                NotifyOfPropertyChange(nameof(IsShowScreenMarkView));
            }
        }
        #endregion
      

        #region 输入输出

        public BaseMaterialViewModel SelectedMaterial {
            get { return _selectedMaterial; }
            set {
                if (Equals(_selectedMaterial, value)) return;
                _selectedMaterial = value;
                NotifyOfPropertyChange(nameof(SelectedMaterial));
            }
        }

        /// <summary>
        /// Bound toggle state that OpenVoiceCall reads as the requested state, and resets to false
        /// whenever opening a call fails.
        /// </summary>
        public bool IsOpenVoiceCall {
            get { return _isOpenVoiceCall; }
            set {
                if (_isOpenVoiceCall == value) return;
                _isOpenVoiceCall = value;
                NotifyOfPropertyChange(nameof(IsOpenVoiceCall));
            }
        }

        #endregion

        public RebroadcastMainViewModel(ScreenMarkViewModel screenMarkModel,
            IRebroadcastRepository rebroadcastRepository,
            IEventAggregator eventAggregator,
            ILifetimeScope lifetimeScope,
            IWindowManager windowManager
            ) { 
            this._rebroadcastRepository = rebroadcastRepository;
            _eventAggregator = eventAggregator;
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;

            // Set through the property so the view is notified. OnViewLoaded later styles this
            // same instance, so it must not be null.
            MarkView = screenMarkModel;
        }

        protected override void OnViewLoaded(object view)
        {
            // Styling waits until the view exists: a 10-unit gray mark and the bundled background
            // image.
            MarkView.Thickness = 10;
            MarkView.MarkColor = Brushes.Gray;
            BackgroundImageUrl = "pack://application:,,,/RenbeNor;component/Resources/background.jpg";
            base.OnViewLoaded(view);
        }

        protected override async Task OnActivateAsync(
         CancellationToken cancellationToken){
            try
            {
                // Scenes are replaced only when the status code equals the expected success value
                // and at least one scene came back; otherwise the previous list stays. Any
                // exception is swallowed.
                var response = await this._rebroadcastRepository.ListSceneAsync();
                 if(response.StatusCode == "000000" && response.Data?.Count > 0)
                {
                    this.Scenes = new BindableCollection<Scene>(response.Data);
                    this.SelectedScene = this.Scenes.FirstOrDefault();

                    // Applying the first scene here creates its materials and starts them playing
                    // straight away.
                    await this.ChangeSceneAsync(this.SelectedScene);
                }
            }
            catch (Exception) { }
        }


        protected override async Task OnDeactivateAsync(
            bool close,
            CancellationToken cancellationToken)
        {
            // Stops playback and closes every material before the conductor's own deactivation
            // runs.
            await this.DeactiveMany(this.Items);
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Reconciles Items with the scene's layouts by device id instead of rebuilding them, so
        /// materials that stay in the scene keep playing. For example, if Items hold devices A and
        /// B and the new scene lists B and C, then A is stopped and closed, B is moved and
        /// re-animated, and C is created and started.
        /// </summary>
        public async Task ChangeSceneAsync(Scene scene)
        {
            try
            {
                if (scene == null || scene.Layouts?.Count <= 0)
                    return;

                //停用不存在的元素
                var findItemis = this.Items.Where(d => !scene.Layouts.Exists(x => x.DeviceId == d.Id));
                await this.DeactiveMany(findItemis);

                for (int i = 0; i < scene.Layouts.Count; i++)
                {
                    var matItem = scene.Layouts[i];
                    // A layout is matched to an existing material on its device's DeviceId. The
                    // match then takes the layout's new position, size and animation type.
                    var find = this.Items.FirstOrDefault(d => d.Id == matItem.Device?.DeviceId);
                    if (find != null)
                    {
                        find.UpdataLocaiton(matItem.Left, matItem.Top, matItem.Width, matItem.Height);
                        find.AnimationType = (AnimationType)matItem.Animation;
                        find.BeginAnimation(false);
                    }
                    else
                    {
                        // A layout without a device has nothing to play, so it is skipped.
                        if (matItem.Device == null)
                            continue;
                        var materialViewModel = this._lifetimeScope.Resolve<HikRealplayMaterialViewModel>();
                        materialViewModel.Id = matItem.Device.DeviceId;
                        materialViewModel.X = matItem.Left;
                        materialViewModel.Y = matItem.Top;
                        materialViewModel.Width = matItem.Width;
                        materialViewModel.Height = matItem.Height;
                        materialViewModel.Id = matItem.Device.DeviceId;
                        materialViewModel.Device = matItem.Device;
                        materialViewModel.AnimationType = (AnimationType)scene.Layouts[i].Animation;
                        // Activation adds the material to Items before its animation begins and
                        // playback starts.
                        await this.ActivateItemAsync(materialViewModel);
                        materialViewModel.BeginAnimation(false);
                        await materialViewModel.StartPlayAsync();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #region 业务

        /// <summary>
        /// Opens a file picker limited to jpg, png and jpeg files. Cancelling leaves the current
        /// background unchanged.
        /// </summary>
        public void ChangeBackgroundImageUrl()
        {
            var ofd = new OpenFileDialog();
            ofd.Title = "选择图片";
            ofd.Filter = "Image Files|*.jpg;*.png;*.jpeg|jpg文件|*.jpg|png文件|*.png|jpeg文件|*.jpeg";

            ofd.FileName = string.Empty;
            ofd.RestoreDirectory = true;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                this.BackgroundImageUrl = ofd.FileName;
            }
        }

        public void ShowScreenMarkView()
        {
            // Each call flips the overlay's visibility.
            IsShowScreenMarkView = !IsShowScreenMarkView;
        }

        /// <summary>
        /// 打开语音通话
        /// </summary>
        public async Task OpenVoiceCall()
        {
            // With no selected material, the toggle is turned back off.
            if (SelectedMaterial == null)
            {
                IsOpenVoiceCall = false;
                return;
            }

            // Only HikRealplay materials carry a device. Any other material type makes the method
            // return with the flag left as it was.
            var material = SelectedMaterial as HikRealplayMaterialViewModel;

            if (material != null)
            {
                var device = material.Device;

                try
                {
                    // A call needs the material to be playing; otherwise a toast asks the user to
                    // open the source first.
                    if (material.GetPlayStatus())
                    {
                        //验证是否配置语音资源
                        if (device.VoiceChannelType == VoicChannelType.Dahua)
                        {
                            if (device.VoiceChannel == null)
                            {
                                //没有配置语音
                                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置语音通道"));
                                IsOpenVoiceCall = false;
                                return;
                            }
                        }
                        else if (device.VoiceChannelType == VoicChannelType.Trtc)
                        {
                            if (device.TrtcChannel == null)
                            {
                                //没有配置语音
                                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置TRTC语音通道"));
                                IsOpenVoiceCall = false;
                                return;
                            }

                            if (string.IsNullOrEmpty(device.TrtcChannel.RoomId))
                            {
                                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("未配置房间号"));
                                IsOpenVoiceCall = false;
                                return;
                            }
                        }

                        // The flag already holds the requested state: true opens a new call, false
                        // hangs up.
                        if (IsOpenVoiceCall)
                        {
                            // Any earlier window is deactivated, closed and disposed first, so
                            // only one call window is held at a time.
                            if (voiceMRViewModel != null)
                            {
                                await voiceMRViewModel.DeactivateAsync(true);
                                await voiceMRViewModel.TryCloseAsync();
                                await voiceMRViewModel.Dispose();
                                voiceMRViewModel = null;
                            }

                            voiceMRViewModel = this._lifetimeScope.Resolve<RebroadcastVoiceViewModel>();

                            if (await voiceMRViewModel.InitDevice(material.Device))
                            {
                                await this._windowManager.ShowWindowAsync(voiceMRViewModel);
                            }
                            else
                            {
                                IsOpenVoiceCall = false;
                            }

                            // After a three-second wait, the call counts as failed if the window
                            // is not online, and the toggle is reset. The wait also runs when
                            // InitDevice returned false.
                            await Task.Delay(3 * 1000);

                            if (voiceMRViewModel != null && !voiceMRViewModel.IsOnline)
                            {
                                IsOpenVoiceCall = false;
                                return;
                            }
                        }
                        else
                        {
                            if (voiceMRViewModel != null)
                            {
                                await voiceMRViewModel.DeactivateAsync(true);
                                await voiceMRViewModel.TryCloseAsync();
                                await voiceMRViewModel.Dispose();
                            }
                            voiceMRViewModel = null;

                            IsOpenVoiceCall = false;
                        }

                    }
                    else
                    {
                        //请先打开资源文件
                        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先打开资源文件"));
                        IsOpenVoiceCall = false;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only written to the console; the flag keeps whatever value it
                    // had.
                    Console.WriteLine(ex.Message);
                }

            }
        }

        #endregion

        #region Help 

        /// <summary>
        /// Copies the items to a list first, then for each one stops playback if it is a video
        /// material and closes it. An exception ends the loop quietly, so any items after it stay
        /// open.
        /// </summary>
        private async Task DeactiveMany(IEnumerable<BaseMaterialViewModel> items)
        {
            try
            {
                var itemList = items.ToList();
                for (int i = 0; i < itemList.Count; i++)
                {
                    var item = itemList[i];
                    if (item is HikRealplayMaterialViewModel deviceMaterial)
                        await deviceMaterial.StopPlayAsync();
                    await this.DeactivateItemAsync(item, close: true);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}

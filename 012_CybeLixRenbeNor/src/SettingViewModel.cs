/*
 * Backs the settings module: it hosts the ordered child setting screens, fills the option tables
 * for friend-add permission, render mode and screen-record mode, and copies values from
 * Setting.SettingConfig into bindable properties. OnInitializeAsync runs the fill steps in a fixed
 * order because later steps read what earlier ones built; for example, the saved audio devices can
 * only be matched once the device lists are loaded. Each Select handler writes a changed value
 * back into the shared SettingConfig and saves it. The permission handler instead calls the TIM
 * SDK and updates the injected user only on success. OnActivateAsync uses the IsOpenShort flag to
 * choose which child screen to show.
 */
using Autofac;
using Caliburn.Micro;
using Infrastructure;
using NLog;
using ScreenRecorderLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TIM;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Conducts the BaseSettingViewModel children in Items and adds the settings properties that
    /// its own view binds to.
    /// </summary>
    public class SettingViewModel : BaseModuleViewModel
    {
        /// <summary>
        /// Each backing field below is changed only through its property setter, so the view always
        /// receives a change notification.
        /// </summary>
        private string version;

        private string photoPath;

        private string screenPath;

        private int renderWay;

        private bool isScreenRecordAudioEnable;

        private int selectedScreenRecordModeIndex;

        private int permissionSelectedIndex;

        private BindableCollection<AudioDevice> inputAudioDevices
            = new BindableCollection<AudioDevice>();

        private BindableCollection<AudioDevice> outputAudioDevices =
            new BindableCollection<AudioDevice>();

        private AudioDevice selectInputAudioDevice;

        private AudioDevice selectOutputAudioDevice;

        /// <summary>
        /// Key is the permission value sent to the TIM profile call (1 to 3); the value is the text
        /// shown for it.
        /// </summary>
        private Dictionary<int, string> permissionDic = new Dictionary<int, string>();

        private Dictionary<int, string> renderTypes = new Dictionary<int, string>();

        private Dictionary<int, string> screenRecordModes = new Dictionary<int, string>();

        /// <summary>
        /// Logger for this class, created once per instance.
        /// </summary>
        private readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly AboutObvoDexViewModel aboutObvoDexViewModel;

        /// <summary>
        /// The same user object that SelectPermissionEvent updates, so its Permission always holds
        /// the last value the SDK accepted.
        /// </summary>
        private global::RenbeNor.Domain.User userInfo;

        /// <summary>
        /// One-shot request, set from outside before activation, to open the shortcut screen
        /// instead of the common settings screen; it is cleared after use and on deactivation.
        /// </summary>
        public bool IsOpenShort;

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                // Ordinal comparison skips the notification when the text is unchanged; the other
                // setters here follow the same early-return pattern.
                if (string.Equals(version, value, StringComparison.Ordinal))
                {
                    return;
                }

                version = value;
                NotifyOfPropertyChange(() => Version);
            }
        }

        /// <summary>
        /// 拍照路径
        /// </summary>
        public string PhotoPath
        {
            get
            {
                return photoPath;
            }
            set
            {
                if (string.Equals(photoPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                photoPath = value;
                NotifyOfPropertyChange(() => PhotoPath);
            }
        }

        /// <summary>
        /// 录屏路径
        /// </summary>
        public string ScreenPath
        {
            get
            {
                return screenPath;
            }
            set
            {
                if (string.Equals(screenPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                screenPath = value;
                NotifyOfPropertyChange(() => ScreenPath);
            }
        }

        public int RenderWay
        {
            get
            {
                return renderWay;
            }
            set
            {
                if (renderWay == value)
                {
                    return;
                }

                renderWay = value;
                NotifyOfPropertyChange(() => RenderWay);
            }
        }

        public bool IsScreenRecordAudioEnable
        {
            get
            {
                return isScreenRecordAudioEnable;
            }
            set
            {
                if (isScreenRecordAudioEnable == value)
                {
                    return;
                }

                isScreenRecordAudioEnable = value;
                NotifyOfPropertyChange(() => IsScreenRecordAudioEnable);
            }
        }

        public int SelectedScreenRecordModeIndex
        {
            get
            {
                return selectedScreenRecordModeIndex;
            }
            set
            {
                if (selectedScreenRecordModeIndex == value)
                {
                    return;
                }

                selectedScreenRecordModeIndex = value;
                NotifyOfPropertyChange(() => SelectedScreenRecordModeIndex);
            }
        }

        public int PermissionSelectedIndex
        {
            get
            {
                return permissionSelectedIndex;
            }
            set
            {
                if (permissionSelectedIndex == value)
                {
                    return;
                }

                permissionSelectedIndex = value;
                NotifyOfPropertyChange(() => PermissionSelectedIndex);
            }
        }

        public BindableCollection<AudioDevice> InputAudioDevices
        {
            get
            {
                return inputAudioDevices;
            }
            set
            {
                // Equals compares collection references, so replacing the list with the same
                // instance raises no notification, while adding items to it relies on the
                // collection's own change events.
                if (Equals(inputAudioDevices, value))
                {
                    return;
                }

                inputAudioDevices = value;

                NotifyOfPropertyChange(() => InputAudioDevices);
            }
        }

        public BindableCollection<AudioDevice> OutputAudioDevices
        {
            get
            {
                return outputAudioDevices;
            }
            set
            {
                if (Equals(outputAudioDevices, value))
                {
                    return;
                }

                outputAudioDevices = value;

                NotifyOfPropertyChange(() => OutputAudioDevices);
            }
        }

        public AudioDevice SelectInputAudioDevice
        {
            get
            {
                return selectInputAudioDevice;
            }

            set
            {
                if (Equals(selectInputAudioDevice, value))
                {
                    return;
                }

                selectInputAudioDevice = value;

                NotifyOfPropertyChange(() => SelectInputAudioDevice);
            }
        }

        public AudioDevice SelectOutputAudioDevice
        {
            get
            {
                return selectOutputAudioDevice;
            }

            set
            {
                if (Equals(selectOutputAudioDevice, value))
                {
                    return;
                }

                selectOutputAudioDevice = value;

                NotifyOfPropertyChange(() => SelectOutputAudioDevice);
            }
        }

        public Dictionary<int, string> PermissionDic
{
            get
            {
                return permissionDic;
            }
            set
            {
                // Reference comparison only; adding entries through SetAddPermission raises no
                // PropertyChanged, so the entries must be present before the view reads the
                // dictionary.
                if (Equals(permissionDic, value))
                {
                    return;
                }

                permissionDic = value;

                NotifyOfPropertyChange(() => PermissionDic);
            }
        }

        /// <summary>
        /// 渲染方式
        /// </summary>
        public Dictionary<int, string> RenderTypes
        {
            get
            {
                return renderTypes;
            }
            set
            {
                if (Equals(renderTypes, value))
                {
                    return;
                }

                renderTypes = value;

                NotifyOfPropertyChange(() => RenderTypes);
            }
        }

        /// <summary>
        /// 录屏模式
        /// </summary>
        public Dictionary<int, string> ScreenRecordModes
        {
            get
            {
                return screenRecordModes;
            }
            set
            {
                if (Equals(screenRecordModes, value))
                {
                    return;
                }

                screenRecordModes = value;
                NotifyOfPropertyChange(() => ScreenRecordModes);
            }
        }

        /// <summary>
        /// Autofac supplies every registered BaseSettingViewModel through items; the user object is
        /// kept so permission changes can be written back to it.
        /// </summary>
        public SettingViewModel(IWindowManager windowManager,
            IEventAggregator eventAggregator,
            AboutObvoDexViewModel aboutObvoDexViewModel,
            ILifetimeScope lifetimeScope,
            global::RenbeNor.Domain.User user,
            IEnumerable<BaseSettingViewModel> items) :
            base(lifetimeScope, eventAggregator, windowManager)
        {
            // Children are added in ascending Index order, which sets the order in which the child
            // screens are listed.
            Items.AddRange(items.OrderBy(d => d.Index));

            this.ModuleSort = 6;
            this.DisplayName = "设置";
            this.ShowMenu = Visibility.Hidden;
            this.PathData = ResourceHelper.GetGeometry(ConstValue.Path_Geometry_Menu_Setting);
            this.aboutObvoDexViewModel = aboutObvoDexViewModel;
            this.userInfo = user;
        }

        /// <summary>
        /// The steps run in this order: option tables, paths, permission index, version, then audio
        /// lists followed by their saved selections.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            this.SetVisiableModules();

            //填充权限选项
            this.SetAddPermission();

            //填充渲染模式
            this.SetRenderTypes();

            //录屏模式
            this.SetScreenRecordModes();

            //获取路径
            this.InitPath();

            // Maps permission keys 1 to 3 onto list positions 0 to 2: Permission 2 gives index 1,
            // and any value below 1, such as 0 for an unset profile, falls back to index 0.
            if (userInfo.Permission < 1)
            {
                PermissionSelectedIndex = 0;
            }
            else
            {
                PermissionSelectedIndex = userInfo.Permission - 1;
            }

            this.Version = AssemblyHelper.GetAssemableVersion();

            //获取音频设备
            this.GetAudioDevices();

            //加载默认输入设备
            this.SetDefaultInputAudioDevice();

            //加载默认输出设备
            this.SetDefaultOutputAudioDevice();
        }

        private void SetVisiableModules()
        {
        }

        /// <summary>
        /// 查看本地信号列表
        /// </summary>
        public async void ShowLocalSignalListWin()
        {
            // The dialog model is resolved from the lifetime scope on each call, whereas the About
            // dialog reuses the single instance injected in the constructor.
            var newPwd = lifetimeScope.Resolve<LocalSignalListWinViewModel>();
            await windowManager.ShowDialogAsync(newPwd);
        }

        /// <summary>
        /// 版权信息
        /// </summary>
        public async void ShowAboutObvodexWin()
        {
            await windowManager.ShowDialogAsync(aboutObvoDexViewModel);
        }

        /// <summary>
        /// 填充添加方式对应关系
        /// </summary>
        public void SetAddPermission()
        {
            PermissionDic.Add(1, "允许任何人");
            PermissionDic.Add(2, "加添需要验证");
            PermissionDic.Add(3, "拒绝任何人");
        }

        /// <summary>
        /// 填充渲染类型
        /// </summary>
        public void SetRenderTypes()
        {
            RenderTypes.Add(0, "软件解码");
            RenderTypes.Add(1, "硬解解码");
        }

        /// <summary>
        /// 填充录屏模式列表
        /// </summary>
        public void SetScreenRecordModes()
        {
            ScreenRecordModes.Add(0, "窗体录制");
            ScreenRecordModes.Add(1, "全屏录制");
            // The stored enum is cast straight to an int index, so the keys 0 and 1 here must
            // match the ScreenRecordMode values; SelectScreenRecordMode casts the index back the
            // same way.
            SelectedScreenRecordModeIndex = (int)Setting.SettingConfig.RecordMode;
            IsScreenRecordAudioEnable = Setting.SettingConfig.IsScreenRecordAudioEnable;
        }

        public void OpenPhotoPath()
        {
            // Opens Explorer at the current photo folder, which InitPath has already set to an
            // existing directory or the default.
            Process.Start("explorer.exe", PhotoPath);
        }

        public void OpenScreenPath()
        {
            Process.Start("explorer.exe", ScreenPath);
        }

        public async void SelectPhotoPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var setting = Setting.SettingConfig;

                // The chained assignment updates the saved config and the bound property to the
                // same chosen folder before saving.
                setting.photoSaveDir = PhotoPath = dialog.SelectedPath;
                
                // Save reports failure as false; the failure text is then published on the UI
                // thread for whatever subscriber displays messages.
                if (!setting.Save())
                {
                    await eventAggregator.PublishOnUIThreadAsync("设置失败");
                }
            }
        }

        public async void SelectScreenPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var setting = Setting.SettingConfig;

                // Same flow as SelectPhotoPath, but for the recording folder.
                setting.videoSaveDir = ScreenPath = dialog.SelectedPath;
               
                if (!setting.Save())
                {
                    await eventAggregator.PublishOnUIThreadAsync("设置失败");
                }
            }
        }

        /// <summary>
        /// 获取默认存储路径
        /// </summary>                                   
        private void InitPath()
        {
            // The config object returned here is changed in place, and the same object is saved at
            // the end.
            var setting = Setting.SettingConfig;
            // Becomes true when either folder had to be replaced by a default, so the config is
            // written only when something changed.
            bool mark = false;

            // A path that is empty or no longer exists on disk is replaced: for example, a saved
            // folder on a removed drive makes PhotoPath become ConfigPath.ScreenShot and triggers
            // a save.
            if (string.IsNullOrEmpty(setting.photoSaveDir) || !Directory.Exists(setting.photoSaveDir))
            {
                mark = true;
                PhotoPath = setting.photoSaveDir = ConfigPath.ScreenShot;
            }
            else
            {
                PhotoPath = setting.photoSaveDir;
            }

            //录屏
            if (string.IsNullOrEmpty(setting.videoSaveDir) || !Directory.Exists(setting.videoSaveDir))
            {
                mark = true;
                ScreenPath = setting.videoSaveDir = ConfigPath.ScreenRecord;
            }
            else
            {
                ScreenPath = setting.videoSaveDir;
            }

            // RenderWay is copied as stored, without any check against the RenderTypes keys 0 and
            // 1.
            RenderWay = setting.RenderWay;

            if (mark)
            {
                setting.Save();
            }
        }

        /// <summary>
        /// 显示退出窗口
        /// </summary>
        public async void ShowExitWin()
        {
            // Closing is delegated to the shell only when this module is hosted by ShellViewModel;
            // under any other parent the call does nothing.
            if (Parent is ShellViewModel conductHome)
            {
                await conductHome.TryCloseAsync();
            }
        }

        /// <summary>
        /// Items are appended to the existing lists, so each call adds another full set of devices;
        /// it is called once, from OnInitializeAsync.
        /// </summary>
        public void GetAudioDevices()
        {
            //功能键设置界面
            var recordAudios = Recorder.GetSystemAudioDevices(AudioDeviceSource.InputDevices);//录音设备

            var playView = Recorder.GetSystemAudioDevices(AudioDeviceSource.OutputDevices);

            recordAudios.ForEach(d =>
            {
                // FriendlyName is the label the user sees, while DeviceName becomes AudioValue,
                // the identifier that is saved and later matched.
                InputAudioDevices.Add(new AudioDevice()
                {
                    AudioName = d.FriendlyName,
                    AudioValue = d.DeviceName
                });
            });

            playView.ForEach(d =>
            {
                OutputAudioDevices.Add(new AudioDevice()
                {
                    AudioName = d.FriendlyName,
                    AudioValue = d.DeviceName
                });
            });
        }

        /// <summary>
        /// 设置默认的输入设备
        /// </summary>
        public void SetDefaultInputAudioDevice()
        {
            // Must run after GetAudioDevices. If the saved name matches no listed device,
            // FirstOrDefault returns null and nothing is selected.
            var mic = Setting.SettingConfig.InputAudioDeviceName;

            // An empty saved name leaves the selection unchanged rather than clearing it.
            if (!string.IsNullOrEmpty(mic))
            {
                SelectInputAudioDevice = InputAudioDevices
                       .FirstOrDefault(t => t.AudioValue == mic);
            }
        }

        /// <summary>
        /// 设置默认话筒输出设备
        /// </summary>
        public void SetDefaultOutputAudioDevice()
        {
            var mic = Setting.SettingConfig.OutputAudioDeviceName;

            if (!string.IsNullOrEmpty(mic))
            {
                SelectOutputAudioDevice = OutputAudioDevices
                       .FirstOrDefault(t => t.AudioValue == mic);
            }
        }

        /// <summary>
        /// 选择权限事件
        /// </summary>
        /// <param name="permis"></param>
        /// <returns></returns>
        public async Task SelectPermissionEvent(KeyValuePair<int, string> permis)
        {
            // The SDK call runs on a thread-pool thread so the UI thread does not wait on it; the
            // selected key, 1 to 3, is sent as the new setting.
            var setResult = await Task.Run(() => { return TIM.TImSdkService.GetInstance.TIMProfileModifySelfUserProfile(permis.Key); });

            // A result code of 0 counts as success; on any other code the local user keeps its old
            // Permission, and PermissionSelectedIndex is not changed here.
            if (setResult.Code == 0)
            {
                userInfo.Permission = permis.Key;
            }
        }

        public void SelectInputAudioEvent(AudioDevice audioDevice)
        {
            // A null device, as produced when a selection is cleared, leaves the saved device name
            // untouched.
            if (audioDevice != null)
            {
                var mic = Setting.SettingConfig;

                mic.InputAudioDeviceName = audioDevice.AudioValue;
                mic.Save();
            }
        }

        public void SelectOutputAudioEvent(AudioDevice audioDevice)
        {
            if (audioDevice != null)
            {
                var setting = Setting.SettingConfig;

                setting.OutputAudioDeviceName = audioDevice.AudioValue;
                setting.Save();
            }
        }

        /// <summary>
        /// The child screen is activated before the base activation runs, so the chosen page is
        /// already active when this module becomes active.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (IsOpenShort)
            {
                var shortcutManageViewModel = Items.OfType<ShortcutManageViewModel>().FirstOrDefault();

                if (shortcutManageViewModel != null)
                {
                    await ActivateItemAsync(shortcutManageViewModel);
                }

                // Cleared here so the next normal opening falls back to the common settings
                // screen.
                IsOpenShort = false;
            }
            else
            {
                var commonSettingViewModel = Items.OfType<CommonSettingViewModel>().FirstOrDefault();

                if (commonSettingViewModel != null)
                {
                    await ActivateItemAsync(commonSettingViewModel);
                }
            }

            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Also cleared on deactivation, so a shortcut request that was never used does not
            // carry over to the next activation.
            IsOpenShort = false;

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// 切换渲染类型事件
        /// </summary>
        public void SelectRenderTypeEvent()
        {
            // RenderWay is already bound to the selected key by the time this handler runs; it is
            // copied to the config and saved with the true argument, unlike the other saves.
            var setting = Setting.SettingConfig;
            setting.RenderWay = RenderWay;
            setting.Save(true);
        }

        public void SelectScreenRecordMode()
        {
            // The bound index is cast to the enum unchanged, for example index 1 saves the mode
            // with value 1.
            Setting.SettingConfig.RecordMode = (ScreenRecordMode)SelectedScreenRecordModeIndex;
            Setting.SettingConfig.Save();
        }

        public void SetScreenRecordAudioEnable(CheckBox sender)
        {
            // The cast requires a two-state checkbox: a null IsChecked would make the cast throw
            // before anything is saved.
            Setting.SettingConfig.IsScreenRecordAudioEnable = (bool)sender.IsChecked;
            Setting.SettingConfig.Save();
        }
    }
}

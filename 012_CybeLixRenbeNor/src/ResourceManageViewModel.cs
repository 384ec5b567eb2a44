/*
 * Edits recording settings kept on the shared Setting.SettingConfig object: the screenshot and
 * recording folders, record mode, the audio toggle, and the input and output audio devices.
 * Activation copies these into bindable properties, falling back to ConfigPath defaults when a
 * saved folder is empty or missing. It then rebuilds both device lists from ScreenRecorderLib's
 * system query and reselects the saved devices. The folder pickers and selection handlers write
 * straight to the setting object. Nothing is persisted until Save runs, which writes the settings
 * and then pushes any chosen folders into ConfigPath.
 */
using Caliburn.Micro;
using RenbeNor;
using ScreenRecorderLib;
using System.IO;

namespace  CybeLix.RenbeNor;

public class ResourceManageViewModel : BaseSettingViewModel
{
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Same object as Setting.SettingConfig, so writes here are seen by the default-device methods,
    /// which read Setting.SettingConfig directly.
    /// </summary>
    private readonly Setting _setting;

    public string ScreenPath
    {
        get => _screenPath;
        set
        {
            if (string.Equals(_screenPath, value, StringComparison.Ordinal)) return;
            _screenPath = value;
            NotifyOfPropertyChange(nameof(this.ScreenPath));
        }
    }
    private string _screenPath;
    
    public string PhotoPath
    {
        get => _photoPath;
        set
        {
            if (string.Equals(_photoPath, value, StringComparison.Ordinal)) return;
            _photoPath = value;
            NotifyOfPropertyChange(nameof(this.PhotoPath));
        }
    }
    private string _photoPath;
    
    public bool IsScreenRecordAudioEnable
    {
        get => _isScreenRecordAudioEnable;
        set
        {
            if (_isScreenRecordAudioEnable == value) return;
            _isScreenRecordAudioEnable = value;
            NotifyOfPropertyChange(nameof(this.IsScreenRecordAudioEnable));
        }
    }
    private bool _isScreenRecordAudioEnable;
    
    public ScreenRecordMode ScreenRecordMode
    {
        get => _screenRecordMode;
        set
        {
            if (_screenRecordMode == value) return;
            _screenRecordMode = value;
            NotifyOfPropertyChange(nameof(this.ScreenRecordMode));
        }
    }
    private ScreenRecordMode _screenRecordMode;
    
    public BindableCollection<AudioDevice> InputAudioDevices
    {
        get => _inputAudioDevices;
        set
        {
            if (Equals(_inputAudioDevices, value)) return;
            _inputAudioDevices = value;
            NotifyOfPropertyChange(nameof(this.InputAudioDevices));
        }
    }
    private BindableCollection<AudioDevice> _inputAudioDevices = new BindableCollection<AudioDevice>();
    
    public BindableCollection<AudioDevice> OutputAudioDevices
    {
        get => _outputAudioDevices;
        set
        {
            if (Equals(_outputAudioDevices, value)) return;
            _outputAudioDevices = value;
            NotifyOfPropertyChange(nameof(this.OutputAudioDevices));
        }
    }
    private BindableCollection<AudioDevice> _outputAudioDevices = new BindableCollection<AudioDevice>();
    
    public AudioDevice SelectInputAudioDevice
    {
        get => _selectInputAudioDevice;
        set
        {
            if (Equals(_selectInputAudioDevice, value)) return;
            _selectInputAudioDevice = value;
            NotifyOfPropertyChange(nameof(this.SelectInputAudioDevice));
        }
    }
    private AudioDevice _selectInputAudioDevice;
    
    public AudioDevice SelectOutputAudioDevice
    {
        get => _selectOutputAudioDevice;
        set
        {
            if (Equals(_selectOutputAudioDevice, value)) return;
            _selectOutputAudioDevice = value;
            NotifyOfPropertyChange(nameof(this.SelectOutputAudioDevice));
        }
    }
    private AudioDevice _selectOutputAudioDevice;

    public override int Index => 2;

    public ResourceManageViewModel(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        _setting = Setting.SettingConfig;
        DisplayName = "资源管理";
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        // Example: if videoSaveDir names a deleted folder, ScreenPath shows
        // ConfigPath.ScreenRecord while videoSaveDir itself keeps the old value until another
        // folder is picked.
        ScreenPath = string.IsNullOrEmpty(_setting.videoSaveDir)||!Directory.Exists(_setting.videoSaveDir) ? ConfigPath.ScreenRecord : _setting.videoSaveDir;
        PhotoPath = string.IsNullOrEmpty(_setting.photoSaveDir) ||!Directory.Exists(_setting.photoSaveDir) ? ConfigPath.ScreenShot : _setting.photoSaveDir;
        IsScreenRecordAudioEnable = _setting.IsScreenRecordAudioEnable;
        ScreenRecordMode = _setting.RecordMode;
        // GetAudioDevices only appends, so without these clears each activation would duplicate
        // every device.
        OutputAudioDevices.Clear();
        InputAudioDevices.Clear();
        GetAudioDevices();
        // Must follow GetAudioDevices, because the lookup searches the freshly filled lists.
        SetDefaultInputAudioDevice();
        SetDefaultOutputAudioDevice();
        return base.OnActivateAsync(cancellationToken);
    }

    public void GetAudioDevices()
    {
      var inputs=  Recorder.GetSystemAudioDevices( AudioDeviceSource.InputDevices);
      var outputs=  Recorder.GetSystemAudioDevices( AudioDeviceSource.OutputDevices);
      
      inputs.ForEach(d =>
      {
          // FriendlyName is what the view shows; DeviceName is the value stored in settings and
          // matched when reselecting.
          InputAudioDevices.Add(new AudioDevice() { AudioName = d.FriendlyName, AudioValue = d.DeviceName });
      });
      outputs.ForEach(d =>
      {
          OutputAudioDevices.Add(new AudioDevice() { AudioName = d.FriendlyName, AudioValue = d.DeviceName });
      });
    }

    public void SetDefaultInputAudioDevice()
    {
        var mic = Setting.SettingConfig.InputAudioDeviceName;
        if (!string.IsNullOrEmpty(mic))
        {
            // A saved name that no current device matches yields null and clears the selection; an
            // empty saved name leaves the previous selection as it is.
            SelectInputAudioDevice = InputAudioDevices.FirstOrDefault(t => t.AudioValue == mic);
        }
    }

    public void SetDefaultOutputAudioDevice()
    {
        var mic = Setting.SettingConfig.OutputAudioDeviceName;
        if (!string.IsNullOrEmpty(mic))
        {
            SelectOutputAudioDevice = OutputAudioDevices.FirstOrDefault(t => t.AudioValue == mic);
        }
    }
    
    public async void SelectPhotoPath()
    {
        var dialog = new System.Windows.Forms.FolderBrowserDialog();
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
           
            // The chained assignment updates the bound property and the setting together;
            // cancelling the dialog changes neither.
            _setting.photoSaveDir = PhotoPath = dialog.SelectedPath;
        }
    }
    
    public async void SelectScreenPath()
    {
        var dialog = new System.Windows.Forms.FolderBrowserDialog();
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            _setting.videoSaveDir = ScreenPath = dialog.SelectedPath;
        }
    }

    public void OpenPhotoPath()
    {
        // Opens Explorer on the folder currently shown, which may be the ConfigPath fallback
        // rather than the saved setting.
        System.Diagnostics.Process.Start("explorer.exe", PhotoPath);
    }
    
    public void OpenScreenPath()
    {
        System.Diagnostics.Process.Start("explorer.exe", ScreenPath);
    }

    public void SelectInputAudioEvent(AudioDevice audioDevice)
    {
        // A null argument leaves the stored device name unchanged.
        if (audioDevice==null) return;
        _setting.InputAudioDeviceName = audioDevice.AudioValue;
    }
    public void SelectOutputAudioEvent(AudioDevice audioDevice)
    {
        if (audioDevice==null) return;
        _setting.OutputAudioDeviceName = audioDevice.AudioValue;
    }

    public void ChangeScreenRecordMode(int mode)
    {
        // Negative values are ignored; any other int is cast directly to ScreenRecordMode.
        if (mode < 0) return;
        _setting.RecordMode = (ScreenRecordMode)mode;
    }

    public async Task Save()
    {
        // ConfigPath is updated only when the write reports success.
        if (_setting.Save(false))
        {
            // A folder never chosen here keeps ConfigPath's default.
            if (!string.IsNullOrEmpty(_setting.videoSaveDir)) ConfigPath.ScreenRecord = _setting.videoSaveDir;
            if (!string.IsNullOrEmpty(_setting.photoSaveDir)) ConfigPath.ScreenShot = _setting.photoSaveDir;
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("保存成功"));
        }
        else
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设置失败"));
        }
    }

    public void SetScreenRecordAudioEnable( int b)
    {
        // Only 1 enables audio; 0 or any other value disables it.
        _setting.IsScreenRecordAudioEnable = b == 1;
    }

   
}

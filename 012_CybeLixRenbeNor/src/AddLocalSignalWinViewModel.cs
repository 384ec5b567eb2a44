/*
 * Dialog view model for adding a local signal or editing an existing one. The view edits
 * LocalSignal and picks one of the radio-style SignalTypeCollections entries. SaveLocalDevice
 * chooses the path: a signal without DeviceId is added through the repository, one with a DeviceId
 * is rewritten in the JSON file. After either path the form resets and the optional callback
 * fires. Callers editing an existing signal call InitUpdate first so the form and the type
 * selection reflect it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;

namespace CybeLix.RenbeNor;

public class AddLocalSignalWinViewModel : Screen
{
    /// <summary>
    /// Optional listener told through SuccessEvent after each save; when it is null the save still
    /// completes and no one is notified.
    /// </summary>
    public ILocalSignalEventCallback localSignalEventCallback
    {
        get => _localSignalEventCallback;
        set
        {
            if (Equals(_localSignalEventCallback, value)) return;
            _localSignalEventCallback = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(localSignalEventCallback)));
        }
    }

    public LocalSignalModel LocalSignal
    {
        get => _localSignal;
        set
        {
            if (Equals(_localSignal, value)) return;
            _localSignal = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(LocalSignal)));
        }
    }

    public BindableCollection<LocalSignalTypeCollection> SignalTypeCollections
    {
        get => _signalTypeCollections;
        set
        {
            if (Equals(_signalTypeCollections, value)) return;
            _signalTypeCollections = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SignalTypeCollections)));
        }
    }

    /// <summary>
    /// Starts as an empty model with no DeviceId, so a freshly opened dialog takes the add path in
    /// SaveLocalDevice.
    /// </summary>
    private LocalSignalModel _localSignal = new LocalSignalModel();
    private ILocalSignalEventCallback _localSignalEventCallback;
    private readonly IEventAggregator _eventAggregator;
    private readonly ILocalDeviceRepository _localDeviceRepository;
    private readonly AutoMapper.IMapper _mapper;
    private BindableCollection<LocalSignalTypeCollection> _signalTypeCollections = new BindableCollection<LocalSignalTypeCollection>();

    public AddLocalSignalWinViewModel(IEventAggregator eventAggregator, ILocalDeviceRepository localDeviceRepository, AutoMapper.IMapper mapper)
    {
        _localDeviceRepository = localDeviceRepository;
        _mapper = mapper;
        DisplayName = "添加信号";
        _eventAggregator = eventAggregator;
        // The type options exist from construction, so InitUpdate can mark one without building
        // the list itself.
        InitDeviceTypeCollections();
    }

    /// <summary>
    /// Both properties are set to null when the dialog closes, so a reused instance needs LocalSignal and
    /// SignalTypeCollections assigned again before SaveLocalDevice or InitUpdate runs.
    /// </summary>
    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        if (close)
        {
            SignalTypeCollections = null;
            LocalSignal = null;
        }
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// One option per DeviceType, with Camera pre-checked so a new signal has a type even if the
    /// user never touches the choice; labels come from the enum descriptions.
    /// </summary>
    private void InitDeviceTypeCollections()
    {
        SignalTypeCollections = new BindableCollection<LocalSignalTypeCollection>()
        {
            new LocalSignalTypeCollection()
            {
                LocalSignalType = DeviceType.Camera,
                Content = DeviceType.Camera.GetEnumDescription(),
                IsChecked = true
            },
            new LocalSignalTypeCollection()
            {
                LocalSignalType = DeviceType.Device,
                Content = DeviceType.Device.GetEnumDescription(),
                IsChecked = false

            },
            new LocalSignalTypeCollection()
            {
                LocalSignalType = DeviceType.BackDevice,
                Content = DeviceType.BackDevice.GetEnumDescription(),
                IsChecked = false

            }
        };
    }

    public async Task SaveLocalDevice()
    {
        // An empty DeviceId means a new signal, and any existing id means an edit; the id is the
        // key UpdateSignal later matches on.
        if (string.IsNullOrEmpty(LocalSignal?.DeviceId))
        {
            // The "N" format gives 32 hex digits with no hyphens.
            LocalSignal.DeviceId = Guid.NewGuid().ToString("N");
            // The first checked option decides the type; with one option checked at a time this is
            // the user's choice.
            LocalSignal.SignalType = SignalTypeCollections.FirstOrDefault(t => t.IsChecked).LocalSignalType;
            await AddSignal(LocalSignal);
        }
        else
        {
            LocalSignal.SignalType = SignalTypeCollections.FirstOrDefault(t => t.IsChecked).LocalSignalType;
            // On edit, CreateTime is overwritten with the current local time.
            LocalSignal.CreateTime = DateTime.Now;
            await UpdateSignal(LocalSignal);
        }

        // A new empty model clears the form and sends the next save down the add path again.
        LocalSignal = new LocalSignalModel();
        localSignalEventCallback?.SuccessEvent();
    }

    /// <summary>
    /// Every option is unchecked and then only the one whose type equals the signal's is checked;
    /// if none matches, no option stays checked.
    /// </summary>
    internal void InitUpdate(LocalSignalModel localDeviceInfo)
    {
        LocalSignal = localDeviceInfo;
        foreach (LocalSignalTypeCollection signalTypeCollection in SignalTypeCollections)
        {
            signalTypeCollection.IsChecked = false;
            if (signalTypeCollection.LocalSignalType == localDeviceInfo.SignalType)
            {
                signalTypeCollection.IsChecked = true;
            }
        }
    }

    public async Task AddSignal(LocalSignalModel localSignal)
    {
        // Local signals live in the database at NewLocalSignalPath, which the list and the signal
        // picker read; the new one is appended to what is there.
        var localDevices = await _localDeviceRepository.GetLocalDevicesAsync(ConfigPath.NewLocalSignalPath) ?? new List<LocalDeviceModel>();
        // Through the profile, SignalType becomes DeviceType and the record gets a freshly
        // generated Id.
        localDevices.Add(_mapper.Map<LocalDeviceModel>(localSignal));
        var isSave = await _localDeviceRepository.SaveLocalDeviceAsync(localDevices, ConfigPath.NewLocalSignalPath);
        // A toast is published for both outcomes, carrying a success or a failure message.
        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(isSave ? "操作成功" : "操作失败"));
    }

    public async Task UpdateSignal(LocalSignalModel localSignal)
    {
        // Edits go to the JSON file at LocalSignalPath rather than through the repository used by
        // AddSignal.
        var jsonData = FileHelper.ReadFile(ConfigPath.LocalSignalPath);
        var localDeviceInfos = jsonData.ToEntityData<List<LocalSignalModel>>();
        // Removing by DeviceId and then appending replaces the old entry, so the edited signal
        // ends up last in the list; if no entry matched, it is simply appended.
        localDeviceInfos.RemoveAll(t =>
            t.DeviceId == localSignal.DeviceId);
        localDeviceInfos.Add(localSignal);
        var isSave = FileHelper.Save(ConfigPath.LocalSignalPath, localDeviceInfos.ToJsonString());
        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(isSave ? "操作成功" : "操作失败"));
    }
}

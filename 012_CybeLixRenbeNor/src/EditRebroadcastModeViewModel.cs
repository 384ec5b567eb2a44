/*
 * Creates or edits a scene of up to nine device layouts in a dialog screen. Passing no scene to
 * the constructor puts the screen in add mode with a new Scene; otherwise activation loads the
 * scene's name and wraps each of its layouts as a SceneLayoutEx in DataSource. Devices are added
 * through a signal-selection dialog whose callback appends them to DataSource. Layouts can be
 * removed, or have their size ratio edited through SelectedRatio. SaveAsync maps DataSource back
 * to SceneLayout objects, writes them into the scene, hands the scene to ScenesCallBack with the
 * add flag, and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor;

public class EditRebroadcastModeViewModel : Screen
{
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    private readonly IEventAggregator _eventAggregator;
    private IMapper _mapper;
        
    /// <summary>
    /// True when no scene was passed in; it never changes afterwards and decides which flag
    /// SaveAsync passes to ScenesCallBack.
    /// </summary>
    private readonly bool _isAdd;
    private Scene _scene;
    private Func<Scene,bool,Task>? _scenesCallBack;
    private string _sceneName;
    private BindableCollection<SceneLayoutEx> _dataSource = new();
    private SceneLayoutEx _selectedSceneLayout;
    private SceneRatioSource _ratioSource = new();
    private double _selectedRatio = -1;

    public EditRebroadcastModeViewModel(ILifetimeScope lifetimeScope,
        IWindowManager windowManager, IEventAggregator eventAggregator, Scene? scene = null)
    {
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        _eventAggregator = eventAggregator;
        _isAdd = scene == null;
        // In add mode there is still a Scene instance, so SaveAsync always has an object to write
        // the name and layouts into.
        _scene = scene ?? new Scene();
        CreateMap();
    }

    public Func<Scene, bool, Task>? ScenesCallBack
    {
        get => _scenesCallBack;
        set
        {
            if (Equals(_scenesCallBack, value)) return;
            _scenesCallBack = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScenesCallBack)));
        }
    }

    public string SceneName
    {
        get => _sceneName;
        set
        {
            if (string.Equals(_sceneName, value, StringComparison.Ordinal)) return;
            _sceneName = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SceneName)));
        }
    }

    public BindableCollection<SceneLayoutEx> DataSource
    {
        get => _dataSource;
        set
        {
            if (Equals(_dataSource, value)) return;
            _dataSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataSource)));
        }
    }

    public SceneLayoutEx SelectedSceneLayout
    {
        get => _selectedSceneLayout;
        set
        {
            if (Equals(_selectedSceneLayout, value)) return;
            _selectedSceneLayout = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedSceneLayout)));
        }
    }
    public SceneRatioSource RatioSource
    {
        get => _ratioSource;
        set
        {
            if (Equals(_ratioSource, value)) return;
            _ratioSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(RatioSource)));
        }
    }

    public double SelectedRatio
    {
        get => _selectedRatio;
        set
        {
            if (_selectedRatio == value)
                return;
            _selectedRatio = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedRatio)));
        }
    }

    
    /// <summary>
    /// Builds a mapper for this screen from SceneLayoutExProfile; SaveAsync uses it to turn the
    /// SceneLayoutEx items back into SceneLayout.
    /// </summary>
    private void CreateMap()
    {
        var configuration = new MapperConfiguration(cfg =>
        {
            cfg.AddProfile<SceneLayoutExProfile>();
        });
        _mapper = configuration.CreateMapper();
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        if (!_isAdd)
        {
            // A scene without a layout list is left untouched, so even its name is not loaded into
            // SceneName.
            if (_scene.Layouts == null)
                return base.OnActivateAsync(cancellationToken);
            SceneName = _scene.Name;
            DataSource.AddRange(_scene.Layouts.Select(l=>new SceneLayoutEx(l)));
        }
        return base.OnActivateAsync(cancellationToken);
    }
    
    
    //打开信号筛选窗口
    public async Task OpenSignalSelectViewAsync()
    {
        // The callback below captures this variable, so the offset keeps growing across every
        // batch selected while the dialog is open: the first two devices land at 20 and 30, and a
        // later batch continues at 40.
        int x = 10;
        var content = _lifetimeScope.Resolve<SignalViewModel>(new NamedParameter("showShortcut", false));
        content.IsMult = true;
        content.IsBackPlay = false;
        content.IsSingleCatherRoom = false;
        content.SetMuitMaxNum(9);
        content.SelectMultDeviceAction = async (list, _, _, _) =>
        {
            // 计算选中的设备数量，不能超过9
            var enumerable = list.Select(d=>new SceneLayoutEx()
            {
                DeviceId = d.DeviceId,
                DeviceName = d.DeviceName,
            });
            // The whole batch is rejected if the existing layouts plus the selected ones exceed
            // nine; for example, 5 present and 5 selected gives 10, so a toast is published and
            // nothing is added.
            if (DataSource.Count+ enumerable.Count() >9)
            {
                await _eventAggregator.PublishOnBackgroundThreadAsync(new ToastMsg("场景内信号数量最多为9个", "", "", 0));
                return; 
            }
            foreach (var layout in enumerable)
            {
                x = x + 10;
                layout.Left = x;
                layout.Top = x;
                // An existing entry with the same DeviceId is removed before adding, so
                // re-selecting a device moves it to the end with the new offset position.
                var source = DataSource.FirstOrDefault(l=>l.DeviceId == layout.DeviceId);
                if (source != null)
                {
                    DataSource.Remove(source);
                }
                DataSource.Add(layout);
            }
        };
        await _windowManager.ShowDialogAsync(content);
    }
    
    
    public void SceneLayoutRatioChanged()
    {
        // SelectedRatio is copied into the current layout; with no layout selected, the value
        // stays only in SelectedRatio.
        if (SelectedSceneLayout == null) return;
        SelectedSceneLayout.SizeRatio = SelectedRatio;
    }

    public void SeleteSceneLayoutChanged()
    {
        if (SelectedSceneLayout == null) return;
        // Pulls the newly selected layout's ratio into SelectedRatio so the ratio shown matches
        // that layout.
        SelectedRatio = SelectedSceneLayout.SizeRatio;

    }

    //删除镜像窗口
    public void DeleteLayout(SceneLayoutEx layout)
    {
        DataSource.Remove(layout);
    }

    //保存
    public async Task SaveAsync()
    {
        // A null or empty name stops the save with a toast, leaving the scene and the screen as
        // they are.
        if (string.IsNullOrEmpty(SceneName))
        {
            await _eventAggregator.PublishOnBackgroundThreadAsync(new ToastMsg("场景名称不能为空！", "", "", 0));
            return;
        }
        
        var layouts = _mapper.Map<List<SceneLayout>>(DataSource);
        _scene.Layouts = layouts;
        _scene.Name = SceneName;
        // Group is set to the number of layouts; for example, three devices give Group 3.
        _scene.Group = layouts.Count;
        if (_isAdd)
        {
            await ScenesCallBack?.Invoke(_scene, true);
        }
        else
        {
            await ScenesCallBack?.Invoke(_scene, false);
        }

        // The screen closes only after the callback's task has completed.
        await TryCloseAsync(true);
    }

    public async Task CancelAsync()
    {
        await TryCloseAsync(false);
    }
}

/*
 * Loads all scenes from the repository into DataSource when the screen activates. ShowSource holds
 * the scenes whose Group equals SelectGroup, sorted by name. Add and edit open an
 * EditRebroadcastModeViewModel dialog resolved from the Autofac scope and pass it
 * UpdateDataSourceAsync as the callback. That callback rejects duplicate names within a group,
 * saves through the repository and patches DataSource. Every change to DataSource is followed by
 * SelectScenesGroup so ShowSource is rebuilt, and deactivation clears both lists so the next
 * activation reloads them.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace  CybeLix.RenbeNor;

public class RebroadcastModeViewModel : BaseSettingViewModel
{
    private readonly IRebroadcastRepository _rebroadcastRepository;
    private readonly IEventAggregator _eventAggregator;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;

    /// <summary>
    /// Master list of every loaded scene across all groups; ShowSource is only a filtered copy of
    /// it.
    /// </summary>
    public BindableCollection<Scene> DataSource
    {
        get => _dataSource;
        set
        {
            if (Equals(_dataSource, value)) return;
            _dataSource = value;
            NotifyOfPropertyChange(nameof(this.DataSource));
        }
    }
    private BindableCollection<Scene> _dataSource = new BindableCollection<Scene>();
    
    /// <summary>
    /// This collection is cleared and refilled in place rather than replaced, so views bound to
    /// this instance see each refresh.
    /// </summary>
    public BindableCollection<Scene> ShowSource
    {
        get => _showSource;
        set
        {
            if (Equals(_showSource, value)) return;
            _showSource = value;
            NotifyOfPropertyChange(nameof(this.ShowSource));
        }
    }
    
    private BindableCollection<Scene> _showSource = new BindableCollection<Scene>();
    public SceneGroupSource GroupSource
    {
        get => _groupSource;
        set
        {
            if (Equals(_groupSource, value)) return;
            _groupSource = value;
            NotifyOfPropertyChange(nameof(this.GroupSource));
        }
    }
    private SceneGroupSource _groupSource = new SceneGroupSource();

    /// <summary>
    /// The Group value used as the filter; the setter only raises change notification and does not
    /// refilter.
    /// </summary>
    public int SelectGroup
    {
        get => _selectGroup;
        set
        {
            if (_selectGroup == value) return;
            _selectGroup = value;
            NotifyOfPropertyChange(nameof(this.SelectGroup));
        }
    }
    private int _selectGroup = 0;

    public override int Index => 3;

    public RebroadcastModeViewModel(IRebroadcastRepository rebroadcastRepository, IEventAggregator eventAggregator, ILifetimeScope lifetimeScope, IWindowManager windowManager)
    {
        _rebroadcastRepository = rebroadcastRepository;
        _eventAggregator = eventAggregator;
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        DisplayName = "转播模式设置";
        CanVisiblity = RenbeNorImage.RebroadcastVisibility;
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        var res = await _rebroadcastRepository.ListSceneAsync();
        // On any status other than "000000" the method returns before filling the lists and before
        // calling the base activation.
        if (res.StatusCode != "000000") return ;
        DataSource.AddRange(res.Data);
        // Setting group 1 does not fill ShowSource; only SelectScenesGroup does, so it is called
        // right after.
        SelectGroup = 1;
        SelectScenesGroup();
        await base.OnActivateAsync(cancellationToken);
    }
    
    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        DataSource?.Clear();
        ShowSource?.Clear();
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    public void SelectScenesGroup()
    {
       RefreshShowDtoSource(SelectGroup);
    }

    void RefreshShowDtoSource(int screenType)
    {
       // The query is deferred and reads DataSource, so clearing ShowSource first does not empty
       // it. Example: scenes ("c", group 1), ("a", group 2), ("b", group 1) with screenType 1 give
       // b then c.
       var group = DataSource.Where(s => s.Group == screenType).OrderBy(s=>s.Name);
       
        ShowSource.Clear();
        
        ShowSource.AddRange(group);
    }

    public  async Task AddDisplayModeAsync()
    {
        // Add resolves the editor with no scene; edit passes the scene as a NamedParameter called
        // "scene", which Autofac matches to a constructor parameter of that name.
        var scenes = _lifetimeScope.Resolve<EditRebroadcastModeViewModel>();
        // The dialog hands back the edited scene and an isAdd flag through this callback.
        scenes.ScenesCallBack =UpdateDataSourceAsync;
        await _windowManager.ShowDialogAsync(scenes);
    }
    
    public async Task EditDisplayModeAsync(Scene scene)
    {
        var scenes = _lifetimeScope.Resolve<EditRebroadcastModeViewModel>(new NamedParameter("scene",scene));
        scenes.ScenesCallBack = UpdateDataSourceAsync;
        await _windowManager.ShowDialogAsync(scenes);
    }

    private async Task UpdateDataSourceAsync(Scene dto, bool isAdd)
    {
        //添加 先检查名称是否存在
        if (DataSource.Any(t=>t.Group ==dto.Group && t.Name == dto.Name && t.SceneId != dto.SceneId))
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已存在相同名称的模式"));
        }
        else
        {
            if (isAdd)
            {
                var res=await _rebroadcastRepository.AddSceneAsync(dto);
                if (res.StatusCode == "000000")
                    DataSource.Add(res.Data);
                else
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("添加模式失败"));
            }
            else
            {
                var res=await _rebroadcastRepository.UpdateSceneAsync(dto);
                if (res.StatusCode == "000000")
                    DataSource.Where(s=>s.SceneId==res.Data.SceneId).ForFirst(s =>
                    {
                        s.Name = res.Data.Name;
                        s.Thumbnail = res.Data.Thumbnail;
                        s.Layouts = res.Data.Layouts;
                        s.Group = res.Data.Group;
                    });
                else
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("编辑模式失败"));
            }

            // Runs after both success and failure of the repository call, but not when the
            // duplicate-name check fails.
            SelectScenesGroup();
        }
    }

    public async Task DeleteDisplayModeAsync(Scene dto)
    {
        try
        {
            // If this call throws, DataSource is left unchanged and the exception message is
            // published as a plain string rather than a ToastMsg.
            await _rebroadcastRepository.DeleteSceneAsync(dto.SceneId);
            // Remove relies on the collection's equality check, so nothing is removed unless dto
            // matches an entry in DataSource.
            DataSource.Remove(dto);
            SelectScenesGroup();
        }
        catch (Exception e)
        {
            await _eventAggregator.PublishOnUIThreadAsync(e.Message);
        }
    }
}

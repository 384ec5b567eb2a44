/*
 * Drives a remote-touch screen: it picks one controlled device from AllDevices, publishes that
 * device's id, input index and aspect ratio as change-notifying properties, and wraps every device
 * in a material view model for preview. Initialization builds Items and starts the first preview.
 * SelectMaterialAsync later retargets the display properties, and SelectedShowNvrAsync replaces
 * the set of running previews after a dialog. Loading the view applies touch calibration to the
 * embedded player, marks playback as playing and registers this instance as the native touch
 * callback. Deactivation undoes this: statuses reset, previews closed, callback cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Caliburn.Micro;

using ETouch.Player;

using CybeLix.RenbeNor.CameraModule.Data;

using Autofac;

namespace CybeLix.RenbeNor;

/// <summary>
/// Implements the native touch callback interface so the player library can report room join and
/// leave events; all three handlers return a completed task without acting.
/// </summary>
public class NewEtouchViewModel : Screen, LorvaVel.IETouchCallback, Volo.Abp.DependencyInjection.ITransientDependency
{
    private readonly ILifetimeScope _lifetimeScope;
    private readonly int? _curDeviceId;
    private readonly IWindowManager _windowManager;
    /// <summary>
    /// Stays -1 until a device is chosen, so readers before initialization see -1 rather than a
    /// device index.
    /// </summary>
    private int _inputIndex = -1;
    private string _deviceId;
    /// <summary>
    /// Default aspect ratio of about 1.333 until a device's own ratio replaces it.
    /// </summary>
    private double _ratio = 4.0 / 3.0;

    private ControlStatus _controlStatus;
    private PlayStatus _playStatus;
    private ControlMode _controlMode;

    private BindableCollection<NewNvrMaterialViewModel> _items = new BindableCollection<NewNvrMaterialViewModel>();
    private BindableCollection<NewNvrMaterialViewModel> _showNvrItems = new BindableCollection<NewNvrMaterialViewModel>();
    private NewNvrMaterialViewModel _selectedItem;

    /// <summary>
    /// DeviceId always comes from CatheterRoomId here, whereas initialization prefers a non-empty
    /// RemoteUrl.
    /// </summary>
    private void ChangeDisplay(global::RenbeNor.Domain.ETouchDeviceModel deviceModel)
    {
        DeviceId = deviceModel.CatheterRoomId.ToString();
        InputIndex = deviceModel.Index;
        Ratio = RatioModelExtensions.GetRatioValue( deviceModel.Ratio );
        Serilog.Log.Information( $"当前远程控制状态已修改为：{PlayStatus}====DeviceId:{DeviceId}====InputIndex:{InputIndex}" );
    }

    /// <summary>
    /// Must be filled before the screen initializes; the default empty list gives initialization no
    /// device to choose.
    /// </summary>
    private List<global::RenbeNor.Domain.ETouchDeviceModel> _allDevices = new List<global::RenbeNor.Domain.ETouchDeviceModel>();

    public List<global::RenbeNor.Domain.ETouchDeviceModel> AllDevices { get => _allDevices; set => Set( ref _allDevices, value ); }

    public NewEtouchViewModel(
            ILifetimeScope lifetimeScope, 
            IWindowManager windowManager, 
            int? curDeviceId = default(int?))
    {
        _lifetimeScope = lifetimeScope;
        // Optional preferred device; null sends initialization straight to the controlled-device
        // search.
        _curDeviceId = curDeviceId;
        _windowManager = windowManager;
    }

    protected override void OnViewLoaded( object view )
    {
        base.OnViewLoaded( view );
        // 触控校准参数（conf.ini 的 HidOptions）
        if( view is NewEtouchView { Content: System.Windows.Controls.Panel panel } && _lifetimeScope.Resolve<ETouch.HidOptions>() is { } hid )
            panel.Children.OfType<ETouchPlayerElement>().FirstOrDefault()?.SetInputSourceParams( hid.RateX, hid.RateY, hid.Wheel, hid.Width, hid.Height );

        // Playing and Uncontrolled are the starting states on every view load; OnDeactivateAsync
        // sets Closed and Uncontrolled and clears the callback registered below.
        PlayStatus = PlayStatus.Playing;
        ControlStatus = ControlStatus.Uncontrolled;

        // 注册一个Callback
        LorvaVel.ETouchNative.SetETouchCallback( this );
    }

    protected override async Task OnInitializeAsync( CancellationToken cancellationToken )
    {
        global::RenbeNor.Domain.ETouchDeviceModel? material = null;

        // Order of choice: the preferred device if found and controlled, else the first controlled
        // device whose Index equals its CatheterRoomIndex, else the first controlled device.
        // Example: preferred id 7 exists but Controlled is false, so the Index rule is tried next.
        if (_curDeviceId.HasValue)
        {
            var currentItem = AllDevices.FirstOrDefault(d => d.DeviceId == _curDeviceId);
            if (currentItem is { Controlled: true })
            {
                material = currentItem;
            }
        }
        
        material ??= AllDevices.FirstOrDefault(d => d.Controlled && d.Index == d.CatheterRoomIndex) ??
                     AllDevices.FirstOrDefault(d => d.Controlled);

        // At least one controlled device must be in AllDevices by now, as material is used
        // unchecked. A non-empty RemoteUrl wins; with RemoteUrl empty and CatheterRoomId 12,
        // DeviceId becomes "12".
        DeviceId = string.IsNullOrEmpty( material!.RemoteUrl ) ? material.CatheterRoomId.ToString() : material.RemoteUrl;
        InputIndex = material.Index;
        Ratio = RatioModelExtensions.GetRatioValue( material.Ratio );

        // Every device gets its own view model, controlled or not, so Items follows AllDevices in
        // order.
        foreach (var ma in AllDevices)
        {
            // Create a new material view model
            var view = _lifetimeScope.Resolve<NewNvrMaterialViewModel>();
            view.Material = ma;
            Items.Add(view);

            // we need to preview the material at first
            if(ma.DeviceId == material.DeviceId)
            {
                view.IsSelected = true;
                ShowNvrItems.Add(view);
                await view.StartPreviewAsync();
                SelectedItem = view;
            }
        }

        await base.OnInitializeAsync( cancellationToken );
    }

    /// <summary>
    /// Only retargets the display properties and SelectedItem; it starts no preview and leaves
    /// ShowNvrItems unchanged. Null and uncontrolled materials are ignored without notice.
    /// </summary>
    public async Task SelectMaterialAsync( NewNvrMaterialViewModel material )
    {
        if(material is null  )
        {
            return;
        }

        if( !material.Material.Controlled)
        {
            return;
        }

        ChangeDisplay(material.Material);
        SelectedItem = material;

        Serilog.Log.Debug( $"ctivateItem {material.Material.DeviceName}=====" );

        await Task.CompletedTask;
    }

    protected override async Task OnActivateAsync( CancellationToken cancellationToken )
    {
        await base.OnActivateAsync( cancellationToken );
    }

    protected override async Task OnDeactivateAsync( bool close, CancellationToken cancellationToken )
    {
        // Statuses are reset first, and the native callback is cleared only after every shown
        // preview has closed.
        PlayStatus = PlayStatus.Closed;
        ControlStatus = ControlStatus.Uncontrolled;
        await CloseShowNvrs();
        LorvaVel.ETouchNative.SetETouchCallback( null );
        await base.OnDeactivateAsync( close, cancellationToken );
    }

    public int InputIndex { get => _inputIndex; set => Set( ref _inputIndex, value ); }

    public string DeviceId { get => _deviceId; set => Set( ref _deviceId, value ); }

    public double Ratio { get => _ratio; set => Set( ref _ratio, value ); }

    public ControlStatus ControlStatus { get => _controlStatus; set => Set( ref _controlStatus, value ); }

    public PlayStatus PlayStatus { get => _playStatus; set => Set( ref _playStatus, value ); }

    public ControlMode ControlMode { get => _controlMode; set => Set( ref _controlMode, value ); }

    public BindableCollection<NewNvrMaterialViewModel> Items { get => _items; set => Set( ref _items, value ); }

    public BindableCollection<NewNvrMaterialViewModel> ShowNvrItems { get => _showNvrItems; set => Set( ref _showNvrItems, value ); }

    public NewNvrMaterialViewModel SelectedItem { get => _selectedItem; set => Set( ref _selectedItem, value ); }

    public Task OnUserJoinRoomCallBack( string roomId, string connectionId )
    {
        return Task.CompletedTask;
    }

    public Task OnUserLeaveRoomCallBack( string roomId, string connectionId )
    {
        return Task.CompletedTask;
    }

    public Task OnUserLeaveRoomCallBack( string connectionId )
    {
        return Task.CompletedTask;
    }

    public async Task SelectedShowNvrAsync()
    {
        // Open dialog
        var vm = _lifetimeScope.Resolve<SelectedShowViewModel>();
        // The user's choice is read back afterwards from IsSelected on the items in Items.
        vm.NvrList = Items;
        bool? resault = await _windowManager.ShowDialogAsync( vm );

        // Only an explicit true applies the choice; false or null leaves the running previews
        // untouched.
        if (resault == true)
        {
            // Reset current window display
            await CloseShowNvrs();

            // ToList snapshots the selection first; previews then start one by one in Items order,
            // each item joining ShowNvrItems only after its preview has started.
            var willDisplay = Items.Where( i => i.IsSelected ).ToList();
            foreach(var item in willDisplay)
            {
                await item.StartPreviewAsync();
                ShowNvrItems.Add( item );
            }
        }
    }

    /// <summary>
    /// Closes all shown previews concurrently and waits for all; if any close fails, Task.WhenAll
    /// rethrows and ShowNvrItems is not cleared.
    /// </summary>
    private async Task CloseShowNvrs()
    {
        List<Task> tasks = [];
        foreach(var item in ShowNvrItems )
        {
            tasks.Add(item.ClosePreviewAsync());
        }

        await Task.WhenAll( tasks );
        ShowNvrItems.Clear();
    }

}

/*
 * Backs the local signal list window, whose grid shows LocalDevices read from the file at
 * NewLocalSignalPath. Activation starts a load through the device repository and AutoMapper. The
 * add/edit and import dialogs are resolved from the Autofac scope, given this instance as their
 * ILocalSignalEventCallback and shown modally; their SuccessEvent call runs the same reload.
 * Deleting removes a row in memory and passes the remaining list back to the repository for that
 * same path.
 */
using AutoMapper;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    public class LocalSignalListWinViewModel : Screen , ILocalSignalEventCallback
    {
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;
        private readonly ILocalDeviceRepository _localDeviceRepository;
        private readonly IMapper _mapper;
        public BindableCollection<LocalSignalModel> LocalSignals
        {
            get => _localSignals;
            set
            {
                if (Equals(_localSignals, value)) return;
                _localSignals = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LocalSignals)));
            }
        }
        public BindableCollection<LocalDeviceModel> LocalDevices
        {
            get => _localDevices;
            set
            {
                if (Equals(_localDevices, value)) return;
                _localDevices = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LocalDevices)));
            }
        }

        private BindableCollection<LocalSignalModel> _localSignals = new BindableCollection<LocalSignalModel>();
        private BindableCollection<LocalDeviceModel> _localDevices = new BindableCollection<LocalDeviceModel>();
        public LocalSignalListWinViewModel(ILifetimeScope lifetimeScope, IWindowManager windowManager, ILocalDeviceRepository localDeviceRepository, IMapper mapper)
        {
            this._lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _localDeviceRepository = localDeviceRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// 添加或编辑
        /// </summary>
        public async void ShowAddLocalSignalWin(LocalSignalModel localSignal)
        {
            // A new dialog instance comes from the scope on each call; a null argument means add
            // mode, otherwise InitUpdate fills the dialog from the given signal.
            var win = _lifetimeScope.Resolve<AddLocalSignalWinViewModel>();
            if (localSignal == null)
            {
                win.DisplayName = "添加本地信号";
            }
            else
            {
                win.DisplayName = "编辑本地信号";
                win.InitUpdate(localSignal);
            }
            win.localSignalEventCallback = this;
            await _windowManager.ShowDialogAsync(win);
            // The callback is cleared once the modal dialog returns, so the dialog no longer holds
            // a reference to this list.
            win.localSignalEventCallback = null;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public async void DelLocalSignal(LocalDeviceModel localDevice)
        {
            // The grid's LocalDevices are the signals stored at NewLocalSignalPath.
            LocalDevices.Remove(localDevice);
            // The whole remaining collection is passed, not only the removed row, using the same
            // path the list is loaded from.
            await _localDeviceRepository.SaveLocalDeviceAsync(LocalDevices, ConfigPath.NewLocalSignalPath);
        }
        /// <summary>
        /// 导入
        /// </summary>
        public async Task ShowImportLocalSignalWin()
        {
            var importWin = _lifetimeScope.Resolve<ImportLocalSignalWinViewModel>();
            importWin.localSignalEventCallback = this;
            await _windowManager.ShowDialogAsync(importWin);
            importWin.localSignalEventCallback = null;
        }


        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // LoadLocalSignalList is async void and not awaited, so activation finishes without
            // waiting and the grid fills in when the read completes.
            LoadLocalSignalList();
            await base.OnActivateAsync(cancellationToken);
        }

        private async void LoadLocalSignalList()
        {
            var devices= await _localDeviceRepository.GetLocalDevicesAsync(ConfigPath.NewLocalSignalPath);
            var locals = _mapper.Map<List<LocalDeviceModel>>(devices);
            // An empty or null mapping result keeps the existing collection instead of replacing
            // it with an empty one.
            if (locals?.Count > 0)
            {
                LocalDevices=new BindableCollection<LocalDeviceModel>(locals);
            }    
        }

        /// <summary>
        /// Invoked through the callback reference handed to the dialogs; it reloads the whole list
        /// from the file rather than adding the item in memory.
        /// </summary>
        public void SuccessEvent()
        {
            LoadLocalSignalList();
        }
    }
}

/*
 * Edits shortcut layouts, each made of a ScreenType and a list of items keyed by slot Number.
 * CurSignalDatas mirrors the selected layout's items in six fixed slots. Activation loads the list
 * and selects the first entry, and SelectedShortcutChanged refills the slots from that selection.
 * A device dialog, a screen-type reset and slot deletion each edit SelectedShortcut.Items in
 * memory. Save decides between create and update by checking the pending-add pair
 * _isAddOpt/_addedShortcut against the current selection.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
	public class ShortcutManageViewModel : BaseSettingViewModel
	{
		private readonly ISettingRepository _settingRepository;
		private readonly ILifetimeScope _lifetimeScope;
		private readonly IWindowManager _windowManager;
		private readonly IEventAggregator _eventAggregator;

		private bool _isAddOpt = false;
		private ShortcutModel _addedShortcut;

        /// <summary>
        /// The six null placeholders let slots 0–5 be assigned by index without adding. Any other
        /// number throws ArgumentOutOfRangeException.
        /// </summary>
        private BindableCollection<ShortcutItemModel> _curSignalDatas = new BindableCollection<ShortcutItemModel> { null, null, null , null , null, null };
        public BindableCollection<ShortcutItemModel> CurSignalDatas
        {
            get => _curSignalDatas;
            set
            {
                if (Equals(_curSignalDatas, value))
                {
                    return;
                }

                _curSignalDatas = value;
                NotifyOfPropertyChange(() => CurSignalDatas);
            }
        }
        private BindableCollection<ShortcutModel> _datas = new BindableCollection<ShortcutModel>();

        public BindableCollection<ShortcutModel> Datas
        {
            get => _datas;
            set
            {
                if (Equals(_datas, value))
                {
                    return;
                }

                _datas = value;
                NotifyOfPropertyChange(() => Datas);
            }
        }

		private ShortcutModel _selectedShortcut;


		public ShortcutModel SelectedShortcut
        {
            get => _selectedShortcut;
            set
            {
                if (Equals(_selectedShortcut, value))
                {
                    return;
                }

                _selectedShortcut = value;
                NotifyOfPropertyChange(() => SelectedShortcut);
            }
        }

		public override int Index => 1;
		
        public ShortcutManageViewModel(ISettingRepository settingRepository,
			ILifetimeScope lifetimeScope,
			IWindowManager windowManager,
			IEventAggregator eventAggregator)
        {
			_settingRepository = settingRepository;
			_lifetimeScope = lifetimeScope;
			_windowManager = windowManager;
			_eventAggregator = eventAggregator;
			DisplayName = "快捷方式管理";
		}
		
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
			// The loading toast is not awaited, so the indicator toggles without blocking the
			// fetch.
			_ = this.ToastLoading(true);
			// The list is cleared before fetching, so a failed response leaves it empty rather
			// than stale.
			Datas.Clear();
			var response = await _settingRepository.GetShortcutListAsync();
			if (response.StatusCode == "000000")
			{
				Datas.AddRange(response.Data);
			}
			_ = this.ToastLoading(false);
			// With no entries, SelectedShortcut keeps whatever value it had before.
			if (Datas.Any())
			{
				SelectedShortcut = Datas[0];
			}
			
			await base.OnActivateAsync(cancellationToken);
		}

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
			return base.OnDeactivateAsync(close, cancellationToken);
		}


		public async Task SelectedShortcutChanged()
		{
			if (SelectedShortcut is null)
			{
				return;
			}
			// Each slot i takes the item whose Number equals i, or null if there is none. For
			// example, items numbered 0 and 3 fill slots 0 and 3 and leave the other four null.
			// Items numbered 6 or higher are never shown.
			for (int i = 0; i < CurSignalDatas.Count; i++)
			{
				CurSignalDatas[i] = SelectedShortcut.Items.FirstOrDefault(d => d.Number == i);
			}
		}

		public async Task SetShortcutItem(int number)
		{
			// The signal picker is resolved with showShortcut false, and single-selection,
			// non-playback mode is set before opening it.
			var win = _lifetimeScope.Resolve<SignalViewModel>(new NamedParameter("showShortcut", false));
			win.IsMult = false;
			win.IsBackPlay = false;
			// The callback ignores r, start and end. It reuses the item already holding this slot
			// number or appends a new one, so this path keeps at most one item per number. Nothing
			// reaches the repository until Save.
			win.SelectDeviceAction = async (bool r, DeviceModel device, DateTime? start, DateTime? end) =>
            {
				var shortcutItem = SelectedShortcut.Items?.FirstOrDefault(d=>d.Number == number);
				if (shortcutItem is null)
				{
					shortcutItem = new ShortcutItemModel();
					shortcutItem.Number = number;
                    SelectedShortcut.Items.Add(shortcutItem);
				}
				shortcutItem.Device = device;
				shortcutItem.DeviceId = device.DeviceId;
				CurSignalDatas[number] = shortcutItem;
			};
			await _windowManager.ShowDialogAsync(win);
		}

		public async Task AddShortcut()
		{
			// The limit of five counts every entry in Datas, including layouts added but not yet
			// saved.
			if (Datas.Count >= 5)
			{
				await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("最多添加5个快捷方式"));
				return;
			}
			var item = new ShortcutModel()
			{
				Items = new List<ShortcutItemModel>()
			};
			Datas.Add(item);
			SelectedShortcut = item;
            SelectedShortcut.ScreenType = global::RenbeNor.Domain.ScreenType._6SplitScreen;
			// Marks the next Save of this layout as a create; only one pending add is tracked, and
			// a successful create clears it.
			_isAddOpt = true;
			_addedShortcut = item;
		}

		public async Task DeleteShortcut(ShortcutModel shortcut)
		{
			if (shortcut is null)
			{
				return;
			}
			var delWin = _lifetimeScope.Resolve<NotifyWindowViewModel>();
			delWin.MessageType = NotifyWindowType.Confirm;
			delWin.Text = $"确定删除快捷方式【{shortcut.Name}】?";
			await _windowManager.ShowDialogAsync(delWin);
            if (delWin.MessageResult != NotifyWindowResult.OK)
            {
				return;
            }
			var response =  await _settingRepository.DeleteShortcutAsync(shortcut.ShortcutId);
			// The local entry is removed and selection moves to the first remaining layout, or to
			// null when none remain.
			Datas.Remove(shortcut);
			SelectedShortcut = Datas.FirstOrDefault();
		}

		public async Task ChangeScreenType(int t)
		{
			if (SelectedShortcut is null)
			{
				return;
			}
            // The new type is applied before the prompt, so the old one is kept to restore it if
            // the user cancels. With no items, the type changes without asking.
            var oldType = SelectedShortcut.ScreenType;
			SelectedShortcut.ScreenType = (global::RenbeNor.Domain.ScreenType)t;
			if (SelectedShortcut.Items.Count > 0)
			{
				var delWin = _lifetimeScope.Resolve<NotifyWindowViewModel>();
				delWin.MessageType = NotifyWindowType.Confirm;
				delWin.Text = "确定重置信号设置吗?";
				await _windowManager.ShowDialogAsync(delWin);
                if (delWin.MessageResult != NotifyWindowResult.OK)
                {
					SelectedShortcut.ScreenType = oldType;
					return;
				}
				SelectedShortcut.Items.Clear();
				// The fresh six-null collection goes through the setter, so bindings refresh all
				// slots at once.
				this.CurSignalDatas = new BindableCollection<ShortcutItemModel> { null, null, null, null, null, null };
			}
		}

		public async Task Save()
		{
			BaseDataResponse<ShortcutModel> response;
			// Create is used only when the pending added layout is still the one selected. For
			// example, after adding A and then selecting B, saving updates B while A stays
			// pending. After a failed create the flag stays set, so the next save tries to create
			// again.
			if (_isAddOpt && ReferenceEquals(SelectedShortcut, _addedShortcut))
			{
				response = await _settingRepository.CreateShortcutAsync(SelectedShortcut);
				_isAddOpt = response.StatusCode != "000000";
			}
			else
			{
				response = await _settingRepository.UpdateShortcutAsync(SelectedShortcut);
			}
			if (response.StatusCode == "000000")
			{
				await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("保存成功"));
				// The returned ShortcutId is stored, so the following update of a newly created
				// layout carries its id.
				SelectedShortcut.ShortcutId = response.Data.ShortcutId;
            }
            else
            {
				await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设置失败"));
			}
		}

		public async Task DeleteShortcutSignal(int number)
        {
			// Clears the visible slot and drops the matching item. Await Task.CompletedTask keeps
			// the method asynchronous without other awaited work.
			this.CurSignalDatas[number] = null;
			var item = this.SelectedShortcut.Items.FirstOrDefault(d => d.Number == number);
			if (item is not null)
            {
				this.SelectedShortcut.Items.Remove(item);
			}
			await Task.CompletedTask;
		}
	}
}

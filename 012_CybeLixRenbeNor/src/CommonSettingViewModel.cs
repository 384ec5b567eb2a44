/*
 * View model for the common settings page. On activation it reads the shared
 * Setting.SettingConfig, refreshes screen and definition types from the server, and copies the
 * values into bindable properties, which the Change methods then edit. Save resolves privacy
 * protection first, writes the properties back and persists them, then sends screen and definition
 * types to the server and the permission to the TIM profile. ChangePrivacyProtection gates the
 * CUDA feature on an NVIDIA GPU and its runtime library.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Threading;
using System.Threading.Tasks;
using TIM;

namespace CybeLix.RenbeNor
{
	public class CommonSettingViewModel : BaseSettingViewModel
	{
		private readonly ILifetimeScope _lifetimeScope;
		private readonly ISettingRepository _settingRepository;
		private readonly global::RenbeNor.Domain.User _user;
		private readonly IWindowManager _windowManager;
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Shared settings object taken on activation; Save writes into it, so Save needs
		/// OnActivateAsync to have run first.
		/// </summary>
		private Setting _setting;

		private int _screenType;

		public int ScreenType
		{
			get => _screenType;
			set
			{
				if (_screenType == value)
				{
					return;
				}

				_screenType = value;

				NotifyOfPropertyChange(() => ScreenType);
			}
		}



		private int _renderWay;

		public int RenderWay
		{
			get => _renderWay;
			set
			{
				if (_renderWay == value)
				{
					return;
				}

				_renderWay = value;

				NotifyOfPropertyChange(() => RenderWay);
			}
		}
		private int _definitionType;

		public int DefinitionType
		{
			get => _definitionType;
			set
			{
				if (_definitionType == value)
				{
					return;
				}

				_definitionType = value;

				NotifyOfPropertyChange(() => DefinitionType);
			}
		}
		private int _permission;
		public int Permission
		{
			get => _permission;
			set
			{
				if (_permission == value)
				{
					return;
				}

				_permission = value;

				NotifyOfPropertyChange(() => Permission);
			}
		}

		private bool _enablePrivacyProtection;
		public bool EnablePrivacyProtection
		{
			get => _enablePrivacyProtection;
			set
			{
				if (_enablePrivacyProtection == value)
				{
					return;
				}

				_enablePrivacyProtection = value;

				NotifyOfPropertyChange(() => EnablePrivacyProtection);
			}
		}

		private string _cudaMessage;

		public string CudaMessage
		{
			get => _cudaMessage;
			set
			{
				if (string.Equals(_cudaMessage, value))
					return;

				_cudaMessage = value;

				NotifyOfPropertyChange(() => CudaMessage);
			}
		}

		/// <summary>
		/// Starts true; Save sets it false while running so Caliburn's CanSave guard disables the
		/// save action, and sets it back on both the failure path and the normal path.
		/// </summary>
		private bool _canSave = true;
		public bool CanSave
		{
			get => _canSave;
			set
			{
				if (_canSave == value)
				{
					return;
				}

				_canSave = value;

				NotifyOfPropertyChange(() => CanSave);
			}
		}

		public override int Index => 0;

		public CommonSettingViewModel(ISettingRepository settingRepository, global::RenbeNor.Domain.User user, ILifetimeScope lifetimeScope, IWindowManager windowManager, IEventAggregator eventAggregator)
		{
			_settingRepository = settingRepository;
			_user = user;
			_lifetimeScope = lifetimeScope;
			_windowManager = windowManager;
			_eventAggregator = eventAggregator;

            DisplayName = "通用设置";
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			//初始化设置
			_setting = Setting.SettingConfig;

			//从服务器更新一次
			var x = await _settingRepository.GetSettingAsync();

			// Server values replace the local screen and definition types only when the reply's
			// status code is "000000"; otherwise the local values stay.
			if (x.StatusCode == "000000")
			{
				_setting.ScreenType = x.Data.ScreenType;
				_setting.DefinitionType =x.Data.DefinitionType;

			}

			ScreenType = _setting.ScreenType;
			DefinitionType = _setting.DefinitionType;
			RenderWay = _setting.RenderWay;
			EnablePrivacyProtection = _setting.EnablePrivacyProtection;
			// Permission is at least 1: a user value of 0 or below shows as 1, while 3 stays 3.
			Permission = _user.Permission < 1 ? 1 : _user.Permission;

			CudaMessage = string.Empty;

			await base.OnActivateAsync(cancellationToken);
		}


		/// <summary>
		/// 保存
		/// </summary>
		public async Task Save()
		{
			CanSave = false;

			// Runs first because it may reset EnablePrivacyProtection to false (no GPU, declined
			// or failed download), and that final value is what gets saved.
			await ChangePrivacyProtection(EnablePrivacyProtection);

			_setting.ScreenType = ScreenType;
			_setting.DefinitionType = DefinitionType;
			_setting.RenderWay = RenderWay;
			_setting.EnablePrivacyProtection = EnablePrivacyProtection;

			_setting.Save();

			if (!_setting.Save())
			{
				await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设置失败"));

				CanSave = true;

				return;
			}

			// The server update and the profile change below only run once the local save has
			// succeeded.
			await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("保存成功"));

			await _settingRepository.UpdateSettingAsync(ScreenType, DefinitionType);

			// The TIM SDK call runs on a worker thread so the UI thread stays responsive while the
			// profile is modified.
			DoTIMResult doTIMResult = await Task.Run(() =>
			{
				return TImSdkService.GetInstance.TIMProfileModifySelfUserProfile(Permission);
			});

			// A nonzero code means failure; the user's Permission is only updated when the profile
			// change succeeds.
			if (doTIMResult.Code != 0)
			{
				await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("修改好友申请错误"));
			}
			else
			{
				_user.Permission = Permission;
			}

			CanSave = true;
		}

		public async void ShowLocalSignalListWin()
		{

			var win = _lifetimeScope.Resolve<LocalSignalListWinViewModel>();
			await _windowManager.ShowDialogAsync(win);
		}


		/// <summary>
		/// Each Change method sets one property from a view argument; ChangeScreenType(2) makes
		/// ScreenType 2 and notifies bindings.
		/// </summary>
		public void ChangeScreenType(int t)
		{
			ScreenType = t;
		}

		public void ChangeDefinitionType(int t)
		{
			DefinitionType = t;
		}

		public void ChangePermission(int t)
		{
			Permission = t;
		}

		public void ChangeRenderWay(int t)
		{
			RenderWay = t;
		}

		/// <summary>
		/// Turning off uninitialises CUDA; turning on requires an NVIDIA GPU and the runtime
		/// library, offering a download when the library is missing and leaving the feature off if
		/// the user declines.
		/// </summary>
		public async Task ChangePrivacyProtection(bool open)
		{
			if (open)
			{
				if (!CUDAHelper.HasNvidiaGPU())
				{
					await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("当前未检测到NVIDIA显卡"));

					EnablePrivacyProtection = false;

					return;
				}

				if (!CUDAHelper.CheckObvodexCudaDll())
				{
					var delWin = _lifetimeScope.Resolve<NotifyWindowViewModel>();
					delWin.MessageType = NotifyWindowType.Confirm;
					delWin.Text = "是否确定下载相关运行库?";
					await _windowManager.ShowDialogAsync(delWin);

					if (delWin.MessageResult == NotifyWindowResult.OK)
					{
						CudaMessage = "正在下载，请稍候...";

						// The callback reports whether the download succeeded; success initialises
						// CUDA, failure turns the feature off, and the status text is set on the
						// UI thread.
						await CUDAHelper.DownloadCudaDll(delegate (bool res)
						{
							if (res)
							{
								Caliburn.Micro.Execute.OnUIThread(() => CudaMessage = "下载完成");
								CUDAHelper.InitWithoutCheck();
							}
							else
							{
								Caliburn.Micro.Execute.OnUIThread(() => CudaMessage = "下载失败");
								EnablePrivacyProtection = false;
							}
						});
					}
					else
					{
						EnablePrivacyProtection = false;
					}
				}
				else
				{
					CUDAHelper.InitWithoutCheck();
				}
			}
			else
			{
				CUDAHelper.UnInit();
			}
		}
	}
}

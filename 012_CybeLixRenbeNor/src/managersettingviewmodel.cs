/*
 * Settings page for administrator settings that wraps a SignalManageMainViewModel and passes its
 * own activation on to it.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CybeLix.RenbeNor
{
    public class ManagerSettingViewModel : BaseSettingViewModel
    {
        public override int Index => 4;

        private SignalManageMainViewModel _mainView;
        public SignalManageMainViewModel MainView
        {
            get => _mainView;
            set
            {
                if (Equals(_mainView, value)) return;
                _mainView = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MainView)));
            }
        }

        
        public ManagerSettingViewModel(SignalManageMainViewModel view, User user)
        {
            //根据配置，是否可以显示管理员设置，为false的时候，不可见
            CanVisiblity = RenbeNorImage.AdminManageVisibility ? (user.IsCatheterRoomAdmin ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed;
            DisplayName = "管理员设置";
            MainView = view;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activating this page activates the wrapped main view model.
            await MainView.ActivateAsync();
        }
    }
}

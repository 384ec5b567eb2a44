/*
 * Lists the users who hold signal authorization in the first tab (Index 0), and lets the operator
 * search by phone or edit one user's grants. LoadAllDataAsync resets SearchText and reloads the
 * authorized list. It runs on activation, after the edit dialog closes, when the search is
 * cleared, and when a search is made with empty text. SearchAsync replaces the list with the
 * single user that the phone lookup returns. SetAuthorization opens SignalAuthorizeViewModel as a
 * modal dialog for the chosen user.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 授权管理
    /// </summary>
    public class AuthorizationManageViewModel : BaseSignalManageModule
    {
        private readonly ISignalManageRepository _signalManageRepository;
        private readonly IWindowManager _windowManager;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IUserRepository _userRepository;
        public AuthorizationManageViewModel(ISignalManageRepository signalManageRepository,
            IWindowManager windowManager,
            ILifetimeScope lifetimeScope,
            IUserRepository userRepository)
        {
            _signalManageRepository = signalManageRepository;
            _windowManager = windowManager;
            _lifetimeScope = lifetimeScope;
            DisplayName = "授权管理";
            _userRepository = userRepository;
        }


        BindableCollection<User> _allUsers = new BindableCollection<User>();

        public BindableCollection<User> AllUsers
        {
            get { return _allUsers; }
            set
            {
                if (object.Equals(_allUsers, value))
                {
                    return;
                }
                _allUsers = value;
                NotifyOfPropertyChange(nameof(AllUsers));
            }
        }

        string? _searchText;
        public string? SearchText
        {
            get { return _searchText; }
            set
            {
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _searchText = value;
                NotifyOfPropertyChange(nameof(SearchText));
            }
        }

        public override int Index => 0;
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await LoadAllDataAsync();
        }

        IDisposable? _searchIDisposable;

        private async Task LoadAllDataAsync()
        {
            // Clearing SearchText keeps the search box in step with the full list that follows,
            // including after the dialog and after an empty search.
            SearchText = string.Empty;
            var listUserRes = await _signalManageRepository.GetAuthorizedUserListAsync();
            if (listUserRes.StatusCode == "000000")
            {
                // A fresh collection is filled and then assigned, so the AllUsers setter raises
                // one property change instead of one notification per item.
                BindableCollection<User> sourceList = new BindableCollection<User>();
                foreach (var item in listUserRes.Data)
                {
                    sourceList.Add(item);
                }
                AllUsers = sourceList;
            }
        }

        public async Task SetAuthorization(User user)
        {
            // Autofac resolves a new dialog and passes user.UserId as the constructor parameter
            // named userId; that name must match SignalAuthorizeViewModel's parameter.
            var view = _lifetimeScope.Resolve<SignalAuthorizeViewModel>(new NamedParameter("userId", user.UserId));
            await _windowManager.ShowDialogAsync(view);
            // The reload runs after the dialog closes, whether it was confirmed or cancelled.
            await this.LoadAllDataAsync();
        }

        public async Task SearchAsync()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                await this.LoadAllDataAsync();
                return;
            }

            var listUserRes = await _userRepository.GetUserByPhoneAsync(SearchText);
            if(listUserRes.StatusCode=="000000")
            {
                BindableCollection<User> sourceList = new BindableCollection<User>();
                // The phone lookup yields one User, wrapped in an array so the list shows exactly
                // that entry.
                foreach (var item in new User[]{ listUserRes.Data})
                {
                    sourceList.Add(item);
                }
                AllUsers = sourceList;
            }
        }

        public async Task ClearSearchAsync()
        {
            SearchText = string.Empty;
            await LoadAllDataAsync();
        }
    }
}

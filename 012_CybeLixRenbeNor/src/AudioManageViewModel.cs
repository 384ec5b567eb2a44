/*
 * Lists the AuthorizeCatheterRoomModel entries the user may manage and, for the selected one,
 * shows and removes the users in its TrtcChannel room. Activation loads the rooms and preselects
 * the first. SelectedCatheterChanged then opens a SignalR hub connection, asks for the room's user
 * list, and replaces AllUsers whenever the hub pushes user ids. The single _client connection is
 * shared state: every reconnect and every deactivation stops and disposes it first.
 * RemoveUserAsync revokes one user through the TIM repository and drops that user from the list
 * when the call succeeds.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Microsoft.AspNetCore.SignalR.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 音频管理
    /// </summary>
    public class AudioManageViewModel : BaseSignalManageModule
    {
        private readonly IWindowManager _windowManager;
        private readonly User _user;
        private readonly EbsConfig _config;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISignalManageRepository _signalManageRepository;
        private readonly IUserRepository _userRepository;
        private readonly ITimRepository _timRepository;

        public AudioManageViewModel(IWindowManager windowManager,
            User user,
            EbsConfig config,
            IEventAggregator eventAggregator,
            ISignalManageRepository signalManageRepository,
            IUserRepository userRepository,
            ITimRepository timRepository)
        {
            _windowManager = windowManager;
            _user = user;
            _config = config;
            _eventAggregator = eventAggregator;
            _signalManageRepository = signalManageRepository;
            _userRepository = userRepository;
            _timRepository = timRepository;

            this.DisplayName = "音频管理";
        }

        /// <summary>
        /// Tab position required by BaseSignalManageModule; the shown modules use 0, 1 and 2, and
        /// this one sits in the middle.
        /// </summary>
        public override int Index => 1;

        BindableCollection<AuthorizeCatheterRoomModel> _allCatheters = new BindableCollection<AuthorizeCatheterRoomModel>();
        /// <summary>
        /// 全部的声源
        /// </summary>
        public BindableCollection<AuthorizeCatheterRoomModel> AllCatheters
        {
            get { return _allCatheters; }
            set
            {
                // Skips the notification only when the same collection instance is assigned again;
                // adding or removing items raises the collection's own events instead.
                if (object.Equals(_allCatheters, value))
                {
                    return;
                }
                _allCatheters = value;
                NotifyOfPropertyChange(nameof(AllCatheters));
            }
        }

        BindableCollection<User> _allUsers = new BindableCollection<User>();
        /// <summary>
        /// 全部的用户
        /// </summary>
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

        AuthorizeCatheterRoomModel _selectedCatheter;
        public AuthorizeCatheterRoomModel SelectedCatheter
        {
            get { return _selectedCatheter; }
            set
            {
                if (object.Equals(_selectedCatheter, value))
                {
                    return;
                }
                _selectedCatheter = value;
                NotifyOfPropertyChange(nameof(SelectedCatheter));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Runs on every activation; any status other than "000000", or a null or empty Data,
            // leaves the previous rooms and selection as they were.
            var response = await _signalManageRepository.ListAuthorizedCatheterAsync();
            if (response.StatusCode == "000000")
            {
                if (response.Data?.Count > 0)
                {
                    AllCatheters = new BindableCollection<AuthorizeCatheterRoomModel>(response.Data);
                    // Setting SelectedCatheter here does not connect by itself; only
                    // SelectedCatheterChanged opens the hub connection.
                    SelectedCatheter = AllCatheters.FirstOrDefault();
                }
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // The connection is torn down before base deactivation, and the field is nulled so a
            // later ConnectAsync starts without a stale client.
            if (_client != null)
            {
                await _client.StopAsync();
                await _client.DisposeAsync();
                _client = null;
            }

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// The one live hub connection for the selected room, or null when none is open; created
        /// and replaced only by ConnectAsync.
        /// </summary>
        HubConnection _client;
        public async Task SelectedCatheterChanged()
        {
            if (SelectedCatheter == null)
            {
                return;
            }

            // A room with no TrtcChannel or an empty RoomId has nothing to query, so the list is
            // emptied and the current connection is not touched here.
            if (SelectedCatheter.TrtcChannel == null || string.IsNullOrEmpty(SelectedCatheter.TrtcChannel.RoomId))
            {
                AllUsers?.Clear();
                return;
            }

            await ConnectAsync();
        }

        private async Task ConnectAsync()
        {
            // Disposing the old client first means that switching rooms never leaves two hubs
            // writing into AllUsers.
            if (_client != null)
            {
                await _client.StopAsync();
                await _client.DisposeAsync();
                _client = null;
            }

            // The hub URL appends ?trtc_user= followed by the current user's Mobile, and automatic
            // reconnect retries after dropped connections.
            _client = new HubConnectionBuilder().WithUrl($"{_config.TrtcVoiceChannelUrl}?trtc_user={_user.Mobile}").WithAutomaticReconnect().Build();
            // The handler is registered before StartAsync so the reply to GetUserListAsync is
            // handled. An empty id array keeps the old list; otherwise the ids are resolved to
            // User records and AllUsers is replaced as a whole.
            _client.On<string[]>("OnReceiveUserListMessageAsync", async (userIds) =>
            {
                if (userIds.Length > 0)
                {
                    BaseDataResponse<List<User>>? response = await _userRepository.ListUserByIdsAsync(userIds);
                    if (response.StatusCode == "000000")
                    {
                        AllUsers = new BindableCollection<User>(response.Data);
                    }
                }
            });
            await _client.StartAsync();
            // SendAsync only sends the room id; the user list arrives later through the
            // OnReceiveUserListMessageAsync handler, not as this call's result.
            await _client.SendAsync("GetUserListAsync", this.SelectedCatheter.TrtcChannel.RoomId.ToString());
        }

        /// <summary>
        /// 移除授权用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task RemoveUserAsync(User user)
        {
            // RoomId is a string but the TIM call takes an int, so "1024" proceeds as 1024 while a
            // non-numeric id does nothing at all.
            if (int.TryParse(this.SelectedCatheter.TrtcChannel.RoomId, out int roomId))
            {
                // The user is identified to the TIM repository by Mobile, not by UserId.
                var response = await _timRepository.RemoveUserAsync(roomId, new List<string>() { user.Mobile });
                if (response.StatusCode == "000000")
                {
                    // On status "000000" a toast is published on the UI thread and the same User
                    // instance is removed from AllUsers; any other status changes nothing.
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"已移除{user.NickName}的授权"));
                    AllUsers.Remove(user);
                }
            }
        }
    }
}

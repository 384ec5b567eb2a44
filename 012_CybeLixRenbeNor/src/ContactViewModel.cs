/*
 * Shows the signed-in user's friends as a contacts module and keeps that list in step with friend
 * data, deletions and a text search. SetFriendData and AddFriendUpdateInfo map SDK profiles with
 * the AutoMapper instance built in the constructor. They add one resolved FriendInfoViewModel per
 * new identifier to three collections: AllFriendInfos for lookups, _allFriendInfoTemps as the
 * search source, and the conductor's Items as what is shown. OnViewLoaded subscribes to SearchBox
 * changes, HandleSearchBoxChanged rebuilds Items from _allFriendInfoTemps, and the subscription is
 * disposed when the module closes. Selection, the friend request panel and deletion are
 * coordinated through SelectContactIndex, where -1 means nothing is selected.
 */
using System.ComponentModel;
using AutoMapper;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using TIM;
using System.Data;
using DynamicData.Binding;

namespace CybeLix.RenbeNor
{
    public class ContactViewModel : BaseModuleViewModel
    {
        private IMapper mapper;
        private User userInfo;
        /// <summary>
        /// Lookup list used to find existing friends by identifier, to answer GetConfSendUserInfo
        /// and to apply deletions; it is changed in place, so those changes raise no property
        /// notification.
        /// </summary>
        private List<FriendInfoViewModel> allFriendInfos = new List<FriendInfoViewModel>();

        /// <summary>
        /// Only assigning a different list instance raises a change notification; Add and Remove on
        /// the current list do not.
        /// </summary>
        public List<FriendInfoViewModel> AllFriendInfos
        {
            get { return allFriendInfos; }
            set
            {
                if (ReferenceEquals(allFriendInfos, value))
                {
                    return;
                }
                allFriendInfos = value;
                NotifyOfPropertyChange(nameof(AllFriendInfos));
            }
        }

        private bool isShowFriendRequest;
        private FriendRequestViewModel friendRequestView;
        private readonly IFriendRepository friendRepository;
        /// <summary>
        /// Source for search results: HandleSearchBoxChanged fills Items only from here, so a
        /// friend missing from this list is not shown after the search text changes.
        /// </summary>
        private List<FriendInfoViewModel> _allFriendInfoTemps = [];

        public bool IsShowFriendRequest
        {
            get { return isShowFriendRequest; }
            set
            {
                if (isShowFriendRequest == value)
                {
                    return;
                }
                isShowFriendRequest = value;
                NotifyOfPropertyChange(nameof(IsShowFriendRequest));
            }
        }

        public FriendRequestViewModel FriendRequest
        {
            get { return friendRequestView; }
            set
            {
                if (ReferenceEquals(friendRequestView, value))
                {
                    return;
                }

                friendRequestView = value;
                NotifyOfPropertyChange(nameof(FriendRequest));
            }
        }

        /// <summary>
        /// -1 means no contact is selected; SelectContactEvent and ShowDeleteFriendWin do nothing
        /// while it is -1, and DeleteFriendEvent only shows a toast.
        /// </summary>
        private int selectContactIndex = -1;

        public int SelectContactIndex
        {
            get { return selectContactIndex; }
            set
            {
                if (selectContactIndex == value)
                {
                    return;
                }
                selectContactIndex = value;
                NotifyOfPropertyChange(nameof(SelectContactIndex));
            }
        }

        private string searchBox;

       
        public string SearchBox
        {
            get { return searchBox; }
            set
            {
                // Ordinal comparison means a change of letter case counts as a new value and
                // reaches the search subscription.
                if (string.Equals(searchBox, value, StringComparison.Ordinal))
                {
                    return;
                }
                searchBox = value;
                NotifyOfPropertyChange(nameof(SearchBox));


            }
        }

        public ContactViewModel(ILifetimeScope lifetimeScope, FriendRequestViewModel friendRequestView, IFriendRepository friendRepository, IWindowManager windowManager, IEventAggregator eventAggregator, User user)
            : base(lifetimeScope, eventAggregator, windowManager)
        {
            ModuleSort = 3;
            DisplayName = "联系人";
            ShowMenu = Visibility.Collapsed;
            PathData = ResourceHelper.GetMenuContactGeometry();
            FriendRequest = friendRequestView;
            this.friendRepository = friendRepository;
            userInfo = user;
            // The mapper is built here so SetFriendData and AddFriendUpdateInfo can map profiles
            // as soon as they are called.
            CreateMapper();
        }

        private void CreateMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile<TIMFriendAutoMapperProfile>();
                cfg.AddProfile<TIMUserProfileAutoMapperProfile>();
            });
            mapper = config.CreateMapper();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
           await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activating the module clears its badge; UpdateBadgeAsync sets it again only while
            // the module is inactive.
            Badge = 0;
          
            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Only a real close drops the search subscription; a plain deactivation keeps it, so
            // the filter still runs when the module is shown again.
            if (close)
            {
                SearchIDisposable?.Dispose();
                SearchIDisposable = null;
            }
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        public async void ShowFriendRequest()
        {
            // While the panel is already shown, a repeated call neither clears the badge nor
            // reloads the requests.
            if (!IsShowFriendRequest)
            {
                IsShowFriendRequest = true;
                // Clearing the index makes SelectContactEvent and the delete command ignore calls
                // until the index is set again.
                SelectContactIndex = -1;
                FriendRequest.Badge = 0;
                await FriendRequest.GetFriendRequestList();
            }
        }

        internal async Task SetFriendData(List<FriendProfile> friendProfiles)
        {

            List<UserProfileInfoEntity> datas = mapper.Map<List<FriendProfile>, List<UserProfileInfoEntity>>(friendProfiles);
            // ToDictionary throws on a repeated identifier, so the incoming profiles need unique
            // identifiers; the shared dictionary is replaced on every call.
            ConferenceUtils.AllUserProfileListDic = datas.ToDictionary(t => t.Idenitifer, t => t);
            
            var resultData = await friendRepository.FriendListAsync(userInfo.Mobile, 0, 0, 0);
            // Reordering happens only when the server reports "000000" with data; otherwise datas
            // keeps the order of friendProfiles.
            if (resultData?.StatusCode == "000000")
            {
                if (resultData.Data != null)
                {
                    var list = resultData.Data.Data;
                    var arr = Items.OfType<FriendInfoViewModel>().ToList();

                    // A friend is starred when its friend tag Tag_SNS_Custom_Star (where
                    // SetStarFriend writes it) or the server row for its phone number says "1".
                    datas.ForEach(t => t.IsStar = t.IsStar || list.FirstOrDefault(f => f.UserPhone == t.Idenitifer)?.Star == "1");
                    // Sorting by descending booleans puts true first: with A (not starred,
                    // authenticated), B (starred, not authenticated) and C (neither), the order
                    // becomes B, A, C.
                    var collection = datas.OrderByDescending(t => t.IsStar).ThenByDescending(t => t.IsAuthen);
                    datas = collection.ToList();
                }
            }

            foreach (var item in datas)
            {
                FriendInfoViewModel newfriendInfo = lifetimeScope.Resolve<FriendInfoViewModel>();
                newfriendInfo.UpdateProfileEntity(item);
                // Known identifiers are not added again; only their remark name and add source are
                // copied onto the existing entity, so a repeated call does not duplicate entries.
                var findItem = AllFriendInfos.FirstOrDefault(it => it.ProfileEntity.Idenitifer == item.Idenitifer);
                if (findItem == null)
                {
                    AllFriendInfos.Add(newfriendInfo);
                    _allFriendInfoTemps.Add(newfriendInfo);
                    Items.Add(newfriendInfo);
                }
                else
                {
                    findItem.ProfileEntity.RemarkName = item.RemarkName;
                    findItem.ProfileEntity.AddSource = item.AddSource;
                }
            }
        }
        public async void ShowAddFriendWin()
        {
            // A new dialog model is resolved from the scope on each call, and the method waits
            // until that dialog closes.
            var windowModel = lifetimeScope.Resolve<AddFriendViewModel>();
            await windowManager.ShowDialogAsync(windowModel);
        }
        public void SelectContactEvent(FriendInfoViewModel friendInfoViewModel)
        {
            // Acts only when the index is already set, so a call right after ShowFriendRequest or
            // a deletion is ignored.
            if (SelectContactIndex != -1)
            {
                IsShowFriendRequest = false;

                // The index is the visible position in Items, which the list's selection follows.
                SelectContactIndex = Items.IndexOf(friendInfoViewModel);
                ActiveItem = friendInfoViewModel;
            }
        }

        internal async void UpdateBadgeAsync(int count)
        {
            // The module badge is updated only while the module is not shown, since activation
            // resets it to 0.
            if (!IsActive)
            {
                Badge = count;
            }
            // With the request panel open, the request list is reloaded instead of a count being
            // set; otherwise the count goes to the request entry's badge.
            if (IsShowFriendRequest)
            {
                await FriendRequest.GetFriendRequestList();
            }
            else
            {
                FriendRequest.Badge = count;
            }
        }

        internal void ReceiveDeleted(string[] deleteArr)
        {
            // The matches are collected before RemoveAll, because afterwards they can no longer be
            // found in AllFriendInfos and Items could not be cleared of them.
            var delData = AllFriendInfos?.Where(t => deleteArr.Contains(t.ProfileEntity.Idenitifer)).ToList();
            AllFriendInfos.RemoveAll(t => deleteArr.Contains(t.ProfileEntity.Idenitifer));
            _allFriendInfoTemps.RemoveAll(t => deleteArr.Contains(t.ProfileEntity.Idenitifer));
            Items.RemoveRange(delData);
        }

        internal void AddFriendUpdateInfo(List<UserProfile> userProfiles)
        {
            List<UserProfileInfoEntity> userProfileInfoEntities = mapper.Map<List<UserProfile>, List<UserProfileInfoEntity>>(userProfiles);
            foreach (var item in userProfileInfoEntities)
            {
                var findItem = AllFriendInfos.FirstOrDefault(it => it.ProfileEntity.Idenitifer == item.Idenitifer);
                // New friends go into AllFriendInfos and through EnsureItem, but not into
                // _allFriendInfoTemps; identifiers already known are skipped without updating
                // their data.
                if (findItem == null)
                {
                    var newFriendInfo = lifetimeScope.Resolve<FriendInfoViewModel>();
                    newFriendInfo.UpdateProfileEntity(item);
                    AllFriendInfos.Add(newFriendInfo);
                    EnsureItem(newFriendInfo);
                }
            }
        }

        internal UserProfileInfoEntity GetConfSendUserInfo(string identifier)
        {
            // Returns null when no friend has this identifier.
            return AllFriendInfos.FirstOrDefault(t => t.ProfileEntity.Idenitifer == identifier)?.ProfileEntity;
        }
        public async void ShowDeleteFriendWin()
        {
            if (SelectContactIndex != -1)
            {
                FriendInfoViewModel friend = ActiveItem as FriendInfoViewModel;
                NotifyWindowViewModel delWin = lifetimeScope.Resolve<NotifyWindowViewModel>();
                delWin.MessageType = NotifyWindowType.Confirm;
                delWin.Text = $"是否确定删除好友{friend.ProfileEntity.GetNickName()}?";

                await windowManager.ShowDialogAsync(delWin);

                // DeleteFriendEvent runs only when the dialog ends with OK; closing it any other
                // way leaves the friend in place.
                if (delWin.MessageResult == NotifyWindowResult.OK)
                {
                   await DeleteFriendEvent();
                }
            }

        }

        private async Task DeleteFriendEvent()
        {
            if (SelectContactIndex != -1)
            {
                FriendInfoViewModel friend = ActiveItem as FriendInfoViewModel;

                // The SDK call runs on a thread-pool thread through Task.Run, so the UI thread
                // does not wait on it; a code of 0 counts as success.
                var resultData = await Task.Run(() => { return TImSdkService.GetInstance.TIMFriendshipDeleteFriend(new FriendshipDeleteFriendParam(new string[] { friend.ProfileEntity.Idenitifer })); });

                // A non-zero code leaves every list and the selection unchanged and shows no
                // message.
                if (resultData.Code == 0)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("操作成功", "", "", 0));

                    // The friend is removed from both lists, so it does not come back after the
                    // next search change.
                    AllFriendInfos.Remove(friend);
                    _allFriendInfoTemps.Remove(friend);
                    // The friend's view model is closed, then the index and ActiveItem are cleared
                    // so the select and delete commands stop acting on it.
                    await DeactivateItemAsync(ActiveItem, true);
                    SelectContactIndex = -1;
                    ActiveItem = null;

                }
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先选择要删除的好友", "", "", 0));
            }
        }

        private IDisposable? _searchIDisposable;
        /// <summary>
        /// Holds the search subscription created in OnViewLoaded so OnDeactivateAsync can dispose
        /// it on close.
        /// </summary>
        public IDisposable? SearchIDisposable
        {
            get { return _searchIDisposable; }
            set
            {
                if (ReferenceEquals(_searchIDisposable, value))
                {
                    return;
                }
                _searchIDisposable = value;
                NotifyOfPropertyChange(nameof(SearchIDisposable));
            }
        }

        protected override void OnViewLoaded(object view)
        {
            // WhenValueChanged with true also emits the current SearchBox value, so Items is
            // filled once after load. Throttle passes a value only after 250 ms without another
            // change, so typing "ab" quickly runs one search for "ab".
            SearchIDisposable = this.
                   WhenValueChanged(d => d.SearchBox, true).Throttle(TimeSpan.FromMilliseconds(250))
                   .Subscribe(input => Execute.OnUIThread(() => HandleSearchBoxChanged(input)));
            base.OnViewLoaded(view);

        }

        /// <summary>
        /// Throttle delivers input on a timer thread, so the subscription marshals this method to
        /// the dispatcher before it changes Items.
        /// </summary>
        private void HandleSearchBoxChanged(string input)
        {
            // Null and empty text both restore the full list from _allFriendInfoTemps.
            if (!string.IsNullOrEmpty(input))
            {
                // string.Contains is ordinal and case-sensitive. A friend matches when its
                // nickname, identifier or remark name contains the text; for example, "13" matches
                // every friend whose identifier contains "13".
                var findItems = _allFriendInfoTemps.Where(it => it.ProfileEntity.NickName.Contains(input) || it.ProfileEntity.Idenitifer.Contains(input) || it.ProfileEntity.RemarkName.Contains(input)).ToList();
                Items.Clear();
                Items.AddRange(findItems);
            }
            else
            {
                 Items.Clear();
                 Items.AddRange(_allFriendInfoTemps);
                 // After a search is cleared, AllFriendInfos is replaced with a copy of
                 // _allFriendInfoTemps, so the two lists stay separate.
                 AllFriendInfos = _allFriendInfoTemps.ToList();
            }
        }
    }
}

/*
 * Drives a contact picker. On activation it subscribes to the event aggregator and asks the
 * messaging SDK, on a worker thread, for the friend profile list. The UpdateFriendInfoMsg handler
 * builds the selectable list from ConferenceUtils.AllUserProfileListDic, leaves out the signed-in
 * user and clears the busy flag. Selection changes update CanConfirm, and Confirm closes the
 * screen with a true result only when three or fewer contacts are picked. The subscription is
 * dropped on deactivation, so only an active screen receives updates.
 */
using Caliburn.Micro;
using TIM;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using RenbeNor.Domain;
using System;


namespace CybeLix.RenbeNor
{

    public class SelectContactViewModel : Screen, IHandle<UpdateFriendInfoMsg>
    {
        private readonly IEventAggregator _eventAggregator;

        private readonly User _user;


        private List<SelectUserProfileItem> allcontacts;

        /// <summary>
        /// 所有联系人
        /// </summary>
        public List<SelectUserProfileItem> AllContacts
        {
            get => allcontacts;
            set
            {
                if (Equals(allcontacts, value))
                {
                    return;
                }
                allcontacts = value;
                NotifyOfPropertyChange(() => AllContacts);
            }
        }



        /// <summary>
        /// Under Caliburn.Micro's naming convention, CanConfirm is tied to the Confirm action, so
        /// the button is enabled only while this is true.
        /// </summary>
        private bool canConfirm;
        /// <summary>
        /// 设置为“确认”按钮是否有效
        /// </summary>
        public bool CanConfirm
        {
            get => canConfirm;
            set
            {
                if (canConfirm == value)
                {
                    return;
                }
                canConfirm = value;
                NotifyOfPropertyChange(() => CanConfirm);
            }
        }

        /// <summary>
        /// Starts true, so the view shows as loading until the first friend update arrives; only
        /// HandleAsync sets it to false.
        /// </summary>
        private bool isBusy = true;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        /// <summary>
        /// EventAggregator by constructor injection.
        /// </summary>
        /// <remarks>
        /// To observe typed event messages, simply follow IHandle<TEventType> pattern.
        /// </remarks>
        /// <param name="eventAggregator">Event bus provided by constructor injection.</param>
        public SelectContactViewModel(IEventAggregator eventAggregator, User user)
        {
            _eventAggregator = eventAggregator;
            _user = user;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The subscription is made before the friend list is requested, so the update message
            // can reach HandleAsync; handlers run off the UI thread.
            _eventAggregator.SubscribeOnBackgroundThread(this);

            // The SDK request runs on the thread pool, and activation awaits it before the base
            // activation runs.
            await Task.Run(() =>
            {
                TImSdkService.GetInstance.TIMFriendshipGetFriendProfileList();
            });

            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _eventAggregator.Unsubscribe(this);
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        public void SelectedItemChanged()
        {
            // Called from the view on each selection change; it reads AllContacts, which stays
            // null until the first friend update has been handled.
            CanConfirm = AllContacts.Any(x => x.IsSelected);
        }

        /// <summary>
        /// 确认选择
        /// </summary>
        public async Task Confirm()
        {
            // With four selected, a toast is published and the window stays open; with one to
            // three selected, it closes with result true.
            if (AllContacts.Count(x => x.IsSelected) > 3)
            {
                await _eventAggregator.PublishOnBackgroundThreadAsync(new ToastMsg("最多只能选择3个联系人"));
                return;
            }
            await TryCloseAsync(true);
        }

        /// <summary>
        /// 好友信息发生更新
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(UpdateFriendInfoMsg message, CancellationToken cancellationToken)
        {
            // Rebuilt from scratch on every update, so earlier selections are lost; the list is
            // assigned once filled, since a List does not notify the UI of later additions.
            var contacts = new List<SelectUserProfileItem>();
            // The dictionary is read directly, so it must be populated before this message is
            // handled.
            foreach (var item in ConferenceUtils.AllUserProfileListDic)
            {
                // The signed-in user is skipped by comparing the profile identifier with the
                // user's mobile number.
                if (item.Value.Idenitifer == _user.Mobile)
                {
                    continue;
                }

                var selectUserProfileItem = new SelectUserProfileItem();

                selectUserProfileItem.UserProfile = item.Value;

                contacts.Add(selectUserProfileItem);

            }

            // A new list instance never equals the old one by reference, so the setter always
            // raises change notification.
            AllContacts = contacts;
            IsBusy = false;

            await Task.CompletedTask;
        }
    }
}

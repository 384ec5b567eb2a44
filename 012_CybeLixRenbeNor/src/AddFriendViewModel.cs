/*
 * Screen for finding a user by identifier and sending a friend request through the TImSdkService
 * singleton. Activation creates a fresh AddFriendDataEntity and subscribes to the event aggregator
 * on the UI thread. Deactivation unsubscribes and resets the entity, IsShow and ProcessText.
 * SearchFriendCommand starts a profile lookup, while HandleAsync fills the entity from an incoming
 * SearchFriendProfileInfoEventBus and sets IsShow. AddFriendCommond then branches on the
 * Permission value that HandleAsync copied from the profile.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TIM;
using RenbeNor;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class AddFriendViewModel : Screen, IHandle<SearchFriendProfileInfoEventBus>
    {
        /// <summary>
        /// Supplied by the constructor; its NickName builds the default AddWording in HandleAsync.
        /// </summary>
        public User? userInfo;
        
        /// <summary>
        /// Null from deactivation until the next activation, and both commands and HandleAsync
        /// dereference it, so they rely on the screen being active.
        /// </summary>
        private AddFriendDataEntity addFriendDataEntity;

        public AddFriendDataEntity AddFriendDataEntity
        {
            get { return addFriendDataEntity; }
            set
            {
                if (Equals(addFriendDataEntity, value)) return;
                addFriendDataEntity = value;
                NotifyOfPropertyChange(nameof(AddFriendDataEntity));
            }
        }

        private bool isShow;

        public bool IsShow
        {
            get { return isShow; }
            set
            {
                if (isShow == value) return;
                isShow = value;
                NotifyOfPropertyChange(nameof(IsShow));
            }
        }

        /// <summary>
        /// Holds the waiting text while an SDK call runs and is empty otherwise.
        /// </summary>
        private string processText;

        public string ProcessText
        {
            get { return processText; }
            set
            {
                // The comparison is ordinal, and null differs from "", so ClearInfo's "" still
                // raises a notification when the text was never set.
                if (string.Equals(processText, value, StringComparison.Ordinal)) return;
                processText = value;
                NotifyOfPropertyChange(nameof(ProcessText));
            }
        }

        private readonly IEventAggregator eventAggregator;

        public AddFriendViewModel(IEventAggregator eventAggregator,User user)
        {
            this.eventAggregator = eventAggregator;
            userInfo = user;
        }


        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The entity is created before subscribing, so a message delivered through the
            // subscription finds a non-null entity.
            AddFriendDataEntity = new AddFriendDataEntity();
            eventAggregator.SubscribeOnUIThread(this);
            return base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Unsubscribing before ClearInfo nulls the entity stops further messages from reaching
            // HandleAsync while the entity is null.
            eventAggregator.Unsubscribe(this);
            ClearInfo();
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        private void ClearInfo()
        {
            AddFriendDataEntity = null;
            IsShow = false;
            ProcessText = "";
        }


        /// <summary>
        ///  搜索好友
        /// </summary>
        public async void SearchFriendCommand()
        {
            // Hides any earlier result before a new search runs.
            IsShow = false;
            // An empty or null identifier shows a toast and returns without calling the SDK.
            if (string.IsNullOrEmpty(AddFriendDataEntity.FirendUserPhone))
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请输入用户手机号码", "", "",0));
                return;
            }

            ProcessText = "请稍等...";
            // Task.Run keeps the SDK call off the UI thread, and the await resumes on the captured
            // context to update ProcessText.
            var doTIMResult = await Task.Run(() =>
            {
                return TImSdkService.GetInstance.TIMProfileGetUserProfileList(new string[]
                    { AddFriendDataEntity.FirendUserPhone }, true, 3);
            });
            ProcessText = "";
            // Only a non-zero Code is handled here, by publishing Message; profile data is
            // consumed in HandleAsync instead.
            if (doTIMResult.Code != 0)
            {
                await eventAggregator.PublishOnUIThreadAsync(doTIMResult.Message);
            }
        }

       
        /// <summary>
        ///  添加好友
        /// </summary>
        public async Task AddFriendCommond()
        {
            // Permission 1 adds directly, 2 sends a request that awaits the other side's
            // verification, and 3 only reports a refusal, going by the toast texts. Any other
            // value does nothing.
            if (AddFriendDataEntity.Permission == 1)
            {
                ProcessText = "请稍等...";
                FriendshipAddFriendParam param = new FriendshipAddFriendParam(AddFriendDataEntity.FirendUserPhone,
                    AddFriendDataEntity.RemarkName, AddFriendDataEntity.AddWording);
                var doTIMResult = await Task.Run(() =>
                {
                    return TImSdkService.GetInstance.TIMFriendshipAddFriend(param);
                });
                ProcessText = "";
                // On Code 0 the screen waits 300 ms and then closes. The toast after this block is
                // published with its Owner set from GetView().
                if (doTIMResult.Code == 0)
                {
                    await Task.Delay(300);
                    await TryCloseAsync();
                }
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("成功添加好友", "", "",0)
                {
                    Owner = GetView()
                });
            }
            else if (AddFriendDataEntity.Permission == 2)
            {
                ProcessText = "请稍等...";
                FriendshipAddFriendParam param = new FriendshipAddFriendParam(AddFriendDataEntity.FirendUserPhone,
                    AddFriendDataEntity.RemarkName, AddFriendDataEntity.AddWording);
                // The SDK result is not inspected; the delay, the close and the toast follow in
                // every case.
                await Task.Run(() =>
                {
                    return TImSdkService.GetInstance.TIMFriendshipAddFriend(param);
                });
                ProcessText = "";
                await Task.Delay(300);
                await TryCloseAsync();
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已申请待对方验证", "", "",0)
                {
                    Owner = GetView()
                });
            }
            else if (AddFriendDataEntity.Permission == 3)
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方已拒绝", "", "",0)
                {
                    Owner = GetView()
                });
            }
        }

        /// <summary>
        /// 搜索好友之后监听结果
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(SearchFriendProfileInfoEventBus message, CancellationToken cancellationToken)
        {
            // An empty list or an empty first identifier ends in the same "user not found" toast.
            // Only the first profile is used.
            if (message.UserProfiles.Count > 0)
            {
                if (string.IsNullOrEmpty(message.UserProfiles[0].User_Profile_Identifier))
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("用户不存在", "", "",0));
                }
                else
                {
                    IsShow = true;
                    // The cast value is what AddFriendCommond later branches on.
                    AddFriendDataEntity.Permission = (int)message.UserProfiles[0].User_Profile_Add_Permission;
                    // Example: a NickName of "Li" gives the AddWording "我是Li".
                    AddFriendDataEntity.AddWording = "我是" + userInfo.NickName;
                    AddFriendDataEntity.UserAvatar = message.UserProfiles[0].User_Profile_Face_Url;
                    AddFriendDataEntity.FirendUserPhone = message.UserProfiles[0].User_Profile_Identifier;
                    AddFriendDataEntity.Hospital = "暂无";
                    // Falls back to the identifier when the nickname is empty. An empty signature
                    // becomes "暂无", and Hospital is always set to "暂无".
                    AddFriendDataEntity.NickName =
                        string.IsNullOrEmpty(message.UserProfiles[0].User_Profile_Nick_Name)
                            ? message.UserProfiles[0].User_Profile_Identifier
                            : message.UserProfiles[0].User_Profile_Nick_Name;
                    AddFriendDataEntity.Signature =
                        string.IsNullOrEmpty(message.UserProfiles[0].User_Profile_Self_Signature)
                            ? "暂无"
                            : message.UserProfiles[0].User_Profile_Self_Signature;
                }
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("用户不存在", "", "",0));
            }
        }
    }
}

/*
 * Holds one friend's profile for display and lets the user edit that friend's remark name and
 * toggle a star flag. UpdateProfileEntity loads a profile and derives the edit text and the star
 * button caption from it. SaveEdit and SetStarFriend send a change through TImSdkService on a
 * worker thread. When the result code is 0, they update the local entity and publish toast and
 * change messages through the event aggregator; a failure only publishes a toast. A saved remark
 * is also written into ConferenceUtils.AllUserProfileListDic, a static dictionary reachable from
 * other code. UpdateProfileEntity must run before the save, star and send actions, since they all
 * read ProfileEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using TIM;
using System.Windows;
using System.Net.NetworkInformation;

namespace CybeLix.RenbeNor
{
    public class FriendInfoViewModel : BaseFriendViewModel
    {
        #region 私有属性

        /// <summary>
        /// Drives the visibility of the remark editor; it is reset to false on cancel, on save and
        /// on deactivation.
        /// </summary>
        private bool _isShowEditBox;
        /// <summary>
        /// Text bound to the remark editor; SaveEdit sends this value and copies it into
        /// ProfileEntity.RemarkName only after the SDK call succeeds.
        /// </summary>
        private string _editRemarkNickName;
        private string _originFaceUrl;
        private string _starButtonContent;
        private UserProfileInfoEntity _profileEntity;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Custom profile key that carries the star flag; SetStarFriend writes "1" for starred and
        /// "0" for not starred under it.
        /// </summary>
        const string Tag_SNS_Custom_Star = "Tag_SNS_Custom_Star";
        /// <summary>
        /// Star button captions indexed by the star state: index 0 offers to set the star when the
        /// friend is not starred, and index 1 offers to remove it when the friend is starred.
        /// </summary>
        List<string> StarArr = new List<string>() { "设置星标好友", "取消星标好友" };
        #endregion
        #region 绑定属性
        /// <summary>
        /// Every bound setter here returns early on an equal value, so assigning the current value
        /// raises no PropertyChanged.
        /// </summary>
        public bool IsShowEditBox
        {
            get { return _isShowEditBox; }
            set
            {
                if (_isShowEditBox == value) return;
                _isShowEditBox = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowEditBox)));
            }
        }

        public string EditRemarkNickName
        {
            get { return _editRemarkNickName; }
            set
            {
                if (string.Equals(_editRemarkNickName, value)) return;
                _editRemarkNickName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EditRemarkNickName)));
            }
        }

        public string OriginFaceUrl
        {
            get { return _originFaceUrl; }
            set
            {
                if (string.Equals(_originFaceUrl, value)) return;
                _originFaceUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OriginFaceUrl)));
            }
        }

        public string StarButtonContent
        {
            get { return _starButtonContent; }
            set
            {
                if (string.Equals(_starButtonContent, value)) return;
                _starButtonContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StarButtonContent)));
            }
        }

        public UserProfileInfoEntity ProfileEntity
        {
            get { return _profileEntity; }
            set
            {
                if (Equals(_profileEntity, value)) return;
                _profileEntity = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProfileEntity)));
            }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// Stores the aggregator used for every toast and change message; the user argument is not
        /// read here.
        /// </summary>
        public FriendInfoViewModel(global::RenbeNor.Domain.User user, IEventAggregator eventAggregator) : base()
        {
            this.IsShowEditBox = false;
            this.eventAggregator = eventAggregator;
        }

        #endregion
        #region 事件

        /// <summary>
        /// ProfileEntity becomes the same object as item, so the remark fallback below also changes
        /// the caller's entity.
        /// </summary>
        internal void UpdateProfileEntity(UserProfileInfoEntity item)
        {
            this.ProfileEntity = item;
            // A missing remark falls back to the nickname, e.g. RemarkName "" with NickName "Amy"
            // leaves RemarkName "Amy" and puts "Amy" in the editor.
            if (string.IsNullOrEmpty(this.ProfileEntity.RemarkName))
            {
                this.ProfileEntity.RemarkName = item.NickName;
            }
            // Reads item.RemarkName after the fallback; because item and ProfileEntity are one
            // object, this is the filled-in value.
            this.EditRemarkNickName = item.RemarkName;
            // Picks the caption from the loaded star state, so the button offers the opposite
            // action.
            if (item.IsStar)
            {
                StarButtonContent = StarArr[1];
            }
            else
            {
                StarButtonContent = StarArr[0];
            }
            this.ProfileEntity.FaceUrl = item.FaceUrl;
        }

        public void ShowEditBoxEvent()
        {
            this.IsShowEditBox = true;
        }
        public void CancelEdit()
        {
            this.IsShowEditBox = false;
        }
        /// <summary>
        /// The editor closes at once, before the result is known, and only the remark field is set
        /// on the outgoing profile item.
        /// </summary>
        public async void SaveEdit()
        {
            IsShowEditBox = false;

            FriendProfileItem friendProfileItem = new FriendProfileItem();
            friendProfileItem.UpdateRemark(EditRemarkNickName);
            // The SDK call runs on the thread pool so the UI thread is not blocked while the
            // modification is in flight.
            var result = await Task.Run(() =>
           {
               return TImSdkService.GetInstance.TIMFriendshipModifyFriendProfile(ProfileEntity.Idenitifer, friendProfileItem);
           });
            // Code 0 is the success case; on any other code the local remark stays unchanged and
            // only a failure toast is shown.
            if (result.Code == 0)
            {
                ProfileEntity.RemarkName = EditRemarkNickName;
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("备注设置成功!"));
                // Mirrors the new remark into the shared conference dictionary before other
                // listeners get the one-item ModifyFriendInfoMsg.
                UpdateConferenceRemarkName(ProfileEntity.Idenitifer, ProfileEntity.RemarkName);
                await eventAggregator.PublishOnUIThreadAsync(new ModifyFriendInfoMsg(new List<UserProfileInfoEntity>() { ProfileEntity }));
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("备注设置失败!"));
            }
        }

        /// <summary>
        /// Does nothing if the dictionary is null; otherwise it updates an existing entry's remark,
        /// or adds ProfileEntity itself, which already holds the new remark.
        /// </summary>
        void UpdateConferenceRemarkName(string userId, string remarkName)
        {
            UserProfileInfoEntity userProfileInfoEntity = null;
            ConferenceUtils.AllUserProfileListDic?.TryGetValue(userId, out userProfileInfoEntity);
            if (userProfileInfoEntity != null)
            {
                userProfileInfoEntity.RemarkName = remarkName;
            }
            else
            {
                // Adds under ProfileEntity.Idenitifer rather than userId; the only caller shown
                // passes that same identifier.
                ConferenceUtils.AllUserProfileListDic?.TryAdd(ProfileEntity.Idenitifer, ProfileEntity);
            }
        }


        /// <summary>
        /// Publishes the current profile so a conversation with this friend can be created or
        /// updated elsewhere.
        /// </summary>
        public async void SendMessage()
        {
            await eventAggregator.PublishOnUIThreadAsync(new CreateOrUpdateConvEventBus(ProfileEntity));
        }

        /// <summary>
        /// Sends the negated star flag, e.g. IsStar false sends "1". The entity is captured first
        /// so the result lands on the object the request was made for, even if ProfileEntity
        /// changes during the await.
        /// </summary>
        public async void SetStarFriend()
        {
            UserProfileInfoEntity entity = this.ProfileEntity;
            bool isStar = !entity.IsStar;
            string vaule = isStar ? "1" : "0";
            List<FriendProfileCustemStringInfo> list = new List<FriendProfileCustemStringInfo>() { new FriendProfileCustemStringInfo(Tag_SNS_Custom_Star, vaule) };
            FriendProfileItem friendProfileItem = new FriendProfileItem();
            friendProfileItem.UpdateCustomStringArray(list);
            var result = await Task.Run(() =>
            {
                return TImSdkService.GetInstance.TIMFriendshipModifyFriendProfile(entity.Idenitifer, friendProfileItem);
            });
            if (result.Code == 0)
            {
                // Set from the value that was sent, on the entity the request was made for.
                entity.IsStar = isStar;
                // The caption follows whatever ProfileEntity holds now, after the star flag has
                // been set.
                if (ProfileEntity.IsStar)
                {
                    StarButtonContent = StarArr[1];
                }
                else
                {
                    StarButtonContent = StarArr[0];
                }
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("操作成功!"));
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("操作失败!"));
            }
        }

        /// <summary>
        /// Hides the remark editor whenever the screen is deactivated, so it starts closed next
        /// time, then lets the base class finish deactivation.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            IsShowEditBox = false;
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        #endregion

    }
}

/*
 * Backs the personal profile page: it holds the signed-in user's avatar, nickname, signature and
 * real-name status for binding, and opens the dialogs that change them. Init must run first,
 * because it fills UserInfo and the display and edit copies that the other members read. Nickname
 * and signature each keep an edit copy bound to an editing panel and a saved copy. A save goes to
 * the user repository, then to the TIM SDK, and copies the edit value over the saved one only when
 * both succeed. The real-name status is refreshed from the authentication repository when the view
 * loads, and the auth dialog reports changes back through UpdateAuthStatus.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CybeLix.RenbeNor;
using TIM;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 个人资料界面模型
    /// </summary>
    public class MyViewModel : BasePersonCenterViewModel
    {
        #region base
        #region auth
        /// <summary>
        /// 实名认证---仅提供 Authenticated/Authenticating/Unauthenticated 三种状态
        /// </summary>
        public AuthStatus AuthStatus
        {
            // Mirrors UserInfo.Authen for the view; OnViewLoaded and UpdateAuthStatus keep the two
            // in step.
            get => authStatus;
            set
            {
                if (authStatus == value)
                {
                    return;
                }

                authStatus = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        /// <summary>
        /// 用户身份
        /// </summary>
        public User UserInfo
        {
            get => userInfo;
            set
            {
                // Passing the same User instance again is ignored, so the save and avatar methods
                // change fields of that instance and also set NickName, UserSign or UserAvatar so
                // the view refreshes.
                if (Equals(userInfo, value))
                {
                    return;
                }

                userInfo = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 用户头像地址
        /// </summary>
        public string UserAvatar
        {
            get => userAvatar;
            set
            {
                if (string.Equals(userAvatar, value, StringComparison.Ordinal))
                {
                    return;
                }

                userAvatar = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 是否显示编辑昵称操作面板
        /// </summary>
        public bool IsShowEditStackPanel
        {
            get => isShowEditStackPanel;
            set
            {
                if (isShowEditStackPanel == value)
                {
                    return;
                }

                isShowEditStackPanel = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Starts true and is false only while SaveEditNickName waits on the server and TIM calls.
        /// </summary>
        private bool saveNickNameButtonIsEnable=true;
        /// <summary>
        /// 保存昵称按钮是否可用
        /// </summary>
        public bool SaveNickNameButtonIsEnable
        {
            get => saveNickNameButtonIsEnable;
            set
            {
                if (saveNickNameButtonIsEnable == value)
                {
                    return;
                }

                saveNickNameButtonIsEnable = value;
                NotifyOfPropertyChange();
            }
        }




        /// <summary>
        /// 是否显示修改签名操作面板
        /// </summary>
        public bool IsShowSignStackPanel
        {
            get => isShowSignStackPanel;
            set
            {
                if (isShowSignStackPanel == value)
                {
                    return;
                }

                isShowSignStackPanel = value;
                NotifyOfPropertyChange();
            }
        }

       
        /// <summary>
        /// Starts true and is false only while SaveEditSign's calls are in progress.
        /// </summary>
        private bool saveSignButtomIsEnable = true;
        /// <summary>
        /// 保存签名按钮是否可用
        /// </summary>
        public bool SaveSignButtomIsEnable
        {
            get => saveSignButtomIsEnable;
            set
            {
                if (saveSignButtomIsEnable == value)
                {
                    return;
                }

                saveSignButtomIsEnable = value;
                NotifyOfPropertyChange();
            }
        }
        

        /// <summary>
        /// 个性签名--编辑
        /// </summary>
        public string EditSign
        {
            // Bound to the signature editor; it may differ from UserSign until a save succeeds in
            // both the server and TIM calls.
            get => editSign;
            set
            {
                if (string.Equals(editSign, value, StringComparison.Ordinal))
                {
                    return;
                }

                editSign = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 个性签名--原有
        /// </summary>
        public string UserSign
        {
            get => userSign;
            set
            {
                if (string.Equals(userSign, value, StringComparison.Ordinal))
                {
                    return;
                }

                userSign = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 昵称--编辑
        /// </summary>
        public string EditNickName
        {
            // Bound to the nickname editor; NickName takes its value only after a fully successful
            // save.
            get => editNickName;
            set
            {
                if (string.Equals(editNickName, value, StringComparison.Ordinal))
                {
                    return;
                }

                editNickName = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 昵称--原有
        /// </summary>
        public string NickName
        {
            get => nickName;
            set
            {
                if (string.Equals(nickName, value, StringComparison.Ordinal))
                {
                    return;
                }

                nickName = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion
        private readonly IUserRepository _userRepository;
        private readonly IEventAggregator eventAggregator;

        private readonly IWindowManager windowManager;

        private readonly ILifetimeScope lifetimeScope;
        private readonly global::RenbeNor.Domain.Authen.IAuthenRepository _authenRepository;

        private AuthStatus authStatus;
        private User userInfo;

        private string userAvatar;

        private bool isShowEditStackPanel;

        private bool isShowSignStackPanel;

        private string editSign;

        private string userSign;

        private string editNickName;

        private string nickName;
        /// <summary>
        /// Holds the last avatar dialog that ShowChangeAvatarWin opened; each call replaces it.
        /// </summary>
        public ChangeAvatarViewModel avatarViewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="windowManager"></param>
        /// <param name="lifetimeScope"></param>
        /// <param name="userRepository"></param>
        public MyViewModel(IEventAggregator eventAggregator, IWindowManager windowManager,
            ILifetimeScope lifetimeScope,
            IUserRepository userRepository,
         global::RenbeNor.Domain.Authen.IAuthenRepository authenRepository)
        {
            DisplayName = "个人资料";
            PathData = ResourceHelper.GetMenuPersonCenterGeometry();
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.lifetimeScope = lifetimeScope;
            this._userRepository = userRepository;
            this._authenRepository= authenRepository;
        }

        #region # Base方法
        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="close"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Closes both panels and re-enables both save buttons so the page reopens in view
            // mode; EditSign and EditNickName keep whatever text they hold.
            IsShowEditStackPanel = false;
            IsShowSignStackPanel = false;
            SaveNickNameButtonIsEnable = SaveSignButtomIsEnable = true;

            await base.OnDeactivateAsync(close, cancellationToken);
        }


        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {



            await base.OnActivateAsync(cancellationToken);
        }


        protected override async void OnViewLoaded(object view)
        {

            // Fetches the latest real-name application; only a 000000 status leads to the status
            // mapping below.
            var request =await  _authenRepository.QueryLastestAuth();
            
            if (request.StatusCode == "000000")
            {
           
                // When Data is null the method returns here, so neither the AuthStatus assignment
                // nor base.OnViewLoaded runs.
                if (request?.Data==null)
                    return;

                // The server status codes map to AuthStatus as follows: 0 (submitted, pending)
                // becomes Authenticating, 1 (passed) becomes Authenticated, and -1 (rejected) becomes Unauthenticated. Any
                // other value leaves UserInfo.Authen unchanged.
                switch (request?.Data.Status)
                {
                    // 0-提交待审核
                    case 0:
                        UserInfo.Authen = AuthStatus.Authenticating;
                        break;
	                // 1-审核通过
                    case 1:
                        UserInfo.Authen = AuthStatus.Authenticated;
                        break;
                    // -1-审核不通过
                    case -1:
                        UserInfo.Authen = AuthStatus.Unauthenticated;
                        break;
                    // 无记录: 未提交资料
                    default:
                        break;
                }
            }
            // Runs after a non-success status as well, copying the possibly updated
            // UserInfo.Authen into the bound property; this read needs Init to have set UserInfo.
            AuthStatus = UserInfo.Authen;
            base.OnViewLoaded(view);
        }
        #endregion

        #region # MyView 绑定方法

        /// <summary>
        /// Called from the view: true shows the signature panel and false hides it, which
        /// SaveEditSign also does after a successful save.
        /// </summary>
        public void ShowSignStackPanel(bool flag)
        {
            IsShowSignStackPanel = flag;
        }
        /// <summary>
        /// Called from the view to show or hide the nickname panel; SaveEditNickName hides it after
        /// success.
        /// </summary>
        public void ShowShowEditStackPanel(bool flag)
        {
            IsShowEditStackPanel = flag;
        }
        #endregion

        /// <summary>
        /// Must run before the view loads and before any save or dialog method, since they all read
        /// UserInfo. Giving the edit and saved copies the same value makes each editor open with
        /// the current text.
        /// </summary>
        public void Init(User userInfo)
        {
            UserInfo = userInfo;

            UserAvatar = UserInfo.Avatar;

            UserSign = EditSign = UserInfo.Sign;

            NickName = EditNickName = UserInfo.NickName;
        }

        /// <summary>
        /// 修改签名
        /// </summary>
        public async void SaveEditSign()
        {
            // The button is disabled first and re-enabled after both branches below.
            SaveSignButtomIsEnable = false;
            BaseDataResponse res =
                await _userRepository.ProfileModifyAsync(ModifyProfileType.ModifySign, EditSign);
            // The server save comes first; the TIM SDK is called only after it returns 000000.
            if (res.StatusCode == "000000")
            {
                // A non-zero TIM code keeps the old signature locally and shows a generic failure
                // toast, even though the server call has already returned success at this point.
                var restemp = TImSdkService.GetInstance.TIMProfileModifySelfUserProfileSign(EditSign);
                if (restemp.Code == 0)
                {
                    // Writes the new text to the shared User object and to the displayed copy
                    // together, then closes the panel.
                    UserInfo.Sign = UserSign = EditSign;

                    ShowSignStackPanel(false);
                }

                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(restemp.Code == 0 ? "签名修改成功" : "修改失败",
                    "", ""));
            }
            else
            {
                // On a server failure the server's own message is shown, and no local value
                // changes.
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(res.StatusMessage, "", ""));
            }
            SaveSignButtomIsEnable = true;
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        public async void SaveEditNickName()
        {
            SaveNickNameButtonIsEnable = false;
            // Follows the same order as SaveEditSign: the server first, then TIM, with local state
            // and the panel changed only when the TIM code is 0.
            BaseDataResponse res =
                await _userRepository.ProfileModifyAsync(ModifyProfileType.ModifyNickName, EditNickName);
            if (res.StatusCode == "000000")
            {
                var restemp = TImSdkService.GetInstance.TIMProfileModifySelfUserProfileNickName(EditNickName);
                if (restemp.Code == 0)
                {
                    UserInfo.NickName = NickName = EditNickName;

                    ShowShowEditStackPanel(false);
                }

                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(restemp.Code == 0 ? "昵称修改成功" : "修改失败",
                    "", ""));
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(res.StatusMessage, "", ""));
            }
            SaveNickNameButtonIsEnable = true;
        }

        /// <summary>
        /// 显示选择头像界面
        /// </summary>
        /// <returns></returns>
        public async void ShowChangeAvatarWin()
        {
            // The dialog starts from the current avatar path; its callback is the only path here
            // that changes the avatar.
            avatarViewModel = lifetimeScope.Resolve<ChangeAvatarViewModel>();
            avatarViewModel.AvatarPath = UserInfo.Avatar;
            avatarViewModel.UploadSuccessCallBack = UploadAvatarSuccess;
            await windowManager.ShowDialogAsync(avatarViewModel);
        }

        /// <summary>
        /// 上传头像成功
        /// </summary>
        private void UploadAvatarSuccess(string filePath)
        {
            // Updates the shared User and the bound UserAvatar together, so both hold the uploaded
            // path.
            UserAvatar = UserInfo.Avatar = filePath;
        }

        /// <summary>
        /// 显示修改密码界面
        /// </summary>
        /// <returns></returns>
        public async void ShowChangePwd()
        {
            // Fills the phone field from UserInfo.Mobile and marks it read-only before the
            // password dialog opens.
            var model = lifetimeScope.Resolve<FindPassword2ViewModel>();
            model.UserPhoneIsReadOnly = true;
            model.FindPasswordFromItem.UserPhone = UserInfo.Mobile;
            await windowManager.ShowDialogAsync(model);
        }

        /// <summary>
        /// 显示授权界面
        /// </summary>
        public async void ShowAuth()
        {
            // The dialog opens for every status except Authenticating (pending review), including Authenticated.
            if (UserInfo.Authen != AuthStatus.Authenticating)
            {
                var authenViewModel = lifetimeScope.Resolve<AuthenViewModel>();
                // UpdateAuthStatus is attached with += each time the dialog opens and receives the
                // status that the dialog reports.
                authenViewModel.AuthStatusCallBack += UpdateAuthStatus;
                await windowManager.ShowDialogAsync(authenViewModel);
            }
        }
        /// <summary>
        /// 更新实名认证状态
        /// </summary>
        /// <param name="authStatus"></param>
        private void UpdateAuthStatus(AuthStatus authStatus)
        {
            // Writes the same value back to UserInfo.Authen, so ShowAuth's pending check and later
            // view loads see the new status.
            AuthStatus = authStatus;
            this.UserInfo.Authen = this.AuthStatus;
        }

    }
}

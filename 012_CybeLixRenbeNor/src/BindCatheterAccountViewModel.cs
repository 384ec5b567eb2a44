/*
 * Checks a phone number and password, confirms them with a server login, then binds that number as
 * a meeting initiator. Activation pre-fills the number saved from the last attempt.
 * BindCatheterAccount first runs the local checks in VerfyLogin, which also store the number in
 * the shared settings, then calls the login; only when that returns the success code does it call
 * the bind and close the screen. Every outcome is shown to the user as a toast published on the UI
 * thread.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace CybeLix.RenbeNor
{
    public class BindCatheterAccountViewModel : Screen, ITransientDependency
    {
        private readonly ICatheterMeetingRepository _catheterMeetingRepository;
        private readonly IUserRepository _userRepository;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Shared settings object: it is read on activation and written after validation, so the
        /// last entered number is remembered the next time the window opens.
        /// </summary>
        private Setting _setting;

        private string loginMobile;
        public string LoginMobile
        {
            get { return loginMobile; }
            set
            {
                if (string.Equals(loginMobile, value, StringComparison.Ordinal))
                    return;
                loginMobile = value;
                NotifyOfPropertyChange();
            }
        }
        private string loginPassword;
        public string LoginPassword
        {
            get { return loginPassword; }
            set
            {
                if (string.Equals(loginPassword, value, StringComparison.Ordinal))
                    return;
                loginPassword = value;
                NotifyOfPropertyChange();
            }
        }

        public BindCatheterAccountViewModel(ICatheterMeetingRepository catheterMeetingRepository, IEventAggregator eventAggregator
            , IUserRepository userRepository)
        {
            this._catheterMeetingRepository = catheterMeetingRepository;
            this._eventAggregator = eventAggregator;
            _userRepository = userRepository;
            _setting = Setting.SettingConfig;
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var account = _setting.BindCatheterAccount;
            // An empty or missing stored number leaves the field as it already is.
            if (!String.IsNullOrEmpty(account))
            {
                LoginMobile = account;
            }
            return base.OnActivateAsync(cancellationToken);
        }

        private async Task<bool> VerfyLogin()
        {
            VerificationResult result = Verification.Phone(LoginMobile);
            if (!result.IsSuccess)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
                return false;
            }
            if (String.IsNullOrEmpty(LoginPassword))
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("密码不能为空"));
                return false;
            }
            // The number is saved as soon as it passes the local checks, before the server login,
            // so it is remembered even when the login or the bind later fails.
            _setting.BindCatheterAccount = LoginMobile;
            _setting.Save();
            return true;
        }
        /// <summary>
        /// 绑定介入会议账号
        /// </summary>
        /// <returns></returns>
        public async Task BindCatheterAccount()
        {
            if (!await VerfyLogin())
            {
                return;
            }
            // The password is passed through MD5Helper.MakeSign instead of being sent as typed.
            var result = await _userRepository.UserPwdLoginAsync(LoginMobile, MD5Helper.MakeSign(LoginPassword), ObvoDexUserType.Expert);
            // A null response and any status other than "000000" both count as a failed login.
            if (result == null || result.StatusCode != "000000")
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("验证失败，请检查手机号和密码"));
                return;
            }
            var bind = await _catheterMeetingRepository.Bind2MeetingInitiatorAsync(LoginMobile);
            if (bind.StatusCode == "000000")
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("绑定成功"));
                // Closes the dialog with a true result only after a successful bind; on failure
                // the window stays open for another try.
                await TryCloseAsync(true);
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("绑定失败"));
            }
        }

    }
}

/*
 * Drives the registration window. It validates the phone, SMS code and passwords, requests an SMS
 * code with a countdown on the send button, registers the account and then logs in with the same
 * credentials. After a successful login it updates the shared token, user and IM settings, records
 * the account in the history file, opens the shell window and reports to its opener through
 * BackAction. BackAction also acts as a state flag: it is cleared whenever the window closes on
 * purpose, and a close with it still set shuts the whole application down.
 */
using Caliburn.Micro;
using CybeLix.RenbeNor;
using RenbeNor.Domain;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Infrastructure;
using Autofac;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 注册页面
    /// </summary>
    public class RegisterViewModel : Screen
    {
        /// <summary>
        /// False while a request or the SMS countdown is in progress.
        /// </summary>
        private bool _isEnabled;
        private string _sendSmsCodeContent;
        /// <summary>
        /// Callback from the opener of this window: called with false when going back to login and
        /// with true after a successful login.
        /// </summary>
        private Action<bool> _backAction;
        private Action<bool, string> _busyAction;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }

        public string SendSmsCodeContent
        {
            get
            {
                return _sendSmsCodeContent;
            }

            set
            {
                if (string.Equals(_sendSmsCodeContent, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sendSmsCodeContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendSmsCodeContent)));
            }
        }

        public Action<bool> BackAction
        {
            get
            {
                return _backAction;
            }

            set
            {
                if (Equals(_backAction, value))
                {
                    return;
                }

                _backAction = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackAction)));
            }
        }

        public Action<bool, string> BusyAction
        {
            get
            {
                return _busyAction;
            }

            set
            {
                if (Equals(_busyAction, value))
                {
                    return;
                }

                _busyAction = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BusyAction)));
            }
        }

        public FromItems RegisterFromItem
        {
            get
            {
                return _registerFromItem;
            }

            set
            {
                if (Equals(_registerFromItem, value))
                {
                    return;
                }

                _registerFromItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegisterFromItem)));
            }
        }

        private FromItems _registerFromItem = new FromItems();

        private string _waitText;

        public string WaitText
        {
            get
            {
                return _waitText;
            }

            set
            {
                if (string.Equals(_waitText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _waitText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(WaitText)));
            }
        }

        private readonly ISmsRepository smsRepository;

        /// <summary>
        /// The User instance resolved in the constructor; Login updates it in place rather than
        /// replacing it.
        /// </summary>
        public User userInfo;

        private readonly IUserRepository userRepository;

        private readonly IEventAggregator eventAggregator;

        private readonly ILifetimeScope lifetimeScope;

        private readonly IWindowManager windowManager;

        public RegisterViewModel
            (ISmsRepository smsRepository,
            IEventAggregator eventAggregator,
            IUserRepository userRepository,
            ILifetimeScope lifetimeScope,
            IWindowManager windowManager
         )
        {
            SendSmsCodeContent = "发送验证码";
            this.smsRepository = smsRepository;
            this.eventAggregator = eventAggregator;
            this.userRepository = userRepository;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
            userInfo = lifetimeScope.Resolve<User>();
            IsEnabled = true;
        }

        /// <summary>
        /// 发送注册短信验证码
        /// </summary>
        public async void SendRegSmsCode()
        {
            var result = Verification.Phone(RegisterFromItem.UserPhone);

            if (Verification.Phone(RegisterFromItem.UserPhone).IsSuccess)
            {
                IsEnabled = false;
                // The repository call runs on a pool thread, and the await returns here to check
                // the status.
                var res = await Task.Run(() => smsRepository.SendSmsCodeAsync(RegisterFromItem.UserPhone, SmsTypeEnum.Reg));
                // "000000" is the status code this class treats as success throughout; any other
                // code, or a null response, counts as failure.
                if (res?.StatusCode == "000000")
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("验证码已发送"));
                    // Countdown trace: each one-second tick decrements before it compares, so the
                    // button shows 59S, 58S, and so on down to 2S. On the tick that reaches 1, the
                    // timer stops, the text resets and sending is enabled again, about 59 seconds
                    // after the start.
                    int smsTimer = 60;
                    var aTimer = new System.Timers.Timer(1000);
                    aTimer.Elapsed += (sender, e) =>
                    {
                        if (--smsTimer <= 1)
                        {
                            aTimer.Stop();
                            aTimer.Dispose();
                            SendSmsCodeContent = "发送验证码";
                            IsEnabled = true;
                        }
                        else
                        {
                            SendSmsCodeContent = $"{smsTimer}S";
                        }
                    };
                    aTimer.Start();
                }
                else
                {
                    // Reached on a null response as well as a failure status.
                    MessageWindow.Show(res?.StatusMessage);
                    IsEnabled = true;
                }
            }
            else
            {
                MessageWindow.Show(result.ErrorMessage);
            }
        }

        /// <summary>
        /// 执行注册
        /// </summary>
        public async void RegisterUser()
        {
            var phone = Verification.Phone(RegisterFromItem.UserPhone);
            var smsCode = Verification.SmsCode(RegisterFromItem.SmsCode);
            var pwd = Verification.Pwd(RegisterFromItem.UserPwd);
            var comPwd = Verification.ComPwd(RegisterFromItem.UserPwd, RegisterFromItem.ComUserPwd);

            // Phone and SMS code errors go to a message window, the phone error first; password
            // errors are shown as toasts instead.
            if (!phone.IsSuccess || !smsCode.IsSuccess)
            {
                MessageWindow.Show(!phone.IsSuccess ? phone.ErrorMessage : smsCode.ErrorMessage);
                return;
            }
            else
            {
                if (!pwd.IsSuccess)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(pwd.ErrorMessage));
                    return;
                }

                // ComPwd repeats the checks of Pwd, so it can only fail here on a missing or
                // differing confirmation.
                if (!comPwd.IsSuccess)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(comPwd.ErrorMessage));
                    return;
                }
            }

            WaitText = "注册中...";
            IsEnabled = false;
            // The password passes through MD5Helper.MakeSign, the same transform PasswordLogin
            // applies in the login that follows.
            var res = await Task.Run(() => userRepository
            .UserRegAsync(RegisterFromItem.UserPhone, MD5Helper.MakeSign(RegisterFromItem.UserPwd), RegisterFromItem.SmsCode));
            WaitText = "";
            IsEnabled = true;
            if (res?.StatusCode == "000000")
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("注册成功"));
                // The half-second pause leaves the success toast visible before Login starts.
                await Task.Delay(500);
                // Login is async void, so RegisterUser returns without waiting for it; its
                // failures only show through WaitText.
                Login();
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(res?.StatusMessage));
            }
        }

        public async void BackLoginPage()
        {
            // BackAction is cleared after the call so that OnDeactivateAsync does not shut the
            // application down when TryCloseAsync closes this window.
            BackAction?.Invoke(false);
            BackAction = null;
            await TryCloseAsync();
        }

        /// <summary>
        /// 执行登录操作
        /// </summary>
        private async void Login()
        {
            WaitText = "登录中...";
            var tokenResponse = await PasswordLogin();
            if (tokenResponse?.StatusCode == "000000")
            {
                // The token is stored before the user-info and IM requests below, and the base
                // path is set from the phone number before AddHistoryAccount uses
                // ConfigPath.HistoryFilePath.
                lifetimeScope.Resolve<TokenEntity>().Update(tokenResponse.Data);
                ConfigPath.SetBasePath(RegisterFromItem.UserPhone);
                // This local hides the userInfo field: from here on, this.userInfo is the shared
                // User and userInfo is the response.
                var userInfo = await userRepository.GetUserInfoAsync();
                if (userInfo?.StatusCode == "000000")
                {
                    this.userInfo.Update(userInfo.Data);
                    AddHistoryAccount();
                }
                else
                {
                    WaitText = "自动登录失败,失败原因: " + userInfo?.StatusMessage;
                    return;
                }

                var imInfo = await userRepository.GetUserSignAsync(this.userInfo.Mobile);
                if (imInfo?.StatusCode == "000000")
                {
                    lifetimeScope.Resolve<TimConfig>().Update(imInfo.Data);
                }
                else
                {
                    WaitText = "自动登录失败,失败原因: " + "初始化IM失败";
                    return;
                }

                var shellView = lifetimeScope.Resolve<ShellViewModel>();
                shellView.IsFirstLogin = true;
                await windowManager.ShowWindowAsync(shellView);
                // Login needs the opener to have set BackAction. It is cleared afterwards so that
                // the close below does not shut the application down.
                BackAction(true);
                BackAction = null;
                await TryCloseAsync();
            }
        }

        /// <summary>
        /// 密码方式登录
        /// </summary>
        /// <returns></returns>
        public async Task<BaseDataResponse<TokenEntity>> PasswordLogin()
        {
            // Uses the phone number and password still held in RegisterFromItem, with the Catheter
            // user type.
            return await Task.Run(() => userRepository
            .UserPwdLoginAsync(RegisterFromItem.UserPhone, MD5Helper.MakeSign(RegisterFromItem.UserPwd), ObvoDexUserType.Catheter));
        }

        /// <summary>
        /// 添加一条账户登录记录
        /// </summary>
        private void AddHistoryAccount()
        {
            // An empty read gives an empty list, as does JSON that parses to null; entries without
            // a phone number are dropped before the lookup.
            var strData = FileHelper.ReadFile(ConfigPath.HistoryFilePath);
            var accountList = string.IsNullOrEmpty(strData) ?
                new System.Collections.Generic.List<HistoryAccount>() :
                strData.ToEntityData<System.Collections.Generic.List<HistoryAccount>>()?
                    .Where(t => !string.IsNullOrEmpty(t.UserPhone)).ToList()
                    ?? new System.Collections.Generic.List<HistoryAccount>();

            // Matching by mobile number keeps one entry per phone: a known account only has its
            // avatar refreshed, so a second login for the same number leaves the list length
            // unchanged.
            var user = accountList.FirstOrDefault(t => t.UserPhone == this.userInfo.Mobile);
            if (user == null)
            {
                accountList.Add(
                new HistoryAccount
                {
                    Avatar = this.userInfo.Avatar,
                    UserPhone = this.userInfo.Mobile,
                });
            }
            else
            {
                user.Avatar = this.userInfo.Avatar;
            }
            // The whole list is rewritten each time, so entries dropped for an empty phone number
            // also disappear from the file.
            FileHelper.Save(ConfigPath.HistoryFilePath, accountList.ToJsonString());
        }

        protected override Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {

            // A non-null BackAction means the window is closing without going back or finishing
            // login, for example through its close button, and that ends the application.
            if (BackAction != null)
            {
                Application.Current.Shutdown();
            }
            return base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}

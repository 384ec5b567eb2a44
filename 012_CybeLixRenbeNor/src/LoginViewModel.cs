/*
 * Runs the login window: it binds the phone, password, SMS code and QR status to the view, checks
 * the input, and signs in by password, SMS code or a QR code confirmed on a phone. A successful
 * Login stores the token, points the config path at the phone, loads user info, writes the history
 * file, fetches the IM signature, then opens the shell and closes itself. Saved accounts come from
 * a JSON history file whose passwords are protected with DPAPI for the current Windows user.
 * Activation registers for network changes and toasts, and deactivation undoes both and stops the
 * QR socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using static CybeLix.RenbeNor.Setting;
using TIM;

namespace CybeLix.RenbeNor;

/// <summary>
/// The QR-code socket calls NetError and OnReceiveMsg, the network helper calls
/// NetworkAvailabilityChanged, and the event aggregator delivers ToastMsg to HandleAsync.
/// </summary>
public class LoginViewModel : Screen, ISocketEventCallBack, INetChangeService, IHandle<ToastMsg>
{
    #region Properties

    /// <summary>
    /// Each setter in this region returns early when the value is unchanged, so the view is
    /// notified only on a real change.
    /// </summary>
    public ScanQrCodeStatusInfo CodeStatusInfo
    {
        get => codeStatusInfo;
        set
        {
            if (Equals(codeStatusInfo, value))
            {
                return;
            }

            codeStatusInfo = value;
            NotifyOfPropertyChange(() => CodeStatusInfo);
        }
    }

    /// <summary>
    /// True while a forgot-password or register screen is hosted; the back callbacks of both
    /// screens set it false again.
    /// </summary>
    public bool IsShowForget
    {
        get => isShowForget;
        set
        {
            if (isShowForget == value)
            {
                return;
            }

            isShowForget = value;
            NotifyOfPropertyChange(() => IsShowForget);
        }
    }

    /// <summary>
    /// Chooses both the check that LoginVerification runs and the request that Login sends: an SMS
    /// code when true, a password when false.
    /// </summary>
    public bool IsShowSmsLogin
    {
        get => isShowSmsLogin;
        set
        {
            if (isShowSmsLogin == value)
            {
                return;
            }

            isShowSmsLogin = value;
            NotifyOfPropertyChange(() => IsShowSmsLogin);
        }
    }

    public System.Windows.Media.ImageSource QrCodeSource
    {
        get => qrCodeSource;
        set
        {
            if (Equals(qrCodeSource, value))
            {
                return;
            }

            qrCodeSource = value;
            NotifyOfPropertyChange(() => QrCodeSource);
        }
    }

    public string LoadingWaitText
    {
        get => loadingWaitText;
        set
        {
            if (string.Equals(loadingWaitText, value, StringComparison.Ordinal))
            {
                return;
            }

            loadingWaitText = value;
            NotifyOfPropertyChange(() => LoadingWaitText);
        }
    }

    public string LoginErrorMessage
    {
        get => loginErrorMessage;
        set
        {
            if (string.Equals(loginErrorMessage, value, StringComparison.Ordinal))
            {
                return;
            }

            loginErrorMessage = value;
            NotifyOfPropertyChange(() => LoginErrorMessage);
        }
    }

    public string LoginUserPhone
    {
        get => loginUserPhone;
        set
        {
            if (string.Equals(loginUserPhone, value, StringComparison.Ordinal))
            {
                return;
            }

            loginUserPhone = value;
            NotifyOfPropertyChange(() => LoginUserPhone);
        }
    }

    /// <summary>
    /// Minus one means no saved account is selected; DeleteHistoryAccount resets it to that.
    /// </summary>
    public int SelectedIndex
    {
        get => selectedIndex;
        set
        {
            if (selectedIndex == value)
            {
                return;
            }

            selectedIndex = value;
            NotifyOfPropertyChange(() => SelectedIndex);
        }
    }

    public string LogoAvatar
    {
        get => logoAvatar;
        set
        {
            if (string.Equals(logoAvatar, value, StringComparison.Ordinal))
            {
                return;
            }

            logoAvatar = value;
            NotifyOfPropertyChange(() => LogoAvatar);
        }
    }

    /// <summary>
    /// Holds plain text: PasswordLogin sends it signed with MD5Helper.MakeSign, and
    /// AddHistoryAccount stores it only in protected form.
    /// </summary>
    public string LoginPassword
    {
        get => loginPassword;
        set
        {
            if (string.Equals(loginPassword, value, StringComparison.Ordinal))
            {
                return;
            }

            loginPassword = value;
            NotifyOfPropertyChange(() => LoginPassword);
        }
    }

    public string LoginSmsCode
    {
        get => loginSmsCode;
        set
        {
            if (string.Equals(loginSmsCode, value, StringComparison.Ordinal))
            {
                return;
            }

            loginSmsCode = value;
            NotifyOfPropertyChange(() => LoginSmsCode);
        }
    }

    public string SecondaryName
    {
        get => secondaryName;
        set
        {
            if (string.Equals(secondaryName, value, StringComparison.Ordinal))
            {
                return;
            }

            secondaryName = value;
            NotifyOfPropertyChange(() => SecondaryName);
        }
    }

    public BindableCollection<AccountInfo> LoginAccounts
    {
        get => loginAccounts;
        set
        {
            if (Equals(loginAccounts, value))
            {
                return;
            }

            loginAccounts = value;
            NotifyOfPropertyChange(() => LoginAccounts);
        }
    }

    public bool IsSavePassword
    {
        get => isSavePassword;
        set
        {
            if (isSavePassword == value)
            {
                return;
            }

            isSavePassword = value;
            NotifyOfPropertyChange(() => IsSavePassword);
        }
    }

    public string SmsButtonContent
    {
        get => smsButtonContent;
        set
        {
            if (string.Equals(smsButtonContent, value, StringComparison.Ordinal))
            {
                return;
            }

            smsButtonContent = value;
            NotifyOfPropertyChange(() => SmsButtonContent);
        }
    }

    /// <summary>
    /// False from the moment a code is requested until the countdown ends or the send fails.
    /// </summary>
    public bool CanSenSms
    {
        get => canSenSms;
        set
        {
            if (canSenSms == value)
            {
                return;
            }

            canSenSms = value;
            NotifyOfPropertyChange(() => CanSenSms);
        }
    }

    /// <summary>
    /// Null while the plain login form is shown.
    /// </summary>
    public Screen FindOrRegisterView
    {
        get => findOrRegisterView;
        set
        {
            if (Equals(findOrRegisterView, value))
            {
                return;
            }

            findOrRegisterView = value;
            NotifyOfPropertyChange(() => FindOrRegisterView);
        }
    }

    /// <summary>
    /// False while a login request runs or while a hosted screen reports it is busy; Login's
    /// finally sets it back to true.
    /// </summary>
    public bool CanLogin
    {
        get => canLogin;
        set
        {
            if (canLogin == value)
            {
                return;
            }

            canLogin = value;
            NotifyOfPropertyChange(() => CanLogin);
        }
    }
    #endregion

    private readonly IWindowManager windowManager;
    private readonly IUserRepository userRepository;
    private readonly ISmsRepository smsRepository;
    private readonly ILifetimeScope lifetimeScope;
    /// <summary>
    /// Resolved once in the constructor; Login updates this instance in place instead of replacing
    /// it.
    /// </summary>
    public User userInfo;
    private ScanQrCodeStatusInfo codeStatusInfo = new();
    private bool isShowForget;
    private bool isShowSmsLogin;
    private System.Windows.Media.ImageSource qrCodeSource;
    private string loadingWaitText;
    private string loginErrorMessage;
    private string loginUserPhone;
    private int selectedIndex = -1;
    private string logoAvatar;
    private string loginPassword;
    private string loginSmsCode;
    private string secondaryName;
    private BindableCollection<AccountInfo> loginAccounts = new();
    private bool isSavePassword;
    private string smsButtonContent = "发送验证码";
    private bool canSenSms = true;
    private Screen findOrRegisterView;
    private bool canLogin = true;
    /// <summary>
    /// Set only when the socket reports a confirmed scan; it makes Login skip input checks and use
    /// the QR request, and Login's finally clears it.
    /// </summary>
    private bool isQrCodeLogin;

    public LoginViewModel(IWindowManager windowManager, ILifetimeScope lifetimeScope, IUserRepository userRepository,
        ISmsRepository smsRepository)
    {
        // The default logo stays until a saved account supplies an avatar.
        LogoAvatar = ConstValue.Logo_Big;
        this.userRepository = userRepository;
        this.smsRepository = smsRepository;
        this.lifetimeScope = lifetimeScope;
        this.windowManager = windowManager;
        userInfo = lifetimeScope.Resolve<User>();
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        // The helper keeps one static listener, so only the active login screen gets network
        // changes; deactivation clears it.
        NetworkChangeHelper.netChangeService = this;
        // Subscribing on the UI thread lets HandleAsync open a message window directly.
        lifetimeScope.Resolve<IEventAggregator>().SubscribeOnUIThread(this);
        // Restores the save-password checkbox from settings; Login writes the value back only
        // after a successful sign-in.
        IsSavePassword = SettingConfig.isSavePassword;
        await base.OnActivateAsync(cancellationToken);
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        NetworkChangeHelper.netChangeService = null;
        lifetimeScope.Resolve<IEventAggregator>().Unsubscribe(this);
        // Stops the QR socket that LoginTypeSelectionChanged starts.
        lifetimeScope.Resolve<QrCodeSocket>().Stop();
        await base.OnDeactivateAsync(close, cancellationToken);
    }

    public void NetworkAvailabilityChanged(bool isAvailable)
    {
        // Both texts carry the same warning so it shows whichever part of the view is visible.
        if (!isAvailable)
        {
            LoadingWaitText = "网络不可用,请检查网络";
            LoginErrorMessage = "网络不可用,请检查网络";
        }
        else
        {
            LoadingWaitText = LoginErrorMessage = "";
            // This runs on every transition back to available; the saved accounts replace the list.
            GetHistoryAccounts();
        }
    }

    protected override void OnViewLoaded(object view)
    {
        // Checking the current state once the view exists loads the saved accounts at startup when
        // the network is up.
        NetworkAvailabilityChanged(NetworkChangeHelper.NetState());
        base.OnViewLoaded(view);
    }

    public bool LoginVerification()
    {
        // The phone is checked first, so a bad phone hides any password or code error.
        var phoneVerify = Verification.Phone(LoginUserPhone);
        if (!phoneVerify.IsSuccess)
        {
            LoginErrorMessage = phoneVerify.ErrorMessage;
            return false;
        }

        if (!IsShowSmsLogin)
        {
            var pwdVerify = Verification.Pwd(LoginPassword);
            // The message is assigned whether or not the check passed, so a passing password
            // replaces any earlier error text.
            LoginErrorMessage = pwdVerify.ErrorMessage;
            if (!pwdVerify.IsSuccess)
            {
                return false;
            }
        }
        else if (IsShowSmsLogin && string.IsNullOrEmpty(LoginSmsCode))
        {
            // Only a null or empty code is rejected here; any other text passes.
            LoginErrorMessage = "请输入验证码";
            return false;
        }

        return true;
    }

    public async Task<BaseDataResponse<TokenEntity>> PasswordLogin()
    {
        // Task.Run starts the repository call on a pool thread so its synchronous part does not
        // block the UI; awaiting unwraps the inner task.
        return await Task.Run(() => userRepository.UserPwdLoginAsync(
            LoginUserPhone, MD5Helper.MakeSign(LoginPassword), ObvoDexUserType.Catheter));
    }

    public async Task<BaseDataResponse<TokenEntity>> SmsCodeLogin()
    {
        return await Task.Run(() => userRepository.UserSmsLoginAsync(
            LoginUserPhone, LoginSmsCode));
    }

    public async Task<BaseDataResponse<TokenEntity>> ScanQrCodeLogin()
    {
        // Sends the phone received from the socket and this machine's MAC address, the same value
        // encoded in the QR image in OnReceiveMsg.
        return await Task.Run(() => userRepository.ScanQrCodeLogin(LoginUserPhone, SystemInfo.GetMacAddress()));
    }

    /// <summary>
    /// Called by the view and, after a confirmed scan, by OnReceiveMsg; async void, so the finally
    /// block is what restores the screen.
    /// </summary>
    public async void Login()
    {
        try
        {
            // A QR login skips input checks because the phone comes from the socket message, not
            // from the form.
            if (isQrCodeLogin || LoginVerification())
            {
                // Disabling login first blocks a second click while the request is awaited.
                CanLogin = false;
                LoginErrorMessage = "";
                LoadingWaitText = "登录中...";
                BaseDataResponse<TokenEntity> baseData;
                if (isQrCodeLogin)
                {
                    baseData = await ScanQrCodeLogin();
                }
                else if (!IsShowSmsLogin)
                {
                    baseData = await PasswordLogin();
                }
                else
                {
                    baseData = await SmsCodeLogin();
                }

                LoadingWaitText = "";
                // A null response fails this comparison and falls to the else branch, which then
                // sets the error text to null.
                if (baseData?.StatusCode == "000000")
                {
                    SettingConfig.isSavePassword = IsSavePassword;
                    SettingConfig.Save(false);
                    // The container's TokenEntity is updated in place, before any user-info
                    // request is made.
                    lifetimeScope.Resolve<TokenEntity>().Update(baseData.Data);
                    // The base path is set to the phone before the user-info call and before the
                    // history file is written.
                    ConfigPath.SetBasePath(LoginUserPhone);
                    // This local shadows the field; the field is reached through this.userInfo.
                    var userInfo = await userRepository.GetUserInfoAsync();
                    if (userInfo?.StatusCode == "000000")
                    {
                        this.userInfo.Update(userInfo.Data);
                        // The history file keeps the other saved accounts, with this one last.
                        AddHistoryAccount();
                    }
                    else
                    {
                        LoginErrorMessage = userInfo?.StatusMessage;
                        // Returning here leaves the token already updated and the window open; the
                        // finally block still re-enables login.
                        return;
                    }

                    // The IM signature is requested for the mobile from the returned user info,
                    // not the typed phone.
                    var timResult = await userRepository.GetUserSignAsync(this.userInfo.Mobile);
                    if (timResult?.StatusCode == "000000")
                    {
                        lifetimeScope.Resolve<TimConfig>().Update(timResult.Data);
                    }
                    else
                    {
                        LoginErrorMessage = "初始化IM失败";
                        return;
                    }

                    var shell = lifetimeScope.Resolve<ShellViewModel>();
                    // The shell is shown before this window closes, so one window is always open.
                    await windowManager.ShowWindowAsync(shell);
                    await TryCloseAsync();
                }
                else
                {
                    LoginErrorMessage = baseData?.StatusMessage;
                }
            }
        }
        finally
        {
            // Runs on every exit, including early returns and exceptions, so a failed attempt
            // never leaves login disabled or the QR flag set.
            isQrCodeLogin = false;
            LoadingWaitText = string.Empty;
            CanLogin = true;
        }
    }

    /// <summary>
    /// Hosts a FindPasswordViewModel from the container in FindOrRegisterView and wires its
    /// callbacks back to this screen.
    /// </summary>
    public async void ShowFindPwdWin()
    {
        SecondaryName = "忘记密码";
        IsShowForget = true;
        FindOrRegisterView = lifetimeScope.Resolve<FindPasswordViewModel>();
        if (FindOrRegisterView is FindPasswordViewModel findPasswordView)
        {
            // Going back clears both flags so the login form shows again.
            findPasswordView.BackAction = () =>
            {
                IsShowForget = false;
                FindOrRegisterView = null;
            };
            findPasswordView.BusyAction += (busy, msg) =>
            {
                // The login button is disabled while the reset is busy.
                CanLogin = !busy;
                LoadingWaitText = msg;
            };
        }
    }

    public async void ShowRegisterWin()
    {
        SecondaryName = "新用户注册";
        IsShowForget = true;
        FindOrRegisterView = lifetimeScope.Resolve<RegisterViewModel>();
        if (FindOrRegisterView is RegisterViewModel registerView)
        {
            // A false flag returns to the login form; a true flag closes the login window.
            registerView.BackAction = async flag =>
            {
                if (!flag)
                {
                    IsShowForget = false;
                    FindOrRegisterView = null;
                }
                else
                {
                    await TryCloseAsync();
                }
            };
            registerView.BusyAction += (busy, msg) =>
            {
                CanLogin = !busy;
                LoadingWaitText = msg;
            };
        }
    }

    public async Task SendSmsEvent()
    {
        // An invalid phone sends nothing and shows no message.
        var verification = Verification.Phone(LoginUserPhone);
        if (verification.IsSuccess)
        {
            CanSenSms = false;
            // Sending is disabled before the await so the request cannot be repeated while
            // pending.
            var result = await smsRepository.SendSmsCodeAsync(LoginUserPhone, SmsTypeEnum.FindLoginPwd);
            if (result?.StatusCode == "000000")
            {
                // Worked count: starting at 60, each one-second tick subtracts one, so ticks 1 to
                // 58 show 59s down to 2s, and tick 59 reaches 1, stops the timer and re-enables
                // the button about 59 seconds after sending.
                var smsTimer = 60; //倒计时时间
                var smsCodeTimer = new System.Timers.Timer(1000);
                // Elapsed runs on a pool thread, so each change to bound properties goes through
                // Execute.OnUIThread.
                smsCodeTimer.Elapsed += (sender, e) =>
                {
                    smsTimer--;
                    if (smsTimer <= 1)
                    {
                        smsCodeTimer.Stop();
                        smsCodeTimer.Dispose();
                        Execute.OnUIThread(() =>
                        {
                            CanSenSms = true;
                            SmsButtonContent = "获取验证码";
                        });
                    }
                    else
                    {
                        Execute.OnUIThread(() => SmsButtonContent = $"{smsTimer}s");
                    }
                };
                smsCodeTimer.Start();
            }
            else
            {
                // A failed send re-enables the button at once and shows the server's message.
                CanSenSms = true;
                LoginErrorMessage = result?.StatusMessage;
            }
        }
    }
    /// <summary>
    /// LoginAccounts holds plain-text passwords, so the other accounts are protected again before
    /// writing. Example: with A, B, C saved and B signing in, the file becomes A, C, B. The
    /// in-memory list itself is not changed.
    /// </summary>
    private void AddHistoryAccount()
    {
        var accounts = LoginAccounts.Where(t => t.UserPhone != userInfo.Mobile).Select(ToHistoryAccount).ToList();
        accounts.Add(new HistoryAccount
        {
            Avatar = userInfo.Avatar,
            UserPhone = userInfo.Mobile,
            UserPassword = IsSavePassword ? ProtectPassword(LoginPassword) : string.Empty
        });
        // The whole file is overwritten with the new JSON list.
        FileHelper.Save(ConfigPath.HistoryFilePath, TIM.JsonExtension.ToJsonString(accounts));
    }

    /// <summary>
    /// A saved account as the history file stores it, its password protected.
    /// </summary>
    private static HistoryAccount ToHistoryAccount(AccountInfo account) => new HistoryAccount
    {
        Avatar = account.Avatar,
        UserPhone = account.UserPhone,
        UserPassword = ProtectPassword(account.UserPassword)
    };

    /// <summary>
    /// DPAPI with the CurrentUser scope and no extra entropy, then Base64 so the result fits in a
    /// JSON string; null or empty is returned as is, so an empty password stays empty.
    /// </summary>
    private static string ProtectPassword(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            return password;
        }

        var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Reverses ProtectPassword; text that is not Base64, or that DPAPI cannot decrypt (for example
    /// under another Windows user), is returned unchanged instead of throwing.
    /// </summary>
    private static string UnprotectPassword(string stored)
    {
        if (string.IsNullOrEmpty(stored))
        {
            return stored;
        }

        try
        {
            var data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
        catch (FormatException)
        {
            return stored;
        }
        catch (CryptographicException)
        {
            return stored;
        }
    }

    //选择登录过的账号
    public void SelectLoginAccount(AccountInfo accountInfo)
    {
        // Copies the account into the form; unlike GetHistoryAccounts, a null avatar is passed on
        // without falling back to the default logo.
        if (accountInfo == null)
        {
            return;
        }

        LoginUserPhone = accountInfo.UserPhone;
        LogoAvatar = accountInfo.Avatar;
        LoginPassword = accountInfo.UserPassword;
    }

    /// <summary>
    /// Removes the account, clears the selection, rewrites the file from what remains and restores
    /// the default logo.
    /// </summary>
    public void DeleteHistoryAccount(AccountInfo delAccount)
    {
        if (delAccount == null)
        {
            return;
        }

        LoginAccounts.Remove(delAccount);
        SelectedIndex = -1;
        var accounts = LoginAccounts.Select(ToHistoryAccount).ToList();
        FileHelper.Save(ConfigPath.HistoryFilePath, TIM.JsonExtension.ToJsonString(accounts));
        LogoAvatar = ConstValue.Logo_Big;
    }

    private void GetHistoryAccounts()
    {
        // An empty or missing file leaves the current list untouched.
        var file = FileHelper.ReadFile(ConfigPath.HistoryFilePath);
        if (!string.IsNullOrEmpty(file))
        {
            var accounts = file.ToEntityData<List<HistoryAccount>>()?.Where(t => !string.IsNullOrEmpty(t.UserPhone))
                .ToList();
            // If parsing yields null, the list is also left as it was.
            if (accounts == null)
            {
                return;
            }

            // Entries without a phone were dropped above; passwords are decrypted into memory
            // here.
            LoginAccounts.Clear();
            foreach (var account in accounts)
            {
                LoginAccounts.Add(new AccountInfo
                {
                    Avatar = account.Avatar,
                    UserPhone = account.UserPhone,
                    UserPassword = UnprotectPassword(account.UserPassword)
                });
            }

            if (LoginAccounts.Count > 0)
            {
                // The last entry pre-fills the form; AddHistoryAccount writes the account that
                // last signed in at the end.
                LoginUserPhone = LoginAccounts.LastOrDefault().UserPhone;
                LogoAvatar = LoginAccounts.LastOrDefault().Avatar ?? ConstValue.Logo_Big;
                LoginPassword = LoginAccounts.LastOrDefault().UserPassword;
            }
        }
    }

    public void LoginTypeSelectionChanged(SelectionChangedEventArgs sender)
    {
        if (sender.Source is TabControl tablControl)
        {
            if (tablControl.SelectedItem is TabItem tabItem)
            {
                var value = tabItem?.Header?.ToString();
                // Only the QR tab reacts; other tabs do nothing here.
                if (value == ConstValue.QrCodeLoginTypeContentValue)
                {
                    // A placeholder waiting text shows until the socket reports it is connected.
                    LoadingWaitText = ".";
                    ConsoleManager.WriteDebug("LoginTypeSelectionChanged=====");
                    var qrCodeSocket = lifetimeScope.Resolve<QrCodeSocket>();
                    // Stopping before starting means each new selection of the QR tab reconnects,
                    // with this object set as the callback in between.
                    qrCodeSocket.Stop();
                    qrCodeSocket.eventCallBack = this;
                    qrCodeSocket.Start();
                }
            }
        }
    }

    public void NetError()
    {
        // Clears the waiting text and marks the QR status as failed so the view can offer a retry.
        ConsoleManager.WriteDebug("NetError===========");
        LoadingWaitText = "";
        CodeStatusInfo.SetError();
    }

    /// <summary>
    /// Messages of the QR-code socket (its thread): connected, scanned, confirmed (Data is the
    /// phone that confirmed, which then signs in here), cancelled or refreshed.
    /// </summary>
    public void OnReceiveMsg(CustomWebSocketMessage socketMessage)
    {
        switch (socketMessage?.Type)
        {
            // Connected clears the waiting text set by LoginTypeSelectionChanged.
            case WSMessageType.Conected:
                LoadingWaitText = "";
                CodeStatusInfo.SetConected();
                // The image is built on the UI thread because the view binds to it. It encodes the
                // MAC address at error-correction level Q with 20 pixels per module.
                Execute.OnUIThread(() => QrCodeSource = System.Windows.Media.Imaging.BitmapFrame.Create(new System.IO.MemoryStream(
                    QRCoder.PngByteQRCodeHelper.GetQRCode(SystemInfo.GetMacAddress(), QRCoder.QRCodeGenerator.ECCLevel.Q, 20))));
                break;
            case WSMessageType.ScanCode:
                CodeStatusInfo.SetScanCode();
                break;
            // Login runs on the UI thread with the phone from the message, a cleared password and
            // the QR flag set, so it skips the form checks.
            case WSMessageType.Confirm:
                Execute.OnUIThread(() =>
                {
                    LoginUserPhone = socketMessage.Data;
                    LoginPassword = string.Empty;
                    isQrCodeLogin = true;
                    Login();
                });
                break;
            case WSMessageType.Cancel:
            // Cancel and Refresh both show the refresh state; any other message type is ignored.
            case WSMessageType.Refresh:
                CodeStatusInfo.SetRefresh();
                break;
        }
    }

    // Register and find-password report through ToastMsg before any shell exists.
    public async Task HandleAsync(ToastMsg message, CancellationToken cancellationToken)
    {
        // Shows each toast in a message window; nothing is awaited.
        MessageWindow.Show(message.Message);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Shows fixed help text about verification codes in a message box.
    /// </summary>
    public void ShowHelp()
    {
        var message = "若您收不到验证码，请确认是否存在以下状况:\r\n" +
                      "1.请检查短信是否归类到垃圾通知。\r\n"+
                      "2.请检查短信是否被手机安全软件拦截。\r\n" +
                      "3.手机收件箱过满或内存不够，请清理收件箱后重启手机。\r\n" +
                      "4.您所处地区信号不好或接收短信时手机处于关机状态。\r\n" +
                      "5.若您使用双卡双待手机，请检查AB卡是否正确安放 (可尝试更换AB卡位置)。\r\n" +
                      "6.若您长时间未关机，请尝试关机重启。\r\n" +
                      "7.请检查手机是否欠费。";
        ObvodexMessageBox.ShowMessage("收不到验证码说明", message);
    }
    public void ChangeLoginType()
    {
        // Switching login type clears any error from the previous type.
        LoginErrorMessage = string.Empty;
    }
}

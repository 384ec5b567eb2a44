/*
 * Runs a password-reset form whose view binds to FindPasswordFromItem and to the flags and texts
 * here. SendSmsCode validates the phone, requests a code from smsRepository and counts down on the
 * send button's label. FindUserPassword checks every field, marks the screen busy through
 * IsEnabled and BusyAction, then calls userRepository and, on success, returns through
 * BackLoginPage. BackAction doubles as a flag: OnDeactivateAsync shuts the application down while
 * it is still set.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenbeNor;
using RenbeNor.Domain;
using Infrastructure;

namespace CybeLix.RenbeNor;

public class FindPasswordViewModel : Screen,IBackAction
{
    private readonly IEventAggregator eventAggregator;
    private readonly ISmsRepository smsRepository;
    private readonly IUserRepository userRepository;
    /// <summary>
    /// Sets the send-button label that the countdown later replaces and restores, and enables the
    /// form.
    /// </summary>
    public FindPasswordViewModel(ISmsRepository smsRepository,IEventAggregator eventAggregator,IUserRepository userRepository)
    {
        SendSmsCodeContent = "发送验证码";
        this.smsRepository = smsRepository;
        this.eventAggregator = eventAggregator;
        this.userRepository = userRepository;
        IsEnabled = true;
    }
    
    bool isEnabled;
    /// <summary>
    /// Gates the form's inputs and is false while the reset request runs. Each setter here raises
    /// PropertyChanged only on a real change.
    /// </summary>
    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            isEnabled = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEnabled)));
        }
    }
    bool isUserPhoneIsReadOnly;
    public bool UserPhoneIsReadOnly
    {
        get => isUserPhoneIsReadOnly;
        set
        {
            if (isUserPhoneIsReadOnly == value)
            {
                return;
            }
            isUserPhoneIsReadOnly = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhoneIsReadOnly)));
        }
    }
    
    
    
    
    
    string sendSmsCodeContent;
    public string SendSmsCodeContent
    {
        get => sendSmsCodeContent;
        set
        {
            if (string.Equals(sendSmsCodeContent, value, StringComparison.Ordinal))
            {
                return;
            }
            sendSmsCodeContent = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendSmsCodeContent)));
        }
    }
    Action backAction;

    /// <summary>
    /// Invoked by BackLoginPage; while it is non-null, deactivating this screen shuts the
    /// application down.
    /// </summary>
    public Action BackAction
    {
        get => backAction;
        set
        {
            if (Equals(backAction, value))
            {
                return;
            }
            backAction = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackAction)));
        }
    }

   
    
    
    
    
    /// <summary>
    /// Called as (true, wait text) before the reset request and (false, empty text) after it.
    /// </summary>
    Action<bool, string> busyAction;
    
    public Action<bool, string> BusyAction
    {
        get => busyAction;
        set
        {
            if (Equals(busyAction, value))
            {
                return;
            }
            busyAction = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(BusyAction)));
        }
    }
    /// <summary>
    /// Built here, so the commands read a form object from the start.
    /// </summary>
    FromItems findPasswordFromItem = new FromItems();

    public FromItems FindPasswordFromItem
    {
        get => findPasswordFromItem;
        set
        {
            if (Equals(findPasswordFromItem, value))
            {
                return;
            }
            findPasswordFromItem = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(FindPasswordFromItem)));
        }
    }
    string waitText;
    public string WaitText
    {
        get => waitText;
        set
        {
            if (string.Equals(waitText, value, StringComparison.Ordinal))
            {
                return;
            }
            waitText = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(WaitText)));
        }
    }
    
    
    
    // 发送验证码
    public async void SendSmsCode()
    {
        // An invalid phone never reaches smsRepository; its ErrorMessage is toasted instead.
        var result = Verification.Phone(FindPasswordFromItem.UserPhone);
        if (result.IsSuccess)
        {
            var smsResult = await Task.Run(() => smsRepository.SendSmsCodeAsync(FindPasswordFromItem.UserPhone,
                SmsTypeEnum.MemberFindPwd));
            // Any status other than this one, or a null result, ends the method with no toast and
            // no countdown.
            if (smsResult?.StatusCode == "000000")
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("验证码已发送"));
                // After one second the label reads 59S and drops by one each second down to 2S.
                // When smsTimer reaches 1, the timer stops, is disposed and the label is restored.
                var smsTimer = 60;
                var smsCodeTimer = new System.Timers.Timer(1000);

                // The handler runs on a thread-pool thread and captures both smsTimer and the
                // timer itself.
                smsCodeTimer.Elapsed += (sender, e) =>
                {
                    smsTimer--;
                    if (smsTimer <= 1)
                    {
                        smsCodeTimer.Stop();
                        smsCodeTimer.Dispose();
                        SendSmsCodeContent = "发送验证码";
                    }
                    else
                    {
                        SendSmsCodeContent = $"{smsTimer}S";
                    }
                };
                smsCodeTimer.Start();
            }
         

        }
        else
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
        }
    }
    
    // 找回密码
    
    public async void FindUserPassword()
    {
        // Checks go in order: phone, SMS code, password, then the confirmation match; the first
        // failing one is toasted and ends the method.
        var result = Verification.Phone(FindPasswordFromItem.UserPhone);
        if (!result.IsSuccess)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
            return;
        }

        result = Verification.SmsCode(FindPasswordFromItem.SmsCode);
        if (!result.IsSuccess)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
            return;
        }

        result = Verification.Pwd(FindPasswordFromItem.UserPwd);
        if (!result.IsSuccess)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
            return;
        }
        
        result = Verification.ComPwd(FindPasswordFromItem.UserPwd,FindPasswordFromItem.ComUserPwd);
        if (!result.IsSuccess)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.ErrorMessage));
            return;
        }
        // Setting IsEnabled first makes BusyAction get true now and false after the request.
        WaitText = "设置中...";
        IsEnabled = false;
        BusyAction?.Invoke(!IsEnabled, WaitText);
        // The password is sent as MD5Helper.MakeSign's output together with the phone and SMS
        // code.
        var response= await Task.Run(() => userRepository.ForgetPasswordAsync(FindPasswordFromItem.UserPhone, FindPasswordFromItem.SmsCode,MD5Helper.MakeSign(FindPasswordFromItem.UserPwd)));
        WaitText = "";
        IsEnabled = true;
        BusyAction?.Invoke(!IsEnabled, WaitText);
        // Success waits 500 ms after its toast before leaving. Failure toasts StatusMessage, or
        // null when the response is null.
        if (response?.StatusCode == "000000")
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("密码设置成功"));
            await Task.Delay(500);
            BackLoginPage();
        }
        else
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(response?.StatusMessage));
        } 
      
        
    }
    
    
    
    // 返回 登录
    public async void BackLoginPage()
    {
        // Clearing BackAction before TryCloseAsync stops OnDeactivateAsync from shutting the
        // application down.
        BackAction?.Invoke();
        BackAction = null;
        await TryCloseAsync();
    
    }
    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // Reached with BackAction set only when the screen deactivates some other way than
        // BackLoginPage.
        if (BackAction != null)
        {
            System.Windows.Application.Current.Shutdown();
        }
        return base.OnDeactivateAsync(close, cancellationToken);
    }
   
}

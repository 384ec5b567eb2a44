/*
 * Keeps login-screen state for binding: the phone number, the selected LoginType, caption strings
 * for SMS and password login, and the send-SMS button's caption and enabled flag. Every setter
 * raises PropertyChanged only when the value actually changes. Two helpers marshal their work onto
 * the UI thread, so a countdown can be driven from a timer or background thread.
 * UpdateSendSmsButtonContent writes the remaining seconds into the caption, and
 * ResetSmsButtonContent re-enables the button and restores the default caption.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;


namespace CybeLix.RenbeNor
{
    public class LoginConfigInfo : PropertyChangedBase
    {

        private string _userPhone;
        public string UserPhone
        {
            get => _userPhone;
            set
            {
                if (string.Equals(_userPhone, value, StringComparison.Ordinal)) return;
                _userPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhone)));

            }
        }
        /// <summary>
        /// 验证码登录按钮文本
        /// </summary>
        private string _defaultLoginTypeContent = "验证码登录";
        /// <summary>
        /// 验证码登录按钮文本
        /// </summary>
        public string DefaultLoginTypeContent
        {
            get => _defaultLoginTypeContent;
            set
            {
                if (string.Equals(_defaultLoginTypeContent, value, StringComparison.Ordinal)) return;
                _defaultLoginTypeContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DefaultLoginTypeContent)));
            }
        }
        /// <summary>
        /// 发送验证码按钮文本
        /// </summary>
        private string _sendSmsButtonContent = "发送验证码";
        /// <summary>
        /// 发送验证码按钮文本
        /// </summary>
        public string SendSmsButtonContent
        {
            get => _sendSmsButtonContent;
            set
            {
                if (string.Equals(_sendSmsButtonContent, value, StringComparison.Ordinal)) return;
                _sendSmsButtonContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendSmsButtonContent)));
            }
        }
        /// <summary>
        /// 验证码登录 字符串
        /// </summary>
        private string _smsLoginContent = "验证码登录";
        /// <summary>
        /// 验证码登录 字符串
        /// </summary>
        public string SmsLoginContent
        {
            get => _smsLoginContent;
            set
            {
                if (string.Equals(_smsLoginContent, value, StringComparison.Ordinal)) return;
                _smsLoginContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SmsLoginContent)));
            }
        }
        /// <summary>
        /// 账号密码登录 字符串
        /// </summary>
        private string _pwdLoginContent = "账号密码登录";
        /// <summary>
        /// 账号密码登录 字符串
        /// </summary>
        public string PwdLoginContent
        {
            get => _pwdLoginContent;
            set
            {
                if (string.Equals(_pwdLoginContent, value, StringComparison.Ordinal)) return;
                _pwdLoginContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PwdLoginContent)));
            }
        }
        /// <summary>
        /// 发送验证码倒计时
        /// </summary>
        private string _sendingContent = "{0}S";
        /// <summary>
        /// 发送验证码倒计时
        /// </summary>
        public string SendingContent
        {
            // Used as a composite format string whose {0} receives the seconds, so with the
            // default "{0}S", 30 becomes "30S". Malformed braces in a new value make string.Format
            // throw FormatException.
            get => _sendingContent;
            set
            {
                if (string.Equals(_sendingContent, value, StringComparison.Ordinal)) return;
                _sendingContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendingContent)));
            }
        }
        /// <summary>
        /// Starts true so the send-SMS button is usable before any countdown. ResetSmsButtonContent
        /// is the only member here that sets it.
        /// </summary>
        private bool _isSendSmsEnable = true;
        /// <summary>
        /// 发送验证码按钮是否启用
        /// </summary>
        public bool IsSendSmsEnable
        {
            get => _isSendSmsEnable;
            set
            {
                if (this._isSendSmsEnable == value)
                    return;
                this._isSendSmsEnable = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSendSmsEnable)));
            }
        }
        /// <summary>
        /// Holds default(LoginType) until something assigns it.
        /// </summary>
        private LoginType _loginType;
        /// <summary>
        /// 登录类型
        /// </summary>
        public LoginType LoginType
        {
            get => this._loginType;
            set
            {
                if (this._loginType == value)
                    return;
                this._loginType = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginType)));
            }
        }

        /// <summary>
        /// Formats SendingContent with sec and assigns the result to SendSmsButtonContent, so sec
        /// 59 gives "59S". The caption setter skips notification when the same second is written
        /// twice.
        /// </summary>
        public void UpdateSendSmsButtonContent(int sec)
        {
            // OnUIThread runs the assignment on the dispatcher, so PropertyChanged for the caption
            // fires on the thread the WPF bindings use.
            Caliburn.Micro.Execute.OnUIThread(() =>
            {
                SendSmsButtonContent  = string.Format(this.SendingContent, sec);
            });
        }

        /// <summary>
        /// Enables the button before writing the caption. It uses a literal caption because the
        /// field's initial text has already been overwritten by countdown values.
        /// </summary>
        public void ResetSmsButtonContent()
        {
            Caliburn.Micro.Execute.OnUIThread(() =>
            {
                IsSendSmsEnable = true;
                SendSmsButtonContent = "发送验证码";
            });
        }

    }

}

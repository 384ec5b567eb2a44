/*
 * Holds the form input for a phone-based flow: phone number, SMS code, a password and a second
 * password field. Each value is exposed through a property that raises PropertyChanged via
 * Caliburn.Micro's PropertyChangedBase, but only when the new value differs ordinally from the
 * stored one. The class keeps no rule between the fields, so every setter stores and notifies on
 * its own.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;

namespace CybeLix.RenbeNor
{
    public class FromItems:PropertyChangedBase
    {
        private string _userPhone;
        public string UserPhone
        {
            get => _userPhone;
            set
            {
                // Replacing an existing value with null counts as a change and notifies. Assigning
                // null over null returns before any event.
                if (string.Equals(_userPhone, value, StringComparison.Ordinal)) return;
                _userPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhone)));
            }
        }

        private string _smsCode;
        public string SmsCode
        {
            get => _smsCode;
            set
            {
                if (string.Equals(_smsCode, value, StringComparison.Ordinal)) return;
                _smsCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SmsCode)));
            }
        }

        private string _userPwd;
        public string UserPwd
        {
            get => _userPwd;
            set
            {
                if (string.Equals(_userPwd, value, StringComparison.Ordinal)) return;
                _userPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPwd)));
            }
        }

        /// <summary>
        /// Kept separate from _userPwd, so setting one never updates or notifies for the other.
        /// </summary>
        private string _comUserPwd;
        public string ComUserPwd
        {
            get => _comUserPwd;
            set
            {
                if (string.Equals(_comUserPwd, value, StringComparison.Ordinal)) return;
                _comUserPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ComUserPwd)));
            }
        }
    }

  

}

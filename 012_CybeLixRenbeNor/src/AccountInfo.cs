/*
 * Holds one account's phone, password and avatar as bindable properties. Each setter compares the
 * new value ordinally with the stored one and raises PropertyChanged only when they differ, so
 * assigning the same text again causes no UI refresh. HistoryAccount carries the same three values
 * as plain auto-properties with no change notification.
 */
using AutoMapper;
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    public class AccountInfo:PropertyChangedBase
    {
        private string _userPhone;
        public string UserPhone
        {
            get => _userPhone;
            set
            {
                // Ordinal comparison is case-sensitive, so "abc" to "ABC" counts as a change and
                // raises the event. Null to null counts as equal and returns early.
                if (string.Equals(_userPhone, value, StringComparison.Ordinal)) return;
                _userPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhone)));
            }
        }
        private string _avatar;
        public string Avatar
        {
            get => _avatar;
            set
            {
                if (string.Equals(_avatar, value, StringComparison.Ordinal)) return;
                _avatar = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Avatar)));
            }
        }
        private string _userPassword;
        public string UserPassword
        {
            get => _userPassword;
            set
            {
                if (string.Equals(_userPassword, value, StringComparison.Ordinal)) return;
                _userPassword = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPassword)));
            }
        }
    }

    //登录页面历史账号
    public class HistoryAccount
    {
        public string UserPhone { get; set; }
        public string UserPassword { get; set; }
        public string Avatar { get; set; }
    }
}

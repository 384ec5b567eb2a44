/*
 * Bindable model for an add-friend form: the target's phone, avatar, nickname, hospital,
 * signature, request wording, remark name and an integer permission. Every setter follows one
 * pattern: compare the incoming value with the stored one, return early if they match, otherwise
 * store it and raise PropertyChanged through Caliburn.Micro's PropertyChangedBase. Bound views
 * therefore refresh only on real changes, and re-assigning the same value is a no-op.
 */
using System.ComponentModel;
using Caliburn.Micro;

namespace CybeLix.RenbeNor;

public class AddFriendDataEntity : PropertyChangedBase
{
    private string _firendUserPhone;
    public string FirendUserPhone
    {
        get { return _firendUserPhone; }
        set
        {
            // Ordinal comparison is case-sensitive, so "abc" replacing "ABC" raises the event.
            // Null replacing null does not, but "" replacing null does.
            if (string.Equals(_firendUserPhone, value, StringComparison.Ordinal)) return;
            _firendUserPhone = value;
            // The event fires after the field is written, so handlers that read the property see
            // the new value.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(FirendUserPhone)));
        }
    }

    private string _userAvatar;
    public string UserAvatar
    {
        get { return _userAvatar; }
        set
        {
            if (string.Equals(_userAvatar, value, StringComparison.Ordinal)) return;
            _userAvatar = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserAvatar)));
        }
    }

    private string _nickName;
    public string NickName
    {
        get { return _nickName; }
        set
        {
            if (string.Equals(_nickName, value, StringComparison.Ordinal)) return;
            _nickName = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NickName)));
        }
    }

    private string _hospital;
    public string Hospital
    {
        get { return _hospital; }
        set
        {
            if (string.Equals(_hospital, value, StringComparison.Ordinal)) return;
            _hospital = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Hospital)));
        }
    }

    private string _signature;
    public string Signature
    {
        get { return _signature; }
        set
        {
            if (string.Equals(_signature, value, StringComparison.Ordinal)) return;
            _signature = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Signature)));
        }
    }

    private string _addWording;
    public string AddWording
    {
        get { return _addWording; }
        set
        {
            if (string.Equals(_addWording, value, StringComparison.Ordinal)) return;
            _addWording = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddWording)));
        }
    }

    private string _remarkName;
    public string RemarkName
    {
        get { return _remarkName; }
        set
        {
            if (string.Equals(_remarkName, value, StringComparison.Ordinal)) return;
            _remarkName = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(RemarkName)));
        }
    }

    /// <summary>
    /// Starts at 0 until set; the code gives no meaning to particular values.
    /// </summary>
    private int _permission;
    public int Permission
    {
        get { return _permission; }
        set
        {
            // Plain integer equality, so assigning 0 to a fresh instance raises no event.
            if (_permission == value) return;
            _permission = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Permission)));
        }
    }
}

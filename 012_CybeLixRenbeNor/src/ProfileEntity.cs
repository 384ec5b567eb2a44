/*
 * Bindable model of a friend or request entry: an identifier, add source, add time, add wording
 * and remark name, all held as strings. Each setter skips the update when the new value matches
 * the old one under ordinal comparison; otherwise it stores the value and raises PropertyChanged
 * via Caliburn.Micro so bound views refresh. Nothing here validates or converts values; callers
 * supply them already in display form.
 */
using System.ComponentModel;
using Caliburn.Micro;

namespace CybeLix.RenbeNor;

public class ProfileEntity : PropertyChangedBase
{
    private string _idenitifer;
    public string Idenitifer
    {
        get { return _idenitifer; }
        set
        {
            if (string.Equals(_idenitifer, value, StringComparison.Ordinal)) return;
            _idenitifer = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Idenitifer)));
        }
    }

    private string _addSource;
    public string AddSource
    {
        get { return _addSource; }
        set
        {
            if (string.Equals(_addSource, value, StringComparison.Ordinal)) return;
            _addSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddSource)));
        }
    }

    /// <summary>
    /// Kept as text rather than a DateTime, so any formatting or placeholder wording must be
    /// produced before assignment.
    /// </summary>
    private string _addTime;
    public string AddTime
    {
        get { return _addTime; }
        set
        {
            // Same equality rule as the other setters: a case-only change still counts as a
            // change.
            if (string.Equals(_addTime, value, StringComparison.Ordinal)) return;
            _addTime = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddTime)));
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
}

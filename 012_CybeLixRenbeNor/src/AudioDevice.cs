/*
 * Bindable pair of a name and a value for one audio device, raising change notifications only when
 * a value really changes.
 */
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    public class AudioDevice : PropertyChangedBase
    {
        private string _audioName;

        public AudioDevice()
        {
        }

        public AudioDevice(string v1, string v2)
        {
            AudioName = v1;
            // Strips the literal texts "Alternative name " and "dummy: Immediate exit requested"
            // from the value wherever they occur; a null v2 throws a NullReferenceException.
            AudioValue = v2.Replace("Alternative name ", "").Replace("dummy: Immediate exit requested", "");
        }

        public string AudioName
        {
            get => _audioName;
            set
            {
                if (string.Equals(_audioName, value))
                    return;

                _audioName = value;

                NotifyOfPropertyChange(() => AudioName);
            }
        }

        private string _audioValue;

        public string AudioValue
        {
            get => _audioValue;
            set
            {
                if (string.Equals(_audioValue, value))
                    return;

                _audioValue = value;

                NotifyOfPropertyChange(() => AudioValue);
            }
        }
    }
}

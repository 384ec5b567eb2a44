/*
 * Bindable record for one pending friend request, holding the request type, the sender's
 * identifier, face URL, remark and the source, time and wording of the add request. It derives
 * directly from PropertyChangedBase, and every setter raises PropertyChanged only when the value
 * actually changes. FaceUrl starts at ConstValue.Logo_Small instead of null.
 */
using System.ComponentModel;
using TIM;

namespace CybeLix.RenbeNor
{
    public class UserProfileRequestEntity : Caliburn.Micro.PropertyChangedBase
    {
        #region 属性


        /// <summary>
        /// PendencyType comes from the TIM SDK; the setter compares enum values directly.
        /// </summary>
        PendencyType _infoType;
        public PendencyType InfoType
        {
            get { return _infoType; }
            set
            {
                if (_infoType == value)
                    return;
                _infoType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(InfoType)));
            }
        }


        /// <summary>
        /// Defaults to ConstValue.Logo_Small, so a bound image has a source before any URL arrives;
        /// assigning null later replaces it and raises a change.
        /// </summary>
        private string _faceUrl = ConstValue.Logo_Small;
        public string FaceUrl
        {
            get { return _faceUrl; }
            set
            {
                if (string.Equals(_faceUrl, value))
                    return;
                _faceUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FaceUrl)));
            }
        }

        private string _idenitifer;
        public string Idenitifer
        {
            get { return _idenitifer; }
            set
            {
                if (string.Equals(_idenitifer, value))
                    return;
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
                if (string.Equals(_addSource, value))
                    return;
                _addSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddSource)));
            }
        }

        /// <summary>
        /// The time is kept as a string, so no parsing or formatting happens here and equality is
        /// ordinal text comparison.
        /// </summary>
        private string _addTime;
        public string AddTime
        {
            get { return _addTime; }
            set
            {
                if (string.Equals(_addTime, value))
                    return;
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
                if (string.Equals(_addWording, value))
                    return;
                _addWording = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddWording)));
            }
        }

        /// <summary>
        /// Independent of UserProfileInfoEntity.RemarkName; no fallback to a nickname is applied to
        /// this record.
        /// </summary>
        private string _remarkName;
        public string RemarkName
        {
            get { return _remarkName; }
            set
            {
                if (string.Equals(_remarkName, value))
                    return;
                _remarkName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RemarkName)));
            }
        }

        #endregion

    }

}

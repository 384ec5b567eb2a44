/*
 * Bindable profile record for one user, filled by the AutoMapper profile and shown and edited
 * through FriendInfoViewModel. It adds display fields to ProfileEntity, which supplies the
 * RemarkName and Idenitifer that GetNickName reads. Every setter compares with the stored value
 * and raises PropertyChanged only on a change, so reassigning the same data does not refresh
 * bindings. GetNickName picks the name to show: the remark, then the nickname, then the
 * identifier.
 */
using Caliburn.Micro;
using System.ComponentModel;
using TIM;

namespace CybeLix.RenbeNor
{
    public class UserProfileInfoEntity : ProfileEntity
    {

        #region 私有属性

        private string _nickName;

        private string _faceUrl;

        /// <summary>
        /// Holds the SDK gender value after the mapper casts it to int.
        /// </summary>
        private int _profileGender;

        private string _signature;

        /// <summary>
        /// Holds the SDK add-permission value after the mapper casts it to int.
        /// </summary>
        private int _permission;

        private string _location;

        private int _language;

        private int _birthday;

        private int _level;

        private int _Role;

        private bool _isAuthen;

        /// <summary>
        /// Set by FriendInfoViewModel.SetStarFriend only after the SDK accepts the change; it
        /// selects the star button caption.
        /// </summary>
        private bool _isStar;

        /// <summary>
        /// Compared with ==, so assigning NaN raises PropertyChanged every time, because NaN never
        /// equals itself.
        /// </summary>
        private double _weight;

        private bool _isDiagnose;

        private string _hospital;
        #endregion

        #region 属性

        public string NickName
        {
            get { return _nickName; }
            set
            {
                // string.Equals is ordinal and treats null as equal to null but not to "", so
                // replacing "" with null still raises a change.
                if(string.Equals(_nickName, value)) return;
                _nickName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NickName)));
            }
        }

        public string FaceUrl
        {
            get { return _faceUrl; }
            set
            {
                if (string.Equals(_faceUrl, value)) return;
                _faceUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FaceUrl)));
            }
        }
        
        /// <summary>
        /// Stores the gender as an int rather than the SDK enum, so equality here is a plain
        /// integer comparison.
        /// </summary>
        public int ProfileGender
        {
            get { return _profileGender; }
            set
            {
                if (_profileGender == value) return;
                _profileGender = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProfileGender)));
            }
        }
        
        public string Signature
        {
            get { return _signature; }
            set
            {
                if (string.Equals( _signature, value)) return;
                _signature = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Signature)));
            }
        }

        public int Permission
        {
            get { return _permission; }
            set
            {
                if (_permission == value)return;
                _permission = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Permission)));
            }
        }

        
        public string Location
        {
            get { return _location; }
            set
            {
                if(string.Equals(_location, value))return;
                _location = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Location)));
            }
        }
        
        public int Language
        {
            get { return _language; }
            set
            {
                if (_language == value) return;
                _language = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Language)));
            }
        }
        
        /// <summary>
        /// Kept as a raw int from the SDK; no date conversion happens here.
        /// </summary>
        public int Birthday
        {
            get { return _birthday; }
            set
            {
                if (_birthday == value) return;
                _birthday = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Birthday)));
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                if (_level == value) return;
                _level = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Level)));
            }
        }
        
        public int Role
        {
            get { return _Role; }
            set
            {
                if (_Role == value) return;
                _Role = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Role)));
            }
        }
        
        public bool IsAuthen
        {
            get { return _isAuthen; }
            set
            {
                if (_isAuthen == value) return;
                _isAuthen = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsAuthen)));
            }
        }

        /// <summary>
        /// Bindings observe this flag, so a successful star toggle updates any view bound to the
        /// entity, not only the caption.
        /// </summary>
        public bool IsStar
        {
            get { return _isStar; }
            set
            {
                if (_isStar == value) return;
                _isStar = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsStar)));
            }
        }
        
        public double Weight
        {
            get { return _weight; }
            set
            {
                if (_weight == value) return;
                _weight = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Weight)));
            }
        }

        public bool IsDiagnose
        {
            get { return _isDiagnose; }
            set
            {
                if (_isDiagnose == value) return;
                _isDiagnose = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsDiagnose)));
            }
        }

        public string Hospital
        {
            get { return _hospital; }
            set
            {
                if(string.Equals( _hospital,value))return;
                _hospital = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Hospital)));
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// The first non-empty value wins: RemarkName "" with NickName "Amy" gives "Amy", and both
        /// empty gives Idenitifer. After UpdateProfileEntity fills an empty remark from the
        /// nickname, the remark branch usually decides.
        /// </summary>
        public string GetNickName()
        {
            if (!string.IsNullOrEmpty(RemarkName))
                return RemarkName;
            if (!string.IsNullOrEmpty(NickName))
                return NickName;
            return Idenitifer;
        }

        #endregion
    }
}

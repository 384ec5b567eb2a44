/*
 * Holds the bindable filter and paging values for a points query. These are the user's phone,
 * score period, number, hospital, discipline, catheter room, province, city, page index and page
 * size. Every setter skips equal values and raises PropertyChanged only on a real change. The
 * phone-taking constructor and Reset set the same defaults: day period, empty number, zero ids and
 * page 0 of 20. The parameterless constructor sets only the paging values and leaves the rest at
 * their type defaults.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class PointSearchFrom : PropertyChangedBase
    {

        private string userPhone;
        public string UserPhone
        {
            get { return userPhone; }
            set
            {
                if (string.Equals(userPhone, value, StringComparison.Ordinal))
                {
                    return;
                }

                userPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhone)));
            }
        }

        /// <summary>
        /// The phone constructor and Reset set this to ScoreType.Day. The parameterless constructor
        /// leaves it at the enum's default value.
        /// </summary>
        private ScoreType scoreType;
        public ScoreType ScoreType
        {
            get { return scoreType; }
            set
            {
                if (scoreType == value) return;
                scoreType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScoreType)));
            }
        }


        private string number;
        public string Number
        {
            get { return number; }
            set
            {
                if (string.Equals(number, value, StringComparison.Ordinal))
                {
                    return;
                }

                number = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Number)));
            }
        }

        /// <summary>
        /// Every constructor and Reset leave this and the other id fields at zero.
        /// </summary>
        private int hospitalId;
        public int HospitalId
        {
            get { return hospitalId; }
            set
            {
                if (hospitalId == value) return;
                hospitalId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HospitalId)));
            }
        }

        private int disciplineId;
        public int DisciplineId
        {
            get { return disciplineId; }
            set
            {
                if (disciplineId == value) return;
                disciplineId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisciplineId)));
            }
        }

        private int catheterRoomId;
        public int CatheterRoomId
        {
            get { return catheterRoomId; }
            set
            {
                if (catheterRoomId == value) return;
                catheterRoomId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CatheterRoomId)));
            }
        }

        private int provinceId;
        public int ProvinceId
        {
            get { return provinceId; }
            set
            {
                if (provinceId == value) return;
                provinceId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProvinceId)));
            }
        }

        private int cityId;
        public int CityId
        {
            get { return cityId; }
            set
            {
                if (cityId == value) return;
                cityId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CityId)));
            }
        }

        /// <summary>
        /// Every constructor and Reset set this to 0, so the first page has index 0.
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// 第1页
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                if (pageIndex == value) return;
                pageIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PageIndex)));
            }
        }

        /// <summary>
        /// Every constructor and Reset set this to 20 rows per page.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// 每页20条
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                if (pageSize == value) return;
                pageSize = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PageSize)));
            }
        }
        /// <summary>
        /// Only paging is set here. UserPhone and Number stay null, ScoreType stays at its default,
        /// and the ids stay 0.
        /// </summary>
        public PointSearchFrom()
        {
            this.PageIndex = 0;
            this.PageSize = 20;
        }

        /// <summary>
        /// A null or empty phone is accepted as given. Every other field gets the same default that
        /// Reset restores.
        /// </summary>
        public PointSearchFrom(string userPhone)
        {
            this.UserPhone = userPhone;
            this.ScoreType = ScoreType.Day;
            this.Number = "";
            this.HospitalId = 0;
            this.DisciplineId = 0;
            this.CatheterRoomId = 0;
            this.ProvinceId = 0;
            this.CityId = 0;
            this.PageIndex = 0;
            this.PageSize = 20;
        }

        /// <summary>
        /// Returns every filter to the phone-constructor defaults but keeps UserPhone. Assigning
        /// UserPhone to itself hits the equality check and raises no notification.
        /// </summary>
        internal void Reset()
        {
            this.UserPhone = this.UserPhone;
            this.ScoreType = ScoreType.Day;
            this.Number = "";
            this.HospitalId = 0;
            this.DisciplineId = 0;
            this.CatheterRoomId = 0;
            this.ProvinceId = 0;
            this.CityId = 0;
            this.PageIndex = 0;
            this.PageSize = 20;
        }
    }
}

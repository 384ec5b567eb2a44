/*
 * Drives a date and time picker in which each unit, from year down to second, is shown as five
 * values centred on the selected one and is changed with the mouse wheel. The selection lives in
 * the private cur fields. Each Init method rebuilds one unit's list from its field. Under
 * conditions that compare the field and GetDate with the current clock, it also pulls the smaller
 * units back toward now by calling the following Init methods in cascade. Loading the view seeds
 * the fields three minutes before now and builds the lists year first. GetDate reads the centre
 * entry of each list, and ComfireSelectDate hands that value to SelectDateDelegate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    public class SelectDateViewModel:Screen
    {
        private BindableCollection<int> _yearListArr;
        /// <summary>
        /// Five years from curYear - 2 to curYear + 2, with no wrap; index 2 is the selected year.
        /// Each Init method assigns a new collection, so the reference check fails and the change
        /// reaches the view.
        /// </summary>
        public BindableCollection<int> YearListArr
        {
            get => _yearListArr;
            set
            {
                if (Equals(_yearListArr, value))
                {
                    return;
                }
                _yearListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("YearListArr"));
            }
        }

        private BindableCollection<int> _monthListArr;
        /// <summary>
        /// Five months that wrap within 1 to 12; index 2 is the selected month.
        /// </summary>
        public BindableCollection<int> MonthListArr
        {
            get => _monthListArr;
            set
            {
                if (Equals(_monthListArr, value))
                {
                    return;
                }
                _monthListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MonthListArr"));
            }
        }

        private BindableCollection<int> _dayListArr;
        /// <summary>
        /// Five days that wrap within the length of the selected month; index 2 is the selected
        /// day.
        /// </summary>
        public BindableCollection<int> DayListArr
        {
            get => _dayListArr;
            set
            {
                if (Equals(_dayListArr, value))
                {
                    return;
                }
                _dayListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DayListArr"));
            }
        }

        private BindableCollection<int> _hourListArr;
        /// <summary>
        /// Five hours that wrap within 0 to 23; index 2 is the selected hour.
        /// </summary>
        public BindableCollection<int> HourListArr
        {
            get => _hourListArr;
            set
            {
                if (Equals(_hourListArr, value))
                {
                    return;
                }
                _hourListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HourListArr"));
            }
        }

        private BindableCollection<int> _mintueListArr;
        /// <summary>
        /// Five minutes that wrap within 0 to 59; index 2 is the selected minute.
        /// </summary>
        public BindableCollection<int> MintueListArr
        {
            get => _mintueListArr;
            set
            {
                if (Equals(_mintueListArr, value))
                {
                    return;
                }
                _mintueListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MintueListArr"));
            }
        }

        private BindableCollection<int> _secondListArr;
        /// <summary>
        /// Five seconds that wrap within 0 to 59; index 2 is the selected second.
        /// </summary>
        public BindableCollection<int> SecondListArr
        {
            get => _secondListArr;
            set
            {
                if (Equals(_secondListArr, value))
                {
                    return;
                }
                _secondListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SecondListArr"));
            }
        }

        /// <summary>
        /// The selected value of each unit. The wheel handlers change these fields and then call an
        /// Init method, which derives the matching list from them. The fields are the working
        /// state, and the lists feed the view and GetDate.
        /// </summary>
        private int curYear;
        private int curMonth;
        private int curDay;
        private int curHour;
        private int curMintue;
        private int curSecond;

        /// <summary>
        /// When true, which is the default, wheel steps that would move a unit forward past the
        /// clock are refused. The backward limits in the wheel handlers and the clamping inside the
        /// Init methods apply either way.
        /// </summary>
        private bool _maxTimeLimitation=true;
        public bool MaxTimeLimitation
        {
            get => _maxTimeLimitation;
            set
            {
                if(_maxTimeLimitation==value)
                    return;
                _maxTimeLimitation = value;
                OnPropertyChanged(new PropertyChangedEventArgs("MaxTimeLimitation"));
            }
        }

        private Action<DateTime> _selectDateDelegate;

        /// <summary>
        /// Called with the picked value by ComfireSelectDate; while it is null, confirming does
        /// nothing.
        /// </summary>
        public Action<DateTime> SelectDateDelegate
        {
            get => _selectDateDelegate;
            set
            {
                if(Equals(_selectDateDelegate,value))
                    return;
                _selectDateDelegate = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectDateDelegate"));
            }
        }

        public SelectDateViewModel()
        {

        }

        /// <summary>
        /// The lists are built here, not in the constructor. GetDate and GetDateValue therefore
        /// need the view to have loaded, because the year to hour lists are null until then.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            InitData();
        }

        private void InitData()
        {
            // Starting three minutes back puts the initial pick in the past. Each field is set
            // just before its own Init call, so while one unit is built, the smaller fields have
            // not yet been set from curDate.
            var curDate=DateTime.Now.AddMinutes(-3);
            curYear = curDate.Year;
            InitYearData();

            curMonth = curDate.Month;
            InitMonthData();

            curDay = curDate.Day;
            InitDayData();

            curHour = curDate.Hour;
            InitHourData();

            curMintue = curDate.Minute;
            InitMinuteData();

            curSecond = curDate.Second;
            InitSecondData();
        }

        /// <summary>
        /// Builds five seconds centred on curSecond, wrapping modulo 60. For example, 1 gives 59,
        /// 0, 1, 2, 3 and 58 gives 56, 57, 58, 59, 0.
        /// </summary>
        private void InitSecondData()
        {
            var secondListArr = new BindableCollection<int>();
            secondListArr.Add(curSecond - 2 < 0 ? curSecond + 58 : curSecond - 2);
            secondListArr.Add(curSecond - 1 < 0 ? curSecond + 59 : curSecond - 1);
            secondListArr.Add(curSecond);
            secondListArr.Add(curSecond + 1 > 59 ? curSecond - 59 : curSecond + 1);
            secondListArr.Add(curSecond + 2 > 59 ? curSecond - 58 : curSecond + 2);
            SecondListArr = secondListArr;
        }

        /// <summary>
        /// Builds five minutes centred on curMintue with the same modulo-60 wrap, so 0 gives 58,
        /// 59, 0, 1, 2.
        /// </summary>
        private void InitMinuteData()
        {
            var mintueListArr = new BindableCollection<int>();
            mintueListArr.Add(curMintue - 2 < 0 ? curMintue + 58 : curMintue - 2);
            mintueListArr.Add(curMintue - 1 < 0 ? curMintue + 59 : curMintue - 1);
            mintueListArr.Add(curMintue);
            mintueListArr.Add(curMintue + 1 > 59 ? curMintue - 59 : curMintue + 1);
            mintueListArr.Add(curMintue + 2 > 59 ? curMintue - 58 : curMintue + 2);
            MintueListArr = mintueListArr;

            // When the minute is at or past the clock's minute and the assembled time lies after
            // now, the second is cut back to the clock's second.
            if (curMintue >= DateTime.Now.Minute)
            {
                if (curSecond> DateTime.Now.Second&&GetDate()> DateTime.Now)
                {
                    curSecond = DateTime.Now.Second;

                    InitSecondData();
                }
            }
        }

        /// <summary>
        /// Builds the five visible hours centred on curHour, wrapping modulo 24. For example,
        /// curHour 23 gives 21, 22, 23, 0, 1.
        /// </summary>
        private void InitHourData()
        {
            var hourListArr = new BindableCollection<int>();
            hourListArr.Add(curHour - 2 < 0 ? curHour + 22 : curHour - 2);
            hourListArr.Add(curHour - 1 < 0 ? curHour + 23 : curHour - 1);
            hourListArr.Add(curHour);
            hourListArr.Add(curHour + 1 > 23 ? curHour - 23 : curHour + 1);
            hourListArr.Add(curHour + 2 > 23 ? curHour - 22 : curHour + 2);
            HourListArr = hourListArr;

            // Minutes are pulled back to three before now, matching the offset used in InitData,
            // but not below minute 0 of the hour.
            if (curHour >= DateTime.Now.Hour)
            {
                // GetDate here reads the new hour list together with whatever minute and second
                // lists already exist, or 0 for those not yet built.
                if (curMintue > (DateTime.Now.Minute-3)&&GetDate()> DateTime.Now)
                {
                    curMintue = Math.Max(DateTime.Now.Minute - 3, 0);
                    InitMinuteData();
                    if (curSecond > DateTime.Now.Second)
                    {
                        curSecond = DateTime.Now.Second;

                        InitSecondData();
                    }
                }
            }
        }

        /// <summary>
        /// Clamps curDay to the length of the selected month before rebuilding the day list. For
        /// example, day 31 becomes 30 after a move to a 30-day month. Without this, GetDate would
        /// be asked to build a date with a day the month does not have.
        /// </summary>
        private void SetMaxDayData()
        {
            var curDayNum = DateTime.DaysInMonth(curYear, curMonth);
            if (curDay >= curDayNum)
            {
                curDay = curDayNum;
            }
            InitDayData();
        }

        /// <summary>
        /// Wraps within the month's length. With 30 days, curDay 30 gives 28, 29, 30, 1, 2 and
        /// curDay 1 gives 29, 30, 1, 2, 3.
        /// </summary>
        private void InitDayData()
        {
            var curDayNum = DateTime.DaysInMonth(curYear, curMonth);
            var dayListArr = new BindableCollection<int>();
            dayListArr.Add(curDay - 2 <= 0 ? curDay + curDayNum - 2 : curDay - 2);
            dayListArr.Add(curDay - 1 <= 0 ? curDay + curDayNum - 1 : curDay - 1);
            dayListArr.Add(curDay);
            dayListArr.Add(curDay + 1 > curDayNum ? curDay + 1 - curDayNum : curDay + 1);
            dayListArr.Add(curDay + 2 > curDayNum ? curDay + 2 - curDayNum : curDay + 2);
            DayListArr = dayListArr;

            // From the clock's day onward, an hour ahead of the clock with a later overall time is
            // reset to the clock's hour. The minute and second are then reset too if they are also
            // ahead.
            if (curDay >= DateTime.Now.Day)
            {
                if (curHour > DateTime.Now.Hour&&GetDate()> DateTime.Now)
                {
                    curHour = DateTime.Now.Hour;
                    InitHourData();

                    if (curMintue > DateTime.Now.Minute)
                    {
                        curMintue = DateTime.Now.Minute;
                        InitMinuteData();

                        if (curSecond > DateTime.Now.Second)
                        {
                            curSecond = DateTime.Now.Second;

                            InitSecondData();
                        }
                    }
                }

            }
        }
        
        /// <summary>
        /// Months wrap within 1 to 12, so 1 gives 11, 12, 1, 2, 3 and 12 gives 10, 11, 12, 1, 2.
        /// </summary>
        private void InitMonthData()
        {
            var monthListArr = new BindableCollection<int>();
            monthListArr.Add(curMonth - 2 <= 0 ? curMonth + 10 : curMonth - 2);
            monthListArr.Add(curMonth - 1 <= 0 ? curMonth + 11 : curMonth - 1);
            monthListArr.Add(curMonth);
            monthListArr.Add(curMonth + 1 > 12 ? curMonth + 1 - 12 : curMonth + 1);
            monthListArr.Add(curMonth + 2 > 12 ? curMonth + 2 - 12 : curMonth + 2);
            MonthListArr = monthListArr;

            if (curMonth >= DateTime.Now.Month)
            {
                // The fields, not GetDate: the day may not exist in the new month until SetMaxDayData.
                if (curDay > DateTime.Now.Day&&curYear >= DateTime.Now.Year)
                {
                    curDay = DateTime.Now.Day;
                    InitDayData();

                    if (curHour > DateTime.Now.Hour)
                    {
                        curHour = DateTime.Now.Hour;
                        InitHourData();

                        if (curMintue > DateTime.Now.Minute)
                        {
                            curMintue = DateTime.Now.Minute;
                            InitMinuteData();

                            if (curSecond > DateTime.Now.Second)
                            {
                                curSecond = DateTime.Now.Second;

                                InitSecondData();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Years do not wrap, so the list is always curYear - 2 through curYear + 2.
        /// </summary>
        private void InitYearData()
        {
            var yearListArr = new BindableCollection<int>();
            yearListArr.Add(curYear - 2);
            yearListArr.Add(curYear - 1);
            yearListArr.Add(curYear);
            yearListArr.Add(curYear + 1);
            yearListArr.Add(curYear + 2);
            YearListArr = yearListArr;

            // In the current or a later year, any later month, day or time is cut back to now,
            // cascading down the units; in the current month InitMonthData cuts the day.
            if (curYear >= DateTime.Now.Year)
            {
                if (curMonth >= DateTime.Now.Month)
                {
                    curMonth = DateTime.Now.Month;
                    InitMonthData();

                    if (curDay > DateTime.Now.Day)
                    {
                        curDay = DateTime.Now.Day;
                        InitDayData();

                        if (curHour > DateTime.Now.Hour)
                        {
                            curHour = DateTime.Now.Hour;
                            InitHourData();

                            if (curMintue > DateTime.Now.Minute)
                            {
                                curMintue = DateTime.Now.Minute;
                                InitMinuteData();

                                if (curSecond > DateTime.Now.Second)
                                {
                                    curSecond = DateTime.Now.Second;

                                    InitSecondData();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Formats the centre entries as 24-hour text. Unlike GetDate, it has no fallback for
        /// missing minute or second lists.
        /// </summary>
        public string GetDateValue()
        {
            return new DateTime(YearListArr.ElementAt(2), MonthListArr.ElementAt(2), DayListArr.ElementAt(2), HourListArr.ElementAt(2), MintueListArr.ElementAt(2), SecondListArr.ElementAt(2)).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Index 2 of each five-entry list is the selected value. Missing minute and second lists
        /// count as 0, which lets the Init methods call this while InitData has built only the
        /// larger units.
        /// </summary>
        public DateTime GetDate()
        {
            return new DateTime(YearListArr.ElementAt(2), MonthListArr.ElementAt(2), DayListArr.ElementAt(2), HourListArr.ElementAt(2), (MintueListArr == null ? 0 : MintueListArr.ElementAt(2)), (SecondListArr == null ? 0 : SecondListArr.ElementAt(2)));
        }

        /// <summary>
        /// Closes the screen through Caliburn's TryCloseAsync without calling SelectDateDelegate.
        /// </summary>
        public async void CancelSelectDate()
        {
            await TryCloseAsync();
        }

        /// <summary>
        /// Passes the selected time to SelectDateDelegate; the screen is not closed here.
        /// </summary>
        public async Task ComfireSelectDate()
        {
            SelectDateDelegate?.Invoke(GetDate());
            await Task.CompletedTask;
        }

        #region canmand

        /// <summary>
        /// Wheel up, a positive Delta, steps back one second, and wheel down steps forward. A Delta
        /// of 0 leaves value at 0 and so takes the backward branch.
        /// </summary>
        public void SecondMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                var value = 0;
                if (args.Delta > 0)
                {
                    value = -1;
                }
                else if (args.Delta < 0)
                {
                    value = 1;
                }

                if (value > 0)
                {
                    // With the limit on, forward stops once the second reaches the clock's second.
                    // The other units are not checked for this.
                    if (MaxTimeLimitation)
                    {
                        if (curSecond >= DateTime.Now.Second)
                        {
                            return;
                        }
                    }
                    curSecond = curSecond + 1 > 59 ? curSecond - 59 : curSecond + 1;
                }
                else
                {
                    // Backward stops at 0 instead of wrapping to 59.
                    if (curSecond <= 0)
                        return;
                    curSecond = curSecond - 1 < 0 ? curSecond + 59 : curSecond - 1;
                }

                InitSecondData();
            }
        }

        /// <summary>
        /// Same wheel direction as the second handler: wheel up goes back one minute and wheel down
        /// goes forward. The minute wraps without carrying into the hour.
        /// </summary>
        public void MintueMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                var value = 0;
                if (args.Delta > 0)
                {
                    value = -1;
                }
                else if (args.Delta < 0)
                {
                    value = 1;
                }

                if (value > 0)
                {
                    if (MaxTimeLimitation)
                    {
                        // Forward is refused when the minute is within two of the clock's minute
                        // or later, and the hour and day are at or past now in the current month
                        // and year. With the clock at minute 30, stepping from 28 or above is
                        // refused.
                        if (curMintue >= DateTime.Now.Minute-2)
                        {
                            if (curHour >= DateTime.Now.Hour)
                            {
                                if (curDay >= DateTime.Now.Day)
                                {
                                    if (curMonth == DateTime.Now.Month)
                                    {
                                        if (curYear == DateTime.Now.Year)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    curMintue = (curMintue + 1) > 59 ? (curMintue - 59) : (curMintue + 1);
                }
                else
                {
                    // At minute 0, going back is refused when the hour and day are at or past now
                    // in the current month and year. Otherwise the minute wraps to 59 and the hour
                    // stays as it is.
                    if (curMintue <= 0)
                    {
                        if (curHour >= DateTime.Now.Hour)
                        {
                            if (curDay >= DateTime.Now.Day)
                            {
                                if (curMonth == DateTime.Now.Month)
                                {
                                    if (curYear == DateTime.Now.Year)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    curMintue = curMintue - 1 < 0 ? curMintue + 59 : curMintue - 1;
                }

                InitMinuteData();
            }
        }

        /// <summary>
        /// Wheel up goes back one hour and wheel down goes forward. Hours wrap within 0 to 23 and
        /// never carry into the day.
        /// </summary>
        public void HourMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                var value = 0;
                if (args.Delta > 0)
                {
                    value = -1;
                }
                else if (args.Delta < 0)
                {
                    value = 1;
                }

                if (value > 0)
                {
                    if (MaxTimeLimitation)
                    {
                        // Forward is refused once the hour and day are at or past now in the
                        // current month and year.
                        if (curHour >= DateTime.Now.Hour)
                        {
                            if (curDay >= DateTime.Now.Day)
                            {
                                if (curMonth == DateTime.Now.Month)
                                {
                                    if (curYear == DateTime.Now.Year)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    curHour = (curHour + 1) > 23 ? (curHour - 23) : (curHour + 1);
                }
                else
                {
                    // At hour 0, going back is refused on or after the clock's day in the current
                    // month and year. Otherwise hour 0 wraps to 23 without changing the day.
                    if (curHour <= 0)
                    {
                        if (curDay >= DateTime.Now.Day)
                        {
                            if (curMonth == DateTime.Now.Month)
                            {
                                if (curYear == DateTime.Now.Year)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    curHour = curHour - 1 < 0 ? curHour + 23 : curHour - 1;
                }

                InitHourData();
            }
        }

        public void DayMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                var value = 0;
                if (args.Delta > 0)
                {
                    value = -1;
                }
                else if (args.Delta < 0)
                {
                    value = 1;
                }

                // The month's length bounds the wrap. With 31 days, stepping forward from 31 gives
                // 1 and stepping back from 1 gives 31.
                var curDayNum = DateTime.DaysInMonth(curYear, curMonth);

                if (value > 0)
                {
                    // Forward is refused only when year, month and day are all at or past now.
                    if (MaxTimeLimitation)
                    {
                        if (curYear >= DateTime.Now.Year)
                        {
                            if (curMonth >= DateTime.Now.Month)
                            {
                                if (curDay >= DateTime.Now.Day)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    curDay = (curDay + 1) > curDayNum ? (curDay + 1 - curDayNum) : (curDay + 1);
                }
                else
                {
                    // At day 1, going back is refused in the current or a later month of the
                    // current or a later year.
                    if (curDay <= 1)
                    {
                        if (curYear >= DateTime.Now.Year)
                        {
                            if (curMonth >= DateTime.Now.Month)
                            {
                                return;
                            }
                        }
                    }
                    curDay = (curDay - 1) <= 0 ? (curDay - 1 + curDayNum) : (curDay - 1);

                }

                InitDayData();
            }
        }

        /// <summary>
        /// Wheel up goes back one month and wheel down goes forward. Months wrap without changing
        /// the year.
        /// </summary>
        public void MonthMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                var value = 0;
                if (args.Delta > 0)
                {
                    value = -1;
                }
                else if (args.Delta < 0)
                {
                    value = 1;
                }

                if (value > 0)
                {
                    // Forward is refused in the current or a later month of the current or a later
                    // year.
                    if (MaxTimeLimitation)
                    {
                        if (curYear >= DateTime.Now.Year)
                        {
                            if (curMonth >= DateTime.Now.Month)
                            {
                                return;
                            }
                        }
                    }
                    curMonth = (curMonth + 1) > 12 ? (curMonth - 12 + 1) : (curMonth + 1);
                }
                else
                {
                    // January cannot step back to December in the current or a later year. In an
                    // earlier year it wraps to 12 and the year stays the same.
                    if (curMonth <= 1)
                    {
                        if (curYear >= DateTime.Now.Year)
                        {
                            return;
                        }
                    }
                    curMonth = (curMonth - 1) <= 0 ? (curMonth - 1 + 12) : (curMonth - 1);
                }

                InitMonthData();

                // This must follow InitMonthData so that the day fits the new month's length
                // before the day list is rebuilt.
                SetMaxDayData();
            }
        }

        /// <summary>
        /// Wheel up goes back a year with no lower limit, and wheel down goes forward until the
        /// current year while the limit is on. InitYearData may clamp the month and smaller units
        /// to now. SetMaxDayData then fits the day, so February 29 becomes 28 in a non-leap year.
        /// </summary>
        public void YearMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                if (args.Delta > 0)
                {
                    curYear += -1;
                }
                else if (args.Delta < 0)
                {
                    if (MaxTimeLimitation)
                    {
                        if (curYear >= DateTime.Now.Year)
                        {
                            return;
                        }
                    }
                    curYear += 1;
                }

                InitYearData();
                SetMaxDayData();
            }
        }

        #endregion
    }
}

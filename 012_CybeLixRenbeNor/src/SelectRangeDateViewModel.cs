/*
 * Lets the user pick a start and an end date with mouse-wheel spinners for year, month and day,
 * each showing five values. Six int fields hold the chosen parts, and every change is followed by
 * rebuilding the matching list around its field. The middle item of each list (index 2) is what
 * GetBeginDate and GetEndDate read. OnViewLoaded seeds the range from seven days ago to today. End
 * steps stop at today and start steps stop at the end; ComfireSelectDate rejects a reversed range
 * or one longer than seven days, and otherwise passes both dates to SelectDateDelegate and closes.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CybeLix.RenbeNor
{
    public class SelectRangeDateViewModel : Screen
    {

        /// <summary>
        /// 开始年份
        /// </summary>
        private BindableCollection<int> _beginYearListArr;
        /// <summary>
        /// Five consecutive years, beginYear - 2 to beginYear + 2, with no wrap; rebuilt by
        /// InitBeginYearData.
        /// </summary>
        public BindableCollection<int> BeginYearListArr
        {
            get { return _beginYearListArr; }
            set
            {
                if (Equals(_beginYearListArr, value))
                {
                    return;
                }

                _beginYearListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BeginYearListArr)));
            }
        }

        /// <summary>
        /// 开始月份
        /// </summary>
        private BindableCollection<int> _beginMonthListArr;
        /// <summary>
        /// Five months centred on beginMonth, wrapping past 12 back to 1; rebuilt by
        /// InitBeginMonthData.
        /// </summary>
        public BindableCollection<int> BeginMonthListArr
        {
            get { return _beginMonthListArr; }
            set
            {
                if (Equals(_beginMonthListArr, value))
                {
                    return;
                }

                _beginMonthListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BeginMonthListArr)));
            }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        private BindableCollection<int> _beginDayListArr;
        /// <summary>
        /// Five days centred on beginDay, wrapping within the length of the chosen month; rebuilt
        /// by InitBeginDayData.
        /// </summary>
        public BindableCollection<int> BeginDayListArr
        {
            get { return _beginDayListArr; }
            set
            {
                if (Equals(_beginDayListArr, value))
                {
                    return;
                }

                _beginDayListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BeginDayListArr)));
            }
        }


        /// <summary>
        /// 结束年份
        /// </summary>
        private BindableCollection<int> _endYearListArr;
        /// <summary>
        /// The end lists mirror the start lists and are rebuilt by the matching InitEnd methods.
        /// </summary>
        public BindableCollection<int> EndYearListArr
        {
            get { return _endYearListArr; }
            set
            {
                if (Equals(_endYearListArr, value))
                {
                    return;
                }

                _endYearListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndYearListArr)));
            }
        }

        /// <summary>
        /// 结束月份
        /// </summary>
        private BindableCollection<int> _endMonthListArr;
        public BindableCollection<int> EndMonthListArr
        {
            get { return _endMonthListArr; }
            set
            {
                if (Equals(_endMonthListArr, value))
                {
                    return;
                }

                _endMonthListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndMonthListArr)));
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        private BindableCollection<int> _endDayListArr;
        public BindableCollection<int> EndDayListArr
        {
            get { return _endDayListArr; }
            set
            {
                if (Equals(_endDayListArr, value))
                {
                    return;
                }

                _endDayListArr = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndDayListArr)));
            }
        }

        /// <summary>
        /// 时间选择的代理；
        /// </summary>
        private Action<DateTime, DateTime> _selectDateDelegate;
        /// <summary>
        /// Called by ComfireSelectDate with (begin, end) after the range passes its checks. The
        /// setter skips notification when the new delegate equals the current one.
        /// </summary>
        public Action<DateTime, DateTime> SelectDateDelegate
        {
            get { return _selectDateDelegate; }
            set
            {
                if (Equals(_selectDateDelegate, value))
                {
                    return;
                }

                _selectDateDelegate = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectDateDelegate)));
            }
        }


        //开始年月日的时间设置；
        private int beginYear = 0;
        /// <summary>
        /// All six parts start at 0 and are set by InitData. DateTime.DaysInMonth throws for month
        /// 0, so no day list may be built before its month field is set.
        /// </summary>
        private int beginMonth = 0;
        private int beginDay = 0;

        //结束年月日的时间设置；
        private int endYear = 0;
        private int endMonth = 0;
        private int endDay = 0;

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Only stores the aggregator. The lists stay null until the view loads, so GetBeginDate
        /// and GetEndDate depend on OnViewLoaded having run.
        /// </summary>
        public SelectRangeDateViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Reseeds the whole range each time this runs.
            InitData();
        }

        /// <summary>
        /// 开始日期滚动滚轮
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void BeginDayMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                int direction = 0;
                // A positive Delta steps the day back and a negative one steps it forward.
                if (args.Delta > 0)
                {
                    direction = -1;
                }
                else if (args.Delta < 0)
                {
                    direction = 1;
                }
                var maxDayShowValue = DateTime.DaysInMonth(beginYear, beginMonth);
                if (direction > 0)
                {
                    // The three tests are joined with &&, so a forward step stops only when year,
                    // month and day are all at or past the end's. With begin and end both
                    // 2024-03-10 the step stops, while begin 2024-02-10 with end 2024-03-05 still
                    // steps.
                    if (beginYear >= endYear && beginMonth >= endMonth && beginDay >= endDay)
                    {
                        return;
                    }
                    // Days wrap inside the month without touching the month: in a 30-day month,
                    // day 30 goes to 1.
                    beginDay = (beginDay + 1) > maxDayShowValue ? beginDay + 1 - maxDayShowValue : beginDay + 1;
                }
                else
                {
                    // Stepping back from day 1 wraps to the last day of the same month, which
                    // could pass the end when start and end share year and month, so that case is
                    // refused.
                    if (beginDay <= 1 && beginYear >= endYear && beginMonth >= endMonth)
                    {
                        return;
                    }
                    // Backward wrap: day 1 in a 30-day month becomes 0 + 30 = 30.
                    beginDay = (beginDay - 1) <= 0 ? beginDay - 1 + maxDayShowValue : beginDay - 1;
                }

                InitBeginDayData();
            }
        }

        /// <summary>
        /// 开始月份滚动滚轮控制；
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void BeginMonthMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                int direction = 0;
                if (args.Delta > 0)
                {
                    direction = -1;
                }
                else if (args.Delta < 0)
                {
                    direction = 1;
                }
                if (direction > 0)
                {
                    // Forward month steps stop once the start's year and month both reach the
                    // end's.
                    if (beginYear >= endYear && beginMonth >= endMonth)
                    {
                        return;
                    }
                    // Month 12 wraps to 12 - 11 = 1 with the year unchanged.
                    beginMonth = (beginMonth + 1) > 12 ? beginMonth - 11 : beginMonth + 1;
                }
                else
                {
                    // Going back from January wraps to December of the same year, which is later
                    // than the end when the years match, so the step is refused then.
                    if (beginMonth <= 1 && beginYear >= endYear)
                    {
                        return;
                    }
                    beginMonth = (beginMonth - 1) <= 0 ? beginMonth + 11 : beginMonth - 1;
                }
                // InitBeginMonthData may pull the day back to today, then SetBeginMaxDayData
                // clamps it to the new month's length; for example, 31 January stepped to February
                // 2023 gives 28.
                InitBeginMonthData();
                SetBeginMaxDayData();
            }
        }

        /// <summary>
        /// 开始年份滚动滚轮；
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void BeginYearMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                if (args.Delta > 0)
                {
                    // Stepping back a year has no bound in this handler.
                    beginYear += -1;
                }
                else if (args.Delta < 0)
                {
                    // The year moves forward only while it is below the end's year.
                    if (beginYear >= endYear)
                    {
                        return;
                    }
                    beginYear += 1;
                }
                // Reaching the current year can pull month and day back to today inside
                // InitBeginYearData. SetBeginMaxDayData then changes 29 February moved to a
                // non-leap year to 28.
                InitBeginYearData();
                SetBeginMaxDayData();
            }
        }

        /// <summary>
        /// 结束日期滚轮控制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void EndDayMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                int direction = 0;
                if (args.Delta > 0)
                {
                    direction = -1;
                }
                else if (args.Delta < 0)
                {
                    direction = 1;
                }
                var maxDayShowValue = DateTime.DaysInMonth(endYear, endMonth);
                if (direction > 0)
                {
                    // The end is bounded by DateTime.Now instead of by the start. As with the
                    // start day, all three parts must be at or past today's for the forward step
                    // to stop.
                    if (endYear >= DateTime.Now.Year && endMonth >= DateTime.Now.Month && endDay >= DateTime.Now.Day)
                    {
                        return;
                    }
                    endDay = (endDay + 1) > maxDayShowValue ? endDay + 1 - maxDayShowValue : endDay + 1;
                }
                else
                {
                    // Same reasoning as for the start: wrapping back from day 1 stays in the same
                    // month, so it is refused in today's year and month.
                    if (endDay <= 1 && endYear >= DateTime.Now.Year && endMonth >= DateTime.Now.Month)
                    {
                        return;
                    }
                    endDay = (endDay - 1) <= 0 ? endDay - 1 + maxDayShowValue : endDay - 1;
                }

                InitEndDayData();
            }
        }

        /// <summary>
        /// 结束月份滚轮控制；
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void EndMonthMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                int direction = 0;
                if (args.Delta > 0)
                {
                    direction = -1;
                }
                else if (args.Delta < 0)
                {
                    direction = 1;
                }
                if (direction > 0)
                {
                    // Forward end-month steps stop once year and month reach today's.
                    if (endYear >= DateTime.Now.Year && endMonth >= DateTime.Now.Month)
                    {
                        return;
                    }
                    endMonth = (endMonth + 1) > 12 ? endMonth - 11 : endMonth + 1;
                }
                else
                {
                    // Wrapping back from January to December of the same year is refused in the
                    // current year.
                    if (endMonth <= 1 && endYear >= DateTime.Now.Year)
                    {
                        return;
                    }
                    endMonth = (endMonth - 1) <= 0 ? endMonth + 11 : endMonth - 1;
                }
                // Same follow-up as for the start: the day may be pulled back to today, then it is
                // clamped to the month's length.
                InitEndMonthData();
                SetEndMaxDayData();
            }
        }

        /// <summary>
        /// 结束年份滚动滚轮；
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void EndYearMouseWheelCommandEvent(object obj, MouseWheelEventArgs args)
        {
            if (args != null)
            {
                if (args.Delta > 0)
                {
                    endYear += -1;
                }
                else if (args.Delta < 0)
                {
                    // The end year can advance only up to the current year; stepping back is
                    // unbounded.
                    if (endYear >= DateTime.Now.Year)
                    {
                        return;
                    }
                    endYear += 1;
                }
                InitEndYearData();
                SetEndMaxDayData();
            }
        }

        private void InitData()
        {
            var tmpCurrentDateTime = DateTime.Now;
            // With today 2024-03-03, the seed is start 2024-02-25 and end 2024-03-03.
            var tmpBeginDateTime = tmpCurrentDateTime.AddDays(-7);
            beginYear = tmpBeginDateTime.Year;
            // On first load beginMonth is still 0 here, so the pull-back branch in
            // InitBeginYearData is skipped. Each field is set just before its list is built, month
            // before day.
            InitBeginYearData();
            beginMonth = tmpBeginDateTime.Month;
            InitBeginMonthData();
            beginDay = tmpBeginDateTime.Day;
            InitBeginDayData();
            endYear = tmpCurrentDateTime.Year;
            InitEndYearData();
            endMonth = tmpCurrentDateTime.Month;
            InitEndMonthData();
            endDay = tmpCurrentDateTime.Day;
            InitEndDayData();
        }

        /// <summary>
        /// 设置开始最大天数
        /// </summary>
        private void SetBeginMaxDayData()
        {
            // Only lowers the day: 31 with February 2023 (28 days) becomes 28, while a shorter day
            // is kept. The day list is rebuilt either way.
            var maxDayShowValue = DateTime.DaysInMonth(beginYear, beginMonth);
            if (beginDay >= maxDayShowValue)
            {
                beginDay = maxDayShowValue;
            }
            InitBeginDayData();
        }

        /// <summary>
        /// 设置结束时间最大天数；
        /// </summary>
        private void SetEndMaxDayData()
        {
            // Same clamp for the end day against the end month's length.
            var maxDayShowValue = DateTime.DaysInMonth(endYear, endMonth);
            if (endDay >= maxDayShowValue)
            {
                endDay = maxDayShowValue;
            }
            InitEndDayData();
        }

        /// <summary>
        /// 初始化开始日期数据列表；
        /// </summary>
        private void InitBeginDayData()
        {
            var maxDayShowValue = DateTime.DaysInMonth(beginYear, beginMonth);
            // Neighbours wrap at the month's ends: day 1 of a 30-day month gives 29, 30, 1, 2, 3,
            // and day 30 gives 28, 29, 30, 1, 2.
            BeginDayListArr = new BindableCollection<int>
            {
                beginDay - 2 <= 0? beginDay + maxDayShowValue - 2: beginDay - 2,
                beginDay - 1 <= 0? beginDay + maxDayShowValue - 1: beginDay - 1,
                beginDay,
                beginDay + 1 > maxDayShowValue? beginDay + 1 - maxDayShowValue: beginDay + 1,
                beginDay + 2 > maxDayShowValue? beginDay + 2 - maxDayShowValue: beginDay + 2,

            };
        }

        /// <summary>
        /// 初始化结束日期数据列表；
        /// </summary>
        private void InitEndDayData()
        {
            var maxDayShowValue = DateTime.DaysInMonth(endYear, endMonth);
            EndDayListArr = new BindableCollection<int>
            {
                endDay - 2 <= 0? endDay + maxDayShowValue - 2: endDay - 2,
                endDay - 1 <= 0? endDay + maxDayShowValue - 1: endDay - 1,
                endDay,
                endDay + 1 > maxDayShowValue? endDay + 1 - maxDayShowValue: endDay + 1,
                endDay + 2 > maxDayShowValue? endDay + 2 - maxDayShowValue: endDay + 2,

            };
        }
        /// <summary>
        /// 初始化开始月份数据
        /// </summary>
        private void InitBeginMonthData()
        {
            // Months wrap at 12: January gives 11, 12, 1, 2, 3, and December gives 10, 11, 12, 1,
            // 2.
            BeginMonthListArr = new BindableCollection<int>
            {
                beginMonth - 2 <= 0? beginMonth + 10: beginMonth - 2,
                beginMonth - 1 <= 0? beginMonth + 11: beginMonth - 1,
                beginMonth,
                beginMonth + 1 > 12? beginMonth + 1 - 12: beginMonth + 1,
                beginMonth + 2 > 12? beginMonth + 2 - 12: beginMonth + 2,

            };

            // Only when the start would fall after now is it pulled back to today's day.
            // The check reads the fields, which match the middle items of the lists.
            if (beginMonth >= DateTime.Now.Month)
            {
                if (beginDay > DateTime.Now.Day)
                {
                    // With the month at or past the current one and the day past today's, the
                    // start is after now exactly when its year is the current one or later.
                    if (beginYear >= DateTime.Now.Year)
                    {
                        beginDay = DateTime.Now.Day;
                        InitBeginDayData();
                    }
                }
            }

        }

        /// <summary>
        /// 初始化结束月份数据；
        /// </summary>
        private void InitEndMonthData()
        {
            EndMonthListArr = new BindableCollection<int>
            {
                endMonth - 2 <= 0? endMonth + 10: endMonth - 2,
                endMonth - 1 <= 0? endMonth + 11: endMonth - 1,
                endMonth,
                endMonth + 1 > 12? endMonth + 1 - 12: endMonth + 1,
                endMonth + 2 > 12? endMonth + 2 - 12: endMonth + 2,

            };

            // The end day is pulled back to today only when the end's month, day and year are each
            // at or past today's. With today 2024-03-03, an end of 2024-03-15 becomes 2024-03-03,
            // while 2024-02-15 is kept.
            if (endMonth >= DateTime.Now.Month)
            {
                if (endDay > DateTime.Now.Day)
                {
                    if (endYear >= DateTime.Now.Year)
                    {
                        endDay = DateTime.Now.Day;
                        InitEndDayData();
                    }
                }
            }
        }

        /// <summary>
        /// 初始化开始年数据；
        /// </summary>
        private void InitBeginYearData()
        {
            // Years do not wrap; the five values are plain offsets from beginYear.
            BeginYearListArr = new BindableCollection<int>
            {
                beginYear - 2,
                beginYear - 1,
                beginYear,
                beginYear + 1,
                beginYear + 2,

            };

            // A start in the current or a later year with its month at or past the current month
            // is pulled back to this month, and the day is pulled back too.
            if (beginYear >= DateTime.Now.Year)
            {
                if (beginMonth >= DateTime.Now.Month)
                {
                    beginMonth = DateTime.Now.Month;
                    InitBeginMonthData();
                    if (beginDay > DateTime.Now.Day)
                    {
                        beginDay = DateTime.Now.Day;
                        InitBeginDayData();
                    }
                }
            }
        }

        /// <summary>
        /// 结束时间数据初始化
        /// </summary>
        private void InitEndYearData()
        {
            EndYearListArr = new BindableCollection<int>
            {
                endYear - 2,
                endYear - 1,
                endYear,
                endYear + 1,
                endYear + 2,

            };


            // An end in the current year or later, with its month at or past the current one, is
            // moved to this month and then its day is capped at today. With today 2024-03-03, an
            // end of 2024-05-20 becomes 2024-03-03.
            if (endYear >= DateTime.Now.Year)
            {
                if (endMonth >= DateTime.Now.Month)
                {
                    endMonth = DateTime.Now.Month;
                    InitEndMonthData();

                    if (endDay > DateTime.Now.Day)
                    {
                        endDay = DateTime.Now.Day;
                        InitEndDayData();
                    }
                }
            }
        }

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetBeginDate()
        {
            // Index 2 is the middle item, which each Init method sets to the field, so this equals
            // the begin fields as a date.
            return new DateTime(BeginYearListArr.ElementAt(2), BeginMonthListArr.ElementAt(2), BeginDayListArr.ElementAt(2));
        }

        /// <summary>
        /// 获取结束时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetEndDate()
        {
            return new DateTime(EndYearListArr.ElementAt(2), EndMonthListArr.ElementAt(2), EndDayListArr.ElementAt(2));
        }

        /// <summary>
        /// 取消日期选择
        /// </summary>
        public async void CancelSelectDate()
        {
            // Closes without calling SelectDateDelegate, so the caller receives no dates.
            await TryCloseAsync();
        }

        /// <summary>
        /// 确认日期选择
        /// </summary>
        public async Task ComfireSelectDate()
        {
            var endDate = GetEndDate();
            var beginDate = GetBeginDate();

            // A reversed range is refused with a toast, and the window stays open.
            if (endDate < beginDate)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("截止日期不能小于开始日期"));
                return;
            }

            // Both dates are at midnight, so TotalDays is a whole number: 2024-02-25 to 2024-03-03
            // is 7 and passes, while 2024-02-25 to 2024-03-04 is 8 and is refused.
            if (endDate.Subtract(beginDate).TotalDays > 7)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("只能格式化7天内的日期"));
                return;
            }

            // The dates go out before the window closes; a null delegate just means nothing is
            // notified.
            SelectDateDelegate?.Invoke(beginDate, endDate);
            await TryCloseAsync();
        }
    }
}

/*
 * Converts between Unix-epoch timestamps and DateTime values and maps a DayOfWeek to a short
 * Chinese weekday label; the three static methods are independent of each other.
 */
using System;

namespace CybeLix.RenbeNor
{
    public class DateTimeCore
    {
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static int GetTimeStamp()
        {
            // Seconds since 1970-01-01 UTC, the same on every time zone.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Convert.ToInt32 rounds the fractional seconds to the nearest whole number and throws
            // OverflowException once the count passes int.MaxValue.
            return Convert.ToInt32(ts.TotalSeconds);
        }

        /// <summary>
        /// 通过时间戳获取时间
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeByTimeStamp(long timeStamp)
        {
            // The epoch is converted to local time first, so the returned value is local time too.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Padding the digits to 17 turns the stamp into 100 ns ticks whether it is in seconds
            // or milliseconds: 1600000000 and 1600000000000 both become 16000000000000000 ticks,
            // that is 1.6e9 seconds.
            long lTime = long.Parse(timeStamp.ToString().PadRight(17, '0'));
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }

        /// <summary>
        /// 获取星期几
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public static string GetWeek(DayOfWeek day)
        {
            if (day == DayOfWeek.Monday)
            {
                return "周一";
            }

            if (day == DayOfWeek.Tuesday)
            {
                return "周二";
            }

            if (day == DayOfWeek.Wednesday)
            {
                return "周三";
            }

            if (day == DayOfWeek.Thursday)
            {
                return "周四";
            }

            if (day == DayOfWeek.Friday)
            {
                return "周五";
            }

            if (day == DayOfWeek.Saturday)
            {
                return "周六";
            }

            return "周日";
        }
    }
}

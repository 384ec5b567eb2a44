/*
 * Copies a DateTime's calendar and clock fields into an SDK time struct in place, dropping
 * milliseconds and ignoring DateTime.Kind.
 */
namespace Albevan.HCNetSDK;

public static class DvrExtension
{
    public static void SetDateTime(this ref CHCNetSDK.NET_DVR_TIME source, DateTime time)
    {
        source.dwYear = (uint)time.Year;
        source.dwMonth = (uint)time.Month;
        source.dwDay = (uint)time.Day;
        source.dwHour = (uint)time.Hour;
        source.dwMinute = (uint)time.Minute;
        source.dwSecond = (uint)time.Second;
    }
}

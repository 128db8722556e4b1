/*
 * Converts milliseconds since the Unix epoch to local time; the epoch has unspecified kind, which
 * ToLocalTime treats as UTC.
 */
namespace IxvaRix.Base.Src.Util
{
    public static class DateHelper
    {
        public static System.DateTime FromUnixTime(long unixStampMs)
        {
            var unixStampTicks = unixStampMs * 10000L;
            var dateTimeStart = new System.DateTime(1970, 1, 1);
            dateTimeStart = new System.DateTime(unixStampTicks + dateTimeStart.Ticks);
            return dateTimeStart.ToLocalTime();
        }
    }
}

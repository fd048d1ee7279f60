/*
 * Converts between DateTime values and whole seconds since the Unix epoch, and turns a stored
 * seconds value into local time with 0 treated as no date.
 */
using System;

namespace NorbeVex.AuthServer.Client.Extensions
{
    public static class DateTimeExtensions
    {
        public static double GetEpochTimestamp(this DateTime datetime)
        {
            // Subtracting DateTime values ignores Kind, so the UTC-converted input minus this
            // unspecified-kind epoch gives seconds since 1970 UTC.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Floor drops fractional seconds: 90.7 seconds after the epoch returns 90.
            return Math.Floor((datetime.ToUniversalTime() - epoch).TotalSeconds);
        }

        public static DateTime GetDateTimeFromEpochTimestamp(double unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        public static DateTime GetLocalDateTimeFromTicks(this long ticks)
        {
            // Zero returns DateTime.MinValue, not the epoch.
            if (ticks == 0)
            {
                return DateTime.MinValue;
            }
            // The value is used as seconds since the epoch: 86400 becomes 1970-01-02 00:00 UTC,
            // which is then converted to the machine's local time zone.
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(DateTimeExtensions.GetDateTimeFromEpochTimestamp(ticks), DateTimeKind.Utc), TimeZoneInfo.Local);
        }




    };
}

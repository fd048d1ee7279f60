/*
 * Converts between DateTime and Unix epoch seconds. GetEpochTimestamp converts its input to UTC
 * and drops fractional seconds. GetDateTimeFromEpochTimestamp turns seconds back into a UTC
 * DateTime. GetLocalDateTimeFromTicks treats its long as epoch seconds, not .NET ticks, and
 * converts the result to the server's local zone.
 */
using System;
using System.Diagnostics;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Gets the epoch timestamp.
        /// </summary>
        /// <returns></returns>
        public static double GetEpochTimestamp(this DateTime datetime)
        {
            DateTime epochTimestamp = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // ToUniversalTime treats an Unspecified input as local time. Floor drops the fraction,
            // so 1970-01-01 00:00:01.9 UTC gives 1.
            double epochValue = Math.Floor((datetime.ToUniversalTime() - epochTimestamp).TotalSeconds);
            return epochValue;
        }

        /// <summary>
        /// Gets the DateTimeFromEpochTimestamp.
        /// </summary>
        /// <param name="unixTime"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeFromEpochTimestamp(double unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Gets the Local DateTime From Ticks.
        /// </summary>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public static DateTime GetLocalDateTimeFromTicks(this long ticks)
        {
            // Zero maps to DateTime.MinValue as a "no time" value instead of 1970-01-01.
            if (ticks == 0)
            {
                return DateTime.MinValue;
            }

            // The long is read as seconds, so 60 becomes 1970-01-01 00:01:00 UTC before the local
            // conversion.
            DateTime utcDateTime = GetDateTimeFromEpochTimestamp(ticks);

            utcDateTime = DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);

            DateTime localTime = TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, TimeZoneInfo.Local);
            return localTime;
        }
    }
}

using System;
using System.Globalization;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Library
{
    public static class ExtensionsHelper
    {
        /// <summary>
        /// to UI date string using the configured date format
        /// </summary>
        /// <param name="dateTime">Date Time</param>
        /// <returns>A date time string of the specified format.</returns>
        public static string ToUIDateString(this DateTime dateTime)
        {
            // Invariant culture keeps month names and separators fixed whatever the thread culture
            // is.
            return dateTime.ToString(DateTimeHelper.GetDateFormat(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// to UI date time string using the configured date format,
        /// appending the short time when the format has no time part
        /// </summary>
        /// <param name="dateTime">Date Time</param>
        /// <returns>A date time string of the specified format.</returns>
        public static string ToUIDateTimeString(this DateTime dateTime)
        {
            string format = DateTimeHelper.GetDateFormat();
            // A format that already contains hours or seconds is used alone. Otherwise the short
            // time, formatted in the current culture, is appended after a space. For example,
            // "dd/MM/yyyy" gains a time such as "3:30 PM" under en-US.
            if (format.Contains("h") || format.Contains("H") || format.Contains("s"))
                return dateTime.ToString(DateTimeHelper.GetDateFormat(), CultureInfo.InvariantCulture);
            return dateTime.ToString(DateTimeHelper.GetDateFormat(), CultureInfo.InvariantCulture) + " " + dateTime.ToShortTimeString();
        }

        /// <summary>
        /// From a UI date string in the configured date format to date time.
        /// If the string cannot be parsed, the minimum date is returned.
        /// </summary>
        /// <param name="dateString">Date String to parse</param>
        /// <returns>A date time with the correct date string</returns>
        public static DateTime FromDateString(this string dateString)
        {
            DateTime val;
            // A null or empty string also yields DateTime.MinValue rather than throwing.
            DateTime.TryParseExact(dateString, DateTimeHelper.GetDateFormat(), CultureInfo.InvariantCulture, DateTimeStyles.None, out val);
            return val;
        }
    }
}

/*
 * Computes the first and last day of a date's month, as a DateTime or as yyyy-MM-dd text.
 */
using System;

namespace NorbeVex.Rules.Core
{
    public class DateHelper
    {
        public string FOM(DateTime d)
        {
            return FOMDate(d).ToString("yyyy-MM-dd");
        }

        public DateTime FOMDate(DateTime d)
        {            
            return new DateTime(d.Year, d.Month, 1);
        }

        public string EOM(DateTime d)
        {
            return EOMDate(d).ToString("yyyy-MM-dd");
        }

        public DateTime EOMDate(DateTime d)
        {
            DateTime t = d;

            t = t.AddMonths(1);
            // Going a month forward and then back by that day number lands on the original month's
            // last day; the time of day is kept, unlike in FOMDate.
            t = t.AddDays(-t.Day);

            return t;
        }
    }
}

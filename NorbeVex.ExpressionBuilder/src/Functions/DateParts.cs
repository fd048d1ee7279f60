/*
 * Lists date-part keywords as enum members. year is 0 and each later member is one higher, so yyyy
 * is 1 and tz is 34; reordering members changes their numbers.
 */
namespace NorbeVex.ExpressionBuilder.Functions
{
    public enum DateParts
    {
        year = 0,
        yyyy,
        yy,
        quarter,
        qq,
        q,
        month,
        mm,
        m,
        dayofyear,
        dy,
        y,
        day,
        dd,
        d,
        week,
        wk,
        ww,
        weekday,
        dw,
        hour,
        hh,
        minute,
        n,
        second,
        ss,
        s,
        millisecond,
        ms,
        microsecond,
        mcs,
        nanosecond,
        ns,
        TZoffset,
        tz
    }
}

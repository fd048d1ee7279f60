namespace NorbeVex.Library.Constants
{
    /// <summary>
    /// A tenant's billing start day: 1 to 31 is that day of the month, DaysByConfig the day the
    /// parent's billing setting gives.
    /// </summary>
    public enum DayOfMonth
    {
        DaysByConfig = 0
    }
}

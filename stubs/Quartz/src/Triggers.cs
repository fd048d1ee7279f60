// Stand-in for the Quartz 1.x API: triggers, which say when a scheduled job fires.
namespace Quartz
{
    using System;

    [Serializable]
    public abstract class Trigger
    {
        protected Trigger(string name, string group)
        {
            Name = name;
            Group = group;
        }

        public string Name { get; private set; }

        public string Group { get; private set; }

        /// <summary>
        /// The first fire time after the given UTC time, or the first of all when it is null; null
        /// when the trigger fires no more.
        /// </summary>
        internal abstract DateTime? GetFireTimeAfter(DateTime? afterTimeUtc);

        /// <summary>
        /// Local times are taken to UTC; times of no stated kind are read as UTC.
        /// </summary>
        protected static DateTime ToUtc(DateTime time)
        {
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
        }
    }

    /// <summary>
    /// Fires at the start time, then repeatCount more times (-1: without end) every repeatInterval,
    /// never after the end time.
    /// </summary>
    [Serializable]
    public class SimpleTrigger : Trigger
    {
        public SimpleTrigger(string name, string group, DateTime startTimeUtc, DateTime? endTimeUtc, int repeatCount, TimeSpan repeatInterval)
            : base(name, group)
        {
            StartTimeUtc = ToUtc(startTimeUtc);
            EndTimeUtc = endTimeUtc.HasValue ? ToUtc(endTimeUtc.Value) : (DateTime?)null;
            RepeatCount = repeatCount;
            RepeatInterval = repeatInterval;
        }

        public DateTime StartTimeUtc { get; private set; }

        public DateTime? EndTimeUtc { get; private set; }

        public int RepeatCount { get; private set; }

        public TimeSpan RepeatInterval { get; private set; }

        internal override DateTime? GetFireTimeAfter(DateTime? afterTimeUtc)
        {
            DateTime next;
            if (afterTimeUtc == null || afterTimeUtc.Value < StartTimeUtc)
            {
                next = StartTimeUtc;
            }
            else
            {
                if (RepeatCount == 0 || RepeatInterval <= TimeSpan.Zero)
                {
                    return null;
                }

                long fireNumber = (afterTimeUtc.Value - StartTimeUtc).Ticks / RepeatInterval.Ticks + 1;
                if (RepeatCount > 0 && fireNumber > RepeatCount)
                {
                    return null;
                }

                next = StartTimeUtc.AddTicks(fireNumber * RepeatInterval.Ticks);
            }

            return EndTimeUtc.HasValue && next > EndTimeUtc.Value ? (DateTime?)null : next;
        }
    }
}

/*
 * Carries optional filters for a time schedule search; a filter left null or empty is not applied.
 * Condition always reads empty and discards any assignment.
 */
using System;
using NorbeVex.Model;

namespace NorbeVex.TimeScheduler.Model
{
    public class TimeScheduleSearchCondition : ISearchCondition
    {
        public string TimeScheduleId { get; set; }
        public string JobId { get; set; }
        public string JobReferenceName { get; set; }
        public string ScheduleId { get; set; }
        public Nullable<DateTime> StartDateTime { get; set; }
        public Nullable<DateTime> EndDateTime { get; set; }

        public string Condition
        {
            get { return string.Empty; }
            set { }
        }
    }
}

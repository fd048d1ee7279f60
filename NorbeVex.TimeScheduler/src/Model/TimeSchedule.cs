using System;
namespace NorbeVex.TimeScheduler.Model
{

    /// <summary>
    /// This class represents a unit for time schedule.
    /// </summary>
    public class TimeSchedule
    {
        /// <summary>
        /// Gets or sets the time schedule id.
        /// </summary>
        /// <value>The ID of the time schedule.</value>
        public string TimeScheduleId { get; set; }

        /// <summary>
        /// Gets or sets the Quartz.NET Schedule id used.
        /// </summary>
        /// <value>The Quartz.NET schedule id.</value>
        public string ScheduleId { get; set; }

        /// <summary>
        /// Gets or sets the Quartz.NET Job Id used.
        /// </summary>
        /// <value>The Quartz.NET job id</value>
        public string JobId { get; set; }

        /// <summary>
        /// Gets or sets the Job Reference Name, which is the representation of Job type (EventSchedule/Emails).
        /// </summary>
        /// <value>The job reference name.</value>
        public string JobReferenceName { get; set; }

        /// <summary>
        /// Gets or sets the start date time of the schedule.
        /// </summary>
        /// <value>The start date time.</value>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Gets or sets the end date time of the schedule.
        /// </summary>
        /// <value>The end date time.</value>
        public Nullable<DateTime> EndDateTime { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        /// <value>The updated by.</value>
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public bool Status { get; set; }
    }

    /// <summary>
    /// This specifies the implementation of JobDataMap in Quartz API
    /// </summary>
    [Serializable]
    public class JobParameter
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }
    }
}

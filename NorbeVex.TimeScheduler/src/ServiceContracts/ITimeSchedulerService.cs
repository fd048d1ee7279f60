using System;
using System.Collections.Generic;
using NorbeVex.TimeScheduler.Model;

namespace NorbeVex.TimeScheduler.ServiceContracts
{
    /// <summary>
    /// This interface declares the methods to manage Time Schedule
    /// </summary>
    public interface ITimeSchedulerService
    {
        /// <summary>
        /// This method schedules a daily job in Quartz.NET.
        /// </summary>
        /// <param name="timeSchedule">Time Schedule.</param>
        /// <param name="jobParameters">Job Parameters.</param>
        /// <returns>The scheduler Id.</returns>
        string AddTimeScheduleToQuartz(TimeSchedule timeSchedule, IList<JobParameter> jobParameters);

        /// <summary>
        /// This method schedules a repeatable job in Quartz.NET.
        /// </summary>
        /// <param name="timeSchedule">Time Schedule.</param>
        /// <param name="jobParameters">Job Parameters.</param>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <param name="timeSpan">The time span.</param>
        /// <returns>The scheduler Id.</returns>
        string AddTimeScheduleToQuartz(TimeSchedule timeSchedule, IList<JobParameter> jobParameters, int triggerType, TimeSpan timeSpan);

        /// <summary>
        /// This method creates the time schedule job in Quartz Scheduler.
        /// </summary>
        /// <param name="timeSchedule">Time Schedule.</param>
        /// <returns>Quartz Schedule Id.</returns>
        string CreateTimeSchedule(TimeSchedule timeSchedule);

        /// <summary>
        /// Returns a single schedule by its time schedule id.
        /// </summary>
        TimeSchedule GetTimeSchedule(string timeScheduleId);

        /// <summary>
        /// This method updates time schedule with Quartz.NET and DB.
        /// </summary>
        /// <param name="timeSchedule">Time Schedule.</param>
        void UpdateTimeSchedule(TimeSchedule timeSchedule);

        /// <summary>
        /// This method deletes time schedule in Quartz.NET and DB.
        /// </summary>
        /// <param name="timeScheduleId">Time Schedule Id.</param>
        void DeleteTimeSchedule(string timeScheduleId);

        /// <summary>
        /// Gets the time schedule by job id.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        Dictionary<string, TimeSchedule> GetTimeScheduleByJobId(string jobId);

        /// <summary>
        /// Gets the time schedule by job reference name.
        /// </summary>
        /// <param name="jobRefName">Name of the job ref.</param>
        Dictionary<string, TimeSchedule> GetTimeScheduleByJobReferenceName(string jobRefName);

        /// <summary>
        /// Gets the time schedule by schedule id.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        Dictionary<string, TimeSchedule> GetTimeScheduleByScheduleId(string scheduleId);

        /// <summary>
        /// Gets the time schedules.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        Dictionary<string, TimeSchedule> GetTimeSchedules(DateTime startDate, DateTime endDate);
    }
}

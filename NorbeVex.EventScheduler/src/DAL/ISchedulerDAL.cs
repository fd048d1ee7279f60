using NorbeVex.EventScheduler.Model;
using NorbeVex.Model;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Scheduler DAL
    /// </summary>
    public interface ISchedulerDAL
    {
        /// <summary>
        /// Creates the event schedule relation.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="scheduleIds">The schedule ids.</param>
        void CreateEventScheduleRelation(string eventId, string[] scheduleIds);

        /// <summary>
        /// Creates the job.
        /// </summary>
        /// <param name="job">The job object.</param>
        /// <returns>Generated job id</returns>
        string CreateJob(Job job);

        /// <summary>
        /// Creates the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns>Generated schedule id</returns>
        string CreateSchedule(Schedule schedule);

        /// <summary>
        /// Deletes the event schedule relation.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        void DeleteEventScheduleRelation(string eventId);

        /// <summary>
        /// Deletes the job.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        void DeleteJob(string jobId);

        /// <summary>
        /// Deletes the schedule.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        void DeleteSchedule(string scheduleId);

        /// <summary>
        /// Searches the jobs.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>Job dictionary</returns>
        Dictionary<string, Job> SearchJobs(ISearchCondition searchCondition);

        /// <summary>
        /// Search the schedule.
        /// </summary>
        /// <param name="searchCondition">Search condition</param>
        /// <returns>Schedule dictionary</returns>
        Dictionary<string, Schedule> SearchSchedule(ISearchCondition searchCondition);

        /// <summary>
        /// Updates the job.
        /// </summary>
        /// <param name="job">The job object.</param>
        void UpdateJob(Job job);

        /// <summary>
        /// Updates the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        void UpdateSchedule(Schedule schedule);

        /// <summary>
        /// Creates the schedule jobs relation.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        /// <param name="jobIds">The job ids.</param>
        void CreateScheduleJobsRelation(string scheduleId, string[] jobIds);

        /// <summary>
        /// Deletes the schedule jobs relation.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        void DeleteScheduleJobsRelation(string scheduleId);

        /// <summary>
        /// Fetches the job.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        /// <returns>Job object</returns>
        Job FetchJob(string jobId);

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <returns>Event dictionary</returns>
        Dictionary<string, string> GetEvents();

        /// <summary>
        /// Gets the event by name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <returns>Event Id</returns>
        string GetEventByName(string eventName);

        /// <summary>
        /// Adds the event details.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <returns>Generated event Id</returns>
        string AddEventDetails(string eventName);

        /// <summary>
        /// Deletes the event details.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        void DeleteEventDetails(string eventId);
    }
}

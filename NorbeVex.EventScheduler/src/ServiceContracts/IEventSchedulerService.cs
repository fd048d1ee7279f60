using NorbeVex.EventScheduler.Model;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Event scheduler service interface
    /// </summary>
    [ServiceContract]
    public interface IEventSchedulerService
    {
        /// <summary>
        /// Adds the event schedule.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="scheduleIds">The schedule id.</param>
        [OperationContract]
        void AddEventSchedule(string eventId, string[] scheduleIds);

        /// <summary>
        /// Deletes the event schedule.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        [OperationContract]
        void DeleteEventSchedule(string eventId);

        /// <summary>
        /// Updates the event schedule.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="scheduleIds">The schedule ids.</param>
        [OperationContract]
        void UpdateEventSchedule(string eventId, string[] scheduleIds);

        /// <summary>
        /// Gets the jobs by tenant id.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Job dictionary</returns>
        [OperationContract]
        Dictionary<string, Job> GetJobs(string eventId, string tenantId);

        /// <summary>
        /// Gets the schedules by tenant id.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Schedule dictionary</returns>
        [OperationContract(Name = "GetSchedulesByTenantId")]
        Dictionary<string, Schedule> GetSchedules(string eventId, string tenantId);

        /// <summary>
        /// Gets the schedules.
        /// </summary>
        /// <param name="eventIds">The event ids.</param>
        /// <returns>Schedule</returns>
        [OperationContract]
        Dictionary<string, Schedule> GetSchedules(string[] eventIds);

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <returns>Event dictionary</returns>
        [OperationContract]
        [System.Obsolete("Use IEventMetadataService")]
        Dictionary<string, string> GetEvents();

        /// <summary>
        /// Gets the event by name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <returns>Event Id</returns>
        [OperationContract]
        [System.Obsolete("Use IEventMetadataService")]
        string GetEventByName(string eventName);

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <returns>Generated event Id</returns>
        [OperationContract]
        [System.Obsolete("Use IEventMetadataService")]
        string AddEvent(string eventName);

        /// <summary>
        /// Deletes the event.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        [OperationContract]
        [System.Obsolete("Use IEventMetadataService")]
        void DeleteEvent(string eventId);

        /// <summary>
        /// Adds the event job.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void AddEventJob(string eventId, string jobId, string tenantId);

        /// <summary>
        /// Deletes the event job.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void DeleteEventJob(string eventId, string jobId, string tenantId);
    }
}

using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using System;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    /// <summary>
    /// Stateless wrapper. Every member looks up IEventSchedulerService at call time and passes its
    /// arguments on unchanged. There is no validation here, so the service decides what happens on
    /// null, empty or unknown ids. The explicit cast throws if the registered implementation does
    /// not implement the contract.
    /// </summary>
    public static class EventSchedulerProxy
    {
        #region Event Schedule

        /// <summary>
        /// Creates Event Schedule for the supplied Event 
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="scheduleIds">The schedule ids</param>
        public static void AddEventSchedule(string eventId, string[] scheduleIds)
        {

            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).AddEventSchedule(eventId, scheduleIds);

        }

        /// <summary>
        /// Deletes Event Schedule for the supplied Event 
        /// </summary>
        /// <param name="eventId">The event id</param>
        public static void DeleteEventSchedule(string eventId)
        {
            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).DeleteEventSchedule(eventId);
        }

        /// <summary>
        /// Updates event Schedule for the supplied Event 
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="scheduleIds">The schedule ids</param>
        public static void UpdateEventSchedule(string eventId, string[] scheduleIds)
        {
            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).UpdateEventSchedule(eventId, scheduleIds);
        }

        /// <summary>
        /// Gets all the jobs for the given Event Id and Tenant
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="tenantId">The tenant id</param>
        public static Dictionary<string, Job> GetJobs(string eventId, string tenantId)
        {
            // This result is keyed per job, while GetSchedules returns schedules keyed the same
            // way for the same event and tenant.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).GetJobs(eventId, tenantId);
        }

        /// <summary>
        /// Gets all the schedules for the given Event Id and Tenant
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="tenantId">The tenant id</param>
        public static Dictionary<string, Schedule> GetSchedules(string eventId, string tenantId)
        {
            // This overload narrows by one event and one tenant. The array overload below takes no
            // tenant id.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).GetSchedules(eventId, tenantId);
        }

        /// <summary>
        /// Gets all the schedules for the supplied Events
        /// </summary>
        /// <param name="eventIds">The event ids</param>
        public static Dictionary<string, Schedule> GetSchedules(string[] eventIds)
        {
            // No tenant id is passed, so this overload does no tenant narrowing here.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).GetSchedules(eventIds);
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Gets all the Consolidated Events in dictonary format
        /// </summary>
        [Obsolete("Use EventServiceProxy")]
        public static Dictionary<string, string> GetEvents()
        {
            // This is obsolete with a message, so callers are pointed to EventServiceProxy. There,
            // GetAllEvents needs a tenant id and returns EventMetadata values rather than plain
            // strings.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).GetEvents();
        }

        /// <summary>
        /// Gets the id for the given event name
        /// </summary>
        /// <param name="eventName">The event name</param>
        [Obsolete("Use EventServiceProxy")]
        public static string GetEventByName(string eventName)
        {
            // The EventServiceProxy replacement, GetEventMetadataByName, also needs a tenant id
            // and returns EventMetadata rather than an id string.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).GetEventByName(eventName);

        }

        /// <summary>
        /// Adds the Events
        /// </summary>
        /// <param name="eventName">The event name</param>
        [Obsolete("Use EventServiceProxy")]
        public static string AddEvent(string eventName)
        {
            // The EventServiceProxy replacement, AddEventMetadata, takes a whole EventMetadata and
            // also returns the new event id.
            return ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).AddEvent(eventName);
        }

        /// <summary>
        /// Deletes the Event
        /// </summary>
        /// <param name="eventId">The event id</param>
        [Obsolete("Use EventServiceProxy")]
        public static void DeleteEvent(string eventId)
        {
            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).DeleteEvent(eventId);
        }

        #endregion
        #region "EventJob"

        /// <summary>
        /// Adds a new Event job to the Event table
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="jobId">The job id</param>
        /// <param name="tenantId">The tenant id</param>
        public static void AddEventJob(string eventId, string jobId, string tenantId)
        {
            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).AddEventJob(eventId, jobId, tenantId);
        }

        /// <summary>
        /// Deletes the existing Event and Job Mapping
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="jobId">The job id</param>
        /// <param name="tenantId">The tenant id</param>
        public static void DeleteEventJob(string eventId, string jobId, string tenantId)
        {
            ((IEventSchedulerService)ServiceLocator.GetServiceImplementation(typeof(IEventSchedulerService))).DeleteEventJob(eventId, jobId, tenantId);
        }
        #endregion
    }
}

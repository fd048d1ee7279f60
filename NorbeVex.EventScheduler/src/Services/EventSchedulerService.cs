/*
 * Manages the links between events, schedules and jobs for the scheduler service contract. Storage
 * goes through an ISchedulerDAL fetched on each call from DALImplementationFactory, and scheduler
 * and job-parameter work goes through services resolved by ServiceLocator. Job lookups for an
 * event read EventSchedulerCacheService first. Methods that change an event's jobs remove that
 * cache entry, so the next GetJobs reloads from the DAL. Multi-step writes run in a ReadCommitted
 * TransactionScope, and DbException is rethrown wrapped in a domain exception while other
 * exceptions pass through unchanged.
 */
#region Namespace

using System;
using System.Data.Common;
using System.Transactions;
using System.Linq;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using System.Collections.Generic;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.EventScheduler.Services;
using System.ServiceModel.Activation;
using System.Globalization;

#endregion

namespace NorbeVex.EventScheduler.Services
{
    ///<summary>
    ///Scheduler service class.
    ///</summary>

    [AspNetCompatibilityRequirements(
        RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class EventSchedulerService : IEventSchedulerService
    {
        #region Job-Event Relations
        /// <summary>
        /// Get Jobs for a Event from event schedule relationship
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, Job> GetJobs(string eventId, string tenantId)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // This is a cache-aside lookup. A null result is treated as a cache miss, while a
                // non-null empty dictionary counts as a hit and is returned without touching the
                // DAL.
                Dictionary<string, Job> jobs = EventSchedulerCacheService.GetJobsFromCache(eventId, tenantId);

                if (jobs == null)
                {
                    ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                    JobSearchCondition jobSearchCondition = new JobSearchCondition()
                    {
                        EventIds = new[] { eventId },
                        TenantId = tenantId
                    };

                    // The search is keyed by this single event id and the tenant.
                    jobs = schedulerDAL.SearchJobs(jobSearchCondition);

                    // The DAL result is stored under the same event and tenant key. AddEventJob
                    // and DeleteEventJob remove this entry after changing job mappings, so stale
                    // job sets are not served.
                    EventSchedulerCacheService.AddJobsToCahce(eventId, tenantId, jobs);
                }
                return jobs;
            }
            catch (DbException dbe)
            {
                // Only DbException is translated here; guard failures and cache errors reach the
                // caller unwrapped.
                throw new JobException("Error While Fetching Job Details", dbe);
            }
        }

        /// <summary>
        /// Get Schedules of given events in a single call.
        /// </summary>
        /// <param name="eventIds">Events whose schedules are retrieved.</param>
        /// <returns>Dictionary of schedule corresponding to the given event.</returns>
        public Dictionary<string, Schedule> GetSchedules(string[] eventIds)
        {
            Guard.NullOrEmptyEnumerable("eventIds", eventIds, false);

            try
            {
                ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                ScheduleSearchCondition scheduleSearchCondition = new ScheduleSearchCondition()
                {
                    EventIds = eventIds
                };

                // The condition sets only EventIds, so schedules are matched without any tenant
                // filter.
                return schedulerDAL.SearchSchedule(scheduleSearchCondition);
            }
            catch (DbException dbe)
            {
                throw new ScheduleException("Error While Fetching Schedule Details", dbe);
            }
        }

        /// <summary>
        /// Get Schedule details for a Event
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, Schedule> GetSchedules(string eventId, string tenantId)
        {
            // This overload filters by both event and tenant. AddEventJob and DeleteEventJob use
            // it to find the schedules an event already owns.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("eventId", eventId);

            try
            {
                ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                ScheduleSearchCondition scheduleSearchCondition = new ScheduleSearchCondition()
                {
                    EventId = eventId,
                    TenantId = tenantId
                };

                return schedulerDAL.SearchSchedule(scheduleSearchCondition);
            }
            catch (DbException dbe)
            {
                throw new ScheduleException("Error While Fetching Schedule Details", dbe);
            }
        }

        /// <summary>
        /// Add event schedules relations
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="scheduleIds"></param>
        public void AddEventSchedule(string eventId, string[] scheduleIds)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmptyEnumerable("scheduleIds", scheduleIds, false);

            try
            {
                ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                ScheduleSearchCondition scheduleSearchCondition = new ScheduleSearchCondition()
                {
                    EventId = eventId
                };

                // Existing relations are loaded by event id alone, with no tenant, to detect
                // duplicates before inserting.
                Dictionary<string, Schedule> scheduleImplementations = schedulerDAL.SearchSchedule(scheduleSearchCondition);

                if (scheduleImplementations != null && scheduleImplementations.Count > 0)
                {
                    foreach (string scheduleId in scheduleIds)
                    {
                        // If any requested id is already linked, the whole call is rejected and
                        // nothing is inserted. For example, with the event already linked to {S1}
                        // and scheduleIds {S2, S1}, it throws on S1 and S2 is not created. Repeats
                        // inside scheduleIds itself are not checked here.
                        if (scheduleImplementations.ContainsKey(scheduleId))
                        {
                            // EventScheduleException is not a DbException, so the catch below does
                            // not rewrap it and it reaches the caller as is.
                            throw new EventScheduleException(string.Format(
                                CultureInfo.CurrentCulture,
                                "Duplicate event schedule relation found - {0}",
                                scheduleId));
                        }
                    }
                }

                schedulerDAL.CreateEventScheduleRelation(eventId, scheduleIds);
            }
            catch (DbException dbe)
            {
                throw new EventScheduleException("Error While Inserting Event Schedule Relation", dbe);
            }
        }

        /// <summary>
        /// Update a event schedule relations
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="scheduleIds"></param>
        public void UpdateEventSchedule(string eventId, string[] scheduleIds)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmptyEnumerable("scheduleIds", scheduleIds, false);
            TransactionOptions options = new TransactionOptions()
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };
            // The delete and the re-insert must succeed together. If CreateEventScheduleRelation
            // throws, Complete is never reached and disposing the scope rolls the delete back
            // instead of leaving the event with no schedules.
            using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required, options))
            {
                try
                {
                    ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                    // Deleting first makes scheduleIds the complete new set rather than an
                    // addition to the old links.
                    schedulerDAL.DeleteEventScheduleRelation(eventId);

                    schedulerDAL.CreateEventScheduleRelation(eventId, scheduleIds);

                    trans.Complete();
                }
                catch (DbException dbe)
                {
                    throw new EventScheduleException("Error While Updating Event Schedule Relation", dbe);
                }
            }
        }

        /// <summary>
        /// Delete event schedule relation
        /// </summary>
        /// <param name="eventId"></param>
        public void DeleteEventSchedule(string eventId)
        {
            Guard.NullOrEmpty("eventId", eventId);

            try
            {
                ISchedulerDAL schedulerDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                // Every schedule relation of the event is removed; there is no per-schedule
                // variant here.
                schedulerDAL.DeleteEventScheduleRelation(eventId);
            }
            catch (DbException dbe)
            {
                throw new EventScheduleException("Error While Deleting Event Schedule Relation", dbe);
            }
        }

        /// <summary>
        /// Add event job relations
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="jobId"></param>
        /// <param name="tenantId"></param>
        public void AddEventJob(string eventId, string jobId, string tenantId)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmpty("jobId", jobId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // The schedule lookup runs before the transaction scope is created, so it is not
                // part of that transaction.
                Dictionary<string, Schedule> schedules = GetSchedules(eventId, tenantId);
                string scheduleId = string.Empty;
                // The list starts with the new job so it can be merged with the schedule's
                // existing jobs. MapScheduleJobs receives the full set, not just the addition.
                List<string> jobIds = new List<string>() { jobId };
                ISchedulerService schedulerService = (ISchedulerService)ServiceLocator.GetServiceImplementation(typeof(ISchedulerService));
                // The scope is disposed in the finally below, which gives the same effect as a
                // using block. It rolls back unless Complete is reached.
                TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                });

                try
                {
                    if (schedules != null && schedules.Count > 0)
                    {
                        // When several schedules exist, only the first key in dictionary
                        // enumeration order receives the job.
                        scheduleId = schedules.First().Key;
                        Dictionary<string, Job> jobs = schedulerService.GetJobs(new[] { scheduleId }, new[] { tenantId });

                        if (jobs != null && jobs.Count > 0)
                        {
                            // Example: if the schedule already maps J1 and J2 and jobId is J3,
                            // jobIds becomes [J3, J1, J2] before mapping.
                            jobIds.AddRange(jobs.Keys);
                        }
                    }
                    else
                    {
                        // With no schedule for the event, one is created with a random name
                        // suffix. Random.Next(9999) yields 0 through 9998, for example
                        // "Schedule_42". It is then linked to the event through AddEventSchedule
                        // inside the same scope.
                        scheduleId = schedulerService.AddSchedule(new Schedule()
                        {
                            Name = string.Concat(
                                "Schedule_",
                                (new Random()).Next(9999).ToString(CultureInfo.InvariantCulture)),
                            CreatedBy = UserIdentity.UserId,
                            TenantId = tenantId,
                            Status = true
                        });

                        AddEventSchedule(eventId, new[] { scheduleId });
                    }

                    // The mapping is written with the merged job id list for the chosen schedule.
                    schedulerService.MapScheduleJobs(scheduleId, jobIds.ToArray());

                    // The cache entry is removed only after mapping succeeds, so a failure earlier
                    // leaves the cached jobs untouched.
                    EventSchedulerCacheService.DeleteEventJobsFromCache(eventId, tenantId);

                    transactionScope.Complete();
                }
                finally
                {
                    if (transactionScope != null)
                    {
                        transactionScope.Dispose();
                    }
                }
            }
            catch (DbException dbe)
            {
                throw new EventScheduleException("Error While adding Event Job details", dbe);
            }
        }

        /// <summary>
        /// Deletes the event job.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <exception cref="EventDetailsException">Error While deleting Event Job Details</exception>
        public void DeleteEventJob(string eventId, string jobId, string tenantId)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmpty("jobId", jobId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Every schedule of the event for this tenant is examined, because the job may be
                // mapped under any of them.
                Dictionary<string, Schedule> schedules = GetSchedules(eventId, tenantId);

                if (schedules != null && schedules.Count > 0)
                {
                    ISchedulerService schedulerService = (ISchedulerService)ServiceLocator.GetServiceImplementation(typeof(ISchedulerService));

                    foreach (KeyValuePair<string, Schedule> schedule in schedules)
                    {
                        Dictionary<string, Job> jobs = schedulerService.GetJobs(new[] { schedule.Key }, new[] { tenantId });

                        // Schedules that do not contain jobId are skipped. If none contain it, the
                        // method returns without any change, including job parameters.
                        if (jobs != null && jobs.ContainsKey(jobId))
                        {
                            // The job is removed from the local copy, which then becomes the
                            // schedule's new job set.
                            jobs.Remove(jobId);
                            // Each matching schedule gets its own transaction. A failure on a
                            // later schedule does not undo one already completed.
                            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions()
                            {
                                IsolationLevel = IsolationLevel.ReadCommitted
                            });

                            try
                            {
                                // Example: for jobs {J1, J2} and jobId J1, the schedule is
                                // remapped to [J2]. For jobs {J1}, no jobs remain and all job
                                // relations of the schedule are deleted instead of mapping an
                                // empty array.
                                if (jobs.Count > 0)
                                {
                                    schedulerService.MapScheduleJobs(schedule.Key, jobs.Keys.ToArray());
                                }
                                else
                                {
                                    schedulerService.DeleteScheduleJobsRelations(schedule.Key);
                                }

                                IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));

                                // Parameters are removed by event, job and tenant inside the same
                                // transaction. This runs once for each schedule that contained the
                                // job.
                                jobParameterService.DeleteJobParameter(eventId, jobId, tenantId);

                                EventSchedulerCacheService.DeleteEventJobsFromCache(eventId, tenantId);

                                transactionScope.Complete();
                            }
                            finally
                            {
                                if (transactionScope != null)
                                {
                                    transactionScope.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (DbException dbe)
            {
                // Database failures here surface as EventDetailsException, not the
                // EventScheduleException used by the other relation methods.
                throw new EventDetailsException("Error While deleting Event Job Details", dbe);
            }
        }
        #endregion

        #region Event Implementation

        /// <summary>
        /// Each event member below throws NotImplementedException when called, and the Obsolete
        /// attribute points callers to EventMetadataService.
        /// </summary>
        [Obsolete("Use EventMetadataService")]
        public Dictionary<string, string> GetEvents()
        {
            throw new NotImplementedException();
        }

        [Obsolete("Use EventMetadataService")]
        public string GetEventByName(string eventName)
        {
            throw new NotImplementedException();
        }

        [Obsolete("Use EventMetadataService")]
        public string AddEvent(string eventName)
        {
            throw new NotImplementedException();
        }

        [Obsolete("Use EventMetadataService")]
        public void DeleteEvent(string eventId)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}

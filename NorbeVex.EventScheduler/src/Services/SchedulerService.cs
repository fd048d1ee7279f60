using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;
using System.Transactions;

namespace NorbeVex.EventScheduler.Services
{
    /// <summary>
    /// Service Calasses for the Scheduler
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class SchedulerService : ISchedulerService
    {

        #region "Public Methods"



        /// <summary>
        /// Gets all the Jobs for all the tenants
        /// </summary>
        public Dictionary<string, Job> GetJobs()
        {
            // Passing null for both arrays leaves both filters unset in the job search condition.
            return GetJobsByScheduleIdAndTenantId(null, null);
        }


        /// <summary>
        /// Gets all the Jobs with the given job name
        /// </summary>
        public Dictionary<string, Job> GetJobsByName(string jobName)
        {
            Guard.NullOrEmpty("jobName", jobName);

            // Only DbException is wrapped into JobException. Every other exception, including
            // Guard failures, propagates unchanged.
            try
            {
                // The DAL implementation is fetched on every call, as it is throughout this class.
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                JobSearchCondition searchCondition = new JobSearchCondition()
                {
                    JobName = jobName
                };

                return objJobDAL.SearchJobs(searchCondition);
            }
            catch (DbException de)
            {
                throw new JobException("Error while inserting Job Details", de);
            }
        }

        /// <summary>
        /// Gets all Jobs assigned to the supplied Tenants
        /// </summary>
        /// <param name="tenantIds">The tenant ids</param>
        public Dictionary<string, Job> GetJobsByTenant(string[] tenantIds)
        {
            Guard.NullOrEmptyEnumerable<string>("tenantIds", tenantIds);

            // The guard rejects an empty array, so only null means "no tenant filter" in the
            // shared search.
            return GetJobsByScheduleIdAndTenantId(null, tenantIds);
        }

        /// <summary>
        /// Gets all Jobs for the supplied Schedule 
        /// </summary>
        /// <param name="scheduleIds">The schedule ids</param>
        public Dictionary<string, Job> GetJobs(string[] scheduleIds)
        {
            Guard.NullOrEmptyEnumerable<string>("scheduleIds", scheduleIds);

            return GetJobsByScheduleIdAndTenantId(scheduleIds, null);
        }

        /// <summary>
        /// Gets the jobs for the given schedule ids and tenant ids
        /// </summary>
        /// <param name="scheduleIds">The schedule ids</param>
        /// <param name="tenantIds">The tenant ids</param>
        public Dictionary<string, Job> GetJobs(string[] scheduleIds, string[] tenantIds)
        {
            Guard.NullOrEmptyEnumerable<string>("scheduleIds", scheduleIds);
            Guard.NullOrEmptyEnumerable<string>("tenantIds", tenantIds);

            //Gets all Jobs for a given schedule id and tenant id
            return GetJobsByScheduleIdAndTenantId(scheduleIds, tenantIds);
        }


        /// <summary>
        /// Gets all the Jobs assigned to a Schedule with specified TenantId
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        /// <param name="tenantId">The tenant id</param>
        public Dictionary<string, Job> GetJobsByScheduleAndTenantId(string scheduleId, string tenantId)
        {
            Guard.NullOrEmpty("scheduleId", scheduleId);
            Guard.NullOrEmpty("tenantId", tenantId);

            // The single ids are wrapped in one-element arrays so they can reuse the array-based
            // search.
            return GetJobsByScheduleIdAndTenantId(new string[] { scheduleId }, new string[] { tenantId });
        }

        /// <summary>
        /// Gets all Schedules 
        /// </summary>
        public Dictionary<string, Schedule> GetSchedules()
        {
            // No filter is set on this condition before it is searched.
            ScheduleSearchCondition searchCondition = new ScheduleSearchCondition();

            return GetScheduleDetails(searchCondition);
        }

        /// <summary>
        /// Gets all the schedules
        /// </summary>
        /// <param name="scheduleIds">The schedule ids</param>
        public Dictionary<string, Schedule> GetSchedules(string[] scheduleIds)
        {
            Guard.NullOrEmptyEnumerable<string>("scheduleIds", scheduleIds);

            ScheduleSearchCondition searchCondition = new ScheduleSearchCondition()
            {
                ScheduleIds = scheduleIds
            };
            return GetScheduleDetails(searchCondition);
        }

        /// <summary>
        /// Gets all the schedules
        /// </summary>
        /// <param name="scheduleIds">The schedule ids</param>
        /// <param name="tenantIds">The tenant ids</param>
        public Dictionary<string, Schedule> GetSchedules(string[] scheduleIds, string[] tenantIds)
        {
            Guard.NullOrEmptyEnumerable<string>("scheduleIds", scheduleIds);
            Guard.NullOrEmptyEnumerable<string>("tenantIds", tenantIds);

            ScheduleSearchCondition searchCondition = new ScheduleSearchCondition()
            {
                TenantIds = tenantIds,
                ScheduleIds = scheduleIds
            };

            return GetScheduleDetails(searchCondition);
        }

        /// <summary>
        /// Gets all the schedules for the given tenants
        /// </summary>
        /// <param name="tenantIds">The tenant ids</param>
        public Dictionary<string, Schedule> GetSchedulesByTenant(string[] tenantIds)
        {
            Guard.NullOrEmptyEnumerable<string>("tenantIds", tenantIds);

            ScheduleSearchCondition searchCondition = new ScheduleSearchCondition()
            {
                TenantIds = tenantIds
            };

            return GetScheduleDetails(searchCondition);
        }

        /// <summary>
        /// Creates A New Job
        /// </summary>
        /// <param name="job">The Job details</param>
        public string AddJob(Job job)
        {
            Guard.Null("job", job);

            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                return objJobDAL.CreateJob(job);
            }
            catch (DbException de)
            {
                throw new JobException("Error while inserting Job Details", de);
            }
        }

        /// <summary>
        /// Updates the Job
        /// </summary>
        /// <param name="job">The Job details</param>
        public void UpdateJob(Job job)
        {
            Guard.Null("job", job);

            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                objJobDAL.UpdateJob(job);
            }
            catch (DbException de)
            {
                throw new JobException("Error while updating Job Details", de);
            }
        }

        /// <summary>
        /// Deletes the Job for the job id
        /// </summary>
        /// <param name="jobId">The Job Id</param>
        public void DeleteJob(string jobId)
        {
            Guard.NullOrEmpty("jobId", jobId);

            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                objJobDAL.DeleteJob(jobId);

            }
            catch (DbException de)
            {
                throw new JobException("Error while deleting Job Details", de);
            }
        }
        /// <summary>
        /// Adds the Schedule
        /// </summary>
        /// <param name="schedule">The Schedule</param>
        public string AddSchedule(Schedule schedule)
        {
            Guard.Null("schedule", schedule);

            // Defaults are filled before ManageScheduleDetails because its duplicate check
            // compares tenant ids. Values supplied by the caller are kept.
            if (string.IsNullOrEmpty(schedule.TenantId))
            {
                schedule.TenantId = UserIdentity.TenantID;
            }

            if (string.IsNullOrEmpty(schedule.CreatedBy))
            {
                schedule.CreatedBy = UserIdentity.UserId;
            }
            return ManageScheduleDetails(schedule);
        }

        /// <summary>
        /// Updates the Schedule
        /// </summary>
        /// <param name="schedule">The Schedule</param>
        public void UpdateSchedule(Schedule schedule)
        {
            Guard.Null("schedule", schedule);
            // A ScheduleId is required so that ManageScheduleDetails takes the update branch
            // instead of creating.
            Guard.NullOrEmpty("ScheduleId", schedule.ScheduleId, true);

            if (string.IsNullOrEmpty(schedule.TenantId))
            {
                schedule.TenantId = UserIdentity.TenantID;
            }

            // Only UpdatedBy is defaulted on update; CreatedBy is left as supplied.
            if (string.IsNullOrEmpty(schedule.UpdatedBy))
            {
                schedule.UpdatedBy = UserIdentity.UserId;
            }

            ManageScheduleDetails(schedule);
        }

        /// <summary>
        /// Deletes existing Schedule Job mapping and 
        /// creates new mapping between Schedule and the supplied jobs 
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        /// <param name="jobIds">The job ids</param>
        public void MapScheduleJobs(string scheduleId, string[] jobIds)
        {
            Guard.NullOrEmpty("scheduleId", scheduleId);
            Guard.NullOrEmptyEnumerable<string>("jobIds", jobIds);

            // Each id is counted across the whole array, and string.Equals compares ordinally and
            // case-sensitively. For example, {"a","b","a"} is rejected, while {"a","A"} passes.
            // The check runs before the transaction, so a rejected list deletes nothing.
            var duplicateJobIds = jobIds.Where(j => jobIds.Count(d => d.Equals(j)) > 1);

            if (duplicateJobIds != null && duplicateJobIds.Count() > 0)
            {
                throw new ScheduleException("JobIds should not contain duplicates! Schedule should be mapped to unique jobs");
            }

            TransactionOptions txOptions = new TransactionOptions();
            // TransactionScope defaults to Serializable. When this joins the scope of
            // ManageScheduleDetails, its isolation level must match the ambient one, or creating
            // the scope throws.
            txOptions.IsolationLevel = IsolationLevel.ReadCommitted;

            // Required joins an ambient transaction when one exists. Called from
            // ManageScheduleDetails, this Complete only votes, and the outer scope decides the
            // commit.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, txOptions))
            {
                try
                {
                    ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                    // Delete-then-create replaces the whole mapping. Because both steps share one
                    // transaction, a failed insert also undoes the delete and the old mapping
                    // remains.
                    objJobDAL.DeleteScheduleJobsRelation(scheduleId);
                    objJobDAL.CreateScheduleJobsRelation(scheduleId, jobIds);

                    scope.Complete();
                }
                catch (DbException de)
                {
                    // The scope is disposed without Complete on any exception, so both steps roll
                    // back.
                    throw new ScheduleJobsException("Error while inserting Schedule Job Relation Details", de);
                }
            }
        }

        /// <summary>
        /// Deletes schedule Jobs for a given schedule id
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        public void DeleteScheduleJobsRelations(string scheduleId)
        {
            Guard.NullOrEmpty("scheduleId", scheduleId);

            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                objJobDAL.DeleteScheduleJobsRelation(scheduleId);

            }
            catch (DbException de)
            {
                throw new ScheduleJobsException("Error while deleting Schedule Job Relation Details", de);
            }
        }

        /// <summary>
        /// Deletes Schedule for the given Schedule id
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        public void DeleteSchedule(string scheduleId)
        {
            Guard.NullOrEmpty("scheduleId", scheduleId);

            TransactionOptions txOptions = new TransactionOptions();
            txOptions.IsolationLevel = IsolationLevel.ReadCommitted;

            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, txOptions))
            {
                try
                {
                    ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                    // The mapping rows are removed before the schedule, in one transaction. A
                    // failure in either delete leaves both in place.
                    objJobDAL.DeleteScheduleJobsRelation(scheduleId);
                    objJobDAL.DeleteSchedule(scheduleId);

                    scope.Complete();
                }
                catch (DbException de)
                {
                    throw new ScheduleException("Error while deleting Schedule Details", de);
                }
            }
        }

        /// <summary>
        /// Gets all the Job details for a given Job Id
        /// </summary>
        /// <param name="jobId">The job id</param>
        public Job GetJob(string jobId)
        {
            Guard.NullOrEmpty("jobId", jobId);

            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                // The DAL's result is returned unchanged, including whatever it gives for an
                // unknown id.
                return objJobDAL.FetchJob(jobId);
            }
            catch (DbException de)
            {
                throw new JobException("Error While Fetching Job Details", de);
            }
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Gets the Schedule Details
        /// </summary>
        private static Dictionary<string, Schedule> GetScheduleDetails(ScheduleSearchCondition condition)
        {
            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));

                Dictionary<string, Schedule> scheduleDetails = objJobDAL.SearchSchedule(condition);

                // A null or empty search result is returned as is, without any job lookups.
                if (scheduleDetails != null && scheduleDetails.Count > 0)
                {
                    // This runs one job query per schedule. Only the Jobs property of each value
                    // is assigned, so the dictionary itself is not modified while its keys are
                    // enumerated.
                    foreach (string scheduleId in scheduleDetails.Keys)
                    {
                        JobSearchCondition jobCondition = new JobSearchCondition() { ScheduleIds = new string[] { scheduleId } };
                        Dictionary<string, Job> jobDetails = objJobDAL.SearchJobs(jobCondition);
                        // A schedule with no matching jobs keeps whatever Jobs value the DAL set.
                        if (jobDetails != null && jobDetails.Count > 0)
                        {
                            scheduleDetails[scheduleId].Jobs = jobDetails.Values.ToList();
                        }
                    }
                }

                return scheduleDetails;
            }
            catch (DbException de)
            {
                throw new ScheduleException("Error While Fetching Schedule Details", de);
            }
        }

        /// <summary>
        /// Gets all Jobs assigned to the supplied Schedules and Tenants
        /// </summary>
        /// <param name="scheduleIds">The schedule ids</param>
        /// <param name="tenantIds">The tenantIds</param>
        private static Dictionary<string, Job> GetJobsByScheduleIdAndTenantId(string[] scheduleIds, string[] tenantIds)
        {
            try
            {
                ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                // A null array leaves that filter unset in the search condition.
                JobSearchCondition searchCondition = new JobSearchCondition()
                {
                    ScheduleIds = scheduleIds,
                    TenantIds = tenantIds
                };

                return objJobDAL.SearchJobs(searchCondition);
            }
            catch (DbException de)
            {
                throw new JobException("Error While Fetching Job Details", de);
            }
        }

        /// <summary>
        /// Adds/Updates Schedule Details
        /// </summary>
        /// <param name="schedule">The schedule</param>
        private string ManageScheduleDetails(Schedule schedule)
        {
            TransactionOptions txOptions = new TransactionOptions();
            txOptions.IsolationLevel = IsolationLevel.ReadCommitted;

            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, txOptions))
            {
                try
                {
                    ISchedulerDAL objScheduleDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
                    string scheduleId = string.Empty;
                    // An empty ScheduleId selects create, and a set one selects update.
                    // AddSchedule with a ScheduleId already set therefore updates rather than
                    // creates.
                    if (string.IsNullOrEmpty(schedule.ScheduleId))
                    {
                        // Only the create path checks for a duplicate name.
                        if (CheckDuplicateSchedule(schedule))
                        {
                            throw new ScheduleException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Schedule name - \"{1}\" for the tenant [{0}] already exists!", schedule.TenantId, schedule.Name));
                        }

                        scheduleId = objScheduleDAL.CreateSchedule(schedule);

                    }
                    else
                    {
                        objScheduleDAL.UpdateSchedule(schedule);
                        scheduleId = schedule.ScheduleId;
                    }

                    // With null or empty Jobs, the existing schedule-job mapping is left
                    // untouched.
                    if (schedule.Jobs != null && schedule.Jobs.Count > 0)
                    {
                        //Extract Job ids of the new created jobs
                        List<string> jobIds = schedule.Jobs.Where(jj => !string.IsNullOrEmpty(jj.JobId)).Select(j => j.JobId).ToList();

                        //Create New Jobs 
                        foreach (Job j in schedule.Jobs.Where(jj => string.IsNullOrEmpty(jj.JobId)).Select(j => j).ToList())
                        {
                            // Jobs without an id are created here, and their new ids are appended
                            // after the existing ones. For example, Jobs [{JobId "j1"}, {no id}]
                            // gives ["j1", new id].
                            jobIds.Add(objScheduleDAL.CreateJob(j));
                        }

                        // MapScheduleJobs joins this transaction. A duplicate job id throws
                        // ScheduleException, which is not caught below, so the schedule write and
                        // any new jobs roll back with it.
                        MapScheduleJobs(scheduleId, jobIds.ToArray());
                    }

                    scope.Complete();

                    return scheduleId;
                }
                catch (DbException de)
                {
                    // DbExceptions from both create and update become the same ScheduleException.
                    throw new ScheduleException("Error while inserting Schedule Details", de);
                }
            }
        }

        /// <summary>
        /// Checks whether the given schedule name already exists
        /// </summary>
        /// <param name="schedule">The schedule</param>
        private static bool CheckDuplicateSchedule(Schedule schedule)
        {
            ISchedulerDAL objJobDAL = (ISchedulerDAL)DALImplementationFactory.GetDALImplementation(typeof(ISchedulerDAL));
            ScheduleSearchCondition scheduleCondition = new ScheduleSearchCondition
            {
                Name = schedule.Name,
            };

            // The name search ignores tenants (a tenant filter would take precedence over the name
            // in the DAL), so only a schedule of the same tenant counts as a duplicate.
            Dictionary<string, Schedule> dupSchedules = objJobDAL.SearchSchedule(scheduleCondition);
            // Tenant ids are compared ignoring case, so "T1" and "t1" count as the same tenant. A
            // null candidate tenant is compared as empty, so it never matches a stored null
            // tenant.
            return dupSchedules != null && dupSchedules.Values.Any(s => string.Equals(s.TenantId, schedule.TenantId ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.EventScheduler.Model;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Contract for Scheduler Operations
    /// </summary>
    [ServiceContract]
    public interface ISchedulerService
    {
        #region Job

        /// <summary>
        /// Adds the job.
        /// </summary>
        /// <param name="job">The job.</param>
        [OperationContract]
        string AddJob(Job job);

        /// <summary>
        /// Adds the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        [OperationContract]
        string AddSchedule(Schedule schedule);

        /// <summary>
        /// Deletes the job.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        [OperationContract]
        void DeleteJob(string jobId);

        /// <summary>
        /// Gets the job.
        /// </summary>
        /// <param name="jobId">The job id.</param>
        [OperationContract]
        Job GetJob(string jobId);

        /// <summary>
        /// Gets the jobs by name.
        /// </summary>
        /// <param name="jobName">Name of the job.</param>
        [OperationContract]
        Dictionary<string, Job> GetJobsByName(string jobName);

        /// <summary>
        /// Deletes the schedule.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        [OperationContract]
        void DeleteSchedule(string scheduleId);

        /// <summary>
        /// Deletes the schedule jobs relations.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        [OperationContract]
        void DeleteScheduleJobsRelations(string scheduleId);

        /// <summary>
        /// Gets the jobs for the current tenant
        /// </summary>
        [OperationContract]
        Dictionary<string, Job> GetJobs();

        /// <summary>
        /// Gets the jobs..
        /// </summary>
        /// <param name="scheduleIds">The schedule ids.</param>
        /// <returns>Returns job mapped to the schedule id</returns>
        [OperationContract(Name = "GetJobsByScheduleIds")]
        Dictionary<string, Job> GetJobs(string[] scheduleIds);

        /// <summary>
        /// Gets the jobs. for the schedule ids and tenant ids
        /// </summary>
        /// <param name="scheduleIds">The schedule ids.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Returns job mapped to the schedule id</returns>
        [OperationContract(Name = "GetJobsByScheduleIdsAndTenantIds")]
        Dictionary<string, Job> GetJobs(string[] scheduleIds, string[] tenantIds);

        /// <summary>
        /// Gets the jobs for each tenant_in given tenant ids
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Returns job mapped to each tenant id</returns>
        [OperationContract]
        Dictionary<string, Job> GetJobsByTenant(string[] tenantIds);

        /// <summary>
        /// Gets the schedules.
        /// </summary>
        [OperationContract]
        Dictionary<string, Schedule> GetSchedules();

        /// <summary>
        /// Gets the schedules by tenant.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        Dictionary<string, Schedule> GetSchedulesByTenant(string[] tenantIds);


        /// <summary>
        /// Gets the schedules for current tenant
        /// </summary>
        /// <param name="scheduleIds">The schedule ids.</param>
        /// <returns>Returns schedule</returns>
        [OperationContract(Name = "GetSchedulesByScheduleIds")]
        Dictionary<string, Schedule> GetSchedules(string[] scheduleIds);

        /// <summary>
        /// Gets the schedules for given tenants
        /// </summary>
        /// <param name="scheduleIds">The schedule ids.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Returns schedule</returns>
        [OperationContract(Name = "GetSchedulesByScheduleIdsAndTenantIds")]
        Dictionary<string, Schedule> GetSchedules(string[] scheduleIds, string[] tenantIds);

        /// <summary>
        /// Maps the schedule jobs.
        /// </summary>
        /// <param name="scheduleId">The schedule id.</param>
        /// <param name="jobIds">The job ids.</param>
        [OperationContract]
        void MapScheduleJobs(string scheduleId, string[] jobIds);

        /// <summary>
        /// Updates the job.
        /// </summary>
        /// <param name="job">The job.</param>
        [OperationContract]
        void UpdateJob(Job job);

        /// <summary>
        /// Updates the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        [OperationContract]
        void UpdateSchedule(Schedule schedule);

        /// <summary>
        /// Gets all jobs by schedule and tenant id
        /// </summary>
        /// <param name="scheduleId">Schedule Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Jobs</returns>
        [OperationContract]
        Dictionary<string, Job> GetJobsByScheduleAndTenantId(string scheduleId, string tenantId);

        #endregion
    }
}

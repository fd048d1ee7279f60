using NorbeVex.EventScheduler.Model;
using System;
using System.ServiceModel;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Contract for Job Audit Operations
    /// </summary>
    [ServiceContract]
    public interface IJobAuditService
    {
        /// <summary>
        /// Adds job audit details
        /// </summary>
        /// <param name="jobAudit">Job Audit</param>
        [OperationContract]
        void AddJobAuditDetails(JobAudit jobAudit);

        /// <summary>
        /// Adds job audit details
        /// </summary>
        /// <param name="jobId">Job Id</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="executionStatus">execution status</param>
        /// <param name="exceptionDetails">execution details if exists</param>
        /// <param name="userId">The user id.</param>
        [OperationContract(Name="AddJobAuditDetailsByJobId")]
        void AddJobAuditDetails(string jobId, DateTime startTime, DateTime endTime, bool executionStatus, object exceptionDetails, string userId);

        /// <summary>
        /// Deletes job audit details
        /// </summary>
        /// <param name="jobIds">Job Id's</param>
        [OperationContract]
        void DeleteJobAuditDetails(string[] jobIds);

        /// <summary>
        /// Updates job audit details
        /// </summary>
        /// <param name="jobAudit">Job Audit</param>
        [OperationContract]
        void UpdateJobAuditDetails(JobAudit jobAudit);

        /// <summary>
        /// Searches audits based on the search condition
        /// </summary>
        /// <param name="searchCondition">search condition</param>
        /// <returns>Audits</returns>
        [OperationContract]
        JobAuditSearchResult SearchJobAudits(JobAuditSearchCondition searchCondition);
    }
}

/*
 * Static pass-through to IJobAuditService, resolving it with the generic ServiceLocator.Resolve on
 * every call and forwarding arguments unchanged; no state is held.
 */
using System;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class JobAuditProxy
    {
        public static void AddJobAuditDetails(JobAudit jobAudit)
        {
            ServiceLocator.Resolve<IJobAuditService>().AddJobAuditDetails(jobAudit);
        }

        /// <summary>
        /// Overload passing a run's job id, times, outcome, exception details and user id directly
        /// instead of a built JobAudit.
        /// </summary>
        public static void AddJobAuditDetails(string jobId, DateTime startTime, DateTime endTime, bool executionStatus, object exceptionDetails, string userId)
        {
            ServiceLocator.Resolve<IJobAuditService>().AddJobAuditDetails(jobId, startTime, endTime, executionStatus, exceptionDetails, userId);
        }

        /// <summary>
        /// Takes an array so audit entries for several jobs can be removed in one call.
        /// </summary>
        public static void DeleteJobAuditDetails(string[] jobIds)
        {
            ServiceLocator.Resolve<IJobAuditService>().DeleteJobAuditDetails(jobIds);
        }

        public static void UpdateJobAuditDetails(JobAudit jobAudit)
        {
            ServiceLocator.Resolve<IJobAuditService>().UpdateJobAuditDetails(jobAudit);
        }

        public static JobAuditSearchResult SearchJobAudits(JobAuditSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IJobAuditService>().SearchJobAudits(searchCondition);
         }
    }
}

/*
 * Records and queries job execution audits through an IJobAuditDAL resolved on each call from
 * DALImplementationFactory. The parameter-list overload builds a JobAudit with Status set to true
 * and hands it to the object overload, so both creation paths share one null guard and one
 * exception wrapping. A DbException from any DAL call is rethrown as JobAuditException with the
 * original as inner exception.
 */
#region NameSpaces

using System;
using System.ServiceModel.Activation;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

#endregion

namespace NorbeVex.EventScheduler.Services
{
    /// <summary>
    /// Defines a class to handle Job Audits.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class JobAuditService : IJobAuditService
    {
        /// <summary>
        /// Adds the job audit details.
        /// </summary>
        public void AddJobAuditDetails(string jobId, DateTime startTime, DateTime endTime, bool executionStatus, object exceptionDetails, string userId)
        {
            // None of these values is validated here, and JobAuditId is left unset; only the built
            // object itself is guarded in the overload below.
            JobAudit jobAudit = new JobAudit()
            {
                JobId = jobId,
                StartTime = startTime,
                EndTime = endTime,
                ExecutionStatus = executionStatus,
                ExceptionDetails = exceptionDetails,
                CreatedBy = userId,
                Status = true
            };
            AddJobAuditDetails(jobAudit);
        }

        /// <summary>
        /// Adds the job audit details.
        /// </summary>
        public void AddJobAuditDetails(NorbeVex.EventScheduler.Model.JobAudit jobAudit)
        {
            Guard.Null("jobAudit", jobAudit);

            try
            {
                IJobAuditDAL jobAuditDAL = DALImplementationFactory.Resolve<IJobAuditDAL>();
                jobAuditDAL.CreateJobAudit(jobAudit);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new JobAuditException("Error While adding JobAudit Details", dbException);
            }
        }

        /// <summary>
        /// Update the job audit details.
        /// </summary>
        public void UpdateJobAuditDetails(NorbeVex.EventScheduler.Model.JobAudit jobAudit)
        {
            Guard.Null("jobAudit", jobAudit);

            // An update needs a JobAuditId to identify the record, which neither creation path
            // sets.
            Guard.NullOrEmpty("JobAuditId", jobAudit.JobAuditId, true);

            try
            {
                IJobAuditDAL jobAuditDAL = DALImplementationFactory.Resolve<IJobAuditDAL>();

                jobAuditDAL.UpdateJobAudit(jobAudit);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new JobAuditException("Error While updating JobAudit Details", dbException);
            }
        }

        /// <summary>
        /// Deletes the job audit details.
        /// </summary>
        public void DeleteJobAuditDetails(string[] jobIds)
        {
            // Takes job ids, not audit ids; a null or empty array is rejected before the DAL is
            // resolved.
            Guard.NullOrEmptyEnumerable("jobIds", jobIds);

            try
            {
                IJobAuditDAL jobAuditDAL = DALImplementationFactory.Resolve<IJobAuditDAL>();

                jobAuditDAL.DeleteJobAudits(jobIds);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new JobAuditException("Error While deleting JobAudit Details", dbException);
            }
        }

        /// <summary>
        /// Searchs the specified search condition.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>job audit search result</returns>
        public JobAuditSearchResult SearchJobAudits(JobAuditSearchCondition searchCondition)
        {
            Guard.Null("searchCondition", searchCondition);

            // A search must be scoped to a tenant; the rest of the condition goes to the DAL
            // untouched.
            Guard.NullOrEmpty("searchCondition.TenantId", searchCondition.TenantId);

            try
            {
                IJobAuditDAL jobAuditDAL = DALImplementationFactory.Resolve<IJobAuditDAL>();
                return jobAuditDAL.SearchJobAudits(searchCondition);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new JobAuditException("Error While searching JobAudit Details", dbException);
            }
        }
    }
}

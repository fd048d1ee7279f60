using NorbeVex.EventScheduler.Model;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Job audit DAL
    /// </summary>
    public interface IJobAuditDAL
    {
        /// <summary>
        /// Creates the job audit.
        /// </summary>
        /// <param name="jobAudit">The job audit object.</param>
        /// <returns>Generated job Id</returns>
        string CreateJobAudit(JobAudit jobAudit);

        /// <summary>
        /// Deletes the job audits.
        /// </summary>
        /// <param name="jobIds">The job unique ids.</param>
        void DeleteJobAudits(string[] jobIds);

        /// <summary>
        /// Updates the job audit.
        /// </summary>
        /// <param name="jobAudit">The job audit object.</param>
        void UpdateJobAudit(JobAudit jobAudit);

        /// <summary>
        /// Search the job audits.
        /// </summary>
        /// <param name="searchCondition">Search condition</param>
        /// <returns>Job audit search result</returns>
        JobAuditSearchResult SearchJobAudits(ISearchCondition searchCondition);
    }
}

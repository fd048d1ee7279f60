using NorbeVex.EventScheduler.Model;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Job parameter DAL
    /// </summary>
    public interface IJobParameterDAL
    {
        /// <summary>
        /// Adds the job parameter.
        /// </summary>
        /// <param name="jobParameter">The job parameter object.</param>
        /// <returns>Generated job parameter Id</returns>
        string AddJobParameter(JobParameters jobParameter);

        /// <summary>
        /// Gets the job parameter by job parameter Ids.
        /// </summary>
        /// <param name="jobParameterId">The job parameter id.</param>
        /// <returns>Job parameter</returns>
        JobParameters GetJobParameterByJobParameterId(string jobParameterId);

        /// <summary>
        /// Gets the job parameter details.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Job parameter</returns>
        JobParameters GetJobParameterDetails(string eventId, string jobId, string tenantId);

        /// <summary>
        /// Deletes the job parameter.
        /// </summary>
        /// <param name="jobParameterId">The job parameter id.</param>
        void DeleteJobParameter(string jobParameterId);

        /// <summary>
        /// Deletes the job parameter details.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        void DeleteJobParameterDetails(string eventId, string jobId, string tenantId);

        /// <summary>
        /// Updates the job parameter.
        /// </summary>
        /// <param name="jobParameter">The job parameters.</param>
        void UpdateJobParameter(JobParameters jobParameter);
    }
}

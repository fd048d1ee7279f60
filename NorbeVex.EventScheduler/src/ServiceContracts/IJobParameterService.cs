using System.ServiceModel;
using NorbeVex.EventScheduler.Model;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Contract for job parameter operations
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(WFJobParameter))]
    public interface IJobParameterService
    {
        /// <summary>
        /// Creates the job parameter.
        /// </summary>
        /// <param name="jobParameter">The job parameter.</param>
        [OperationContract]
        string AddJobParameter(JobParameters jobParameter);

        /// <summary>
        /// Updates job parameter
        /// </summary>
        /// <param name="jobParameter">jobParameter</param>
        [OperationContract]
        void UpdateJobParameter(JobParameters jobParameter);

        /// <summary>
        /// Deletes job parameter
        /// </summary>
        /// <param name="jobParameterId">Job Parameter Id</param>
        [OperationContract]
        void DeleteJobParameter(string jobParameterId);

        /// <summary>
        /// Gets job parameter details by job parameter id
        /// </summary>
        /// <param name="jobParameterId">Job Parameter Id</param>
        /// <returns>Job Parameter</returns>
        [OperationContract]
        JobParameters GetJobParameterDetailsByJobParameterId(string jobParameterId);

        /// <summary>
        /// Gets job parameter details
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="jobId">Job Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Job Parameter</returns>
        [OperationContract]
        JobParameters GetJobParameterDetails(string eventId, string jobId, string tenantId);

        /// <summary>
        /// Deletes job parameter
        /// </summary>
        /// <param name="eventId">event id</param>
        /// <param name="jobId">job id</param>
        /// <param name="tenantId">tenant id</param>
        [OperationContract(Name="DeleteJobParameterByEventId")]
        void DeleteJobParameter(string eventId, string jobId, string tenantId);
    }
}

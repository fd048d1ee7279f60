/*
 * Stores per-job parameter records, delegating each call to an IJobParameterDAL from
 * DALImplementationFactory. A record can be addressed either by its own JobParameterId or by the
 * event, job and tenant triple, with a read and a delete for each form. Arguments are guarded
 * before the DAL is resolved, and DbException is rethrown as EventActivityException. Unlike the
 * metadata and template services, none of these calls touch EventSchedulerCacheService.
 */
#region NameSpaces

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
    /// Defines a class to handle Job Parameter.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class JobParameterService : IJobParameterService
    {
        /// <summary>
        /// Adds the specified job parameter.
        /// </summary>
        public string AddJobParameter(JobParameters jobParameter)
        {

            Guard.Null("jobParameter", jobParameter);
            // EventId, TenantId, JobId and CreatedBy must all be present. JobParameterId is not
            // required, because the DAL supplies it below.
            Guard.NullOrEmpty("jobParameter.EventId", jobParameter.EventId, true);
            Guard.NullOrEmpty("jobParameter.TenantId", jobParameter.TenantId, true);
            Guard.NullOrEmpty("jobParameter.JobId", jobParameter.JobId, true);
            Guard.NullOrEmpty("jobParameter.CreatedBy", jobParameter.CreatedBy, true);

            try
            {
                IJobParameterDAL jobParameterDAL = (IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL));
                // The new id is written onto the passed object and also returned to the caller.
                jobParameter.JobParameterId = jobParameterDAL.AddJobParameter(jobParameter);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while inserting JobParameter", dbException);
            }
            return jobParameter.JobParameterId;
        }

        /// <summary>
        /// Updates the specified job parameter
        /// </summary>
        public void UpdateJobParameter(JobParameters jobParameter)
        {
            Guard.Null("jobParameter", jobParameter);
            // An update also needs JobParameterId to find the record, and UpdatedBy takes the
            // place of CreatedBy.
            Guard.NullOrEmpty("jobParameter.JobParameterId", jobParameter.JobParameterId, true);
            Guard.NullOrEmpty("jobParameter.EventId", jobParameter.EventId, true);
            Guard.NullOrEmpty("jobParameter.TenantId", jobParameter.TenantId, true);
            Guard.NullOrEmpty("jobParameter.JobId", jobParameter.JobId, true);
            Guard.NullOrEmpty("jobParameter.UpdatedBy", jobParameter.UpdatedBy, true);

            try
            {
                ((IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL))).UpdateJobParameter(jobParameter);
            }
            catch (System.Data.Common.DbException dbException)
            {
                // Update failures carry the same message as insert failures.
                throw new EventActivityException("Exception while inserting JobParameter", dbException);
            }
        }

        /// <summary>
        /// Deletes the job parameter.
        /// </summary>
        public void DeleteJobParameter(string jobParameterId)
        {
            Guard.NullOrEmpty("JobParameter_Id", jobParameterId);

            try
            {
                ((IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL))).DeleteJobParameter(jobParameterId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting  delete the jobParameter details by JobParameter_Id.", dbException);
            }
        }

        /// <summary>
        /// Get a JobParameter
        /// </summary>
        public JobParameters GetJobParameterDetailsByJobParameterId(string jobParameterId)
        {
            Guard.NullOrEmpty("JobParameter_Id", jobParameterId);

            try
            {
                // Returns the DAL result as is, with no existence check here.
                return ((IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL))).GetJobParameterByJobParameterId(jobParameterId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting jobParameter details by JobParameter_Id.", dbException);
            }
        }

        /// <summary>
        /// Get a Job Parameter
        /// </summary>
        public JobParameters GetJobParameterDetails(string eventId, string jobId, string tenantId)
        {
            // All three keys are required, so this lookup cannot list parameters across jobs or
            // events.
            Guard.NullOrEmpty("tenantId", tenantId);

            Guard.NullOrEmpty("eventId", eventId);

            Guard.NullOrEmpty("jobId", jobId);

            try
            {
                return ((IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL))).GetJobParameterDetails(eventId, jobId, tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting JobParameter details.", dbException);
            }
        }

        /// <summary>
        /// Delete the Job Parameter
        /// </summary>
        public void DeleteJobParameter(string eventId, string jobId, string tenantId)
        {
            // This overload deletes by the event, job and tenant triple rather than by
            // JobParameterId, through a separate DAL method.
            Guard.NullOrEmpty("tenantId", tenantId);

            Guard.NullOrEmpty("eventId", eventId);

            Guard.NullOrEmpty("jobId", jobId);

            try
            {
                ((IJobParameterDAL)DALImplementationFactory.GetDALImplementation(typeof(IJobParameterDAL))).DeleteJobParameterDetails(eventId, jobId, tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                // The delete failure reuses the read method's message text.
                throw new EventActivityException("Exception while getting JobParameter details.", dbException);
            }
        }
    }
}

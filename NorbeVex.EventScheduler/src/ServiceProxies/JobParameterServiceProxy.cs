/*
 * Static pass-through to IJobParameterService: each method fetches the implementation from
 * ServiceLocator on every call, casts it, and forwards its arguments unchanged. Records are
 * addressed either by their own parameter id or by the event, job and tenant triple.
 */
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class JobParameterServiceProxy
    {
        public static string AddJobParameter(JobParameters jobParameter)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            return jobParameterService.AddJobParameter(jobParameter);
        }

        public static void UpdateJobParameter(JobParameters jobParameter)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            jobParameterService.UpdateJobParameter(jobParameter);
        }

        /// <summary>
        /// Deletes a single record by its own id.
        /// </summary>
        public static void DeleteJobParameter(string JobParameterId)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            jobParameterService.DeleteJobParameter(JobParameterId);
        }

        /// <summary>
        /// Deletes by the event, job and tenant triple instead; arguments keep that order.
        /// </summary>
        public static void DeleteJobParameter(string eventId, string jobId, string tenantId)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            jobParameterService.DeleteJobParameter(eventId, jobId, tenantId);
        }

        /// <summary>
        /// Forwards to the service's GetJobParameterDetailsByJobParameterId, so the service method
        /// name differs from this proxy's name.
        /// </summary>
        public static JobParameters GetJobParameterByJobParameter_Id(string JobParameterId)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            return jobParameterService.GetJobParameterDetailsByJobParameterId(JobParameterId);
        }

        /// <summary>
        /// Looks up the record for one event, job and tenant, in the same argument order as the
        /// matching delete overload.
        /// </summary>
        public static JobParameters GetJobParameterDetails(string eventId, string jobId, string tenantId)
        {
            IJobParameterService jobParameterService = (IJobParameterService)ServiceLocator.GetServiceImplementation(typeof(IJobParameterService));
            return jobParameterService.GetJobParameterDetails(eventId, jobId, tenantId);
        }
    }
}

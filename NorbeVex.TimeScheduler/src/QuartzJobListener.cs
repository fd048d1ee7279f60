/*
 * Writes an audit entry after each Quartz run of a job that is linked to this listener. When a run
 * finishes, it reads the job id and user id that TimeSchedulerService put in the job's data map.
 * It works out the start and finish times and passes them, with any failure, to the audit service.
 * The before-run and veto callbacks do nothing.
 */
namespace NorbeVex.TimeScheduler
{
    using System;

    using Common.Logging;

    using Quartz;

    using NorbeVex.EventScheduler.ServiceContracts;
    using NorbeVex.Library;

    public class QuartzJobListener : IJobListener
    {
        public virtual string Name
        {
            get
            {
                // Jobs are linked to a listener by this name when they are scheduled.
                return "QuartzJobListener";
            }
        }

        public virtual void JobToBeExecuted(JobExecutionContext context)
        {
        }

        public virtual void JobExecutionVetoed(JobExecutionContext context)
        {
        }

        public virtual void JobWasExecuted(JobExecutionContext context, JobExecutionException jobException)
        {
            var jobId = context.JobDetail.JobDataMap.GetString("JobId");
            var executedAt = context.FireTimeUtc ?? DateTime.Now;
            var executionFinishedAt = DateTime.MinValue;
            if (context.FireTimeUtc != null)
            {
                // Finish time is fire time plus run time: a run fired at 10:00:00 that lasts 2.5 s
                // gives 10:00:02.5. Without a fire time it stays DateTime.MinValue.
                executionFinishedAt = context.FireTimeUtc.Value.Add(context.JobRunTime);
            }

            // A run is flagged as an error only when it failed and the exception says so
            // (JobListenerError).
            var bError = jobException != null ? jobException.JobListenerError : false;
            var exception = jobException != null ? jobException.GetBaseException() : null;
            var userId = context.JobDetail.JobDataMap.GetString("UserId");
            // Any failure while locating or calling the audit service is swallowed, so an audit
            // problem does not reach the scheduler.
            try
            {
                var audit = ServiceLocator.GetServiceImplementation<IJobAuditService>();
                audit.AddJobAuditDetails(
                    jobId,
                    executedAt,
                    executionFinishedAt,
                    bError,
                    exception,
                    userId);
            }
            catch
            {
            }
        }
    }
}

using System;
using System.Collections.Generic;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// The event publishing engine, which the service locator finds for IEventRegister: a
    /// registered event is stored in the event audit, then handed to each job that the schedules
    /// of the event hold for its tenant. Every run is recorded in the job audit, and the event
    /// audit ends as Success, or as Failure when a job threw.
    /// </summary>
    public class EventRegister : IEventRegister
    {
        public void RegisterEvent(Event applicationEvent)
        {
            IEventAuditService eventAuditService = ServiceLocator.Resolve<IEventAuditService>();
            string eventAuditId = eventAuditService.CreateEventAudit(applicationEvent);

            Dictionary<string, Job> jobs = string.IsNullOrEmpty(applicationEvent.TenantId)
                ? null
                : ServiceLocator.Resolve<IEventSchedulerService>().GetJobs(applicationEvent.EventId, applicationEvent.TenantId);
            if (jobs == null || jobs.Count == 0)
            {
                return;
            }

            eventAuditService.UpdateEventAuditStatus(eventAuditId, EventStatus.InProgress.ToString());
            bool failed = false;
            foreach (Job job in jobs.Values)
            {
                DateTime startTime = DateTime.Now;
                Exception error = null;
                try
                {
                    // JobType is "type name, assembly", the assembly possibly named by its file.
                    var jobType = Type.GetType(job.JobType.Replace(".dll", string.Empty), true);
                    ((IJob)Activator.CreateInstance(jobType)).Execute(applicationEvent);
                }
                catch (Exception ex)
                {
                    error = ex;
                    failed = true;
                }

                ServiceLocator.Resolve<IJobAuditService>().AddJobAuditDetails(new JobAudit
                {
                    JobId = job.JobId,
                    TenantId = applicationEvent.TenantId,
                    StartTime = startTime,
                    EndTime = DateTime.Now,
                    ExecutionStatus = error != null,
                    ExceptionDetails = error,
                    CreatedBy = applicationEvent.UserId,
                    Status = true
                });
            }

            eventAuditService.UpdateEventAuditStatus(eventAuditId, (failed ? EventStatus.Failure : EventStatus.Success).ToString());
        }
    }
}

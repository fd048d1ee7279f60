/*
 * Static pass-through to ISchedulerService for linking jobs to schedules and reading them back,
 * resolving the service from ServiceLocator on every call.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class SchedulerProxy
    {
        public static void MapScheduleJobs(String scheduleId, String[] jobIds)
        {
            ISchedulerService schedulerService = (ISchedulerService)ServiceLocator.GetServiceImplementation(typeof(ISchedulerService));
            // Passes the schedule id and the job id array as received.
            schedulerService.MapScheduleJobs(scheduleId, jobIds);
        }

        public static Dictionary<string, Job> GetJobs(String[] scheduleIds, string tenantId)
        {
            ISchedulerService schedulerService = (ISchedulerService)ServiceLocator.GetServiceImplementation(typeof(ISchedulerService));
            // The service accepts several tenant ids, but this proxy wraps the one tenant into a
            // one-element array; for example GetJobs with schedules s1 and s2 and tenant t1 asks
            // the service for tenant ids {t1}.
            return schedulerService.GetJobs(scheduleIds, new string[1] { tenantId });
        }

        public static Dictionary<String, NorbeVex.EventScheduler.Model.Job> GetJobsByScheduleAndTenantId(String scheduleId, String tenantId)
        {
            ISchedulerService schedulerService = (ISchedulerService)ServiceLocator.GetServiceImplementation(typeof(ISchedulerService));
            return schedulerService.GetJobsByScheduleAndTenantId(scheduleId, tenantId);
        }

    }
}

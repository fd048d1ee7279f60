// Stand-in for the Quartz 1.x API: the scheduler and its factory as the code calls them.
namespace Quartz
{
    using System;
    using System.Collections.Generic;

    public interface IScheduler
    {
        /// <summary>
        /// Names of the listeners added with AddJobListener (global ones left out).
        /// </summary>
        ICollection<string> JobListenerNames { get; }

        /// <summary>
        /// Adds a listener that job details name with JobDetail.AddJobListener.
        /// </summary>
        void AddJobListener(IJobListener jobListener);

        /// <summary>
        /// Adds a listener told of every job's runs.
        /// </summary>
        void AddGlobalJobListener(IJobListener jobListener);

        /// <summary>
        /// Stores the job with its trigger and returns the trigger's first fire time (UTC).
        /// </summary>
        DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger);

        /// <summary>
        /// Removes the job with its trigger; false when no such job is stored.
        /// </summary>
        bool DeleteJob(string jobName, string groupName);

        /// <summary>
        /// Starts firing triggers; nothing fires before.
        /// </summary>
        void Start();

        void Shutdown();
    }

    public interface ISchedulerFactory
    {
        IScheduler GetScheduler();
    }
}

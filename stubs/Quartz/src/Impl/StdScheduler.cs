// Stand-in for the Quartz 1.x API: the scheduler. A timer thread fires each trigger at its times;
// a run makes a new instance of the job type on a pool thread and tells the job's listeners.
// A run that falls due late fires once, then the trigger goes on from its next time to come.
namespace Quartz.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using Quartz.Spi;

    public class StdScheduler : IScheduler
    {
        private readonly object sync = new object();

        private readonly Dictionary<string, IJobListener> jobListeners = new Dictionary<string, IJobListener>();

        private readonly Dictionary<string, IJobListener> globalJobListeners = new Dictionary<string, IJobListener>();

        private readonly Dictionary<string, ScheduledJob> jobs = new Dictionary<string, ScheduledJob>();

        private readonly List<ISchedulerPlugin> plugins = new List<ISchedulerPlugin>();

        private Thread timer;

        internal bool IsShutdown { get; private set; }

        public ICollection<string> JobListenerNames
        {
            get
            {
                lock (sync)
                {
                    return jobListeners.Keys.ToList();
                }
            }
        }

        public void AddJobListener(IJobListener jobListener)
        {
            lock (sync)
            {
                jobListeners[jobListener.Name] = jobListener;
            }
        }

        public void AddGlobalJobListener(IJobListener jobListener)
        {
            lock (sync)
            {
                globalJobListeners[jobListener.Name] = jobListener;
            }
        }

        public DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger)
        {
            lock (sync)
            {
                string missing = jobDetail.JobListenerNames.FirstOrDefault(name => !jobListeners.ContainsKey(name));
                if (missing != null)
                {
                    throw new SchedulerException("JobListener '" + missing + "' not found.");
                }

                string key = jobDetail.Group + "." + jobDetail.Name;
                if (jobs.ContainsKey(key))
                {
                    throw new SchedulerException("Unable to store Job with name: '" + jobDetail.Name + "' and group: '" + jobDetail.Group + "', because one already exists with this identification.");
                }

                DateTime? first = trigger.GetFireTimeAfter(null);
                if (first == null)
                {
                    throw new SchedulerException("Based on configured schedule, the given trigger will never fire.");
                }

                jobs.Add(key, new ScheduledJob { JobDetail = jobDetail, Trigger = trigger, NextFireTimeUtc = first });
                Monitor.PulseAll(sync);
                return first.Value;
            }
        }

        public bool DeleteJob(string jobName, string groupName)
        {
            lock (sync)
            {
                return jobs.Remove(groupName + "." + jobName);
            }
        }

        public void Start()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    return;
                }

                timer = new Thread(FireTriggers) { IsBackground = true, Name = "Quartz timer" };
                timer.Start();
            }

            plugins.ForEach(plugin => plugin.Start());
        }

        public void Shutdown()
        {
            lock (sync)
            {
                if (IsShutdown)
                {
                    return;
                }

                IsShutdown = true;
                Monitor.PulseAll(sync);
            }

            plugins.ForEach(plugin => plugin.Shutdown());
        }

        internal void AddPlugin(ISchedulerPlugin plugin)
        {
            plugins.Add(plugin);
        }

        private void FireTriggers()
        {
            lock (sync)
            {
                while (!IsShutdown)
                {
                    DateTime now = DateTime.UtcNow;
                    ScheduledJob due = jobs.Values.Where(job => job.NextFireTimeUtc.HasValue)
                        .OrderBy(job => job.NextFireTimeUtc.Value).FirstOrDefault();
                    if (due == null || due.NextFireTimeUtc.Value > now)
                    {
                        TimeSpan wait = due == null ? TimeSpan.FromMinutes(1) : due.NextFireTimeUtc.Value - now;
                        Monitor.Wait(sync, wait < TimeSpan.FromMinutes(1) ? wait : TimeSpan.FromMinutes(1));
                        continue;
                    }

                    DateTime fireTime = due.NextFireTimeUtc.Value;
                    // When the trigger fires no more, NextFireTimeUtc becomes null but the job
                    // stays stored, so scheduling a job with the same group and name again throws.
                    // Quartz deletes a non-durable job once its trigger completes.
                    due.NextFireTimeUtc = due.Trigger.GetFireTimeAfter(fireTime > now ? fireTime : now);
                    var listeners = globalJobListeners.Values
                        .Concat(due.JobDetail.JobListenerNames.Select(name => jobListeners[name])).ToList();
                    // Runs go to the .NET thread pool, so no pool size bounds how many run at
                    // once, unlike Quartz, which runs jobs on its own pool sized by
                    // quartz.threadPool.threadCount.
                    ThreadPool.QueueUserWorkItem(state => RunJob(due.JobDetail, listeners));
                }
            }
        }

        private static void RunJob(JobDetail jobDetail, IList<IJobListener> listeners)
        {
            var context = new JobExecutionContext(jobDetail, DateTime.UtcNow);
            JobExecutionException jobException = null;
            var watch = Stopwatch.StartNew();
            try
            {
                foreach (var listener in listeners)
                {
                    listener.JobToBeExecuted(context);
                }

                ((IJob)Activator.CreateInstance(jobDetail.JobType)).Execute(context);
            }
            catch (JobExecutionException ex)
            {
                jobException = ex;
            }
            catch (Exception ex)
            {
                jobException = new JobExecutionException(ex);
            }

            context.JobRunTime = watch.Elapsed;
            foreach (var listener in listeners)
            {
                try
                {
                    listener.JobWasExecuted(context, jobException);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Job listener '{0}' failed: {1}", listener.Name, ex);
                }
            }
        }

        private class ScheduledJob
        {
            public JobDetail JobDetail { get; set; }

            public Trigger Trigger { get; set; }

            public DateTime? NextFireTimeUtc { get; set; }
        }
    }
}

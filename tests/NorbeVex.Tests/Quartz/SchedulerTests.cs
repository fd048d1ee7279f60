/*
 * Schedules EchoJob to run once, 300 ms from now, and waits for SignalListener to report the run.
 * It then checks the job's data, that the listener saw the same JobDetail, and that the job did
 * not fire before its start time. The listener's reset event is the handshake between the
 * scheduler's thread and the test's thread.
 */
using System;
using System.Threading;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace NorbeVex.Tests.QuartzScheduler
{
    public class EchoJob : IJob
    {
        /// <summary>
        /// Static so the test can read the value after the scheduler's own EchoJob instance has
        /// run.
        /// </summary>
        public static string Seen;

        public void Execute(JobExecutionContext context)
        {
            Seen = context.JobDetail.JobDataMap.GetString("UserId");
        }
    }

    public class SignalListener : IJobListener
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public JobExecutionContext Context;

        public string Name { get { return "Signal"; } }

        public void JobToBeExecuted(JobExecutionContext context) { }

        public void JobExecutionVetoed(JobExecutionContext context) { }

        public void JobWasExecuted(JobExecutionContext context, JobExecutionException jobException)
        {
            Context = context;
            // Set after Context is stored, so a test that returns from its wait reads a Context
            // that is already filled in.
            Done.Set();
        }
    }

    /// <summary>The Quartz stand-in fires a scheduled job at its trigger's time and tells the job's listener.</summary>
    public class SchedulerTests
    {
        [Fact]
        public void SimpleTriggerFiresJobWithItsDataAndTellsItsListener()
        {
            IScheduler scheduler = new StdSchedulerFactory().GetScheduler();
            var listener = new SignalListener();
            scheduler.AddJobListener(listener);
            var job = new JobDetail("echo", "test", typeof(EchoJob), false, true, true);
            job.JobDataMap["UserId"] = "u1";
            // The listener is added to the scheduler by object at 349 and named by the job here;
            // both steps must happen before the job fires.
            job.AddJobListener(listener.Name);
            DateTime start = DateTime.UtcNow.AddMilliseconds(300);
            // A repeat count of 0 with a zero interval and no end time makes the job fire exactly
            // once, at start.
            scheduler.ScheduleJob(job, new SimpleTrigger("echo", "test", start, null, 0, TimeSpan.Zero));
            scheduler.Start();
            try
            {
                // Waits at most ten seconds; a timeout means the listener never heard of a run.
                Assert.True(listener.Done.WaitOne(TimeSpan.FromSeconds(10)));
                Assert.Equal("u1", EchoJob.Seen);
                Assert.Same(job, listener.Context.JobDetail);
                Assert.True(listener.Context.FireTimeUtc >= start);
            }
            finally
            {
                // Shutdown runs in finally, so the scheduler stops even when an assertion fails.
                scheduler.Shutdown();
            }
        }
    }
}

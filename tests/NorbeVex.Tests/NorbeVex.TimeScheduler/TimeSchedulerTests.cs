/*
 * Schedules stored jobs through SchedulerService and TimeSchedulerService, then checks what
 * reaches Quartz and the database. CountingJob keeps the parameters it receives and signals a
 * static event. The first test starts the process's scheduler with the audit plug-in, waits on
 * that event, then polls the JobAudits table for the run's audit row. Other tests cover two
 * schedules under one reference name, an end time updated through the MySqlDAL, and the refusal of
 * a job id that was never stored.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Threading;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.Services;
using NorbeVex.Library;
using NorbeVex.Tests.SqlServer;
using NorbeVex.TimeScheduler;
using NorbeVex.TimeScheduler.Model;
using NorbeVex.TimeScheduler.Services;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace NorbeVex.Tests.TimeScheduler
{
    /// <summary>
    /// The scheduler is one per process and these tests replace services in the service locator:
    /// they run alone, after the tests that run in parallel.
    /// </summary>
    [CollectionDefinition("Scheduler and jobs", DisableParallelization = true)]
    public class SchedulerAndJobsCollection
    {
    }

    /// <summary>
    /// The job is named by its type in the stored job, so results reach the test through static
    /// members. Ran is never reset here, so once it is set, any later WaitOne returns at once.
    /// </summary>
    public class CountingJob : IJob
    {
        public static readonly ManualResetEvent Ran = new ManualResetEvent(false);

        /// <summary>
        /// Holds the JOBPARAMS entry from the data map of the most recent run.
        /// </summary>
        public static IList<JobParameter> Parameters;

        public void Execute(JobExecutionContext context)
        {
            // Casts the entry to the parameter list. The test then asserts that this is the very
            // instance it passed in.
            Parameters = (IList<JobParameter>)context.JobDetail.JobDataMap["JOBPARAMS"];
            Ran.Set();
        }
    }

    /// <summary>A stored job scheduled through the time scheduler service, on the SQL Server stand-in.</summary>
    [Collection("Scheduler and jobs")]
    public class TimeSchedulerTests
    {
        [Fact]
        public void ScheduledJobFiresWithItsParametersAndTheListenerAuditsTheRun()
        {
            // Fresh tenant and user Guids tie the job and audit rows to this run.
            string tenantId = Guid.NewGuid().ToString(), userId = Guid.NewGuid().ToString();
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(tenantId, userId, "scheduler"), new string[0]);
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // The job type is CountingJob's full name plus its assembly. AddJob returns the stored
            // job's id.
            string jobId = new SchedulerService().AddJob(new Job { Name = "Counting", JobType = typeof(CountingJob).FullName + ", NorbeVex.Tests.dll", CreatedBy = userId, Status = true });
            var parameters = new List<JobParameter> { new JobParameter { Key = "Batch", Value = 7 } };

            // The host's start: the process's scheduler with the audit plug-in its quartz section names, started.
            IScheduler scheduler = new StdSchedulerFactory().GetScheduler();
            // The audit plug-in is initialised before Start, so its listener is in place when the
            // job fires.
            new QuartzSchedulerPlugin().Initialize("auditListener", scheduler);
            scheduler.Start();
            // The start time is 300 ms ahead, which leaves the call time to return before the
            // trigger fires.
            string timeScheduleId = new TimeSchedulerService().AddTimeScheduleToQuartz(
                new TimeSchedule { JobId = jobId, JobReferenceName = "Counting" + jobId, StartDateTime = DateTime.UtcNow.AddMilliseconds(300) },
                parameters,
                0,
                TimeSpan.Zero);

            // Waits up to 10 seconds for the job to run.
            Assert.True(CountingJob.Ran.WaitOne(TimeSpan.FromSeconds(10)));
            // Same instance: the parameter list reaches the job by reference, not as a copy.
            Assert.Same(parameters, CountingJob.Parameters);
            // The schedule was built without CreatedBy, yet the stored schedule carries the
            // principal's user id.
            Assert.Equal(userId, new TimeSchedulerService().GetTimeSchedule(timeScheduleId).CreatedBy);
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                // Counts this job's audits by this user that have execution status 0 and an end
                // time not before the start time.
                var command = new SqlCommand("SELECT COUNT(*) FROM JobAudits WHERE JobAudit_JobId = @jobId AND JobAudit_CreatedBy = @userId AND JobAudit_ExecutionStatus = 0 AND JobAudit_EndTime >= JobAudit_StartTime", connection);
                command.Parameters.AddWithValue("@jobId", jobId);
                command.Parameters.AddWithValue("@userId", userId);
                int audits = 0;
                // Polls every 200 ms, at most 50 times (about 10 seconds), until a row appears.
                for (int i = 0; i < 50 && audits == 0; i++)
                {
                    Thread.Sleep(200);
                    audits = Convert.ToInt32(command.ExecuteScalar());
                }

                // A second listener of the job would audit the run again right after the first.
                Thread.Sleep(500);
                // After the extra wait, there must still be exactly one row.
                Assert.Equal(1, Convert.ToInt32(command.ExecuteScalar()));
            }
        }

        [Fact]
        public void JobScheduledTwiceUnderOneReferenceNameGetsBothSchedules()
        {
            string userId = Guid.NewGuid().ToString();
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(Guid.NewGuid().ToString(), userId, "scheduler"), new string[0]);
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string jobId = new SchedulerService().AddJob(new Job { Name = "Nightly", JobType = typeof(CountingJob).FullName + ", NorbeVex.Tests.dll", CreatedBy = userId, Status = true });
            var service = new TimeSchedulerService();

            // Two schedules with different ScheduleIds share one reference name. Both start days
            // ahead, so neither fires during the test.
            string first = service.AddTimeScheduleToQuartz(new TimeSchedule { JobId = jobId, JobReferenceName = "Nightly" + jobId, ScheduleId = "weekdays", StartDateTime = DateTime.UtcNow.AddDays(1) }, new List<JobParameter>());
            string second = service.AddTimeScheduleToQuartz(new TimeSchedule { JobId = jobId, JobReferenceName = "Nightly" + jobId, ScheduleId = "weekends", StartDateTime = DateTime.UtcNow.AddDays(2) }, new List<JobParameter>());

            // Both schedules are stored under the job, and their ids differ.
            Assert.Equal(2, service.GetTimeScheduleByJobId(jobId).Count);
            Assert.NotEqual(first, second);
        }

        [Fact]
        public void MySqlDalUpdateStoresTheNewEndTime()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // CreateTimeSchedule fills TimeScheduleId on the object passed in, and the search
            // below uses that id.
            var dal = new NorbeVex.TimeScheduler.MySqlDAL.TimeSchedulerDAL();
            var schedule = new TimeSchedule { JobId = Guid.NewGuid().ToString(), JobReferenceName = "Monthly", StartDateTime = new DateTime(2030, 1, 1), EndDateTime = new DateTime(2030, 1, 31) };
            dal.CreateTimeSchedule(schedule);

            schedule.EndDateTime = new DateTime(2030, 6, 30);
            dal.UpdateTimeSchedule(schedule);

            // SearchTimeSchedule returns a dictionary keyed by schedule id.
            Assert.Equal(new DateTime(2030, 6, 30), dal.SearchTimeSchedule(new TimeScheduleSearchCondition { TimeScheduleId = schedule.TimeScheduleId })[schedule.TimeScheduleId].EndDateTime);
        }

        [Fact]
        public void JobNotStoredIsRefusedBeforeAnythingIsScheduled()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // A random JobId matches no stored job. ThrowsAny accepts ArgumentException or any
            // type derived from it.
            Assert.ThrowsAny<ArgumentException>(() => new TimeSchedulerService().AddTimeScheduleToQuartz(
                new TimeSchedule { JobId = Guid.NewGuid().ToString(), JobReferenceName = "Missing", CreatedBy = "Admin", StartDateTime = DateTime.UtcNow },
                new List<JobParameter>()));
        }
    }
}

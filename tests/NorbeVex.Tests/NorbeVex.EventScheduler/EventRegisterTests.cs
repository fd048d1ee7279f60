/*
 * Event registration is tested end to end. Each test instance signs in as a new tenant and user,
 * adds a recording job, and links it to a new event id. Registering an event through
 * EventRegisterProxy then runs that job, and the tests read the EventAudit and JobAudits tables
 * directly to see the outcome. RecordingEventJob keeps the last event it received in a static
 * field and throws for the subject "fail".
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.EventScheduler.Services;
using NorbeVex.Library;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.EventScheduler
{
    public class RecordingEventJob : IJob
    {
        /// <summary>
        /// The field is static because the job is registered by type name, so the test never holds
        /// the instance that runs. It is shared between tests, and the Collection attribute keeps
        /// tests in that collection from running in parallel.
        /// </summary>
        public static Event Received;

        public void Execute(Event eventParameter)
        {
            Received = eventParameter;
            if (eventParameter.SubjectId == "fail")
            {
                throw new InvalidOperationException("refused");
            }
        }
    }

    /// <summary>Events registered as the services raise them, handed to the jobs of their event schedules, on the SQL Server stand-in.</summary>
    [Collection("Scheduler and jobs")]
    public class EventRegisterTests
    {
        /// <summary>
        /// Fresh tenant, user and event ids for each test instance keep the audit rows of different
        /// tests and runs apart.
        /// </summary>
        private readonly string tenantId = Guid.NewGuid().ToString();

        private readonly string userId = Guid.NewGuid().ToString();

        private readonly string eventId = Guid.NewGuid().ToString();

        private readonly string jobId;

        public EventRegisterTests()
        {
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(tenantId, userId, "events"), new string[0]);
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // JobType is an assembly-qualified type name, so the job can be loaded from this test
            // assembly by name.
            jobId = new SchedulerService().AddJob(new Job { Name = "Recording", JobType = typeof(RecordingEventJob).FullName + ", NorbeVex.Tests", CreatedBy = userId, Status = true });
            new EventSchedulerService().AddEventJob(eventId, jobId, tenantId);
        }

        private string Audited(string column, string subjectId)
        {
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                // The column name goes into the SQL text, while the event and subject ids are
                // passed as parameters.
                var command = new SqlCommand("SELECT " + column + " FROM EventAudit WHERE EventAudit_EventId = @eventId AND EventAudit_SubjectId = @subjectId", connection);
                command.Parameters.AddWithValue("@eventId", eventId);
                command.Parameters.AddWithValue("@subjectId", subjectId);
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        private int JobAudits(bool failed)
        {
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand("SELECT COUNT(*) FROM JobAudits WHERE JobAudit_JobId = @jobId AND JobAudit_TenantId = @tenantId AND JobAudit_ExecutionStatus = @failed", connection);
                command.Parameters.AddWithValue("@jobId", jobId);
                command.Parameters.AddWithValue("@tenantId", tenantId);
                // The bool is compared with the execution status: true counts failed runs and
                // false counts successful ones.
                command.Parameters.AddWithValue("@failed", failed);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        [Fact]
        public void RegisteredEventIsAuditedAndRunsTheJobsOfItsSchedules()
        {
            var raised = new Event { EventId = eventId, TenantId = tenantId, UserId = userId, SubjectId = "order-7", SubjectType = "Order", SubjectValue = "order seven" };

            EventRegisterProxy.RegisterEvent(raised);

            // The same instance must arrive, so the job receives the registered event object
            // itself during the RegisterEvent call.
            Assert.Same(raised, RecordingEventJob.Received);
            Assert.Equal(EventStatus.Success.ToString(), Audited("EventAudit_EventStatus", "order-7"));
            Assert.Equal(1, JobAudits(false));
            // The audit search returns a dictionary, and its single match carries the subject
            // value.
            Assert.Equal("order seven", new EventAuditService().GetEventAuditDetails(new EventAuditSearchCondition { TenantId = tenantId, SubjectId = "order-7" }).Result.Values.Single().SubjectValue);
        }

        [Fact]
        public void FailingJobIsAuditedAndTheEventEndsAsFailure()
        {
            EventRegisterProxy.RegisterEvent(new Event { EventId = eventId, TenantId = tenantId, UserId = userId, SubjectId = "fail" });

            Assert.Equal(EventStatus.Failure.ToString(), Audited("EventAudit_EventStatus", "fail"));
            // A throwing job is audited as failed, once, and the event's own audit status is
            // Failure.
            Assert.Equal(1, JobAudits(true));
        }
    }
}

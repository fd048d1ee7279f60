/*
 * The tests exercise the event scheduler's metadata, template, schedule and job-parameter services
 * for a tenant created fresh for each test instance. The constructor signs in as that tenant and
 * adds event metadata. The tests then attach templates and job parameters to that event's id.
 */
using System;
using System.Security.Principal;
using System.Threading;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.EventScheduler.Services;
using NorbeVex.Library;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.EventScheduler
{
    /// <summary>A tenant's event: its notification template and a job's parameters, on the SQL Server stand-in.</summary>
    public class EventTemplateTests
    {
        private readonly string tenantId = Guid.NewGuid().ToString();

        private readonly string eventId;

        public EventTemplateTests()
        {
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(tenantId, Guid.NewGuid().ToString(), "events"), new string[0]);
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // AddEventMetadata returns the new event id that every test in the class uses.
            eventId = new EventMetadataService().AddEventMetadata(new EventMetadata { EventName = "OrderShipped", Category = "Orders", TenantId = tenantId });
        }

        [Fact]
        public void AnEventsTemplateIsStoredAndListedWithTheEvent()
        {
            var templates = new EventTemplateService();
            string id = templates.AddEventTemplate(new EventTemplate { EventId = eventId, TenantId = tenantId, TemplateId = "shipped-mail" });

            Assert.Equal("shipped-mail", templates.GetEventTemplateByEventTemplateId(id).TemplateId);
            // The template id is read back three ways: by its own id, by event and tenant, and as
            // part of the event's metadata.
            Assert.Equal("shipped-mail", templates.GetEventTemplate(eventId, tenantId));
            Assert.Equal("shipped-mail", new EventMetadataService().GetEventMetadataByEventId(eventId, tenantId).TemplateId);

            templates.UpdateEventTemplate(new EventTemplate { EventTemplateId = id, EventId = eventId, TenantId = tenantId, TemplateId = "shipped-sms" });
            // After the update, the event's metadata shows the new template.
            Assert.Equal("shipped-sms", new EventMetadataService().GetEventMetadataByEventId(eventId, tenantId).TemplateId);
        }

        [Fact]
        public void AScheduleNameIsTakenOnlyWithinItsTenant()
        {
            var scheduler = new SchedulerService();
            string name = "Nightly " + tenantId;
            // This schedule belongs to another, random tenant, so its name does not block the
            // signed-in tenant.
            scheduler.AddSchedule(new Schedule { Name = name, TenantId = Guid.NewGuid().ToString(), Status = true });

            // These schedules have no TenantId and are expected to count as the signed-in
            // tenant's. The same name therefore succeeds once, a different name also succeeds, and
            // a repeat of the first name throws ScheduleException.
            scheduler.AddSchedule(new Schedule { Name = name, Status = true });
            scheduler.AddSchedule(new Schedule { Name = "Weekly " + tenantId, Status = true });
            Assert.Throws<ScheduleException>(() => scheduler.AddSchedule(new Schedule { Name = name, Status = true }));
        }

        [Fact]
        public void AJobsParametersAreStoredSerializedAndReadBack()
        {
            string jobId = new SchedulerService().AddJob(new Job { Name = "Approval", JobType = "NorbeVex.Jobs.UserApprovalJob, NorbeVex.Jobs", Status = true });
            var parameters = new JobParameterService();
            parameters.AddJobParameter(new JobParameters { EventId = eventId, JobId = jobId, TenantId = tenantId, EventJobParameter = new WFJobParameter { WFName = "OrderApproval" }, CreatedBy = UserIdentity.UserId, Status = true });

            var read = parameters.GetJobParameterDetails(eventId, jobId, tenantId);
            // The parameter object is stored as XML text, and that text contains the workflow
            // name.
            Assert.Contains("OrderApproval", read.ParameterXML);

            parameters.DeleteJobParameter(eventId, jobId, tenantId);
            // After deletion, the lookup returns null rather than throwing.
            Assert.Null(parameters.GetJobParameterDetails(eventId, jobId, tenantId));
        }
    }
}

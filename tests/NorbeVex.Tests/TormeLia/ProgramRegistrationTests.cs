/*
 * Resolves services from the programs' own Unity configuration and checks their effects end to
 * end. The log test checks that a write lands in the file named by the site's log4net section. The
 * audit test checks that an event audit row is stored through the data access layer, and the last
 * test checks that an approved-tenant event runs its scheduled job. Each test puts a fresh Guid
 * into the data it creates, then counts or reads rows by it, so rows left by earlier runs do not
 * disturb the assertions. The xUnit collection keeps these tests from running in parallel with the
 * other scheduler and job tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using Microsoft.Practices.Unity;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Tests.Services;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// What the programs register at their start, read from their own configuration (the shared unity
    /// fragment Config/unity.config and TormeLia's Web.config), and the events of the base data
    /// (Database/014_scheduler.sql), on the SQL Server stand-in.
    /// </summary>
    [Collection("Scheduler and jobs")]
    public class ProgramRegistrationTests
    {
        [Fact]
        public void LogServiceWritesWhereTheSitesLog4netSectionSays()
        {
            var logService = UnityConfigTests.ProgramContainer("Services").Resolve<NorbeVex.Library.Logging.ICelloLogService>("ICelloLogService");
            var site = new XmlDocument();
            site.Load(Path.Combine(ViewCompilationTests.Site(), "Web.config"));
            var section = (XmlElement)site.SelectSingleNode("/configuration/log4net");
            string logFile = section.SelectSingleNode("appender/file/@value").Value;
            // Configuring from the site's own section makes the appender write to the same file
            // that is read back below.
            log4net.Config.XmlConfigurator.Configure(section);
            string message = "program registration " + Guid.NewGuid();

            logService.Write("General", message);

            // Shutdown flushes and closes the appenders, so the message is on disk before the file
            // is read.
            log4net.LogManager.Shutdown();
            Assert.Contains(message, File.ReadAllText(logFile));
        }

        [Fact]
        public void EventAuditDalOfTheProgramsStoresTheEvent()
        {
            // Fails early with a plain assertion when no SQL Server connection is set up, rather
            // than deep inside the data access layer.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            var dal = UnityConfigTests.ProgramContainer("DataAccess").Resolve<IEventAuditDAL>("IEventAuditDAL");
            string subject = Guid.NewGuid().ToString();

            dal.CreateActivityEventLog(new Event { EventId = "fa9980ec-36a6-e111-98c8-000000000000", TenantId = Guid.NewGuid().ToString(), SubjectId = subject, SubjectType = "Tenant" });

            Assert.Equal(1, Convert.ToInt32(SqlServerStandIn.Scalar("SELECT COUNT(*) FROM EventAudit WHERE EventAudit_SubjectId = @p", subject)));
        }

        /// <summary>The product admin's schedule of the base data hands an approved tenant to TenantApprovalJob.</summary>
        [Fact]
        public void ApprovedTenantEventRunsItsJobThroughTheBaseData()
        {
            const string productAdmin = "b590cd25-3093-df11-8deb-001ec9dab123";
            string userId = Guid.NewGuid().ToString();
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(productAdmin, userId, "events"), new string[0]);
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string subject = Guid.NewGuid().ToString();
            // Counted before the call because this job's audit rows accumulate across runs; the
            // test expects exactly one more.
            int before = Convert.ToInt32(SqlServerStandIn.Scalar("SELECT COUNT(*) FROM JobAudits WHERE JobAudit_JobId = @p", "6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d03"));

            EventRegisterProxy.RegisterEvent(new Event { EventId = "fa9980ec-36a6-e111-98c8-000000000000", TenantId = productAdmin, UserId = userId, SubjectId = subject, SubjectType = "Tenant" });

            // Checked as soon as RegisterEvent returns, so the job must have run and been audited
            // before the call came back.
            Assert.Equal(before + 1, Convert.ToInt32(SqlServerStandIn.Scalar("SELECT COUNT(*) FROM JobAudits WHERE JobAudit_JobId = @p", "6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d03")));
            Assert.Equal("Success", SqlServerStandIn.Scalar("SELECT EventAudit_EventStatus FROM EventAudit WHERE EventAudit_SubjectId = @p", subject));
        }
    }
}

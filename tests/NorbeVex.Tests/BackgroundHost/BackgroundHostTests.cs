using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using NorbeVex.DataBackup.Model;
using NorbeVex.Library;
using NorbeVex.DataBackup.ServiceProxy;
using NorbeVex.Notification.Configuration;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Tests.Notification;
using NorbeVex.Tests.SqlServer;
using NorbeVex.WorkFlow;
using NorbeVex.WorkFlow.Activities;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.Service;
using Xunit;

namespace NorbeVex.Tests.BackgroundHost
{
    /// <summary>
    /// The background program's start (Program.Start) in an application domain of its own with the
    /// program's config, whose connection strings and logs are pointed at the tests' stand-in and a
    /// temp folder. Before the start, each engine is given its work as the product gives it.
    /// </summary>
    public sealed class StartedBackground : IDisposable
    {
        /// <summary>
        /// The receiver's port is handed to the program's domain for the batch email, and its
        /// Messages are read by the email test.
        /// </summary>
        public readonly SmtpReceiver Smtp = new SmtpReceiver();

        /// <summary>
        /// Each fixture gets its own folder, created during field initialization, before the
        /// constructor body uses it.
        /// </summary>
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norbevex-background-" + Guid.NewGuid().ToString("N"))).FullName;

        private readonly AppDomain domain;

        public StartedBackground()
        {
            // The host's output folder is found by swapping the path segment, so
            // ...\tests\NorbeVex.Tests\bin\Debug\ becomes ...\NorbeVex.BackgroundHost\bin\Debug\;
            // this relies on the two projects sitting side by side.
            string bin = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "NorbeVex.Tests"), "NorbeVex.BackgroundHost");
            Directory.CreateDirectory(Path.Combine(Folder, "Config"));
            File.Copy(Path.Combine(bin, "Config", "unity.config"), Path.Combine(Folder, "Config", "unity.config"));
            string config = Path.Combine(Folder, "background.config");
            // Each Replace matches literal text only; if the host config lacks that exact text,
            // the value stays unchanged without any error. The Interval becomes a sixtieth of its
            // value, so the engines can cycle many times inside the tests' 60-second waits.
            File.WriteAllText(config, File.ReadAllText(Path.Combine(bin, "NorbeVex.BackgroundHost.exe.config"))
                .Replace("127.0.0.1,1433;", new SqlConnectionStringBuilder(SqlServerStandIn.ConnectionString).DataSource + ";")
                .Replace("/tmp/norbevex-background", Path.Combine(Folder, "background"))
                .Replace("key=\"Interval\" value=\"60000\"", "key=\"Interval\" value=\"1000\""));
            // ApplicationBase is the test's own folder, so the domain loads the test assemblies
            // (EnterWork, OrderInputFinder) while reading the rewritten config.
            this.domain = AppDomain.CreateDomain("background", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // DoCallBack runs static methods that take no arguments, so values reach the other
            // domain only through its data slots, and they must be set before the callbacks.
            this.domain.SetData("folder", Folder);
            this.domain.SetData("smtp", Smtp.Port);
            // Work is entered before Program.Start so the engines' first cycles already find it.
            this.domain.DoCallBack(EnterWork);
            // This runs in the test's domain and sets the principal of the test thread.
            EnterWorkflowRequest();
            this.domain.DoCallBack(NorbeVex.BackgroundHost.Program.Start);
        }

        /// <summary>
        /// Reads a data slot of the program's domain, for example this["backup"] gives what
        /// EnterWork stored. The cast means the "smtp" slot, which holds an int, would throw here.
        /// </summary>
        public string this[string name]
        {
            get { return (string)this.domain.GetData(name); }
        }

        public void Dispose()
        {
            this.Smtp.Dispose();
        }

        private const string Tenant = "b590cd25-3093-df11-8deb-001ec9dab123";

        private const string User = "3398f837-b988-4708-999d-d3dfe11875b3";

        /// <summary>A workflow designed by the product admin (Start, the tracked manual Review) and a request for an order.</summary>
        private static void EnterWorkflowRequest()
        {
            // Before the workflow services are called, the thread's principal becomes the "admin"
            // user of Tenant, with the product admin role and the workflow design permission.
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity(Tenant, User, "admin"), new[] { "GR$Product_Admin" }, new[] { "Edit_WorkflowDesign" }, null, new Dictionary<string, string>());
            // The input finder is named as "assembly, full type name" and points at
            // OrderInputFinder below; SaveWorkflow's result is the workflow id.
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Order approval", Description = "Order approval", WFInputFinderType = "NorbeVex.Tests," + typeof(OrderInputFinder).FullName });
            var start = new StartTaskDefinition { TaskCode = "Start", TaskName = "Start" };
            var review = new ManualTaskDefinition
            {
                TaskCode = "Review", TaskName = "Review", TaskActivityDefinition = new StartTaskActivityDefinition(),
                TypeName = typeof(StartTaskActivityDefinition).FullName, AssemblyName = "NorbeVex.WorkFlow",
                TaskConditionDefinition = new TaskConditionDefinition { CompleteConditions = new List<ITaskCondition> { new TaskExpressionCondition("O:Review.Approved") } }
            };
            var router = new TaskRouterDefinition { RouterName = "Start to Review" };
            // Start is routed to Review by task id, under a condition that is constant true.
            router.RoutingTable.RoutingConditions.Add(new RoutingConditions { InputTaskIds = new List<Guid> { start.TaskId }, OutputTaskIds = new List<Guid> { review.TaskId }, Condition = new TrueOrFalseTaskExpressConditions(true) });
            // The id returned by SaveWorkflow must parse as a Guid, or this throws.
            var definition = new WorkflowDefinition { WfId = new Guid(wfId), Version = 1, CreatedBy = User };
            definition.WorkflowItemDefinitions.AddRange(new IWorkflowItemDefinition[] { start, review, router });
            new WorkflowDefinitionService().SaveWorkflowDefinition(definition);
            // The request uses map id "order-1", the key that the workflow tests query by.
            new WorkflowRequestService().CreateRequest(Tenant, wfId, new List<string> { "order-1" }, User);
        }

        /// <summary>In the program's domain, with its password encryption: a backup request and a batch email.</summary>
        private static void EnterWork()
        {
            AppDomain current = AppDomain.CurrentDomain;
            string folder = (string)current.GetData("folder");
            string user = NorbeVex.Library.ProductAdminConstants.ProductAdminUserId;
            string tenant = NorbeVex.Library.ProductAdminConstants.ProductAdminTenantId;
            // The constructor stored the port as an int, so it is cast back to int.
            int smtp = (int)current.GetData("smtp");

            // Stores the request's result under "backup", where the backup test reads it as the
            // query parameter.
            current.SetData("backup", BackupRequestProxy.CreateBackupRequest(new BackupRequest
            {
                Source = System.Configuration.ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ConnectionString,
                PrimaryTenantId = tenant, TenantIds = new[] { tenant }, BackupMode = BackupMode.TenantSpecific, RequestBy = "admin",
                DestinationType = BackupDestinationType.File,
                DestinationDetails = new FileBackupDestination { FilePath = Path.Combine(folder, "backup"), DataFormat = ExportDataFormat.SQL }
            }));

            var details = new NotificationDetails
            {
                NotificationName = "Invoice ready", TenantId = tenant, CreatedBy = user,
                NotificationContent = new TextMessageContent { CreatedBy = user }, NotificationDestination = new EmailDestination { CreatedBy = user }
            };
            NotificationConfigurationManager.ConfigureNotificationMaster(details);
            NotificationConfigurationManager.ConfigureEmailDetails(details, new EmailDetails { Sender = "billing@norbevex.test", SmtpAddress = "127.0.0.1", PortNumber = smtp, SmtpUserName = "mailer", SmtpPassword = "secret", Subject = "Invoice", Content = "Your invoice, {{Name}}", CreatedBy = user });
            // The placeholder Name=Ada fills the "{{Name}}" in the configured content, giving the
            // "Your invoice, Ada" text that the email test expects.
            NotificationManagerDetails.ProcessAndSendBatchNotification(details.NotificationId, tenant,
                new List<NotificationPlaceholder> { new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Name", "Ada" } } } },
                new BatchEmailDestination
                {
                    CreatedBy = user,
                    CommonNotificationDestination = new EmailDestination { SenderAddress = "billing@norbevex.test", SmtpAddress = "127.0.0.1", PortNumber = smtp, SmtpUserName = "mailer", SmtpPassword = "secret" },
                    NotificationDestinations = new List<INotificationDestination> { new EmailDestination { RecipientAddress = "ada@acme.test" } }
                });

        }
    }

    /// <summary>The input finder the test's workflow names: each order's input is its tenant.</summary>
    public class OrderInputFinder : IWorkFlowInputFinder
    {
        public Dictionary<string, IWorkflowInput> GetMappingObjects(List<string> mapIds, string workFlowId)
        {
            // Every map id gets the product admin tenant, whatever the workflow id; the overload
            // below also ignores its tenant id.
            return mapIds.ToDictionary(id => id, id => (IWorkflowInput)new WorkflowInput { TenantId = NorbeVex.Library.ProductAdminConstants.ProductAdminTenantId });
        }

        public Dictionary<string, IWorkflowInput> GetMappingObjects(List<string> mapIds, string workFlowId, string tenantId)
        {
            return GetMappingObjects(mapIds, workFlowId);
        }
    }

    /// <summary>
    /// xUnit makes one StartedBackground, before the first test, and shares it with every test in
    /// this class, so each test waits on the same running program.
    /// </summary>
    public class BackgroundHostTests : IClassFixture<StartedBackground>
    {
        private readonly StartedBackground background;

        public BackgroundHostTests(StartedBackground background)
        {
            this.background = background;
        }

        /// <summary>Polls the stand-in until the query gives the expected value or 60 seconds pass.</summary>
        private static string Await(string expected, string sql, string parameter = null)
        {
            string value = null;
            // At most 120 reads with 500 ms sleeps in between gives about 60 seconds. The loop
            // stops once the value matches, and the last value read is returned so that a failed
            // Assert.Equal shows it.
            for (int i = 0; i < 120 && value != expected; i++, Thread.Sleep(500))
            {
                value = SqlServerStandIn.Scalar(sql, parameter);
            }

            return value;
        }

        [Fact]
        public void BillingPassEndsAtTheLicenceRefusalOfTheTenantService()
        {
            // The refusal comes from the tenant DAL's constructor (BaseDAL), wrapped by the DAL factory's CreateInstance.
            string log = Path.Combine(background.Folder, "background.log");
            // Waits up to 60 seconds until the log mentions TenantService.SearchTenantDetails.
            for (int i = 0; i < 120 && !(File.Exists(log) && File.ReadAllText(log).Contains("TenantService.SearchTenantDetails")); i++) Thread.Sleep(500);

            // The (.|\n)* parts let the match span lines, and they require the three names to
            // appear in this order.
            Assert.Matches(@"TargetInvocationException(.|\n)*TenantService\.SearchTenantDetails(.|\n)*BillingSchedulerEngine\.ProcessTrialAndSubscriptionEndedNotification", File.ReadAllText(log));
        }

        [Fact]
        public void BackupRequestIsExportedAndCompleted()
        {
            Assert.Equal("Completed", Await("Completed", "SELECT BackupStatus FROM BackupRequest WHERE RequestId = @p", background["backup"]));
            // The export is written under the fixture's folder, and it must contain the
            // notification that EnterWork configured.
            Assert.Contains("Invoice ready", File.ReadAllText(Path.Combine(background.Folder, "backup", "dbo_NotificationMaster.SQL")));
        }

        [Fact]
        public void QueuedBatchEmailIsSentToItsSmtpServer()
        {
            string message;
            // TryTake returns false when no message arrives within 60 seconds.
            Assert.True(background.Smtp.Messages.TryTake(out message, TimeSpan.FromSeconds(60)));
            Assert.Contains("Your invoice, Ada", message);
        }

        [Fact]
        public void NewWorkflowRequestStartsItsWorkflow()
        {
            Assert.Equal("Completed", Await("Completed", "SELECT Status FROM WorkflowRequest WHERE MapId = 'order-1'"));
            Assert.Equal("Started", Await("Started", "SELECT InstanceStatus FROM WFInstance WHERE MapId = 'order-1'"));
        }

        [Fact]
        public void OpenTrackingRowOfTheManualTaskIsTakenAndLeftOpenByATrackingCycle()
        {
            // The review's start writes and audits the row; a cycle stamps it with its tracking id, finds the task not
            // completable, opens it again and audits that.
            Assert.Equal("Open", Await("Open", "SELECT Status FROM WFTracking WHERE MapId = 'order-1' AND TrackingId IS NOT NULL"));
            // The CASE gives 'audited' only for two or more audit rows, meaning the start's audit
            // plus the tracking cycle's; otherwise it gives NULL and the wait continues.
            Assert.Equal("audited", Await("audited", "SELECT CASE WHEN COUNT(*) > 1 THEN 'audited' END FROM WFTrackAudit A JOIN WFTracking T ON T.WFTaskInstanceRunId = A.WFTaskInstanceRunId WHERE T.MapId = 'order-1'"));
        }
    }
}

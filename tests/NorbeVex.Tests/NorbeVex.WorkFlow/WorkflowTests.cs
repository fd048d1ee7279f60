/*
 * Runs the workflow engine end to end on the SQL Server database: tests publish a definition,
 * start an instance for an order id and check the routed tasks and statuses as they are saved and
 * reloaded. Helpers build definitions from Start, manual or automatic, and Close tasks joined by
 * routers that carry conditions, then save them through the definition service. The fields give
 * each test instance a fresh tenant and entity id, and the constructor signs in on the thread with
 * Edit_WorkflowDesign, so service calls that read the principal see that tenant. Other tests call
 * parts directly: condition expressions, the event scheduler's workflow job, activity storage, the
 * actor repository and the designer's temporary definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.EventScheduler.Services;
using NorbeVex.Library;
using NorbeVex.Library.Expressions;
using NorbeVex.Rules.Core;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using NorbeVex.WorkFlow;
using NorbeVex.WorkFlow.Activities;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.Service;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.WorkFlow
{
    /// <summary>
    /// An order approval workflow (Start, the manual Review, Close) stored in the SQL Server
    /// stand-in, started for an order and moved on by the review's outcome; each test signs in as
    /// a tenant of its own and names a workflow of its own.
    /// </summary>
    public class WorkflowTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own tenant id and its
        /// data never meets another test's.
        /// </summary>
        private readonly string tenantId = Guid.NewGuid().ToString();

        /// <summary>
        /// The entity id instances are keyed by; Reload finds the active instance through it.
        /// </summary>
        private readonly string mapId = "order-" + Guid.NewGuid();

        public WorkflowTests()
        {
            // Fails early if no database connection string is set, before any service touches the
            // database.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            SignIn("Edit_WorkflowDesign");
        }

        private void SignIn(params string[] privileges)
        {
            // The principal's tenant is tenantId and its user wf-user, named wanda, with the
            // GR$Product_Admin role, the given privileges and an empty dictionary as the last
            // argument.
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity(tenantId, "wf-user", "wanda"), new[] { "GR$Product_Admin" }, privileges, null, new Dictionary<string, string>());
        }

        private static string NameOf(string wfId)
        {
            // Reads the workflow by id with a null tenant argument and returns its name.
            return new WorkflowService().GetWorkflow(wfId, null).Name;
        }

        /// <summary>The default definition: Start routes to Review, Review to Close when the condition holds.</summary>
        private static string PublishApproval(ITaskCondition reviewToClose)
        {
            // The GUID in the name keeps saves unique; a repeated name is refused, as the last
            // test shows.
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Approval " + Guid.NewGuid(), Description = "Order approval" });
            var start = new StartTaskDefinition { TaskCode = "Start", TaskName = "Start" };
            // The manual Review task names its activity both as an object and by type and assembly
            // name.
            var review = new ManualTaskDefinition
            {
                TaskCode = "Review", TaskName = "Review", TaskActivityDefinition = new StartTaskActivityDefinition(),
                TypeName = typeof(StartTaskActivityDefinition).FullName, AssemblyName = "NorbeVex.WorkFlow"
            };
            var close = new CloseTaskDefinition { TaskCode = "Close", TaskName = "Close" };
            // Version 1 of a definition tied to the saved workflow through WfId.
            var definition = new WorkflowDefinition { WfId = new Guid(wfId), Version = 1, CreatedBy = "wf-user" };
            definition.WorkflowItemDefinitions.AddRange(new IWorkflowItemDefinition[]
            {
                start, review, close, Route(start, review, new TrueOrFalseTaskExpressConditions(true)), Route(review, close, reviewToClose)
            });
            new WorkflowDefinitionService().SaveWorkflowDefinition(definition);
            return wfId;
        }

        private static TaskRouterDefinition Route(TaskDefinition from, TaskDefinition to, ITaskCondition condition)
        {
            var router = new TaskRouterDefinition { RouterName = from.TaskCode + " to " + to.TaskCode };
            // Each router has one routing condition from the source task's id to the target task's
            // id, both taken from the definitions' TaskId values.
            router.RoutingTable.RoutingConditions.Add(new RoutingConditions { InputTaskIds = new List<Guid> { from.TaskId }, OutputTaskIds = new List<Guid> { to.TaskId }, Condition = condition });
            return router;
        }

        /// <summary>Start, an automatic task sending a notification the tenant lacks, Close.</summary>
        private static string PublishNotifying(bool handleFailure)
        {
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Notify " + Guid.NewGuid(), Description = "Order notice" });
            var start = new StartTaskDefinition { TaskCode = "Start", TaskName = "Start" };
            // Notify is an automatic task whose notification name is unique, so the tenant has no
            // such notification and the activity fails; handleFailure is stored as "True" or
            // "False".
            var notify = new AutoTaskDefinition
            {
                TaskCode = "Notify", TaskName = "Notify", TaskActivityDefinition = new NotificationActivityDefinition(),
                TypeName = typeof(NotificationActivityDefinition).FullName, AssemblyName = "NorbeVex.WorkFlow",
                ActivityProperties = new Dictionary<string, ActivityProperty>
                {
                    { NotificationActivityConstants.NotificationName, new ActivityProperty { Name = NotificationActivityConstants.NotificationName, Value = "Order shipped " + Guid.NewGuid() } },
                    { NotificationActivityConstants.HandleExceptionInNotificationActivity, new ActivityProperty { Name = NotificationActivityConstants.HandleExceptionInNotificationActivity, Value = handleFailure.ToString() } }
                }
            };
            var close = new CloseTaskDefinition { TaskCode = "Close", TaskName = "Close" };
            var definition = new WorkflowDefinition { WfId = new Guid(wfId), Version = 1, CreatedBy = "wf-user" };
            definition.WorkflowItemDefinitions.AddRange(new IWorkflowItemDefinition[]
            {
                start, notify, close, Route(start, notify, new TrueOrFalseTaskExpressConditions(true)), Route(notify, close, new TrueOrFalseTaskExpressConditions(true))
            });
            new WorkflowDefinitionService().SaveWorkflowDefinition(definition);
            return wfId;
        }

        private WorkflowInstanceService StartFor(string wfId, string entityId = null)
        {
            // entityId defaults to mapId; a test that starts two instances passes distinct ids.
            // Start runs the definition from its Start task until it waits or ends.
            WorkflowInstanceService instance = WorkflowInstanceService.CreateInstance(tenantId, wfId, entityId ?? mapId, new WorkflowInput { TenantId = tenantId }, "wf-user");
            instance.Start();
            return instance;
        }

        /// <summary>The entity's instance as a later request finds it: by the entity's id.</summary>
        private WorkflowInstanceService Reload()
        {
            // Finds the entity's active instance; once the instance has completed this returns
            // null, as a test below checks.
            return WorkflowInstanceService.GetInstance(mapId, new WorkflowInput { TenantId = tenantId });
        }

        private static string[] Codes(WorkflowInstanceService instance)
        {
            // The task codes in the order the tasks were routed.
            return instance.Instance.RoutedTasks.Select(t => t.Task.TaskDefinition.TaskCode).ToArray();
        }

        [Fact]
        public void ADefinitionStartedForAnEntityWaitsAtItsFirstManualTask()
        {
            WorkflowInstanceService started = StartFor(PublishApproval(new TaskExpressionCondition("O:Review.Approved")));

            // Waiting at Review leaves the instance in the "Started" status.
            Assert.Equal("Started", started.Instance.Status);
            Assert.Equal(new[] { "Start", "Review" }, Codes(started));
            // The Start task records the statuses Routed, Started, Executed and Completed in that
            // order.
            Assert.Equal(new[] { "Routed", "Started", "Executed", "Completed" }, started.Instance.RoutedTasks[0].ExecutionStatus);

            WorkflowInstanceService reloaded = Reload();
            Assert.Equal(started.Instance.Id, reloaded.Instance.Id);
            // The reloaded instance has exactly one active Review task, and it sits at Started.
            WorkflowTaskInstanceService review = reloaded.GetActiveTaskInstanceService("Review").Single();
            Assert.Equal("Started", review.TaskInstance.CurrentExecutionStatus);
        }

        [Fact]
        public void CompletingTheManualTaskMovesTheInstanceOnToItsClose()
        {
            StartFor(PublishApproval(new TaskExpressionCondition("O:Review.Approved")));

            WorkflowInstanceService reloaded = Reload();
            // The outcome Approved makes "O:Review.Approved" true, so the router moves on to Close
            // and the instance completes.
            reloaded.ChangeTaskOutcomes("Review", new[] { "Approved" });

            Assert.Equal("Completed", reloaded.Instance.Status);
            Assert.Equal(new[] { "Start", "Review", "Close" }, Codes(reloaded));
            // A completed instance is no longer the entity's active one.
            Assert.Null(Reload());
        }

        [Fact]
        public void AnEventWhoseScheduleRunsTheWorkflowJobStartsTheWorkflowForItsSubject()
        {
            string wfId = PublishApproval(new TaskExpressionCondition("O:Review.Approved"));
            string eventId = Guid.NewGuid().ToString();
            // The job is enabled and names the WFEventHandler type with its assembly.
            string jobId = new SchedulerService().AddJob(new Job { Name = "Start approval", JobType = "NorbeVex.DefaultActivities.WFEventHandler, NorbeVex.WorkFlow", CreatedBy = "wf-user", Status = true });
            // Links the event id to the job for this tenant, so registering the event runs the
            // job.
            new EventSchedulerService().AddEventJob(eventId, jobId, tenantId);

            // WFJobParameter names the workflow by its name and takes the entity id from the event
            // through the XPath "/Event/SubjectId", so the instance is keyed by mapId.
            EventRegisterProxy.RegisterEvent(new Event
            {
                EventId = eventId, TenantId = tenantId, UserId = "wf-user", SubjectId = mapId, SubjectType = "Order",
                NotificationEventParameter = new WFJobParameter { WFName = NameOf(wfId), MapIdXPath = "/Event/SubjectId" }
            });

            // Reload finds the instance by mapId, waiting at Review, so the job started the
            // workflow for the event's subject.
            Assert.Equal(new[] { "Start", "Review" }, Codes(Reload()));
        }

        [Fact]
        public void ARuleDrivenTransitionAsksTheTenantsRuleSet()
        {
            // The business rule condition runs the named rule set in the instance tenant's
            // sandbox; one the tenant lacks stops the transition and reaches the caller.
            StartFor(PublishApproval(new BusinessRuleExpressionCondition("OrderApprovalRule = Yes")));
            WorkflowInstanceService reloaded = Reload();

            // The missing rule set escapes ChangeTaskOutcomes as RulesetNotFound, and its message
            // names both the rule set and the tenant.
            var missing = Assert.Throws<RulesetNotFound>(() => reloaded.ChangeTaskOutcomes("Review", new[] { "Approved" }));

            Assert.Contains("OrderApprovalRule", missing.Message);
            Assert.Contains(tenantId, missing.Message);
            // After the failure the instance is still waiting and Close was never routed.
            Assert.Equal("Started", reloaded.Instance.Status);
            Assert.DoesNotContain("Close", Codes(reloaded));
        }

        [Fact]
        public void AnOutcomeConditionHoldsTheRouteUntilItsOutcomeIsGiven()
        {
            StartFor(PublishApproval(new TaskExpressionCondition("O:Review.Approved")));

            WorkflowInstanceService reloaded = Reload();
            // Rejected leaves "O:Review.Approved" false, so nothing moves on.
            reloaded.ChangeTaskOutcomes("Review", new[] { "Rejected" });

            Assert.Equal("Started", reloaded.Instance.Status);
            Assert.Equal(new[] { "Start", "Review" }, Codes(reloaded));
        }

        [Fact]
        public void TaskConditionsCombineOutcomesAndExecutionStatusesOfTheLatestRuns()
        {
            // A task instance built by hand, with nothing saved; conditions read only its outcomes
            // and execution statuses.
            var review = new WorkflowTaskInstance(Guid.NewGuid(), 1) { Task = new WorkflowTask { TaskDefinition = new TaskDefinition { TaskCode = "Review" } }, StartTime = DateTime.Now };
            review.OutComes.Add("Approved");
            review.ExecutionStatus.AddRange(new[] { "Routed", "Started", "Executed" });
            var instance = new WorkflowInstance { RoutedTasks = new List<WorkflowTaskInstance> { review } };

            // O: tests a task's outcomes and E: its execution statuses; terms combine with and,
            // or, not and parentheses.
            Assert.True(new TaskExpressionCondition("O:Review.Approved and E:Review.Executed").Evaluate(instance));
            Assert.True(new TaskExpressionCondition("not (O:Review.Rejected or E:Review.Expired)").Evaluate(instance));
            // Started is among Review's statuses, so "not E:Review.Started" is false and so is the
            // whole expression.
            Assert.False(new TaskExpressionCondition("O:Review.Approved and not E:Review.Started").Evaluate(instance));
            // A task code with no routed task evaluates to false rather than throwing.
            Assert.False(new TaskExpressionCondition("O:Check.Approved").Evaluate(instance));

            // An unbalanced parenthesis, or a term without an O: or E: prefix, throws
            // SyntaxException when evaluated.
            Assert.Throws<SyntaxException>(() => new TaskExpressionCondition("(O:Review.Approved").Evaluate(instance));
            Assert.Throws<SyntaxException>(() => new TaskExpressionCondition("Review.Approved").Evaluate(instance));
        }

        [Fact]
        public void AFailingActivityLeavesItsTaskErroredWithItsExceptionKeptUnlessTheTaskHandlesTheFailure()
        {
            // Both instances run in this one test, so each gets its own entity id.
            WorkflowInstanceService failed = StartFor(PublishNotifying(false), mapId + "-a");
            WorkflowTaskInstance notify = failed.Instance.RoutedTasks.Last();
            // The failed Notify task is Errored while the instance stays Started, and the
            // exception details saved for that task instance mention Notify.
            Assert.Equal("Errored", notify.CurrentExecutionStatus);
            Assert.Equal("Started", failed.Instance.Status);
            Assert.Contains(new WorkflowService().GetWorkflowExceptionDetails(notify.Id.ToString()), m => m.Contains("Notify"));

            // With the failure handled, routing goes on through Close and the instance completes.
            WorkflowInstanceService handled = StartFor(PublishNotifying(true), mapId + "-b");
            Assert.Equal(new[] { "Start", "Notify", "Close" }, Codes(handled));
            Assert.Equal("Completed", handled.Instance.Status);
        }

        [Fact]
        public void ATenantDeletesItsOwnActivity()
        {
            var service = new ActivityService();
            var activity = new ActivityDetails { WorkflowId = Guid.NewGuid(), TenantId = tenantId, Name = "Ship", Description = "Ships the order", TypeName = typeof(NotificationActivity).FullName, AssemblyName = "NorbeVex.WorkFlow", CreatedBy = "wf-user" };
            // CreateActivity returns the new activity's id.
            string id = service.CreateActivity(activity).ToString();

            service.DeleteActivity(activity.WorkflowId.ToString(), id);

            // After deletion, a lookup by workflow id and activity id returns null.
            Assert.Null(service.GetActivity(activity.WorkflowId.ToString(), id));
        }

        [Fact]
        public void AnActivityFoundByTypeIsTheTenantsOwnBeforeTheSharedOne()
        {
            var service = new ActivityService();
            // The shared activity has no workflow or tenant; the unique type name keeps other
            // tests' activities out of the lookup.
            var shared = new ActivityDetails { Name = "Ship", TypeName = "Ship" + Guid.NewGuid(), AssemblyName = "NorbeVex.WorkFlow", CreatedBy = "wf-user" };
            service.CreateActivity(shared);
            var own = new ActivityDetails { WorkflowId = Guid.NewGuid(), TenantId = tenantId, Name = "Ship", TypeName = shared.TypeName, AssemblyName = "NorbeVex.WorkFlow", CreatedBy = "wf-user" };
            service.CreateActivity(own);

            // Looked up by workflow id, type name and assembly, the tenant's own activity wins
            // over the shared one with the same type.
            Assert.Equal(own.Id, service.GetActivity(own.WorkflowId.ToString(), own.TypeName, own.AssemblyName).Id);
        }

        [Fact]
        public void ARoleFirstAskedForInALaterCallStillGetsItsUsers()
        {
            // Keeps the registered role service so finally can register it again after the
            // recording service has taken its place.
            object roleService = ServiceLocator.GetServiceImplementation(typeof(IRoleService));
            var roles = new RecordingService<IRoleService>();
            try
            {
                roles.Results["GetUsersInRole"] = new[] { "u1" };
                var actors = new ActorRepository();
                foreach (string role in new[] { "Reviewer", "Approver" })
                {
                    // Each pass resets the stratified answer to an empty dictionary, while
                    // GetUsersInRole keeps answering u1.
                    roles.Results["GetUsersInRoleByTenantStratification"] = new Dictionary<string, List<string>>();
                    // One repository is asked for a different role on each pass, and both passes
                    // must get u1, the second role included.
                    Assert.Equal(new[] { "u1" }, actors.GetUserIdsForRoles(tenantId, new[] { role }));
                }
            }
            finally
            {
                ServiceLocator.RegisterInstance(typeof(IRoleService), roleService, typeof(IRoleService).Name);
            }
        }

        [Fact]
        public void ADesignWhoseConnectedStepWasDeletedIsStillSaved()
        {
            // Creating designs also needs Add_WorkflowDesign.
            SignIn("Add_WorkflowDesign", "Edit_WorkflowDesign");
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Design " + Guid.NewGuid(), Description = "Order design" });
            var designer = new WorkflowDefinitionService();
            // Creating a temporary definition returns an object whose DefinitionId the designer
            // calls use.
            string defId = designer.CreateTemporaryWorkflowDefinition(wfId, null, tenantId, "wf-user", true).DefinitionId.ToString();
            string start = Guid.NewGuid().ToString(), close = Guid.NewGuid().ToString();
            designer.CreateTaskDefinition(defId, start, WFTaskType.Start);
            designer.CreateTaskDefinition(defId, close, WFTaskType.Close);
            // Connects start to close and then deletes start, leaving a router whose source step
            // is gone.
            designer.AddRouterConnections(defId, Guid.NewGuid().ToString(), start, close, false);
            designer.DeleteTaskDefinition(defId, start);

            // Saving must succeed despite the dangling connection.
            designer.SaveWorkflowDefinition(defId, "wf-user");

            // Only the Close task is left, under the code EndStep.
            Assert.Equal(new[] { "EndStep" }, designer.GetWorkflowDefinitionUnCached(defId).WorkflowItemDefinitions.OfType<TaskDefinition>().Select(t => t.TaskCode));
        }

        [Fact]
        public void AStoredActorInputWithACommaLoadsAsOneInput()
        {
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Actors " + Guid.NewGuid(), Description = "Order actors" });
            var definition = new WorkflowDefinition { WfId = new Guid(wfId), Version = 1, CreatedBy = "wf-user" };
            // The first actor input contains a comma.
            definition.WorkflowItemDefinitions.Add(new ManualTaskDefinition { TaskCode = "Review", TaskName = "Review", ActorDefinition = new DynamicTaskActorDefinition { Inputs = { "Smith, John", "Sales" } } });
            new WorkflowDefinitionService().SaveWorkflowDefinition(definition);

            var review = new WorkflowDefinitionService().GetWorkflowDefinitionUnCached(definition.DefinitionId.ToString()).WorkflowItemDefinitions.OfType<ManualTaskDefinition>().Single();
            // The inputs load back as the same two values, with the comma kept inside the first.
            Assert.Equal(new object[] { "Smith, John", "Sales" }, ((DynamicTaskActorDefinition)review.ActorDefinition).Inputs);
        }

        [Fact]
        public void TheEngineRefusesWhatItCannotRun()
        {
            string wfId = new WorkflowService().SaveWorkflow(new WorkflowModel { Name = "Bare " + Guid.NewGuid(), Description = "no definition" });
            // A workflow with no saved definition cannot be instanced; the message says the
            // definition is not found.
            var noDefinition = Assert.Throws<WorkFlowException>(() => WorkflowInstanceService.CreateInstance(tenantId, wfId, mapId, null, "wf-user"));
            Assert.Contains("definition is not found", noDefinition.Message);

            // An unknown instance id throws WorkFlowException rather than returning null.
            Assert.Throws<WorkFlowException>(() => WorkflowInstanceService.GetInstance(Guid.NewGuid(), null));
            // Saving a second workflow with an existing workflow's name throws
            // DuplicateWorkflowNameException.
            Assert.Throws<DuplicateWorkflowNameException>(() => new WorkflowService().SaveWorkflow(new WorkflowModel { Name = new WorkflowService().GetWorkflow(wfId, tenantId).Name, Description = "again" }));

            // With only View_WorkflowDesign the user may not save definitions, which the
            // constructor's Edit_WorkflowDesign allowed.
            SignIn("View_WorkflowDesign");
            Assert.Throws<UnauthorizedAccessException>(() => new WorkflowDefinitionService().SaveWorkflowDefinition(new WorkflowDefinition { WfId = new Guid(wfId), Version = 1 }));
        }
    }
}

/*
 * Exercises the service layer's permission rules, metering, global variables, tenant and
 * data-scope filtering, and role caching against the test configuration and the database behind
 * SqlServerStandIn. The permission checks, the tenant filter and the interceptors read
 * Thread.CurrentPrincipal, so each test sets the principal it needs before calling in. Access
 * control and data management services are replaced by RecordingService instances that are created
 * only for their constructors' effects. DataScopeService instead answers every call with one fixed
 * data scope. The three global variable providers return "O'Neil", "500" and an empty string.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Runtime.Remoting.Messaging;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.GlobalVariables;
using NorbeVex.Services.AccessControlManagement;
using NorbeVex.Services.EntityFrameWork.Interceptors;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.EntityFrameWork.Interceptors;
using NorbeVex.ServiceContracts.GlobalVariableManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using ProjectManagement.Model;
using ProjectManagement.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.Services
{
    /// <summary>The service the tests' EntityPermission section gives a rule and metering.</summary>
    public interface IOrderService
    {
        /// <summary>
        /// The tests refer to this interface only by its full name,
        /// "NorbeVex.Tests.Services.IOrderService", and by operation names. Cancel and Ship are
        /// also passed, although the interface declares only Approve.
        /// </summary>
        void Approve();
    }

    public class CustomerNameVariable : IGlobalVariableProvider
    {
        /// <summary>
        /// Returns a name containing an apostrophe. When it is substituted inside SQL quotes, the
        /// apostrophe is doubled to "O''Neil".
        /// </summary>
        public object GetGlobalVariableValue() { return "O'Neil"; }
    }

    public class OrderLimitVariable : IGlobalVariableProvider
    {
        /// <summary>
        /// Returns the number as text. When it is substituted into a query, it is written without
        /// quotes, as 500.
        /// </summary>
        public object GetGlobalVariableValue() { return "500"; }
    }

    public class EmptyVariable : IGlobalVariableProvider
    {
        /// <summary>
        /// Returns an empty string, so this provider yields no value.
        /// </summary>
        public object GetGlobalVariableValue() { return string.Empty; }
    }

    /// <summary>An access control service whose every privilege on an entity has the one data scope given.</summary>
    public class DataScopeService : RecordingService<IAccessControlService>
    {
        /// <summary>
        /// The select list put into the filter of every data scope this service returns.
        /// </summary>
        private readonly string selectList;

        public DataScopeService(string selectList) { this.selectList = selectList; }

        /// <summary>
        /// Answers any call, whatever the method, with a null return value. The out-argument array
        /// echoes the call's first two arguments, then adds a DataScope whose filter carries the
        /// select list and an EntityBasedDataScope with an empty bridge filter. The count of 4 must
        /// match that array's length.
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(null, new object[] { call.Args[0], call.Args[1], new DataScope { Filter = new Filter { SelectList = selectList } }, new EntityBasedDataScope { BridgeFilter = new Filter() } }, 4, call.LogicalCallContext, call);
        }
    }

    public class ServiceRuleTests
    {
        /// <summary>
        /// Replaces the thread's principal with tenant "tenant-1", user "user-1" and name "anna",
        /// no roles, and the given privileges. Called with no arguments, it leaves the user with no
        /// privileges. The tenant id is the value the tenant-filter tests expect in the rewritten
        /// query.
        /// </summary>
        private static void SignIn(params string[] privileges)
        {
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity("tenant-1", "user-1", "anna"), new string[0], privileges, null, new Dictionary<string, string>());
        }

        [Fact]
        public void AnOperationsRuleIsCheckedAgainstTheUsersPrivileges()
        {
            // P: words reach the services' permission expression through the unity registration.
            SignIn("Approve_Order");
            // IsConfigured reports whether the operation has a rule at all. CheckPermission
            // evaluates that rule against the current principal's privileges.
            Assert.True(BLSecurityManager.IsConfigured("NorbeVex.Tests.Services.IOrderService", "Approve"));
            Assert.True(BLSecurityManager.CheckPermission("NorbeVex.Tests.Services.IOrderService", "Approve"));
            // NOT takes one operand: the rule lets in a viewer who is no approver, and no approver.
            Assert.False(AuthorizationManager.CheckRule("NOT P:Approve_Order AND P:View_Order", Thread.CurrentPrincipal));

            // With only View_Order, the Approve rule fails. The same expression now holds: NOT of
            // the missing privilege is true, and P:View_Order is true.
            SignIn("View_Order");
            Assert.False(BLSecurityManager.CheckPermission("NorbeVex.Tests.Services.IOrderService", "Approve"));
            Assert.True(AuthorizationManager.CheckRule("NOT P:Approve_Order AND P:View_Order", Thread.CurrentPrincipal));
            // An operation with no rule is open.
            Assert.True(BLSecurityManager.CheckPermission("NorbeVex.Tests.Services.IOrderService", "Cancel"));
            // Cancel has no configured rule, so CheckPermission lets it through while IsConfigured
            // reports false.
            Assert.False(BLSecurityManager.IsConfigured("NorbeVex.Tests.Services.IOrderService", "Cancel"));
        }

        [Fact]
        public void AnOperationsMeteringComesWithItsUsageMode()
        {
            // Metering details are looked up by interface name and operation. Approve increments
            // the "Approvals" usage, Cancel decrements, and an operation without metering gives
            // null rather than throwing.
            MeteringDetail approve = BLMeteringManager.GetMeteringDetails("NorbeVex.Tests.Services.IOrderService", "Approve");
            Assert.Equal("Approvals", approve.UsageCode);
            Assert.Equal(UsageMode.Increment, approve.UsageMode);
            Assert.Equal(UsageMode.Decrement, BLMeteringManager.GetMeteringDetails("NorbeVex.Tests.Services.IOrderService", "Cancel").UsageMode);
            Assert.Null(BLMeteringManager.GetMeteringDetails("NorbeVex.Tests.Services.IOrderService", "Ship"));
        }

        [Fact]
        public void GlobalVariablesResolveThroughTheirConfiguredProviders()
        {
            // The service comes from the service locator. "customername" resolves to the provider
            // value "O'Neil", and an unknown name gives null rather than an exception.
            IGlobalVariableService service = ServiceLocator.Resolve<IGlobalVariableService>();
            Assert.Equal("O'Neil", service.GetGlobalVariableByName("customername").VariableValue);
            Assert.Null(service.GetGlobalVariableByName("Unknown"));
            // A provider without a value is an error when asked by name, and left out of the set.
            Assert.Throws<GlobalVariablesException>(() => service.GetGlobalVariableByName("Region"));
            Assert.False(service.GetAllGlobalVariableValues().ContainsKey("Region"));
        }

        [Fact]
        public void AQuerysQuotedVariablesTakeTheirValues()
        {
            // Each quoted word that names a variable is replaced. The string value keeps its
            // quotes and has its apostrophe doubled, the numeric "500" loses its quotes, and
            // 'Region', which has no value, stays as written.
            string query = GlobalVariablesHelper.TransformGlobalVariables("SELECT * FROM Orders WHERE Customer = 'CustomerName' AND Amount < 'OrderLimit' AND Region = 'Region'");
            Assert.Equal("SELECT * FROM Orders WHERE Customer = 'O''Neil' AND Amount < 500 AND Region = 'Region'", query);
            // An empty query gives null, not an empty string.
            Assert.Null(GlobalVariablesHelper.TransformGlobalVariables(string.Empty));
        }

        [Fact]
        public void AnEntityQuerysOwnFilterGetsTheUsersTenant()
        {
            // With no privileges, the principal still carries tenant-1, which is the value written
            // into the filter.
            SignIn();
            string query = new SqlServerQueryParser().TransformQuery("SELECT [E].[Id] FROM [dbo].[Orders] AS [E] WHERE [E].[Status] = 1",
                null, new EntityMetaData { SchemaTableName = "Orders", TenantIdColumnName = "TenantId" }, false, true);
            // The tenant condition is joined to the existing WHERE with AND, on alias [E], with
            // the tenant id quoted as text.
            Assert.Contains("WHERE [E].[Status] = 1 AND [E].[TenantId]='tenant-1'", query);
        }

        [Fact]
        public void AnEntitysScalarQueryWithoutADataScopeGetsTheUsersTenant()
        {
            // The user holds the view privilege, but the access control service gives no data scope.
            SignIn("View_Orders");
            // The object is created and discarded, so any effect comes from its constructor. No
            // result is set on it, which leaves the query without a data scope.
            new RecordingService<IAccessControlService>();
            // GetEntityMetaData answers with the Orders metadata, which names TenantId as the
            // tenant column.
            new RecordingService<IDataManagementService>().Results["GetEntityMetaData"] = new EntityMetaData { SchemaTableName = "Orders", TenantIdColumnName = "TenantId" };
            // The SQL Server parser is registered under the name "IQueryParserService" for the
            // interceptor to resolve.
            ServiceLocator.RegisterInstance(typeof(IQueryParserService), new SqlServerQueryParser(), "IQueryParserService");
            var command = new SqlCommand("SELECT COUNT(1) FROM [dbo].[Orders] AS [E] WHERE [E].[Status] = 1");
            // The context carries a CelloDbContext that names the privilege "View_Orders" and the
            // entity "Orders".
            var context = new DbCommandInterceptionContext<object>().WithDbContext(new CelloDbContext(new SqlConnection(), "View_Orders", "Orders", false, true, false));
            // The interceptor is called directly, not through DbInterception, and rewrites
            // command.CommandText in place.
            new DataSecurityInterceptor().ScalarExecuting(command, context);
            Assert.Contains("AND [E].[TenantId]='tenant-1'", command.CommandText);
        }

        [Fact]
        public void AGlobalRoleDroppedFromTheCacheIsCachedAgainOnTheNextRead()
        {
            // This assertion fails the test at once if no connection string is available.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // CheckPrivilege answers true for any privilege the role service checks.
            new RecordingService<IAccessControlService>().Results["CheckPrivilege"] = true;
            var roles = new RoleService();
            // The first read fills the cache, including the per-role entry "Role_GR$Tenant_Admin".
            roles.GetAllGlobalRoleDetails();
            // As DeleteRole does: the role's entry goes, its id stays in the global list.
            CelloCacheManager.RemoveFromCache("Role_GR$Tenant_Admin");
            // This second read must notice that the per-role entry is missing and store it again.
            roles.GetAllGlobalRoleDetails();
            Assert.NotNull(CelloCacheManager.GetData("Role_GR$Tenant_Admin"));
        }

        [Fact]
        public void ReadingOneGlobalRoleLeavesTheGlobalRoleListWhole()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            new RecordingService<IAccessControlService>().Results["CheckPrivilege"] = true;
            var roles = new RoleService();
            // Both the global list and the one role's entry are removed, so the read by id starts
            // from an empty cache. The full read afterwards must still include the other global
            // role, GR$Product_Admin.
            CelloCacheManager.RemoveFromCache("GlobalRoles");
            CelloCacheManager.RemoveFromCache("Role_GR$Tenant_Admin");
            roles.GetRoleDetailsByRoleId("GR$Tenant_Admin");
            Assert.Contains(roles.GetAllGlobalRoleDetails(), r => r.RoleId == "GR$Product_Admin");
        }

        [Fact]
        public void AnEditSavedUnderADataScopeIsCheckedFirstAndStored()
        {
            // The tests' configuration runs the scope query first (PreExecuteDataScopeQuery); the save runs in a transaction.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // A fresh Guid serves as the tenant id, the user id and CreatedBy.
            Guid tenant = Guid.NewGuid();
            // A GenericPrincipal with no roles. Its identity carries the tenant id that the
            // data-scope query filters on.
            Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(new SignalRIdentity(tenant.ToString(), tenant.ToString(), "anna"), new string[0]);
            var project = new Project { Id = Guid.NewGuid(), TenantId = tenant, ProjectName = "Harbour", StartDate = DateTime.Today, EndDate = DateTime.Today, CreatedBy = tenant, CreatedOn = DateTime.Now };
            // The project is inserted before the interceptor is added, through a context that
            // names no entity or privilege.
            using (var context = DbContextHelper.GetContext<Project>())
            {
                context.Projects.Add(project);
                context.SaveChanges();
            }
            // The select list picks this tenant's project ids, with the Guid concatenated into the
            // text.
            new DataScopeService("select p.Id from Project p where p.TenantId = '" + tenant + "'");
            // Metadata for dbo.Project, with Id as the primary key and TenantId as the tenant
            // column.
            new RecordingService<IDataManagementService>().Results["GetEntityMetaData"] = new EntityMetaData { SchemaTableName = "dbo.Project", PrimaryKeyName = "Id", TenantIdColumnName = "TenantId" };
            var interceptor = new DataSecurityInterceptor();
            // DbInterception.Add applies the interceptor to every context in the process. The
            // finally block removes it even if the save throws.
            DbInterception.Add(interceptor);
            try
            {
                // This context names entity "Project" and privilege "Edit_Project" for the
                // interceptor.
                using (var context = DbContextHelper.GetContext<Project>("Project", "Edit_Project"))
                {
                    // Identifier is set to the Id text, then the entity is attached as Modified,
                    // so SaveChanges issues an UPDATE.
                    project.Identifier = project.Id.ToString();
                    project.ProjectName = "Quay";
                    context.Entry(project).State = EntityState.Modified;
                    context.SaveChanges();
                }
            }
            finally
            {
                DbInterception.Remove(interceptor);
            }
            // The row is read back outside any context. The new name shows that the update passed
            // the scope check and was committed.
            Assert.Equal("Quay", SqlServerStandIn.Scalar("select ProjectName from Project where Id = @p", project.Id.ToString()));
        }
    }
}

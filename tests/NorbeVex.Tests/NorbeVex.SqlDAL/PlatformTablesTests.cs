/*
 * Exercises the platform tables through services from ServiceLocator, static proxies and DAL
 * classes from DALImplementationFactory, on the database behind SqlServerStandIn. Each test seeds
 * the rows it needs. It uses SqlServerStandIn.Scalar with a single @p value, or Execute with @p0,
 * @p1 and so on. Names and ids built from new GUIDs keep one test's rows apart from another's. The
 * constructor runs before each test: it requires a connection string and puts a new principal on
 * the current thread. Several tests then read their tenant and user through UserIdentity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using NorbeVex.DAL.Logger;
using NorbeVex.DAL.ViewManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ProductAnalytics;
using NorbeVex.Model.Logger;
using NorbeVex.Model.ViewManagement;
using NorbeVex.ServiceContracts.ProductAnalytics;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.Logger;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.ServiceProxies.MasterData;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.SqlDAL
{
    /// <summary>
    /// The platform tables of Database/036_SqlDAL.sql through the services that read and write
    /// them, on the SQL Server stand-in.
    /// </summary>
    public class PlatformTablesTests
    {
        public PlatformTablesTests()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // The two arguments are new GUIDs each time and the name is "anna", which the user
            // search test also writes into a log row.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "anna"), new string[0]);
        }

        [Fact]
        public void TheActiveCountriesAreListedByNameAndTheLanguagesWithTheirCodes()
        {
            var countries = CountryProxy.GetAllCountry();
            // Comparing the names with an ordinal-sorted copy checks that they come back in order,
            // without fixing the full list.
            Assert.Equal(countries.Select(c => c.Name).OrderBy(n => n, StringComparer.Ordinal), countries.Select(c => c.Name));
            // The test inserts no countries, so this row and the English language below must
            // already be in the database.
            Assert.Contains(countries, c => c.CountryId == "IN" && c.Name == "India" && c.Status);

            Assert.Contains(LanguageProxy.GetAllLanguages(), l => l.Name == "English" && l.Code == "en-US");
        }

        [Fact]
        public void TheFieldTypesTheMetadataNamesAreListed()
        {
            var types = ServiceLocator.Resolve<IDataManagementService>().GetAllEntityFieldType();
            Assert.Equal("Int", types[DataFieldType.Int].TypeName);
            // The field types are keyed by DataFieldType, and exactly eight must be listed.
            Assert.Equal(8, types.Count);
        }

        [Fact]
        public void AnExceptionSubscriptionIsSavedReadAndDeleted()
        {
            var logger = ServiceLocator.Resolve<ILoggerService>();
            // The save returns the new subscription's id, which the read and delete below use.
            Guid id = logger.SaveExceptionSubscription(new ExceptionSubscription { Name = "Ops", Categories = "General", To = "ops@norbevex.test", NotificationId = Guid.NewGuid(), Status = true, CreatedOn = DateTime.Now, UpdatedOn = DateTime.Now });

            Assert.Equal("ops@norbevex.test", logger.GetExceptionSubscription(id).To);
            logger.DeleteExceptionSubscription(id);
            // Once the subscription is deleted, the read returns null rather than throwing.
            Assert.Null(logger.GetExceptionSubscription(id));
        }

        [Fact]
        public void TheExceptionLogIsSearchedAPageAtATimeWithItsCountsPerSeverity()
        {
            string tenantId = UserIdentity.TenantID;
            // Rows as the logging database listener writes them: the entry, its category and their link.
            SqlServerStandIn.Scalar("INSERT INTO ExceptionCategory (CategoryName) VALUES ('General'); DECLARE @category INT = SCOPE_IDENTITY(); " +
                "INSERT INTO ExceptionLog (EventId, Priority, Severity, Title, [TimeStamp], MachineName, ProcessID, ProcessName, Message, TenantId) VALUES (1, 1, 'Error', 'Failed', GETDATE(), 'web1', '7', 'mono', 'Disk full', @p); " +
                "INSERT INTO ExceptionCategoryLog (CategoryId, LogId) VALUES (@category, SCOPE_IDENTITY()); " +
                "INSERT INTO ExceptionLog (EventId, Priority, Severity, Title, [TimeStamp], MachineName, ProcessID, ProcessName, Message, TenantId) VALUES (2, 1, 'Warning', 'Slow', GETDATE(), 'web1', '7', 'mono', 'Slow answer', @p); " +
                "INSERT INTO ExceptionCategoryLog (CategoryId, LogId) VALUES (@category, SCOPE_IDENTITY())", tenantId);

            // The logger service's search, which then names the entries' tenants and users (licence-checked).
            var result = DALImplementationFactory.Resolve<ILoggerDAL>().SearchLog(new CelloLogEntrySearchCondition { TenantId = tenantId, Offset = 1, PageSize = 1 });
            // PageSize 1 lets only one entry into Items, while TotalCount still counts both rows
            // inserted for this tenant.
            Assert.Equal(2, result.TotalCount);
            Assert.Equal("General", result.Items.Single().CategoryName);
            // The per-severity totals cover the whole search, not just the page, in the order
            // Error, Critical, Warning. One Error row and one Warning row give 1, 0, 1.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { result.TotalError, result.TotalCritical, result.TotalWarning });
        }

        [Fact]
        public void TheExceptionLogIsSearchedForTheGivenUsers()
        {
            string tenantId = UserIdentity.TenantID;
            SqlServerStandIn.Scalar("INSERT INTO ExceptionCategory (CategoryName) VALUES ('General'); DECLARE @category INT = SCOPE_IDENTITY(); " +
                "INSERT INTO ExceptionLog (EventId, Priority, Severity, Title, [TimeStamp], MachineName, ProcessID, ProcessName, Message, TenantId, UserID) VALUES (1, 1, 'Error', 'Failed', GETDATE(), 'web1', '7', 'mono', 'Disk full', @p, 'anna'); " +
                "INSERT INTO ExceptionCategoryLog (CategoryId, LogId) VALUES (@category, SCOPE_IDENTITY()); " +
                "INSERT INTO ExceptionLog (EventId, Priority, Severity, Title, [TimeStamp], MachineName, ProcessID, ProcessName, Message, TenantId, UserID) VALUES (2, 1, 'Error', 'Failed', GETDATE(), 'web1', '7', 'mono', 'Disk full', @p, 'ben'); " +
                "INSERT INTO ExceptionCategoryLog (CategoryId, LogId) VALUES (@category, SCOPE_IDENTITY())", tenantId);

            // Both rows belong to the tenant, but only the row with UserID 'anna' matches the
            // userIds filter, so the count is 1.
            var result = DALImplementationFactory.Resolve<ILoggerDAL>().SearchLog(new CelloLogEntrySearchCondition { TenantId = tenantId, userIds = new[] { "anna" }, Offset = 1, PageSize = 10 });
            Assert.Equal(1, result.TotalCount);
            Assert.Equal("anna", result.Items.Single().UserId);
        }

        [Fact]
        public void AnEntitysActiveDataScopeIsFoundWithItsBridgeProperty()
        {
            // A unique entity name means the lookup can match only the rows inserted here.
            string entity = "Order" + Guid.NewGuid().ToString("N"), scope = Guid.NewGuid().ToString();
            using (var connection = new System.Data.SqlClient.SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                var insert = new System.Data.SqlClient.SqlCommand("INSERT INTO DataScope (DataScope_ID, DataScope_Name, DataScope_Status) VALUES (@scope, 'Own region', 1); " +
                    "INSERT INTO EntityDataScope (EntityDataScope_EntityID, EntityDataScope_DataScopeID, EntityDataScope_Property, EntityDataScope_CreatedOn, EntityDataScope_Status) VALUES (@entity, @scope, 'Region', GETDATE(), 1)", connection);
                insert.Parameters.AddWithValue("@scope", scope);
                insert.Parameters.AddWithValue("@entity", entity);
                insert.ExecuteNonQuery();
            }

            // The scope's name comes from DataScope, and the bridge property comes from the
            // EntityDataScope row's Property column ('Region').
            var found = ServiceLocator.Resolve<IDataAccessService>().GetEntityBasedDataScope(entity, scope);
            Assert.Equal("Own region", found.DataScopeName);
            Assert.Equal("Region", found.BridgeFilter.ConditionProperty);
        }

        [Fact]
        public void TheActiveTenantScopesAreListed()
        {
            string id = Guid.NewGuid().ToString();
            SqlServerStandIn.Scalar("INSERT INTO TenantScope (TenantScope_Id, TenantScope_Name, TenantScope_CreatedOn, TenantScope_Status) VALUES (@p, 'Children', GETDATE(), 1)", id);

            Assert.Equal("Children", ServiceLocator.Resolve<ITenantAccessService>().GetAllTenantScope()[id].Name);
        }

        [Fact]
        public void AnEntitysDefaultTenantScopeIsTheDefaultScopeForEachOperation()
        {
            // The test inserts a scope named 'Own' under this fixed id. The default scope for the
            // view and delete operations must then come back with that name.
            SqlServerStandIn.Scalar("INSERT INTO TenantScope (TenantScope_Id, TenantScope_Name, TenantScope_CreatedOn, TenantScope_Status) VALUES (@p, 'Own', GETDATE(), 1)", "52e4a5ee-db8f-e111-95b3-000c29c8e241");

            var scope = ServiceLocator.Resolve<ITenantAccessService>().GetDefaultEntityTenantScope("Order");
            Assert.Equal("Own", scope.ViewTenantScope.Name);
            Assert.Equal("Own", scope.DeleteTenantScope.Name);
        }

        [Fact]
        public void AUserEntityPermissionKeepsItsOtherPrivileges()
        {
            var permissions = ServiceLocator.Resolve<IUserEntityPermissionService>();
            string entity = "Order" + Guid.NewGuid().ToString("N");
            permissions.AddUserEntityPermission(new UserEntityPermission
            {
                EntityId = entity,
                ReferenceId = "order-7",
                TenantId = UserIdentity.TenantID,
                ViewPermission = true,
                Status = true,
                UserEntityOtherPrivileges = new List<UserEntityOtherPrivilege> { new UserEntityOtherPrivilege { Privilege = "Approve" } }
            });

            // Only the privilege stored with the permission finds the reference: 'Approve' returns
            // order-7 and 'Reject' returns nothing. The first argument is passed as null in both
            // calls.
            Assert.Equal(new[] { "order-7" }, permissions.GetReferenceIdByPrivilege(null, entity, "Approve"));
            Assert.Empty(permissions.GetReferenceIdByPrivilege(null, entity, "Reject"));
        }

        [Fact]
        public void AModuleConfigurationSettingSavedTwiceKeepsOneRowWithTheLastValue()
        {
            string tenantId = UserIdentity.TenantID;
            ModuleConfigurationSettingProxy.UpdateModuleConfigurationSetting(tenantId, "WorkflowSettings", "own");
            // The second update writes the same tenant and configuration id, so it must replace
            // the first value rather than add a row.
            ModuleConfigurationSettingProxy.UpdateModuleConfigurationSetting(tenantId, "WorkflowSettings", "shared");

            Assert.Equal("shared", ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(tenantId, "WorkflowSettings"));
            Assert.Single(ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(tenantId));
        }

        [Fact]
        public void ATenantsStoredSettingsAreAllListedAfterOneIsWritten()
        {
            string tenantId = UserIdentity.TenantID;
            // The tenant already holds a KernelSettings row. Writing WorkflowSettings must add a
            // second row and leave that one in place, so the listing holds 2.
            SqlServerStandIn.Scalar("INSERT INTO ModuleConfigurationSetting (ModuleConfigurationSetting_TenantId, ModuleConfigurationSetting_ConfigurationId, ModuleConfigurationSetting_Value, ModuleConfigurationSetting_Status) VALUES (@p, 'KernelSettings', 'own', 1)", tenantId);
            ModuleConfigurationSettingProxy.UpdateModuleConfigurationSetting(tenantId, "WorkflowSettings", "shared");

            Assert.Equal(2, ModuleConfigurationSettingProxy.GetModuleConfigurationSettingValue(tenantId).Count);
        }

        [Fact]
        public void ADaysUsageIsCountedPerIntervalOfTheDay()
        {
            var analytics = ServiceLocator.Resolve<IProductAnalyticsService>();
            // Yesterday is used so that the whole day lies in the past.
            DateTime day = DateTime.Today.AddDays(-1);
            foreach (int minute in new[] { 605, 620, 700 })
            {
                analytics.AddProductAnalytics(new ProductAnalytics { TenantId = UserIdentity.TenantID, UserId = UserIdentity.UserId, ControllerName = "Home", ActionName = "Index", TimeStamp = day.AddMinutes(minute), CreatedOn = day.AddMinutes(minute), Status = true });
            }

            // The day is split into 30-minute intervals, 48 in all. Minutes 605 and 620 (10:05 and
            // 10:20) fall in the 10:00 interval, and minute 700 (11:40) falls in the 11:30
            // interval.
            Dictionary<DateTime, int> usage = analytics.GetProductUsageStats(UserIdentity.TenantID, day, day, 30);
            Assert.Equal(48, usage.Count);
            Assert.Equal(2, usage[day.AddHours(10)]);
            Assert.Equal(1, usage[day.AddHours(11).AddMinutes(30)]);
            Assert.Equal(3, usage.Values.Sum());
        }

        [Fact]
        public void ADataViewFieldIsStoredWithItsTenantsPropertiesAndReadBackInItsView()
        {
            string tenantId = UserIdentity.TenantID, viewId = "Orders" + Guid.NewGuid().ToString("N");
            var views = DALImplementationFactory.Resolve<IViewMetaDataDAL>();
            // SaveDataView returns the new view's id as a string, and the field calls below need
            // it as an int.
            int dataViewId = int.Parse(views.SaveDataView(new DataViewMetaData { DataView = new NorbeVex.Model.ViewManagement.DataView { DataViewID = viewId, MainEntity = "Order", Description = "Orders" }, DataViewName = "Orders", TenantId = tenantId }));
            views.UpdateDataViewField(new DataViewFieldMetaData { FieldID = "Order_Number", FieldType = FieldType.Number, DisplayName = "Number", IsVisible = true, Ordinal = 2, CreatedBy = UserIdentity.UserId }, tenantId, dataViewId);

            // The field is read back through the view's id and is keyed by its FieldID.
            DataViewFieldMetaData field = views.GetDataViewMetaData(tenantId, viewId).AvailableFields["Order_Number"];
            Assert.Equal(new object[] { "Number", FieldType.Number, true, 2 }, new object[] { field.DisplayName, field.FieldType, field.IsVisible, field.Ordinal });
            // A lookup by field id and view id must return the same row as the one found through
            // the view.
            Assert.Equal(field.ID, views.GetDataViewFieldDetails(tenantId, "Order_Number", dataViewId).ID);
        }

        /// <summary>Runs a statement on the stand-in with the given values as @p0, @p1, ...</summary>
        private static void Execute(string sql, params object[] values)
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new System.Data.SqlClient.SqlCommand(sql, connection))
            {
                // A parameter given a null value through AddWithValue is treated as not supplied,
                // so null goes in as DBNull.Value and reaches SQL Server as NULL.
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void TheSettingsOfAModuleFeatureAreLoadedIntoTheFeatureWithOrWithoutASet()
        {
            string module = "M" + Guid.NewGuid().ToString("N"), feature = "F" + Guid.NewGuid().ToString("N"), set = Guid.NewGuid().ToString();
            string plain = Guid.NewGuid().ToString(), inSet = Guid.NewGuid().ToString();
            // The two attributes share a module and a feature, but only the second one is in a set
            // (@p4).
            Execute("INSERT INTO SettingsAttribute (SettingsAttribute_ID, SettingsAttribute_Name, SettingsAttribute_AttributeSetId, SettingsAttribute_ModuleCode, SettingsAttribute_FeatureCode, SettingsAttribute_Status) VALUES (@p0, 'Theme', NULL, @p2, @p3, 1), (@p1, 'Smtp host', @p4, @p2, @p3, 1)", plain, inSet, module, feature, set);

            // The DAL is called directly, so no cached metadata from another test is involved.
            var settings = DALImplementationFactory.Resolve<NorbeVex.DAL.SettingsManagement.ISettingsMetaDataDAL>().GetSettingsMetaData();

            // Both attributes belong to the feature whether or not they are in a set. The keys are
            // compared sorted, because dictionary key order is not fixed.
            Assert.Equal(new[] { inSet, plain }.OrderBy(id => id), settings.ModuleSettingsMetaData[module].FeatureSettingsMetaData[feature].AttributeMetaData.Keys.OrderBy(id => id));
            // Only the attribute in the set is listed under that set.
            Assert.Equal(new[] { inSet }, settings.AttributeSetSettingsMetaData[set].AttributeMetaData.Keys);
        }

        [Fact]
        public void AGlobalNotificationTemplateUsedTwiceIsCopiedOnceToANewTenant()
        {
            string template = Guid.NewGuid().ToString(), content = Guid.NewGuid().ToString(), tenant = Guid.NewGuid().ToString();
            // Two notification rows point at the same content, so the template is reached twice
            // through them.
            Execute("INSERT INTO Template (Template_Id, Template_Category, Template_Name, Template_Status) VALUES (@p0, 'NotificationTemplate', 'Welcome', 1); " +
                "INSERT INTO LocaleTemplate (LocaleTemplate_Id, LocaleTemplate_TemplateId, LocaleTemplate_LocaleName, LocaleTemplate_Content, LocaleTemplate_Status) VALUES (NEWID(), @p0, 'en-US', 'Hello', 1); " +
                "INSERT INTO EmailContentDetails (EmailContentDetails_ContentDetailsId, EmailContentDetails_TemplateId, EmailContentDetails_Subject, EmailContentDetails_Status) VALUES (@p1, @p0, 'Welcome', 1); " +
                "INSERT INTO NotificationDetails (NotificationDetails_Id, NotificationDetails_ContentDetailsId, NotificationDetails_Status) VALUES (NEWID(), @p1, 1), (NEWID(), @p1, 1)", template, content);

            DALImplementationFactory.Resolve<NorbeVex.DAL.TenantManagement.ITenantProvisioningScriptDAL>().CopyNotificationTemplates(tenant);

            // Although the template is reached twice, the new tenant must get exactly one copy of
            // it.
            Assert.Equal("1", SqlServerStandIn.Scalar("SELECT COUNT(*) FROM Template WHERE Template_TenantId = @p AND Template_Name = 'Welcome'", tenant));
            // The copy must also carry exactly one locale row.
            Assert.Equal("1", SqlServerStandIn.Scalar("SELECT COUNT(*) FROM LocaleTemplate AS L INNER JOIN Template AS T ON L.LocaleTemplate_TemplateId = T.Template_Id WHERE T.Template_TenantId = @p", tenant));
        }
    }
}

/*
 * Saves query definitions through QueryDetailsProxy and checks them against the database. It
 * covers read-back of filters, field privileges and dynamic variables, SQL generated for a
 * data-scope query, a total count across all pages, and refusal of duplicate names and unknown
 * ids. Per test, RecordingService instances answer each named service method with the result set
 * in Results and record the calls in Calls. That lets the viewable-entity tests check both what
 * was returned and what was asked. Each database test uses a new tenant id, which keeps name
 * checks and counts apart from other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.Reporting;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;
using NorbeVex.QueryBuilderLibrary.Services;
using NorbeVex.QueryBuilderLibrary.SqlDAL;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.QueryBuilderLibrary
{
    /// <summary>
    /// Query definitions through the query details proxy and the service the locator finds for it,
    /// stored in the SQL Server stand-in.
    /// </summary>
    public class QueryDetailsTests
    {
        /// <summary>
        /// Builds a report query on Orders whose single field, Region, is both selected and
        /// filtered. The filter is a dynamic variable labelled region with value North, and the
        /// field privilege ViewField_1 is kept per entity.
        /// </summary>
        private static QueryDetails Definition(string name, string tenantId)
        {
            var region = new EntityFieldInfo { EntityName = "Orders", FieldIdentifier = "1", MappedFieldName = "Region", DisplayName = "Region", Type = "nvarchar", IsVisible = true };
            return new QueryDetails
            {
                Name = name,
                TenantId = tenantId,
                Status = true,
                QueryType = QueryTypes.ReportQuery,
                QueryInfo = new QueryInfo
                {
                    PrimaryEntityIdentifier = "Orders",
                    SelectClauseFields = new List<SelectClauseModel> { new SelectClauseModel { FieldInfo = region, AggregateFunction = AggregateFunction.NONE } },
                    FilterClauseFields = new List<FilterClauseModel>
                    {
                        new FilterClauseModel { FieldInfo = region, Operator = FilterOperator.EQUALS, ValueType = FilterFieldValueType.DynamicVariable, ValueLabel = "region", Value = "North" }
                    },
                    FieldPrivileges = new Dictionary<string, List<string>> { { "Orders", new List<string> { "ViewField_1" } } },
                    WhereCondition = "1"
                }
            };
        }

        /// <summary>
        /// Marks the same instance global and returns it, so it can wrap a Definition call.
        /// </summary>
        private static QueryDetails Global(QueryDetails query)
        {
            query.IsGlobal = true;
            return query;
        }

        [Fact]
        public void AQueryDefinitionIsSavedAndReadBackWithItsFiltersAndDynamicVariables()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();

            // SaveQuery returns the new query id, which every read below uses.
            string queryId = QueryDetailsProxy.SaveQuery(Definition("Orders by region", tenantId));
            QueryDetails stored = QueryDetailsProxy.GetQueryDetailsByQueryId(queryId);

            Assert.Equal("Orders by region", stored.Name);
            Assert.Equal("Orders", stored.QueryInfo.PrimaryEntityIdentifier);
            Assert.Equal(FilterOperator.EQUALS, stored.QueryInfo.FilterClauseFields[0].Operator);
            Assert.Equal("Region", stored.QueryInfo.SelectClauseFields[0].FieldInfo.MappedFieldName);
            Assert.Equal(new[] { "ViewField_1" }, stored.QueryInfo.FieldPrivileges["Orders"]);
            // The dynamic variable is read back by its label, region, not by field name.
            Assert.Equal("North", QueryDetailsProxy.GetDynamicVariables(queryId)["region"]);
            // Shallow details for the tenant are keyed by query id.
            Assert.Contains(queryId, QueryDetailsProxy.GetShallowQueryDetails(tenantId).Keys);
        }

        [Fact]
        public void TheViewableEntitiesAreTheModulesEntitiesWhoseViewPrivilegeTheUserHolds()
        {
            // The tenant's licence, the module's features and entities, and the user's privileges are the tests' own: the product's are behind the licence check.
            var entities = new RecordingService<IEntityService>();
            var licences = new RecordingService<ILicenseService>();
            var metadata = new RecordingService<IDataManagementService>();
            var access = new RecordingService<IAccessControlService>();
            // Trace: the tenant's modules contain Sales. Its feature Orders is passed to
            // GetAllEntityMetaDataIsExtendable, which answers Order and Invoice. View_Order and
            // View_Invoice are checked in one call, and the answer true, false keeps only Order.
            entities.Results["GetLicensePackageModulesForTenant"] = new Dictionary<string, Module> { { "Sales", new Module { ModuleCode = "Sales" } } };
            licences.Results["GetFeatureByModuleIds"] = new Dictionary<string, Dictionary<string, Feature>> { { "Sales", new Dictionary<string, Feature> { { "Orders", new Feature { FeatureCode = "Orders" } } } } };
            metadata.Results["GetAllEntityMetaDataIsExtendable"] = new Dictionary<string, EntityMetaData> { { "Order", new EntityMetaData() }, { "Invoice", new EntityMetaData() } };
            access.Results["CheckPrivileges"] = new[] { true, false };

            Assert.Equal(new[] { "Order" }, QueryDetailsProxy.GetAllViewableEntities("Sales", "tenant-1"));
            Assert.Equal(new[] { "Orders" }, (string[])metadata.Calls.Single().GetArg(0));
            Assert.Equal(new[] { "View_Order", "View_Invoice" }, (string[])access.Calls.Single().GetArg(0));
            // A module outside the tenant's licence has none.
            Assert.Empty(QueryDetailsProxy.GetAllViewableEntities("Finance", "tenant-1"));
        }

        [Fact]
        public void TheViewableRelatedEntitiesAreThoseOnTheTablesForeignKeysThatTheUserMayView()
        {
            // The entities' metadata and the user's privileges are the tests' own; the keys are those of 007's chart tables on the SQL Server stand-in.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            var entities = new RecordingService<IEntityService>();
            var metadata = new RecordingService<IDataManagementService>();
            var access = new RecordingService<IAccessControlService>();
            // The selected entity's table, dbo.ChartSectionProperties, and its connection string
            // name are what the key lookup is made on.
            metadata.Results["GetEntityMetaData"] = new EntityMetaData { EntityIdentifier = "SectionProperty", SchemaTableName = "dbo.ChartSectionProperties", EntitySchemaTableConnectionStringName = "NorbeVexConnectionString" };
            // Tenant entities are keyed by identifier and carry their table names, so an entity
            // can be matched to a table found through a key.
            entities.Results["GetEntityMetaDataForTenant"] = new[] { "Section:dbo.ChartSections", "Property:dbo.ChartProperty", "Value:dbo.ChartPropertyValues", "Chart:dbo.Charts" }
                .ToDictionary(e => e.Split(':')[0], e => new EntityMetaData { EntityIdentifier = e.Split(':')[0], SchemaTableName = e.Split(':')[1] });
            access.Results["CheckPrivileges"] = new[] { true, false };

            // The parent ChartSections is viewable, the child ChartPropertyValues is not; ChartProperty is already selected.
            List<EntityMetaData> related = QueryDetailsProxy.GetViewableRelatedEntities("dbo.ChartProperty", "SectionProperty", "tenant-1");
            Assert.Equal(Tuple.Create("Section", "ParentEntity"), Tuple.Create(related.Single().EntityIdentifier, related.Single().TypeName));
            Assert.Equal(new[] { "View_Section", "View_Value" }, (string[])access.Calls.Single().GetArg(0));
        }

        [Fact]
        public void ADataScopeQueryWithSeveralFiltersGivesSqlThatRuns()
        {
            // The entity's metadata and query configuration are the tests' own (the product's are behind the licence check); its table is the stand-in's Query table.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            new RecordingService<IQueryConfigurationService>();
            var metadata = new RecordingService<IDataManagementService>();
            // The entity's table is the Query table itself, so the generated SQL runs over the
            // rows that SaveQuery writes.
            metadata.Results["GetEntityMetaData"] = new EntityMetaData { EntityIdentifier = "Query", SchemaTableName = "dbo.Query", PrimaryKeyName = "Query_Id", EntitySchemaTableConnectionStringName = "NorbeVexConnectionString" };
            // Builds an equality filter on Query_Name with the given identifier; the value carries
            // its own quotes as a static SQL literal.
            Func<string, string, FilterClauseModel> nameIs = (id, value) => new FilterClauseModel
            {
                FieldInfo = new EntityFieldInfo { EntityName = "Query", FieldIdentifier = id, MappedFieldName = "Query_Name", DisplayName = "Name", Type = "nvarchar", IsVisible = true },
                Operator = FilterOperator.EQUALS, ValueType = FilterFieldValueType.Static, Value = "'" + value + "'"
            };
            // Filter 1 matches this query's own name and filter 2 matches no row. WhereCondition
            // joins identifiers 1 and 2 with OR, so the SQL returns the one name.
            var scope = new QueryDetails
            {
                Name = "Scope " + tenantId, TenantId = tenantId, Status = true, QueryType = QueryTypes.DatascopeQuery,
                QueryInfo = new QueryInfo
                {
                    PrimaryEntityIdentifier = "Query",
                    PrimaryEntityAlias = "Query",
                    SelectClauseFields = new List<SelectClauseModel> { new SelectClauseModel { FieldInfo = nameIs("1", "").FieldInfo, AggregateFunction = AggregateFunction.NONE } },
                    FilterClauseFields = new List<FilterClauseModel> { nameIs("1", "Scope " + tenantId), nameIs("2", "None") },
                    WhereCondition = "1 OR 2"
                }
            };
            // GetDataScopeSQLQuery takes a stored id, so the query is saved first; its SQL is then
            // run directly.
            string sql = new QueryDetailsService().GetDataScopeSQLQuery(QueryDetailsProxy.SaveQuery(scope));

            Assert.Equal("Scope " + tenantId, SqlServerStandIn.Scalar(sql));
        }

        [Fact]
        public void AReportQuerysTotalCountCountsEveryPageNotOnlyTheCurrentOne()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            QueryDetailsProxy.SaveQuery(Definition("First", tenantId));
            QueryDetailsProxy.SaveQuery(Definition("Second", tenantId));
            // One page of the row-numbered query, RowNumber 1 to 1, holds only one row, while the
            // tenant has two saved queries.
            var firstPage = new FormedQuery
            {
                SelectClauseQuery = "SELECT ROW_NUMBER() over(ORDER BY Query_Name) as RowNumber, Query_Name ", JoinClauseQuery = "FROM dbo.Query ",
                FilterClauseQuery = "Query_TenantId = '" + tenantId + "' ", GroupClauseQuery = " ", PaginationFilterClauseQuery = " ) as ResultTable WHERE RowNumber >=1 and RowNumber <=1 "
            };
            // TotalCount gives 2: it counts every row matching the filter, not the one on the
            // page.
            Assert.Equal(2, new QueryExecutionDAL().TotalCount(firstPage, "NorbeVexConnectionString", null, null));
        }

        [Fact]
        public void ADuplicateNameOrAnUnknownQueryIsRefused()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            QueryDetailsProxy.SaveQuery(Definition("Sales", tenantId));

            // A second query named Sales in the same tenant is refused.
            Assert.Throws<DuplicateQueryDetailsNameException>(() => QueryDetailsProxy.SaveQuery(Definition("Sales", tenantId)));
            // Global queries, stored without a tenant, are checked among themselves.
            string globalName = "Global " + tenantId;
            QueryDetailsProxy.SaveQuery(Global(Definition(globalName, tenantId)));
            Assert.Throws<DuplicateQueryDetailsNameException>(() => QueryDetailsProxy.SaveQuery(Global(Definition(globalName, tenantId))));
            // Executing an id that was never saved throws QueryBuilderException.
            Assert.Throws<QueryBuilderException>(() => QueryDetailsProxy.ExecuteQueryById(Guid.NewGuid().ToString(), tenantId, new QuerySearchCondition()));
        }
    }
}

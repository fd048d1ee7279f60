/*
 * Tests the data source and table source services against the database, using text query sources
 * whose SQL and parameters are serialized into the source content. A query source is stored and
 * executed with its parameters, its name is listed, and it can be read again after the cache is
 * flushed. Adding is refused for a duplicate name, for injected SQL and for missing content, and
 * Helpers.IsInfected is checked directly. Table sources take their columns from the data source's
 * query when none are given, or keep the columns passed at creation. Each test uses a fresh tenant
 * GUID, so rows from earlier runs are not counted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Services;
using NorbeVex.Reporting.DataSources.SqlDAL;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.ReportingDataSources
{
    /// <summary>
    /// Data sources stored and run through the data source service, against the SQL Server stand-in.
    /// </summary>
    public class DataSourceTests
    {
        private static DataSource TextQuerySource(string tenantId, string name, string sql, params string[] nameValues)
        {
            var content = new SourceContentViewModel { SourceContent = sql };
            for (int i = 0; i < nameValues.Length; i += 2)
                content.parameters.Add(new Parameters { ParamName = nameValues[i], ParamValue = nameValues[i + 1] });

            return new DataSource
            {
                Name = name,
                TenantId = tenantId,
                CreatedBy = "tester",
                Status = true,
                SourceTypeId = DataSourceConstants.TextQuerySource,
                DataSourceContent = new SourceContent { Content = SerializationHelper.SerializeObject(content), CreatedBy = "tester", Status = true }
            };
        }

        [Fact]
        public void ATextQuerySourceIsStoredAndItsRowsComeBackForTheReport()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            var service = new DataSourceService();

            string first = service.AddSource(TextQuerySource(tenantId, "Sources", "SELECT DataSource_Name FROM DataSource WHERE DataSource_TenantId = @TenantId ORDER BY DataSource_Name", "@TenantId", tenantId));
            // The second source has no tenant filter but lives in the same tenant, so the first
            // source's query returns both names, Another before Sources.
            string second = service.AddSource(TextQuerySource(tenantId, "Another", "SELECT DataSource_Name FROM DataSource"));

            DataTable rows = service.ExecuteSource(first, tenantId);

            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("Another", rows.Rows[0]["DataSource_Name"]);
            Assert.Equal("Sources", rows.Rows[1]["DataSource_Name"]);
            // The shallow listing maps each source id to its name.
            Assert.Equal("Sources", service.GetShallowSources(tenantId)[first]);
            // With the cache emptied (as after a restart) and one source read again, both are still given.
            CacheManager.Flush();
            service.GetSource(first, tenantId);
            // The second id was not reread after the flush, yet it is still returned with the
            // first.
            Assert.Equal(2, service.GetSources(new List<string> { first, second }, tenantId).Count);
        }

        [Fact]
        public void SourcesAreRefusedForADuplicateNameInjectedSqlOrMissingContent()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            var service = new DataSourceService();
            service.AddSource(TextQuerySource(tenantId, "Sales", "SELECT DataSource_Name FROM DataSource"));

            Assert.Throws<DuplicateDataSourceNameException>(() => service.AddSource(TextQuerySource(tenantId, "Sales", "SELECT DataSource_Name FROM DataSource")));
            // The trailing DROP statement gets the source refused as injected.
            Assert.Throws<InfectedInputException>(() => service.AddSource(TextQuerySource(tenantId, "Drop", "SELECT DataSource_Name FROM DataSource; DROP TABLE DataSource")));
            var empty = TextQuerySource(tenantId, "Empty", "SELECT 1");
            // With null content, adding fails with a plain ArgumentException.
            empty.DataSourceContent.Content = null;
            Assert.Throws<ArgumentException>(() => service.AddSource(empty));
        }

        [Fact]
        public void AColumnNamedWithSelectDoesNotSpoilTheQuery()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            var service = new DataSourceService();

            // The alias SelectedName contains the word select, yet the query still runs and keeps
            // that column name.
            string id = service.AddSource(TextQuerySource(tenantId, "Selection", "SELECT DataSource_Name AS SelectedName FROM DataSource"));

            Assert.True(service.ExecuteSource(id, tenantId).Columns.Contains("SelectedName"));
        }

        [Fact]
        public void ATableSourceIsReadWithTheColumnsOfItsQuery()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            // A QueryMetaDataService is registered for IQueryMetaDataService before the table
            // source is added and read.
            ServiceLocator.RegisterInstance(typeof(IQueryMetaDataService), new QueryMetaDataService());
            string dataSourceId = new DataSourceService().AddSource(TextQuerySource(tenantId, "Names", "SELECT DataSource_Name FROM DataSource"));
            var service = new TableSourceService();
            string id = service.AddSource(new TableSource { Name = "Names table", TenantId = tenantId, CreatedBy = "tester", Status = true, DataSourceId = dataSourceId });

            var read = (TableSource)service.GetSource(id, tenantId);

            // No columns were given, so the single report column comes from the data source's
            // query.
            Assert.Equal("DataSource_Name", Assert.Single(read.ReportColumns.Values).Column);
        }

        [Fact]
        public void TheColumnsOfANewTableSourceAreStoredUnderIt()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            var columns = new Dictionary<string, TableResultColumns> { { "name", new TableResultColumns { Column = "DataSource_Name", CreatedBy = "tester", Status = true } } };

            string id = new TableSourceService().AddSource(new TableSource { Name = "Mapped", TenantId = tenantId, CreatedBy = "tester", Status = true, ReportColumns = columns });

            // The columns given at creation are stored under the new source's id, as the DAL read
            // keyed by that id shows.
            Assert.Equal("DataSource_Name", Assert.Single(new TableSourceDAL().GetTableSourceColumns(tenantId, new List<string> { id })[id].Values).Column);
        }

        [Fact]
        public void ContentThatChangesDataOrHidesStatementsCountsAsInjected()
        {
            // Column names with keywords inside, such as CreatedBy (create) and UpdatedOn
            // (update), do not count as injected.
            Assert.False(Helpers.IsInfected("SELECT CreatedBy, UpdatedOn FROM Orders WHERE Name = @name"));
            // A trailing -- comment counts.
            Assert.True(Helpers.IsInfected("SELECT * FROM Orders WHERE 1 = 1 -- comment"));
            // A lowercase delete counts.
            Assert.True(Helpers.IsInfected("delete from Orders"));
            Assert.True(Helpers.IsInfected("SELECT * FROM Orders /* x */"));
            // An EXEC call counts.
            Assert.True(Helpers.IsInfected("EXEC xp_cmdshell 'dir'"));
        }
    }
}

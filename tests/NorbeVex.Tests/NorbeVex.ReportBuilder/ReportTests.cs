/*
 * Builds a report end to end against the database: a text query data source, a table source over
 * it, and a report with one table object reading that table source. The principal is set first
 * with a fresh tenant id and the add and view report privileges. After the report object's id is
 * read back, one result column is given a display name. ExecuteSource on the table source then
 * returns the rows with that column renamed and placed first, followed by the query's other column
 * under its own name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using NorbeVex.Library;
using NorbeVex.ReportBuilder.Model;
using NorbeVex.ReportBuilder.ServiceContracts;
using NorbeVex.ReportBuilder.Services;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Services;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.ReportBuilder
{
    /// <summary>
    /// A report's table object produced from its table source's data source, against the SQL
    /// Server stand-in.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void AReportsTableShowsItsDataSourcesRowsUnderTheColumnsTheReportNames()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity(tenantId, "user-1", "anna"), new string[0], new[] { ReportPrivileges.AddReport, ReportPrivileges.ViewReport }, null, new Dictionary<string, string>());

            // The query is filtered to this test's new tenant, so it returns only the one data
            // source added here, which is why Single holds below.
            var content = new SourceContentViewModel { SourceContent = "SELECT DataSource_Name, DataSource_SourceType FROM DataSource WHERE DataSource_TenantId = @TenantId" };
            content.parameters.Add(new Parameters { ParamName = "@TenantId", ParamValue = tenantId });
            string dataSourceId = new DataSourceService().AddSource(new DataSource
            {
                Name = "Sources",
                TenantId = tenantId,
                Status = true,
                SourceTypeId = DataSourceConstants.TextQuerySource,
                DataSourceContent = new SourceContent { Content = SerializationHelper.SerializeObject(content), Status = true }
            });
            var tables = new TableSourceService();
            string tableSourceId = tables.AddSource(new TableSource { Name = "Source table", TenantId = tenantId, DataSourceId = dataSourceId, Status = true, CreatedBy = "user-1" });

            var reports = new ReportService();
            string reportId = reports.AddReport(new Report
            {
                Name = "Data sources",
                TenantId = tenantId,
                Status = true,
                ReportObjects = new Dictionary<string, ReportObject>
                {
                    { "table", new ReportObject { Name = "Sources", TenantId = tenantId, TypeId = ReportObjectTypeConstants.TableObjectType, SourceId = tableSourceId, Ordinal = 1, RowsPerPage = 10, Status = true, CreatedBy = "user-1" } }
                }
            });
            // The stored report object's id is read back from the report, since the column mapping
            // must name it.
            string reportObjectId = reports.GetReportObjects(reportId, tenantId).Keys.Single();
            // For this report object only, query column DataSource_SourceType is shown as Type at
            // ordinal 1.
            tables.UpdateTableSourceColumns(new Dictionary<string, TableResultColumns>
            {
                { "name", new TableResultColumns { TableSourceId = tableSourceId, ReportObjectId = reportObjectId, TenantId = tenantId, Column = "DataSource_SourceType", DisplayName = "Type", Ordinal = 1, Status = true } }
            }, tenantId);

            DataTable table = tables.ExecuteSource(tableSourceId, reportId, reportObjectId, tenantId, null, null);

            // The mapped column comes first under its display name, and the unmapped
            // DataSource_Name keeps its query name.
            Assert.Equal(new[] { "Type", "DataSource_Name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("Sources", table.Rows.Cast<DataRow>().Single()["DataSource_Name"]);
            // The Type cell holds the source type this data source was added with, compared
            // ignoring case.
            Assert.Equal(DataSourceConstants.TextQuerySource, table.Rows[0]["Type"].ToString(), StringComparer.OrdinalIgnoreCase);
        }
    }
}

/*
 * Tests of the chart services against a live SQL Server database, each run in a tenant made from a
 * new Guid so that rows left by other runs never match. Each test signs in on the current thread
 * with the chart privileges it needs, saves a query through QueryDetailsProxy and turns that query
 * into a chart with SaveQueryAsChart. The tests show that this call also creates the chart's data
 * source. Later tests add further charts, axis fields and section property values on that source,
 * then check what GetChartDetails reads back after an update or a deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.ChartBuilder.ServiceContracts;
using NorbeVex.ChartBuilder.ServiceContracts.Constants;
using NorbeVex.ChartBuilder.Services;
using NorbeVex.Library;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceProxies;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Services;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.ChartBuilder
{
    /// <summary>
    /// A query saved as a chart, against the SQL Server stand-in.
    /// </summary>
    public class ChartTests
    {
        /// <summary>
        /// Replaces the thread's principal, so it has to run before any service call in the test.
        /// The user holds no roles and only the privileges passed in, which lets a test grant no
        /// more than the calls it makes need.
        /// </summary>
        private static void SignIn(string tenantId, params string[] privileges)
        {
            // The user id "user-1" is the same string the tests later pass as the adding user.
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity(tenantId, "user-1", "anna"), new string[0], privileges, null, new Dictionary<string, string>());
        }

        /// <summary>
        /// Saves an active query whose primary entity is Orders and whose select list is empty, and
        /// returns its id. The chart code later records that id as the source content of the data
        /// source it creates.
        /// </summary>
        private static string SaveQuery(string tenantId)
        {
            return QueryDetailsProxy.SaveQuery(new QueryDetails
            {
                Name = "Orders",
                TenantId = tenantId,
                Status = true,
                QueryInfo = new QueryInfo { PrimaryEntityIdentifier = "Orders", SelectClauseFields = new List<SelectClauseModel>() }
            });
        }

        [Fact]
        public void AQuerySavedAsAChartGetsADataSourceOnTheQueryAndTheTypeItsOptionsName()
        {
            // Fails the test at once when no connection string is configured, instead of at the
            // first database call.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            SignIn(tenantId, ChartPrivilegeConstants.AddChart, ChartPrivilegeConstants.ViewChart);
            string queryId = SaveQuery(tenantId);
            var charts = new ChartDetailsService();

            // The chart type comes from seriesDefaults.type in the options JSON, here "bar". The
            // data source is named after the query and the chart joined by an underscore: "Orders"
            // and "By region" give "Orders_By region".
            charts.SaveQueryAsChart(queryId, "By region", "{\"seriesDefaults\":{\"type\":\"bar\",\"fill\":true},\"title\":\"Regions\"}", tenantId, "user-1");

            // Single holds because the tenant is new, so the source created by the save is its
            // only one.
            IObjectSource source = new DataSourceService().GetAllSources(tenantId).Values.Single();
            Assert.Equal("Orders_By region", source.Name);
            Assert.Equal(DataSourceConstants.BuiltInQuerySource, ((DataSource)source).SourceTypeId);
            // Compared without case, since the stored id may come back in a different letter case
            // from the one the proxy returned.
            Assert.Equal(queryId, ((DataSource)source).SourceContentId, StringComparer.OrdinalIgnoreCase);
            // The chart is found through the id of the data source it was saved on.
            ChartDetails chart = charts.GetChartsBySourceId(source.Id, tenantId).Values.Single();
            Assert.Equal("By region", chart.ChartName);
            Assert.Equal("bar", chart.ChartType);
        }

        [Fact]
        public void AChartNeedsAUniqueNameAndOptionsNamingItsType()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            SignIn(tenantId, ChartPrivilegeConstants.AddChart);
            string queryId = SaveQuery(tenantId);
            var charts = new ChartDetailsService();
            charts.SaveQueryAsChart(queryId, "Totals", "{\"seriesDefaults\":{\"type\":\"pie\"}}", tenantId, "user-1");

            // A second chart with the same name is refused, although the options are the same as
            // before.
            Assert.Throws<DuplicateChartNameException>(() => charts.SaveQueryAsChart(queryId, "Totals", "{\"seriesDefaults\":{\"type\":\"pie\"}}", tenantId, "user-1"));
            // Options without seriesDefaults.type name no chart type, and the save is refused with
            // the general ChartBuilderException.
            Assert.Throws<ChartBuilderException>(() => charts.SaveQueryAsChart(queryId, "Untyped", "{\"title\":\"No type\"}", tenantId, "user-1"));
            // Neither refusal leaves a data source behind.
            Assert.Single(new DataSourceService().GetAllSources(tenantId));
        }

        [Fact]
        public void AChartSavedWithItsAxisFieldsIsReadBackWithThemUntilDeactivated()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            SignIn(tenantId, ChartPrivilegeConstants.AddChart, ChartPrivilegeConstants.ViewChart, ChartPrivilegeConstants.DeleteChart);
            var charts = new ChartDetailsService();
            // Creates the tenant's only data source, so that Single on the next call finds it for
            // the second chart.
            charts.SaveQueryAsChart(SaveQuery(tenantId), "Orders", "{\"seriesDefaults\":{\"type\":\"pie\"}}", tenantId, "user-1");
            // The axis dictionary is keyed "x" and "y" here. The next test shows that the
            // dictionary read back is keyed by AxisName, as in ChartsAxisFields["X"].
            string chartId = charts.AddChartDetails(new ChartDetails
            {
                ChartName = "Sales",
                ChartType = "line",
                ChartSourceId = new DataSourceService().GetAllSources(tenantId).Values.Single().Id,
                TenantId = tenantId,
                AddedBy = "user-1",
                AddedOn = DateTime.Now,
                Status = true,
                ChartsAxisFields = new Dictionary<string, ChartAxisFields>
                {
                    { "x", new ChartAxisFields { AxisName = "X", FieldName = "Month", Title = "Month", Interval = 1, Status = true, AddedOn = DateTime.Now } },
                    { "y", new ChartAxisFields { AxisName = "Y", FieldName = "Total", Title = "Sales", Interval = 0.5f, IsDependant = true, Status = true, AddedOn = DateTime.Now } }
                }
            });

            ChartDetails chart = charts.GetChartDetails(chartId, tenantId);
            Assert.Equal("Sales", chart.ChartName);
            // Sorted before comparing, so the test does not depend on the order of the dictionary
            // read back.
            Assert.Equal(new[] { "Month", "Total" }, chart.ChartsAxisFields.Values.Select(a => a.FieldName).OrderBy(f => f));
            // The y axis is the only one marked IsDependant, and its float Interval of 0.5 has to
            // come back exactly.
            Assert.Equal(0.5f, chart.ChartsAxisFields.Values.Single(a => a.IsDependant).Interval);

            // Deactivation takes only the chart id. Afterwards GetChartDetails for the tenant
            // returns null rather than throwing.
            charts.DeactivateChart(chartId);
            Assert.Null(charts.GetChartDetails(chartId, tenantId));
        }

        [Fact]
        public void AnEditedChartKeepsItsPropertyValuesOfEverySection()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            string tenantId = Guid.NewGuid().ToString();
            SignIn(tenantId, ChartPrivilegeConstants.AddChart, ChartPrivilegeConstants.ViewChart, ChartPrivilegeConstants.EditChart);
            var charts = new ChartDetailsService();
            var properties = new ChartPropertiesService();
            charts.SaveQueryAsChart(SaveQuery(tenantId), "Orders", "{\"seriesDefaults\":{\"type\":\"pie\"}}", tenantId, "user-1");
            string chartId = charts.AddChartDetails(new ChartDetails
            {
                ChartName = "Sales", ChartType = "line", ChartSourceId = new DataSourceService().GetAllSources(tenantId).Values.Single().Id, TenantId = tenantId, AddedBy = "user-1", AddedOn = DateTime.Now, Status = true,
                ChartsAxisFields = new Dictionary<string, ChartAxisFields> { { "x", new ChartAxisFields { AxisName = "X", FieldName = "Month", Status = true, AddedOn = DateTime.Now } } }
            });
            // The colour of the chart and of its legend: a value in the Chart section and one in another.
            foreach (string section in new[] { ChartSectionConstants.Chart, ChartSectionConstants.Legend })
            {
                // Maps one property id to two sections, Chart and Legend, giving two
                // section-property mappings with ids of their own.
                properties.MapPropertyToSection(new ChartSectionProperties { Properties = new ChartProperty { PropertyId = "06297f81-510f-e111-b266-b8ac6f2d3722" }, Section = new ChartSections { SectionId = section }, TenantId = tenantId, AddedOn = DateTime.Now, Status = true });
            }

            // Each mapping's value is its own section name. The read back at the end can then tell
            // that "Chart" landed in ChartsProperties and "Legend" in OtherProperties under the
            // Legend key.
            foreach (ChartSectionProperties mapping in properties.GetChartSectionProperties(tenantId).Values)
            {
                properties.AddChartPropertyValues(new ChartPropertyValues { ChartId = chartId, TenantId = tenantId, SectionPropertyId = mapping.SectionPropertyId, PropertyValue = mapping.Section.SectionName, AddedOn = DateTime.Now, Status = true });
            }

            ChartDetails chart = charts.GetChartDetails(chartId, tenantId);
            // An edit stamps what it saves; the property values are saved anew.
            chart.ChartName = "Monthly sales";
            // Stamps UpdatedOn on both the chart and its X axis field. The read back keys the axis
            // by AxisName "X", not by the "x" key used when adding it.
            chart.UpdatedOn = chart.ChartsAxisFields["X"].UpdatedOn = DateTime.Now;
            // Takes the Chart section values together with those of every other section, since all
            // of them are saved again on update and each needs AddedOn and Status set.
            foreach (ChartPropertyValues value in chart.ChartsProperties.Values.Concat(chart.OtherProperties.Values.SelectMany(section => section.Values)))
            {
                value.AddedOn = DateTime.Now;
                value.Status = true;
            }

            // The update is checked only through a second read: the new name, and one value in
            // each of the two sections.
            charts.UpdateChartDetails(chart);

            chart = charts.GetChartDetails(chartId, tenantId);
            Assert.Equal("Monthly sales", chart.ChartName);
            Assert.Equal("Chart", chart.ChartsProperties.Values.Single().PropertyValue);
            Assert.Equal("Legend", chart.OtherProperties[ChartSectionConstants.Legend].Values.Single().PropertyValue);
        }

        [Fact]
        public void AChartPropertyAndASectionAreAddedUnderTheIdsTheyAreReadBackBy()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // No privileges are given, as adding properties and sections is tried without any
            // chart privilege.
            SignIn(Guid.NewGuid().ToString());
            var properties = new ChartPropertiesService();

            // The returned id is the key under which GetAllChartProperties lists the new property,
            // and the same holds for the section id below.
            string propertyId = properties.AddChartProperty(new ChartProperty { PropertyName = "legend.show", AddedBy = "user-1", AddedOn = DateTime.Now, Status = true });
            string sectionId = properties.AddChartSection(new ChartSections { SectionName = "Legend", AddedBy = "user-1", AddedOn = DateTime.Now, Status = true });

            Assert.Equal("legend.show", properties.GetAllChartProperties()[propertyId].PropertyName);
            Assert.Equal("Legend", properties.GetAllChartSections()[sectionId].SectionName);
        }
    }
}

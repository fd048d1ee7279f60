/*
 * Reads foreign keys and parent keys for named tables through the IQueryEntityDAL implementation
 * that DALImplementationFactory returns, using the connection string named
 * NorbeVexConnectionString. Results are keyed first by the schema-qualified table name, then by
 * column name.
 */
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.QueryBuilderLibrary
{
    /// <summary>The keys of an entity's table as the field service reads them for the query builder's relations, on the SQL Server stand-in.</summary>
    public class QueryEntityTests
    {
        [Fact]
        public void ATablesForeignKeysNameTheKeyColumnsTheyReferTo()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            var entities = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));

            var keys = entities.GetAllForeignKeysByTableNamesWithConnectionString(new System.Collections.Generic.List<string> { "dbo.ChartSectionProperties" }, "NorbeVexConnectionString")["dbo.ChartSectionProperties"];
            // Each foreign-key entry names the table and key column it refers to, and
            // ChartSectionProperties has exactly two of them.
            Assert.Equal("ChartSections", keys["ChartSectionProperties_SectionId"].PrimaryTableName);
            Assert.Equal("ChartProperty_Id", keys["ChartSectionProperties_PropertyId"].PrimaryColumnName);
            Assert.Equal(2, keys.Count);

            var parents = entities.GetAllParentKeysByTableNamesWithConnectionString(new System.Collections.Generic.List<string> { "dbo.ChartSections" }, "NorbeVexConnectionString")["dbo.ChartSections"];
            // The parent-key entry for ChartSections_Id reports its SQL type name, here
            // uniqueidentifier.
            Assert.Equal("uniqueidentifier", parents["ChartSections_Id"].PrimaryColumnDataType);
        }
    }
}

/*
 * Runs DefaultExtnMetaData.Generate twice and counts the extension column metadata and detail rows
 * stored for the Project entity, which must match the totals of a single run.
 */
using System;
using NorbeVex.Productivity.Tools.DefaultExtnMetaData;
using NorbeVex.Tests.SqlServer;
using ProjectManagement.Model;
using Xunit;

namespace NorbeVex.Tests.ProductivityTools
{
    /// <summary>The default extension columns of the configured assembly's entities, on the SQL Server stand-in.</summary>
    public class DefaultExtnMetaDataTests
    {
        [Fact]
        public void AnEntityGetsItsDefaultExtensionColumnsOnce()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            Assert.NotNull(typeof(Project).Assembly);
            DefaultExtnMetaData.Generate();
            // The second call must add nothing: 7 metadata rows and 40 detail rows are what one
            // run leaves.
            DefaultExtnMetaData.Generate();

            Assert.Equal(7, Convert.ToInt32(SqlServerStandIn.Scalar("SELECT COUNT(*) FROM EntityExtnColumnMetadata WHERE EntityExtnColumnMetadata_EntityId = 'Project'")));
            Assert.Equal(40, Convert.ToInt32(SqlServerStandIn.Scalar("SELECT COUNT(*) FROM EntityExtnColumnDetails WHERE EntityExtnColumnDetails_EntityId = 'Project'")));
            // With the ORDER BY, the first returned name is the lowest column name under the
            // Max-dimension metadata.
            Assert.Equal("ProjectsExtn_Column16", SqlServerStandIn.Scalar("SELECT d.EntityExtnColumnDetails_ColumnName FROM EntityExtnColumnDetails d JOIN EntityExtnColumnMetadata m ON m.EntityExtnColumnMetadata_Id = d.EntityExtnColumnDetails_ColumnMetadataId WHERE m.EntityExtnColumnMetadata_EntityId = 'Project' AND m.EntityExtnColumnMetadata_Dimension = 'Max' ORDER BY d.EntityExtnColumnDetails_ColumnName"));
        }
    }
}

#pragma warning disable 1591

namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary>
    /// Interace for Image datasource implementations
    /// </summary>
    public interface IImageDataSourceDAL : IDataSource
    {
        /// <summary>
        /// Returns the image result as a string rather than a table.
        /// </summary>
        string ExecuteSource(string sourceId, string tenantId);
    }
}
#pragma warning restore 1591

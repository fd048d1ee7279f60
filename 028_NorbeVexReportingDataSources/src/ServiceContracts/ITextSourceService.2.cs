using NorbeVex.Library;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Interface for Textsource, inheriting from IDataSource
    /// </summary>
    public interface ITextSourceService : IDataSource
    {
        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        string ExecuteSource(string sourceId, string tenantId);
    }
}

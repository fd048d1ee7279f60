using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Contract for text source
    /// </summary>
    public interface ITextSourceService : IDataSource
    {
        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        IObjectSource GetSource(string sourceId, string tenantId);

        /// <summary>
        /// Gets the sources keyed by SourceId
        /// </summary>
        /// <param name="sourceIds">source ids to fetch</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Table source keyed by SourceId </returns>
        Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId);

        /// <summary>
        /// Gets all sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, IObjectSource> GetAllSources(string tenantId);

        /// <summary>
        /// List all shallow sources in a tenant
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        Dictionary<string, string> GetShallowSources(string tenantId);

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The basic info of new source.</param>
        /// <returns>ObjectID</returns>
        string AddSource(IObjectSource newSource);

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The updated source.</param>
        /// <returns></returns>
        int UpdateSource(IObjectSource updatedSource);

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int DeleteSource(string sourceId, string tenantId);

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        string ExecuteSource(string sourceId, string tenantId);

        /// <summary>
        /// Checks the duplicate source name.
        /// </summary>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null);

        /// <summary>
        /// Finds the name of the source names.
        /// </summary>
        /// <param name="partialName">Name of the partial.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        List<string> FindSourceNames(string partialName, string tenantId);

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId);
    }
}

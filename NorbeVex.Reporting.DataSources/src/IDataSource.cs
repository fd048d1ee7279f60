/*
 * Defines the tenant-scoped operations every source service shares: name search and duplicate-name
 * checks, retrieval of one source, several sources or all of them keyed by id, add, update and
 * delete, and lookup by content id.
 */
using System.Collections.Generic;

using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources
{
    /// <summary>
    /// Interface for handling data source
    /// </summary>
    public interface IDataSource
    {
        List<string> FindSourceNames(string partialName, string tenantId);
        /// <summary>
        /// existingSourceId is optional and defaults to null.
        /// </summary>
        bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null);
        IObjectSource GetSource(string sourceId, string tenantId);
        Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId);
        Dictionary<string, IObjectSource> GetAllSources(string tenantId);
        string AddSource(IObjectSource newSource);
        int UpdateSource(IObjectSource updatedSource);
        int DeleteSource(string sourceId, string tenantId);
        /// <summary>
        /// Returns string pairs instead of full IObjectSource objects.
        /// </summary>
        Dictionary<string, string> GetShallowSources(string tenantId);
        Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId);
    }
}

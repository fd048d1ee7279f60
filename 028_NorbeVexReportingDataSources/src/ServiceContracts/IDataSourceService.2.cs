#pragma warning disable 1591
using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Inteface for datasources service inheriting IDataSource
    /// </summary> 
    public interface IDataSourceService : IDataSource
    {
        string AddSourceContent(SourceContent dtSource);
        int UpdateSourceContent(SourceContent dataSource);
        int SoftDeleteDataSource(string dataSourceId, string tenantId);
        Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId);
        int DeleteSourceContent(string sourceContentId, string tenantId);
        /// <summary>
        /// Unlike the DAL overloads, takes no record range, so any paging is decided by the
        /// implementation.
        /// </summary>
        System.Data.DataTable ExecuteSource(string sourceId, string tenantId);
        System.Data.DataTable ExecuteSource(string sourceId, string tenantId,Dictionary<string, string> dynamicVariables);
        /// <summary>
        /// Returns the dynamic variables the source expects, keyed by name, so callers can supply
        /// values to ExecuteSource.
        /// </summary>
        Dictionary<string, string> GetDynamicVariables(string sourceId, string tenantId);
    }
}
#pragma warning restore 1591

/*
 * Extends the shared source contract with operations on source content, soft deletion, lookup by
 * type id, and running a source into a DataTable, with or without dynamic variables and a record
 * range.
 */
using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary>
    /// Interace for Datasource implementations
    /// </summary>
    public interface IDataSourceDAL : IDataSource
    {
        string AddSourceContent(SourceContent dtSource);
        int UpdateSourceContent(SourceContent dataSource);
        int SoftDeleteDataSource(string dataSourceId, string tenantId);
        Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId);
        int DeleteSourceContent(string sourceContentId, string tenantId);
        /// <summary>
        /// Both range arguments are nullable and default to 0 when the caller leaves them out.
        /// </summary>
        System.Data.DataTable ExecuteSource(string sourceId, string tenantId, int? recordStart = 0, int? recordEnd = 0);
        System.Data.DataTable ExecuteSource(string sourceId, string tenantId,
            Dictionary<string, string> dynamicVariables, int? recordStart = 0, int? recordEnd = 0);
    }
}

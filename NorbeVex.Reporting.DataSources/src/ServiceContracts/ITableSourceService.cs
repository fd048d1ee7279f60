/*
 * Extends the shared source contract for table sources. It adds running a source in the scope of a
 * report and report object into a DataTable, reading and updating result columns, finding table
 * sources by data source, and reading a source's dynamic variables.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Interface for tablesource, inherting IDataSource
    /// </summary> 
    public interface ITableSourceService : IDataSource
    {
        /// <summary>
        /// Unlike the DAL overloads, the record range here has no default values, so callers must
        /// pass both, even if only as null.
        /// </summary>
        System.Data.DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, Dictionary<string, string> dynamicVariables, int? recordStart, int? recordEnd);
        System.Data.DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart, int? recordEnd);
        Dictionary<string, TableResultColumns> GetTableResultColumns(string reportId, string reportObjectId,string tableSourceId, string tenantId);
        int UpdateTableSourceColumns(Dictionary<string, TableResultColumns> tableSourceColumns, string tenantId);
        Dictionary<string, IObjectSource> GetTableSourceByDataSource(string dataSourceId, string tenantId);
        Dictionary<string, string> GetDynamicVariables(string sourceId, string tenantId);
    }
}
#pragma warning restore 1591

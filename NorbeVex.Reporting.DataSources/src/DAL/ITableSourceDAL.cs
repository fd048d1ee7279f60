using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary> 
    /// Interace for Tablesource implementations
    /// </summary> 
    public interface ITableSourceDAL:IDataSource
    {
        /// <summary>
        /// Adds the result table columns.
        /// </summary>
        /// <param name="tblResultCols">The tbl result cols.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int AddResultTableColumns(Dictionary<string, TableResultColumns> tblResultCols, string tenantId);

        /// <summary>
        /// Updates the table result columns.
        /// </summary>
        /// <param name="tblResultColumns">The TBL result columns.</param>
        /// <param name="tblSrcId">The TBL SRC id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int UpdateTableResultColumns(Dictionary<string, TableResultColumns> tblResultColumns, string tblSrcId, string tenantId);
        /// <summary>
        /// Unlike UpdateTableResultColumns, takes no table source id, so the target source has to
        /// come from the entries themselves.
        /// </summary>
        int UpdateTableSourceColumns(Dictionary<string, TableResultColumns> tblResultColumns,string tenantId);
        /// <summary>
        /// Gets the table source columns.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="sourceIds">The source ids.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, TableResultColumns>> GetTableSourceColumns(string tenantId, List<string> sourceIds);

        /// <summary>
        /// Deletes the sources.
        /// </summary>
        /// <param name="tblSourceIds">The TBL source ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int DeleteSources(List<string> tblSourceIds, string tenantId);

        /// <summary>
        /// Gets the table source columns.
        /// </summary>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportObjectId">The report object id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, TableResultColumns> GetTableSourceColumns(string reportId, string reportObjectId, string tenantId);

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportObjectId">The report object id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="recordStart">The record start.</param>
        /// <param name="recordEnd">The record end.</param>
        /// <returns></returns>
        System.Data.DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart, int? recordEnd);

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportObjectId">The report object id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dynamicVariables">The dynamic variables.</param>
        /// <param name="recordStart">The record start.</param>
        /// <param name="recordEnd">The record end.</param>
        /// <returns></returns>
        System.Data.DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId,
            Dictionary<string, string> dynamicVariables, int? recordStart, int? recordEnd);
        /// <summary>
        /// Lists the table sources built on one data source, keyed by id.
        /// </summary>
        Dictionary<string, IObjectSource> GetTableSourceByDataSource(string dataSourceId, string tenantId);
    }
}

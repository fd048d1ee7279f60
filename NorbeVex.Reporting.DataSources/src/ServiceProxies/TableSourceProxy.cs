using System.Collections.Generic;
using System.Data;
using NorbeVex.Library;

namespace NorbeVex.Reporting.DataSources.ServiceProxies
{
    using NorbeVex.Reporting.DataSources.Model;
    using NorbeVex.Reporting.DataSources.ServiceContracts;

    /// <summary>
    /// Proxy class for TableSource
    /// </summary>
    public static class TableSourceProxy
    {
        /// <summary>
        /// Gets the Dynamic variables from Data source.
        /// </summary>
        /// <param name="tableSourceId">The table source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetDynamicVariables(string tableSourceId, string tenantId)
        {
            // Each call resolves ITableSourceService afresh; a result of another type makes the
            // "as" cast null and the call throw.
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetDynamicVariables(tableSourceId, tenantId);
        }

        /// <summary>
        /// Gets the table source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static IObjectSource GetSource(string sourceId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetSource(sourceId, tenantId);
        }

        /// <summary>
        /// Gets the table sources.
        /// </summary>
        /// <param name="sourceIds">The source ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetSources(sourceIds, tenantId);
        }

        /// <summary>
        /// Gets all sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetAllSources(tenantId);
        }

        /// <summary>
        /// List all shallow sources in a tenant
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetShallowSources(string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetShallowSources(tenantId);
        }

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The table source.</param>
        /// <returns></returns>
        public static string AddSource(IObjectSource newSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).AddSource(newSource);
        }

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The table source.</param>
        /// <returns></returns>
        public static int UpdateSource(IObjectSource updatedSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).UpdateSource(updatedSource);
        }

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int DeleteSource(string sourceId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).DeleteSource(sourceId, tenantId);
        }

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart, int? recordEnd)
        {
            // recordStart and recordEnd are nullable; null is passed through and the service
            // decides what it means.
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).ExecuteSource(sourceId, reportId, reportObjectId, tenantId, recordStart, recordEnd);
        }

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dynamicVariables">The dynamic variables</param>
        /// <returns></returns>
        public static DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart, int? recordEnd, Dictionary<string, string> dynamicVariables)
        {
            // The parameter order differs from this overload's own signature: dynamicVariables
            // goes before the record range.
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).ExecuteSource(sourceId, reportId, reportObjectId, tenantId, dynamicVariables, recordStart, recordEnd);
        }

        /// <summary>
        /// Gets the table result columns.
        /// </summary>
        /// <param name="reportId">The report id.</param>
        /// <param name="reportObjectId">The report object id.</param>
        /// <param name="tableSourceId">The table source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, TableResultColumns> GetTableResultColumns(string reportId, string reportObjectId, string tableSourceId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetTableResultColumns(reportId, reportObjectId, tableSourceId, tenantId);
        }

        /// <summary>
        /// Updates the table source data colmns.
        /// </summary>
        /// <param name="tblResultColumns">The Table Result Columns.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int UpdateTableSourceColumns(Dictionary<string, TableResultColumns> tblResultColumns, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).UpdateTableSourceColumns(tblResultColumns, tenantId);
        }

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetTableSourcesBySourceContentId(string contentId, string tenantId)
        {
            // Same forwarding as GetSourcesByContentId below; both call the same service member.
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetSourcesByContentId(contentId, tenantId);
        }

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetSourcesByContentId(contentId, tenantId);
        }

        /// <summary>
        /// Gets the table sources that use the given data source.
        /// </summary>
        /// <param name="dataSourceId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetTableSourceByDataSource(string dataSourceId, string tenantId)
        {
            // This returns the table sources that reference the given data source, limited to the
            // tenant.
            return (ServiceLocator.GetServiceImplementation(typeof(ITableSourceService)) as ITableSourceService).GetTableSourceByDataSource(dataSourceId, tenantId);
        }
    }
}

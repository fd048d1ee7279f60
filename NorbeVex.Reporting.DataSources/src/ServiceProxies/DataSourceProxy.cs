using System.Collections.Generic;
using NorbeVex.Library;

namespace NorbeVex.Reporting.DataSources.ServiceProxies
{
    using System.Data;
    using NorbeVex.Reporting.DataSources.Model;
    using NorbeVex.Reporting.DataSources.ServiceContracts;

    /// <summary>
    /// Proxy class for DataSource
    /// </summary>
    public static class DataSourceProxy
    {
        /// <summary>
        /// Gets the Dynamic variables from Data source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetDynamicVariables(string sourceId, string tenantId)
        {
            // Every proxy call resolves the service afresh. If the locator returns something that
            // is not an IDataSourceService, the "as" cast gives null and the call throws
            // NullReferenceException.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetDynamicVariables(sourceId, tenantId);
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static IObjectSource GetSource(string sourceId, string tenantId)
        {
            // This forwards unchanged; any null handling and tenant scoping are left to the
            // resolved service.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetSource(sourceId, tenantId);
        }

        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <param name="sourceIds">The source ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            // Keys of the returned dictionary are source ids, as built by the service.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetSources(sourceIds, tenantId);
        }

        /// <summary>
        /// Gets all sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetAllSources(tenantId);
        }

        /// <summary>
        /// List all shallow sources in a tenant
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetShallowSources(string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetShallowSources(tenantId);
        }

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The new source.</param>
        /// <returns></returns>
        public static string AddSource(IObjectSource newSource)
        {
            // The id returned is whatever the resolved service assigns or echoes back.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).AddSource(newSource);
        }

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The updated source.</param>
        /// <returns></returns>
        public static int UpdateSource(IObjectSource updatedSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).UpdateSource(updatedSource);
        }

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int DeleteSource(string sourceId, string tenantId)
        {
            // This is a hard delete, unlike SoftDeleteDataSource, which the contract describes as
            // setting IsActive to NO.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).DeleteSource(sourceId, tenantId);
        }

        /// <summary>
        /// Deletes the source content.
        /// </summary>
        /// <param name="sourceContentId">The source content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Number of sources deleted.</returns>
        public static int DeleteSourceContent(string sourceContentId, string tenantId)
        {
            // The count returned is the number of sources deleted, per the contract.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).DeleteSourceContent(sourceContentId, tenantId);
        }

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dynamicVariables">The dynamic variables</param>
        /// <returns></returns>
        public static DataTable ExecuteSource(string sourceId, string tenantId, Dictionary<string, string> dynamicVariables)
        {
            // Dynamic variables are passed through untouched; this overload is chosen when the
            // caller supplies values.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).ExecuteSource(sourceId, tenantId, dynamicVariables);
        }


        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static DataTable ExecuteSource(string sourceId, string tenantId)
        {
            // This overload takes no dynamic variables; how the service fills them is up to the
            // service.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).ExecuteSource(sourceId, tenantId);
        }

        /// <summary>
        /// Get table sources of a certain type within tenant
        /// </summary>
        /// <param name="typeId">The ID of the required source type.</param>
        /// <param name="tenantId">The ID of the tenant.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId)
        {
            // typeId is expected to be one of the source type identifiers in Constants or
            // DataSourceConstants.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetSourcesByType(typeId, tenantId);
        }

        /// <summary>
        /// Adds the source content.
        /// </summary>
        /// <param name="dtSource">The source.</param>
        /// <returns>
        /// SourceContentId
        /// </returns>
        public static string AddSourceContent(SourceContent dtSource)
        {
            // The result is the new SourceContentId, not a source id.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).AddSourceContent(dtSource);
        }

        /// <summary>
        /// Updates the source content.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns></returns>
        public static int UpdateSourceContent(SourceContent dataSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).UpdateSourceContent(dataSource);
        }

        /// <summary>
        /// Soft deletes the data source. (Set IsActive=NO)
        /// </summary>
        /// <param name="dataSourceId">The data source id.</param>
        /// <param name="tenantId">The tenant id. A tenant can only delete the datasource belonging to him.</param>
        /// <returns></returns>
        public static int SoftDeleteDataSource(string dataSourceId, string tenantId)
        {
            // The tenant id restricts the delete to sources owned by that tenant, per the
            // contract.
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).SoftDeleteDataSource(dataSourceId, tenantId);
        }

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(IDataSourceService)) as IDataSourceService).GetSourcesByContentId(contentId, tenantId);
        }
    }
}

using System.Collections.Generic;
using System.Data;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Contract for data source handling
    /// </summary>
    public interface IDataSourceService : IDataSource
    {
        #region DataSource Methods
        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        IObjectSource GetSource(string sourceId, string tenantId);

        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <param name="sourceIds">The source ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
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
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, string> GetShallowSources(string tenantId);

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The basic info of new source.</param>
        /// <returns></returns>
        string AddSource(IObjectSource newSource);

        /// <summary>
        /// Adds the source content.
        /// </summary>
        /// <param name="dtSource">The source.</param>
        /// <returns>
        /// SourceContentId
        /// </returns>
        string AddSourceContent(SourceContent dtSource);


        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The updated source.</param>
        /// <returns></returns>
        int UpdateSource(IObjectSource updatedSource);

        /// <summary>
        /// Updates source content.
        /// </summary>
        /// <param name="dataSource">The data source content.</param>
        /// <returns></returns>
        int UpdateSourceContent(SourceContent dataSource);

        /// <summary>
        /// Soft deletes the data source. (Set IsActive=NO)
        /// </summary>
        /// <param name="dataSourceId">The data source id.</param>
        /// <param name="tenantId">The tenant id. A tenant can only delete the datasource belonging to him.</param>
        /// <returns></returns>
        int SoftDeleteDataSource(string dataSourceId, string tenantId);

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int DeleteSource(string sourceId, string tenantId);

        /// <summary>
        /// Deletes the source content.
        /// </summary>
        /// <param name="sourceContentId">The source content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        int DeleteSourceContent(string sourceContentId, string tenantId);

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dynamicVariables">The dynamic variables</param>
        /// <returns></returns>
        DataTable ExecuteSource(string sourceId, string tenantId, Dictionary<string, string> dynamicVariables);

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        DataTable ExecuteSource(string sourceId, string tenantId);

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, string> GetDynamicVariables(string sourceId, string tenantId);

        /// <summary>
        /// Get table sources of a certain type within tenant
        /// </summary>
        /// <param name="typeId">The ID of the required source type.</param>
        /// <param name="tenantId">The ID of the tenant.</param>
        /// <returns></returns>
        Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId);
        #endregion

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId);
    }
}

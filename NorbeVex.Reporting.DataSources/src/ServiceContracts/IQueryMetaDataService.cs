#pragma warning disable 1591
using System.Collections.Generic;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Interface for querymetadata service
    /// </summary> 
    public interface IQueryMetaDataService
    {
        List<string> DiscoverQueryParameters(string query, string connectionStringName);
        List<string> DiscoverSPParameters(string spName, string connectionStringName);

        /// <summary>
        /// Gets the column meta data for query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        List<string> GetColumnMetaDataForQuery(string query, string connectionStringName, Dictionary<string, string> queryParameters = null);
        /// <summary>
        /// Gets the column meta data for sp.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        List<string> GetColumnMetaDataForSP(string spName, string connectionStringName, Dictionary<string, string> spParameters = null);
        /// <summary>
        /// Needs a tenant id as well, unlike the other metadata calls, since built-in queries are
        /// looked up by id for a tenant.
        /// </summary>
        List<string> GetColumnMetaDataForBuiltInQuery(string queryId,string connectionStringName,string tenantId);
    }
}
#pragma warning restore 1591

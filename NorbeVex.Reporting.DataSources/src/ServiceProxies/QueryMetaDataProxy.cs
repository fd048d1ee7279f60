using System.Collections.Generic;
using NorbeVex.Library;

namespace NorbeVex.Reporting.DataSources.ServiceProxies
{
    using NorbeVex.Reporting.DataSources.ServiceContracts;

    /// <summary>
    /// Proxy class for QueryMetaData
    /// </summary>
    public static class QueryMetaDataProxy
    {
        /// <summary>
        /// Discovers the parameters in a query and return the  parameter names.
        /// NOTE: This method doesnot take Parameter values as requried for 
        /// GetColumnMetaDataForQuery.
        /// Calls the underlying service implementation.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        public static List<string> DiscoverQueryParameters(string query, string connectionStringName)
        {
            // Only the query text is needed here; no parameter values are required, unlike
            // GetColumnMetaDataForQuery.
            return (ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService)) as IQueryMetaDataService).DiscoverQueryParameters(query, connectionStringName);
        }
        
        /// <summary>
        /// Discovers the sql sp parameters.
        /// Calls the underlying service implementation.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        public static List<string> DiscoverSqlSpParameters(string spName, string connectionStringName)
        {
            // The proxy name says Sql while the service member is DiscoverSPParameters; both refer
            // to the same call.
            return (ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService)) as IQueryMetaDataService).DiscoverSPParameters(spName, connectionStringName);
        }
        
        /// <summary>
        /// Gets the column meta data for query.
        /// Calls the underlying service implementation.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="queryParameters">The query Parameters.</param>
        /// <returns></returns>
        public static List<string> GetColumnMetaDataForQuery(string query, string connectionStringName, Dictionary<string, string> queryParameters = null)
        {
            // queryParameters defaults to null and is forwarded as null; the service decides what
            // null means.
            return (ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService)) as IQueryMetaDataService).GetColumnMetaDataForQuery(query, connectionStringName, queryParameters);
        }

        /// <summary>
        /// Gets the column meta data for Stored procedures.
        /// Calls the underlying service implementation.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="spParameters">The sp parameters.</param>
        /// <returns></returns>
        public static List<string> GetColumnMetaDataForSP(string spName, string connectionStringName, Dictionary<string, string> spParameters = null)
        {
            // spParameters defaults to null and is passed through as is.
            return (ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService)) as IQueryMetaDataService).GetColumnMetaDataForSP(spName, connectionStringName, spParameters);
        }

        /// <summary>
        /// Gets the column meta data for built in query.
        /// Calls the underlying service implementation.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static List<string> GetColumnMetaDataForBuiltInQuery(string queryId, string connectionStringName, string tenantId)
        {
            // A built-in query is identified by id and tenant rather than by query text.
            return (ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService)) as IQueryMetaDataService).GetColumnMetaDataForBuiltInQuery(queryId, connectionStringName, tenantId);
        }

    }
}

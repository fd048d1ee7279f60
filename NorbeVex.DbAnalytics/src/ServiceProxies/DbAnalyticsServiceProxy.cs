using System.Collections.Generic;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.DbAnalytics.ServiceContracts;
using NorbeVex.Library;
namespace NorbeVex.DbAnalytics.ServiceProxies
{
    /// <summary>
    /// Each call resolves IDbAnalyticsService from ServiceLocator at call time. The proxy keeps no
    /// state and always forwards to whatever implementation is registered.
    /// </summary>
    public static class DbAnalyticsServiceProxy
    {
        /// <summary>
        /// This method will return list of DatabaseAnalytics of server and dbnames based on filter.
        /// </summary>
        /// <param name="searchCondition">Instance of DbAnalyticsSearhCondition.</param>
        /// <returns>List of DatabaseAnalytics.</returns>
        public static List<DatabaseAnalytics> SearchDatabaseAnalytics(DbAnalyticsSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IDbAnalyticsService>().SearchDatabaseAnalytics(searchCondition);
        }

        /// <summary>
        /// This method will return server names.
        /// </summary>
        /// <param name="tenantId">Instance of tenantId.</param>
        /// <returns>List of Server names.</returns>
        public static List<string> GetServerNames(string tenantId, DbAnalyticsFilter filter)
        {
            // The tenant and filter are passed through unchanged, so any scoping by tenant happens
            // in the service.
            return ServiceLocator.Resolve<IDbAnalyticsService>().GetServerNames(tenantId, filter);
        }

        /// <summary>
        /// This method will return database names.
        /// </summary>
        /// <param name="tenantId">Instance of tenantId.</param>
        /// <returns>List of database names.</returns>
        public static List<string> GetDatabaseNames(string tenantId, List<string> serverNames, DbAnalyticsFilter filter)
        {
            // Database names are looked up for the given server names under the same tenant and
            // filter.
            return ServiceLocator.Resolve<IDbAnalyticsService>().GetDatabaseNames(tenantId, serverNames, filter);
        }
    }
}

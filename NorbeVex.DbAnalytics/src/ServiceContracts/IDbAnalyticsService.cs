/*
 * Declares the query service offered to callers: a search by condition, plus server-name and
 * database-name lookups scoped by tenant and time filter.
 */
using NorbeVex.DbAnalytics.Model;
using System.Collections.Generic;

namespace NorbeVex.DbAnalytics.ServiceContracts
{
    public interface IDbAnalyticsService
    {
        List<DatabaseAnalytics> SearchDatabaseAnalytics(DbAnalyticsSearchCondition searchCondition);

        List<string> GetServerNames(string tenantId, DbAnalyticsFilter fliter);

        List<string> GetDatabaseNames(string tenantId, List<string> serverNames, DbAnalyticsFilter filter);
    }
}

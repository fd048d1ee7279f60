/*
 * Declares the data-access contract for database analytics. It covers fetching rows from a
 * server's connection string for a given time, storing and reading tracking rows by date,
 * switching their status, flushing them, and inserting or updating summary rows. It also covers
 * tenant-scoped server and database name lookups and week or date searches.
 */
using NorbeVex.DbAnalytics.Model;
using System;
using System.Collections.Generic;

namespace NorbeVex.DbAnalytics.DAL
{
    public interface IDbAnalyticsDAL
    {
        List<DatabaseAnalytics> SearchDbAnalyticsDataFromServer(DateTime datetime, string connectionString);

        void AddDbAnalyticsTrackingDetails(List<DatabaseAnalytics> databaseAnalyticsList);

        List<DatabaseAnalytics> GetTrackingAnalyticsDetails(DateTime todayDate);

        /// <summary>
        /// Both the status to match and the status to set are passed as strings, so callers must
        /// use the same spellings the stored rows hold.
        /// </summary>
        void UpdateDbAnalyticsStatus(DateTime todayDate, string currentStatus, string newStatus);

        void UpdateAnalyticsSummary();

        void FlushDbTrackingDetails(DateTime flushdate);

        /// <summary>
        /// The three lists are separate name filters for program, server and database.
        /// </summary>
        List<DatabaseAnalytics> GetExistingAnalyticsSummaryDetails(List<string> programNames,
                                                                    List<string> serverNames,
                                                                    List<string> dbNames);

        void AddDbAnalyticsSummaryDetails(List<DatabaseAnalytics> insertDbAnalyticsList, DateTime todayDate);

        void UpdateDbAnalyticsSummaryDetails(List<DatabaseAnalytics> updateDbAnalyticsList, DateTime todayDate);

        List<string> GetServerNames(string tenantId, DbAnalyticsFilter filter);

        List<string> GetDatabaseNames(string tenantId, List<string> serverNames, DbAnalyticsFilter filter);

        List<DatabaseAnalytics> SearchDatabaseAnalyticsForWeek(DbAnalyticsSearchCondition searchCondition);

        List<DatabaseAnalytics> SearchDatabaseAnalyticsForDate(DbAnalyticsSearchCondition searchCondition);
    }
}

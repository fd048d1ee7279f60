/*
 * Exposes database analytics operations as thin wrappers over the data access layer. Each method
 * resolves an IDbAnalyticsDAL from DALImplementationFactory, forwards its arguments, and rethrows
 * SqlException or any other DbException as a DbAnalyticsException with a message for that step.
 * The internal methods serve the scheduled roll-up: tracking rows, their status changes and the
 * summary tables. The public methods serve searches and require the ProductAdmin role before
 * touching the data layer. Argument guards and role checks run before the try blocks, so their
 * exceptions reach callers unwrapped, and search results are collapsed into one aggregated record
 * per analytics date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.DbAnalytics.DAL;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.DbAnalytics.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

using System.Data.SqlClient;
using System.Transactions;
using System.Data;

namespace NorbeVex.DbAnalytics.Services
{
    /// <summary>
    /// Holds no fields, so each call stands on its own and one instance can serve many calls, as
    /// the daily job does with its static copy.
    /// </summary>
    public class DbAnalyticsService : IDbAnalyticsService
    {
        #region Database Analytics
        /// <summary>
        /// Search database Analytics
        /// Get database analytics detail
        /// </summary>
        /// <param name="datetime">Date for which the Analyitc details to be retrived</param>
        /// <param name="connectionString">connection string of the database</param>
        /// <returns>return the Search Database Analytics</returns>
        internal List<DatabaseAnalytics> SearchDbAnalyticsDataFromServer(DateTime datetime, string connectionString)
        {
            // Validation sits outside the try, so a null connection string or an unset date
            // surfaces as an argument exception rather than a DbAnalyticsException.
            // DateTime.MinValue is treated as a date that was never set.
            Guard.Null("connectionString", connectionString);
            if (datetime.Equals(DateTime.MinValue))
            {
                throw new ArgumentException("DateTime is invalid");
            }
            try
            {
                // SqlException is caught first only because it derives from DbException; both
                // branches wrap the error the same way. Exceptions of other types pass through
                // unwrapped.
                return DALImplementationFactory.Resolve<IDbAnalyticsDAL>().SearchDbAnalyticsDataFromServer(datetime, connectionString);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While getting analytics details from server", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While getting analytics details from server", dbEx);
            }
        }

        /// <summary>
        /// FLush Analytics
        /// Delete the tracking details from DB
        /// </summary>
        /// <param name="flushdate"> Date for which the Analyitc details to be deleted</param>
        internal void FlushDbTrackingDetails(DateTime flushdate)
        {
            // Rejects DateTime.MinValue as an unset cut-off before the data layer is resolved.
            if (flushdate.Equals(DateTime.MinValue))
            {
                throw new ArgumentException("DateTime is invalid");
            }
            try
            {
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().FlushDbTrackingDetails(flushdate);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While Flush analytics Tracking details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While Flush analytics Tracking details.", dbEx);
            }
           
        }

        #endregion

        #region DatabaseAnalyticsTracking
        /// <summary>
        /// AddDatabaseAnalytics
        /// Add the database analytics 
        /// </summary>
        /// <param name="databaseAnalyticsList">List of the DatabaseAnalytics tracking Details</param>
        internal void AddDbAnalyticsTrackingDetails(List<DatabaseAnalytics> databaseAnalyticsList)
        {
            // A null or empty list is refused before the data layer is resolved.
            Guard.NullOrEmptyEnumerable("DatabaseAnalyticsList", databaseAnalyticsList);

            try
            {
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().AddDbAnalyticsTrackingDetails(databaseAnalyticsList);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While adding analytics details into db", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While adding analytics details into db", dbEx);
            }
        }

        /// <summary>
        /// GetAnalyticsDetails
        /// Get the Analytics tracking details for the date
        /// </summary>
        /// <param name="todayDate">Date</param>
        /// <returns>return the tracking details</returns>
        internal List<DatabaseAnalytics> GetTrackingAnalyticsDetails(DateTime todayDate)
        {
            try
            {
                // There is no argument check, so any date, including DateTime.MinValue, goes
                // straight to the data layer. The daily job treats a null or empty result as
                // nothing to process.
                return DALImplementationFactory.Resolve<IDbAnalyticsDAL>().GetTrackingAnalyticsDetails(todayDate);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While getting db tracking details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While getting db tracking details.", dbEx);
            }
        }

        /// <summary>
        /// UpdateDbAnalyticsStatus
        /// Updated the status of the DBAnalytics tracking details
        /// </summary>
        internal void UpdateDbAnalyticsStatus(DateTime todayDate, string currentStatus, string newStatus)
        {
            try
            {
                // Changes the tracking rows for the date from currentStatus to newStatus. The job
                // uses Queued to Completed inside its transaction and Queued to New after a
                // failure, and the status strings are passed through unchecked.
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().UpdateDbAnalyticsStatus(todayDate, currentStatus, newStatus);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While update the analytics tracking details status", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While update the analytics tracking details status", dbEx);
            }
            
        }
        #endregion

        #region AnalyticsSummary

        /// <summary>
        /// UpdateAnalyticsSummary
        /// Update the analytics summary details
        /// </summary>
        internal void UpdateAnalyticsSummary()
        {
            try
            {
                // Takes no arguments; the daily job calls it only on dates its helper reports as a
                // week start.
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().UpdateAnalyticsSummary();
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While update the analytics summary details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While update the analytics summary details.", dbEx);
            }
            
        }

        /// <summary>
        /// GetExistingAnalyticsSummaryDetails
        /// Get the db analytics summary for the program,server and database
        /// </summary>
        /// <param name="programNames">list of program</param>
        /// <param name="serverNames">list of server</param>
        /// <param name="dbNames">list of database names</param>
        /// <returns>return the stored existing DbAnalyticsSummaryDetails</returns>
        internal List<DatabaseAnalytics> GetExistingAnalyticsSummaryDetails(List<string> programNames,List<string> serverNames,List<string> dbNames)
        {
            // All three lists must be non-empty. The job builds them from the distinct values of a
            // non-empty row set, which meets this rule.
            Guard.NullOrEmptyEnumerable("programNames", programNames);
            Guard.NullOrEmptyEnumerable("serverNames", serverNames);
            Guard.NullOrEmptyEnumerable("dbNames", dbNames);

            try
            {
                return DALImplementationFactory.Resolve<IDbAnalyticsDAL>().GetExistingAnalyticsSummaryDetails(programNames, serverNames, dbNames);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While getting analytics summary details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While getting analytics summary details.", dbEx);
            }
            
        }

        /// <summary>
        /// AddDbAnalyticsSummaryDetails
        /// Add the analytics summary details
        /// </summary>
        /// <param name="insertDbAnalyticsList">Add the db analytics</param>
        /// <param name="todayDate">Date</param>
        internal void AddDbAnalyticsSummaryDetails(List<DatabaseAnalytics> insertDbAnalyticsList, DateTime todayDate)
        {
            try
            {
                // The list is not checked here. The job calls this only when the list has items,
                // and passes its run date along with the rows.
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().AddDbAnalyticsSummaryDetails(insertDbAnalyticsList, todayDate);
            }
           catch(SqlException ex)
            {
                throw new DbAnalyticsException("Error While adding analytics summary details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While adding analytics summary details.", dbEx);
            }
        }
        
        /// <summary>
        /// UpdateDbAnalyticsSummaryDetails
        /// Update the analytics summary
        /// </summary>
        /// <param name="updateDbAnalyticsList">update list of the DBAnalytics</param>
        /// <param name="todayDate">Date</param>
        internal void UpdateDbAnalyticsSummaryDetails(List<DatabaseAnalytics> updateDbAnalyticsList, DateTime todayDate)
        {
            try
            {
                // The list is not checked here either. The job passes new rows each followed by
                // their matching stored summary, and calls this only when the list has items.
                DALImplementationFactory.Resolve<IDbAnalyticsDAL>().UpdateDbAnalyticsSummaryDetails(updateDbAnalyticsList, todayDate);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While updating summary details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While updating summary details.", dbEx);
            }
        }
        #endregion

        #region Admin
        /// <summary>
        /// Role name that all three public admin methods check through UserIdentity.IsInRole before
        /// any data access.
        /// </summary>
        public const string ProductAdmin = "GR$Product_Admin";

        /// <summary>
        /// GetSever
        /// Get Server list from the DB
        /// </summary>
        public List<string> GetServerNames(string tenantId, DbAnalyticsFilter filter)
        {
            // The tenant is validated before the role check, so an invalid tenant fails even for
            // callers without the role.
            Guard.NullOrEmpty("tenantId", tenantId);

            // Callers without the role get UnauthorizedAccessException, thrown outside the try and
            // so not wrapped.
            if (!UserIdentity.IsInRole(DbAnalyticsService.ProductAdmin))
            {
                throw new UnauthorizedAccessException("Permission to access get server names is denied.");
            }

            try
            {
                return DALImplementationFactory.Resolve<IDbAnalyticsDAL>().GetServerNames(tenantId,filter);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error while getting server names", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error while getting server names", dbEx);
            }
        }

        /// <summary>
        /// Get Database Names
        /// Get databse list from the DB
        /// </summary>
        public List<string> GetDatabaseNames(string tenantId, List<string> serverNames, DbAnalyticsFilter filter)
        {
            // Only Guard.Null is applied to the tenant here, and serverNames and filter are passed
            // to the data layer without any check.
            Guard.Null("tenantId", tenantId);

            if (!UserIdentity.IsInRole(DbAnalyticsService.ProductAdmin))
            {
                throw new UnauthorizedAccessException("Permission to access get server names is denied.");
            }

            try
            {
                return DALImplementationFactory.Resolve<IDbAnalyticsDAL>().GetDatabaseNames(tenantId, serverNames, filter);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error while getting database names.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error while getting database names.", dbEx);
            }
        }

        /// <summary>
        /// Search Database Analytics
        /// Search analytics details based on user inputs
        /// </summary>
        public List<DatabaseAnalytics> SearchDatabaseAnalytics(DbAnalyticsSearchCondition searchCondition)
        {
            Guard.Null("SearchCondition", searchCondition);
            // Both the condition object and its TenantId are checked before the role test.
            Guard.NullOrEmpty("TenantId", searchCondition.TenantId);


            if (!UserIdentity.IsInRole(ProductAdmin))
            {
                throw new UnauthorizedAccessException("Permission to access get server names is denied.");
            }
            try
            {
                IDbAnalyticsDAL dal =  DALImplementationFactory.Resolve<IDbAnalyticsDAL>();
                List<DatabaseAnalytics> result = null;
                // Weeks uses the weekly query, while Days and Hours both use the per-date query.
                // Any other filter value leaves result null, which ProcessAnalayticsDetails turns
                // into a null return.
                if (searchCondition.Filter.Equals(DbAnalyticsFilter.Weeks))
                {
                    result= dal.SearchDatabaseAnalyticsForWeek(searchCondition);
                }
                else if (searchCondition.Filter == DbAnalyticsFilter.Days)
                {
                    result= dal.SearchDatabaseAnalyticsForDate(searchCondition);
                }
                else if (searchCondition.Filter == DbAnalyticsFilter.Hours)
                {
                    result= dal.SearchDatabaseAnalyticsForDate(searchCondition);
                }
                // The aggregation runs inside the try, but only data-layer exception types are
                // wrapped; anything else it throws passes through as is.
                return ProcessAnalayticsDetails(result);
            }
            catch (SqlException ex)
            {
                throw new DbAnalyticsException("Error While getting analytics details.", ex);
            }
            catch (System.Data.Common.DbException dbEx)
            {
                throw new DbAnalyticsException("Error While getting analytics details.", dbEx);
            }
        }

        /// <summary>
        /// Collapses rows into one record per AnalyticsMetrics.AnalyticsDate by summing memory, CPU
        /// time, reads, writes, logical reads, and new and total connections. The output carries
        /// only metrics, with no server, database or program names, and every input row must have
        /// non-null AnalyticsMetrics. Example: two rows on the same date with CpuTime 10 and 15
        /// give one row with CpuTime 25. Groups come out in the order their date first appears.
        /// </summary>
        private List<DatabaseAnalytics> ProcessAnalayticsDetails(List<DatabaseAnalytics> databaseAnalytics)
        {
            // Null or empty input returns null rather than an empty list, so callers of
            // SearchDatabaseAnalytics must handle null.
            if (databaseAnalytics == null || databaseAnalytics.Count < 1)
                return null;
            return databaseAnalytics.GroupBy(c => c.AnalyticsMetrics.AnalyticsDate).Select(y => new DatabaseAnalytics
           {
               AnalyticsMetrics = new AnalyticsMetrics
               {
                   AnalyticsDate = y.Key,
                   MemoryUsage = y.Sum(c => c.AnalyticsMetrics.MemoryUsage),
                   CpuTime = y.Sum(c => c.AnalyticsMetrics.CpuTime),
                   Reads = y.Sum(c => c.AnalyticsMetrics.Reads),
                   Writes = y.Sum(c => c.AnalyticsMetrics.Writes),
                   LogicalReads = y.Sum(c => c.AnalyticsMetrics.LogicalReads),
                   NewConnection = y.Sum(c => c.AnalyticsMetrics.NewConnection),
                   TotalConnection = y.Sum(c => c.AnalyticsMetrics.TotalConnection)
               },
           }).ToList();
        }
        #endregion
    }
}

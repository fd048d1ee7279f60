/*
 * Runs a daily Quartz job that maintains database analytics data. Each run first deletes tracking
 * data up to a configured number of days back, then rolls the day's tracking rows into summary
 * records, and then rebuilds the summary when the date is a week start. The roll-up compares
 * incoming rows with the stored summaries to split them into new keys and keys that already have a
 * summary. It then writes both groups and marks the day's queued rows completed inside one
 * transaction. Each step catches and logs its own exceptions through ExceptionService, so a failed
 * flush does not stop the roll-up.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using Quartz;
using NorbeVex.DbAnalytics.Helper;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using System.Transactions;
using System.Globalization;

namespace NorbeVex.DbAnalytics.Services
{
    public class DailyAnalyticsJobs : IJob
    {
        //Getting from App.config file
        private static int databaseTrackingFlushDays = Convert.ToInt32(ConfigurationManager.AppSettings[DbAnalyticsConstant.DatabaseTrackingFlushDays] ?? "7", CultureInfo.InvariantCulture);
        /// <summary>
        /// Shared by every job execution in the process because it is static; Process and
        /// GetUpdateAndInsertDbAnalyticsDetails still create their own instances for their reads.
        /// </summary>
        static DbAnalyticsService dbAnalyticsService = new DbAnalyticsService();

        /// <summary>
        /// Quartz entry point. The context is not used; the clock is read once here so all three
        /// steps work from the same date and time.
        /// </summary>
        public void Execute(JobExecutionContext context)
        {
            DateTime todayDate = DateTime.Now;
            // The cut-off is today minus the retention window: a run on the 10th with 7 days
            // passes the 3rd, at the current time of day. Flushing runs before the roll-up, and
            // its errors are logged rather than rethrown.
            DeleteBackUpDate(todayDate.AddDays(-databaseTrackingFlushDays));
            Process(todayDate);
            // Runs last, so any weekly summary rebuild sees the rows that Process has just
            // written.
            WeekStartDate(todayDate);
        }

        #region AnalyticsSummary
        /// <summary>
        /// Triggers the summary rebuild only on dates the helper reports as a week start and does
        /// nothing on other days.
        /// </summary>
        private void WeekStartDate(DateTime todayDate)
        {
            try
            {
                if (DbAnalytcisHelper.IsWeekStartDate(todayDate))
                {
                    dbAnalyticsService.UpdateAnalyticsSummary();
                }
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
            }
        }

        /// <summary>
        /// DeleteBackUpDate
        /// Delete the tracking data older than the given date
        /// </summary>
        /// <param name="dateTime">Cut-off date</param>
        private void DeleteBackUpDate(DateTime dateTime)
        {
            try
            {
                dbAnalyticsService.FlushDbTrackingDetails(dateTime);   
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
            }
        }

        /// <summary>
        /// Process
        /// Add and update the analytics summary details.
        /// </summary>
        /// <param name="todayDate">Process date</param>
        private void Process(DateTime todayDate)
        {
            
            try
            {
                var databaseAnalyticsListForDate = new DbAnalyticsService().GetTrackingAnalyticsDetails(todayDate);

                // A null or empty result means there is nothing to roll up, so the method returns
                // before opening a transaction or changing any status.
                if (databaseAnalyticsListForDate == null || databaseAnalyticsListForDate.Count < 1)
                    return;

                // The helper's returned list replaces the raw rows, and the insert/update split
                // below works on that result.
                databaseAnalyticsListForDate = DbAnalytcisHelper.ProcessDatabaseAnalyticsDetails(databaseAnalyticsListForDate);
                List<DatabaseAnalytics> insertDbAnalyticsList = new List<DatabaseAnalytics>();
                List<DatabaseAnalytics> updateDbAnalyticsList = new List<DatabaseAnalytics>();
                GetUpdateAndInsertDbAnalyticsDetails(databaseAnalyticsListForDate,insertDbAnalyticsList, updateDbAnalyticsList);
                // Insert, update and the status change share one ReadCommitted transaction. If any
                // of them throws, Complete is skipped and disposing the scope rolls all three
                // back, so rows are not marked Completed without their summaries.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    if (insertDbAnalyticsList != null && insertDbAnalyticsList.Count > 0)
                    {
                        dbAnalyticsService.AddDbAnalyticsSummaryDetails(insertDbAnalyticsList,todayDate);
                    }
                    if (updateDbAnalyticsList != null && updateDbAnalyticsList.Count > 0)
                    {
                        dbAnalyticsService.UpdateDbAnalyticsSummaryDetails(updateDbAnalyticsList,todayDate);
                    }
                    // Moves today's rows from Queued to Completed; it sits inside the scope so it
                    // commits only together with the summary writes.
                    dbAnalyticsService.UpdateDbAnalyticsStatus(todayDate, "Queued", "Completed");
                    
                   ts.Complete();
                }

            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
                // Runs after the scope has been disposed and returns today's Queued rows to New,
                // so a later run can pick them up again.
                dbAnalyticsService.UpdateDbAnalyticsStatus(todayDate, "Queued", "New");
            }
        }

        /// <summary>
        /// Update and Insert db analytics completed .
        /// </summary>
        /// <param name="newDbAnalyticsDetails">today date DB analytics</param>
        /// <param name="insertDbAnalyticsList">return the insert DBanalytics list</param>
        /// <param name="updateDbAnalyticsList">return tehe update DBAnalytics list</param>
        private void GetUpdateAndInsertDbAnalyticsDetails(List<DatabaseAnalytics> newDbAnalyticsDetails, List<DatabaseAnalytics> insertDbAnalyticsList, List<DatabaseAnalytics> updateDbAnalyticsList)
        {
            // These three lists are non-empty because Process only gets here with at least one
            // row, and GetExistingAnalyticsSummaryDetails requires each of them to be non-empty.
            var ProgramNames = newDbAnalyticsDetails.Select(c => c.ProgramName).Distinct().ToList();
            var ServerNames = newDbAnalyticsDetails.Select(c => c.ServerName).Distinct().ToList();
            var DbNames = newDbAnalyticsDetails.Select(c => c.DbName).Distinct().ToList();
            var existingDbAnalyticsDetails = new DbAnalyticsService().GetExistingAnalyticsSummaryDetails(ProgramNames,ServerNames,DbNames);
            if (existingDbAnalyticsDetails != null && existingDbAnalyticsDetails.Count() > 0)
            {
                // Insert gets the new rows that have no match among the stored summaries under
                // DbAnalyticsCompare, and update gets the remaining new rows. Except is a set
                // operation, so rows the comparer treats as equal appear only once. Example: new
                // A, B, C against stored B, D gives insert A, C and update B.
                insertDbAnalyticsList.AddRange(newDbAnalyticsDetails.Except(existingDbAnalyticsDetails, new DbAnalyticsCompare()));
                updateDbAnalyticsList.AddRange(newDbAnalyticsDetails.Except(insertDbAnalyticsList,new DbAnalyticsCompare()));
                if (updateDbAnalyticsList != null && updateDbAnalyticsList.Count() > 0)
                {
                    // Keeps only the stored rows that match an update row and drops those without
                    // metrics, then appends them. In the example above the update list becomes
                    // B(new), B(stored), and stored D is discarded.
                    existingDbAnalyticsDetails = existingDbAnalyticsDetails.Intersect(updateDbAnalyticsList, new DbAnalyticsCompare()).ToList();
                    existingDbAnalyticsDetails.RemoveAll(c => c.AnalyticsMetrics == null);
                    updateDbAnalyticsList.AddRange(existingDbAnalyticsDetails);
                }
            }
            else
            {
                // With no stored summaries at all, every new row is inserted.
                insertDbAnalyticsList.AddRange(newDbAnalyticsDetails);
            }
            
        }

        /// <summary>
        /// Returns the rows of secoundSource whose database, server and program names, compared
        /// ordinal and case-insensitively, match no row of source. A null or empty source gives an
        /// empty list, while a null or empty secoundSource returns the source reference itself.
        /// </summary>
        private List<DatabaseAnalytics> GetDifferenceOfDatabasAnalyticsList(List<DatabaseAnalytics> source,List<DatabaseAnalytics> secoundSource)
        {
            List<DatabaseAnalytics> returnItems = new List<DatabaseAnalytics>();
            if (source == null || source.Count < 1)
                return returnItems;
            if (secoundSource == null || secoundSource.Count < 1)
                return source;
            foreach (DatabaseAnalytics databaseAnalytics in secoundSource)
            {
                if (!source.Any(x => x.DbName.Equals(databaseAnalytics.DbName, StringComparison.OrdinalIgnoreCase)
                                    && x.ServerName.Equals(databaseAnalytics.ServerName, StringComparison.OrdinalIgnoreCase)
                                    && x.ProgramName.Equals(databaseAnalytics.ProgramName, StringComparison.OrdinalIgnoreCase)))
                {
                    returnItems.Add(databaseAnalytics);
                }
            }

            return returnItems;
        }
        #endregion
    }
}

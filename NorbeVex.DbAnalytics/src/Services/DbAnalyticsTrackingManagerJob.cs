/*
 * Runs as a Quartz job that, on each trigger, fetches analytics rows from every configured
 * connection in parallel and exports them as CSV into one directory. Every Nth run, it first hands
 * that directory to a helper that loads details from the files. A static settings object shared by
 * all runs holds the directory, N, a run counter and the connection list. Errors are caught per
 * run and per connection and logged, so one failing server does not stop the others.
 */
using NorbeVex.DbAnalytics.Helper;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.Library;
using Quartz;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace NorbeVex.DbAnalytics.Services
{
    public class DbAnalyticsTrackingManagerJob : IJob
    {
        /// <summary>
        /// Built once, at type load. The defaults are a "DbAnalyticsTrackingFiles" folder under the
        /// app base directory and a frequency of 15. A non-numeric frequency setting makes
        /// Convert.ToInt32 throw inside the type initializer.
        /// </summary>
        private static DbAnalyticsSetting settings
            = new DbAnalyticsSetting
            {
                DirectoryName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[DbAnalyticsConstant.DirectoryName] ?? "DbAnalyticsTrackingFiles"),
                DbAnalyticsFrequencyCount = Convert.ToInt32(ConfigurationManager.AppSettings[DbAnalyticsConstant.DbAnalyticsFrequencyCount] ?? "15", CultureInfo.InvariantCulture),
                ProcessCount = 1,
                ConnectionStringList = DbAnalytcisHelper.GetConnectionStringList()
            };

        public void Execute(JobExecutionContext context)
        {
            ProcessDbAnalyticsTracking();
        }

        private static void ProcessDbAnalyticsTracking()
        {
            try
            {
                settings.ProcessCount++;
                // The counter starts at 1 and is incremented first, so with 15 the 15th run
                // reaches 16, resets to 1 and reads the files. That repeats every 15 runs.
                if (settings.ProcessCount > settings.DbAnalyticsFrequencyCount)
                {
                    settings.ProcessCount = 1;
                    if (Directory.Exists(settings.DirectoryName))
                    {
                        DbAnalytcisHelper.GetAnalyticsDetailsFromFile(settings.DirectoryName);
                    }
                }

                // The file read above still happens even when no connections are configured.
                if (settings.ConnectionStringList == null || settings.ConnectionStringList.Count < 1)
                {
                    return;
                }

                // Blocks until every connection has finished; each delegate catches its own
                // exceptions.
                Parallel.ForEach(settings.ConnectionStringList, x => DispacthConnection(x.Key, x.Value));
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
            }
        }

        private static void DispacthConnection(string connectionName, SqlConnectionStringBuilder connectionString)
        {
            try
            {
                // Entries with a blank name or connection string are skipped silently.
                if (string.IsNullOrWhiteSpace(connectionName) || connectionString == null || string.IsNullOrWhiteSpace(connectionString.ConnectionString))
                {
                    return;
                }
                // DateTime.Now is taken separately for each connection, so parallel calls may pass
                // slightly different times.
                var dbAnalyticsList = new DbAnalyticsService().SearchDbAnalyticsDataFromServer(DateTime.Now, connectionString.ConnectionString);
                if (dbAnalyticsList == null || dbAnalyticsList.Count < 1)
                {
                    return;
                }
                // The connection name goes with the rows to the exporter, into the same directory
                // the periodic file read uses.
                DbAnalytcisHelper.ExportCSV(connectionName, dbAnalyticsList, settings.DirectoryName);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
            }
        }
    }
}

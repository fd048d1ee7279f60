/*
 * The tests run the analytics jobs against the database that the jobs' own connection string
 * setting names. Tracking rows are inserted for one program, the daily job is run, and the tests
 * check the summary's weekly JSON column and the tracking table. A second test pins the week
 * arithmetic of the helpers. A third opens a session under a program name and reads the tracking
 * job's CSV output.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using NorbeVex.DbAnalytics.Helper;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.DbAnalytics.Services;
using Newtonsoft.Json;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.DbAnalytics
{
    /// <summary>
    /// The daily analytics job against the SQL Server stand-in, where the job's connection string
    /// setting points.
    /// </summary>
    public class DailyAnalyticsJobsTests
    {
        private static object Execute(string sql, params object[] nameValues)
        {
            // Started once for the run, at the port the setting names.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // The connection string is read under the job's setting name, so the test and the job
            // use the same database.
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings[DbAnalyticsConstant.ConnectionStringName].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < nameValues.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                }
                return command.ExecuteScalar();
            }
        }

        private static void Track(double cpuTime, DateTime date)
        {
            // Every row belongs to program NorbeVex_T1 with status New. Only CPU time and date
            // change, and those are what the summary is checked on.
            Execute("INSERT INTO DbAnalyticsTracking (ProgramName, ServerName, DbName, MemoryUsage, CpuTime, Reads, Writes, LogicalReads, TotalConnection, NewConnection, Status, AnalyticsDate) VALUES ('NorbeVex_T1', 'SRV', 'Sales', 1, @cpu, 2, 3, 4, 5, 6, 'New', @date)",
                "@cpu", cpuTime, "@date", date);
        }

        private static double CurrentWeekCpuTime()
        {
            // On a week's first day the job moves the summary one week on after rolling the day in.
            var week = DbAnalytcisHelper.IsWeekStartDate(DateTime.Now) ? "Week2" : "Week1";
            // The week column holds AnalyticsMetrics as JSON, and only CpuTime is read.
            // ExecuteScalar takes the first row for the program.
            return JsonConvert.DeserializeObject<AnalyticsMetrics>((string)Execute("SELECT " + week + " FROM DbAnalyticsSummary WHERE ProgramName = 'NorbeVex_T1'")).CpuTime;
        }

        [Fact]
        public void DailyJobRollsYesterdaysTrackingIntoTheWeeksSummaryAndFlushesOldRows()
        {
            // Yesterday's rows with CPU times 10 and 15 give the expected 25. The row from ten
            // days back falls outside that day and is expected to be deleted.
            var yesterday = DateTime.Now.Date.AddDays(-1).AddHours(10);
            Track(10, yesterday);
            Track(15, yesterday.AddHours(1));
            Track(99, DateTime.Now.Date.AddDays(-10));

            // The job is given a null context, and the test expects it not to need one.
            new DailyAnalyticsJobs().Execute(null);

            Assert.Equal(25, CurrentWeekCpuTime());
            // Both of yesterday's rows must be marked Completed after the roll-up.
            Assert.Equal(2, Convert.ToInt32(Execute("SELECT COUNT(*) FROM DbAnalyticsTracking WHERE Status = 'Completed' AND ProgramName = 'NorbeVex_T1'")));
            Assert.Equal(0, Convert.ToInt32(Execute("SELECT COUNT(*) FROM DbAnalyticsTracking WHERE CpuTime = 99")));

            // A further New row for yesterday goes through a second run. The total of 25 + 5 = 30
            // shows that completed rows are not counted twice.
            Track(5, yesterday.AddHours(2));
            new DailyAnalyticsJobs().Execute(null);

            Assert.Equal(30, CurrentWeekCpuTime());
        }

        [Fact]
        public void WeeksStartOnSundayAndTheWeeklyShiftRunsInItsFirstHalfHour()
        {
            // For a Wednesday, StartOfWeek gives the Sunday three days earlier, and
            // GetLastDayOfWeek gives the Saturday three days later. StartOfWeek(Monday) from a
            // Sunday gives the Monday six days back, and adding 7 gives the next day.
            var wednesday = new DateTime(2026, 12, 16, 9, 0, 0);
            Assert.Equal(new DateTime(2026, 12, 13), wednesday.StartOfWeek());
            Assert.Equal(new DateTime(2026, 12, 14), new DateTime(2026, 12, 13).StartOfWeek(DayOfWeek.Monday).AddDays(7));
            Assert.Equal(new DateTime(2026, 12, 19), DbAnalytcisHelper.GetLastDayOfWeek(wednesday));

            // IsWeekStartDate is true on a Sunday at 0:29 and false from 0:30 on, so the weekly
            // shift happens only in the first half hour.
            Assert.True(DbAnalytcisHelper.IsWeekStartDate(new DateTime(2026, 12, 13, 0, 29, 0)));
            Assert.False(DbAnalytcisHelper.IsWeekStartDate(new DateTime(2026, 12, 13, 0, 30, 0)));
            Assert.False(DbAnalytcisHelper.IsWeekStartDate(wednesday));
        }

        [Fact]
        public void TheTrackingJobSamplesTheServersSessionsPerProgram()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // With pooling off, disposing the connection really ends its session. ApplicationName
            // sets the program name the job groups sessions by.
            var program = new SqlConnectionStringBuilder(SqlServerStandIn.ConnectionString) { ApplicationName = "NorbeVex_Sessions", Pooling = false };
            using (var connection = new SqlConnection(program.ConnectionString))
            {
                connection.Open();
                // The session runs a query and stays open while the job takes its sample.
                new SqlCommand("SELECT COUNT(*) FROM DbAnalyticsTracking", connection).ExecuteScalar();
                new DbAnalyticsTrackingManagerJob().Execute(null);
            }

            // The sample of the last two minutes, exported per server: program, server, database, memory, CPU, reads, writes, logical reads, new and total connections.
            string[] sample = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbAnalyticsTrackingFiles", "ServerStandIn.csv")).Last(l => l.StartsWith("NorbeVex_Sessions,")).Split(',');
            // Fields 1 and 2 are the server and the database. Field 5 is reads, and the last two
            // are new and total connections, both 1 for this single session.
            Assert.Equal(new[] { "127.0.0.1", "NorbeVex" }, sample.Skip(1).Take(2));
            Assert.Equal("1", sample[5]);
            Assert.Equal(new[] { "1", "1" }, sample.Skip(8));
        }
    }
}

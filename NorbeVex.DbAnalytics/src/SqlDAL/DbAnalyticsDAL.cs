/*
 * Moves SQL Server session activity through three stages. First it samples a monitored server's
 * dynamic management views. Next it stores those samples as New rows in the local
 * DbAnalyticsTracking table. Last it keeps JSON snapshots of metrics in the fifteen Week columns
 * of DbAnalyticsSummary. Tracking rows are read back over a date range ending at today's midnight,
 * switched to Queued in the same call, and later deleted by date. Summary rows are aged by
 * shifting every Week column one slot and clearing Week1, then written by bulk copy or by a stored
 * procedure that takes a table-valued parameter. The class holds no fields; each public method
 * opens its own connection, and the monitoring reads list servers and databases per tenant and
 * search totals by timestamp, by day or by stored week.
 */
using NorbeVex.DbAnalytics.DAL;
using NorbeVex.DbAnalytics.Helper;
using NorbeVex.DbAnalytics.Model;
using NorbeVex.Library.DataAccessLayer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using NorbeVex.Library.Helpers;


namespace NorbeVex.DbAnalytics.SqlDAL
{
    /// <summary>
    /// Three connection sources are in use. Writes and the tracking read resolve their connection
    /// through GetLocalConnectionStringName from the application config. Monitoring reads resolve
    /// theirs through GetConnectionStringName. Server sampling takes a raw connection string from
    /// its caller.
    /// </summary>
    public class DbAnalyticsDAL: IDbAnalyticsDAL
    {
        #region Private Methods
        /// <summary>
        /// Get norbeVexconnection string
        /// </summary>
        /// <returns></returns>
        private string GetConnectionStringName(string connectionStringName)
        {
            // Monitoring reads resolve the connection through DbMetaData; a blank name falls back
            // to the default NorbeVex connection.
            if (!string.IsNullOrEmpty(connectionStringName))
            {
                return DbMetaData.GetConnectionString(connectionStringName).ConnectionString;
            }
            return DbMetaData.GetNorbeVexConnectionString().ConnectionString;
        }

        /// <summary>
        /// Get norbeVexconnection string
        /// </summary>
        /// <returns></returns>
        private string GetLocalConnectionStringName(string connectionStringName)
        {
            // ConfigurationManager's indexer returns null for a name it does not know, so a name
            // missing from the config file throws a NullReferenceException on ConnectionString
            // instead of falling back; only a null or empty name selects the
            // NorbeVexConnectionString entry.
            if (!string.IsNullOrEmpty(connectionStringName))
                return ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString;
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ConnectionString;
        }

        /// <summary>
        /// Adds one parameter per value and returns the parameter names for an IN clause
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="prefix"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private static string AddInClauseParameters(SqlCommand cmd, string prefix, List<string> values)
        {
            List<string> parameterNames = new List<string>();
            // A null or empty list is replaced by a single empty string, so the returned text is
            // never empty and the SQL becomes IN (@p0) rather than the invalid IN (). Such a
            // clause matches only rows whose column is the empty string, so an empty filter passed
            // here narrows the result instead of removing the filter.
            if (values == null || values.Count == 0)
            {
                values = new List<string> { string.Empty };
            }
            for (int index = 0; index < values.Count; index++)
            {
                // Names are the prefix plus the value's position, e.g. prefix serverNameParam with
                // values a and b adds @serverNameParam0 and @serverNameParam1 and returns
                // "@serverNameParam0,@serverNameParam1". Two calls on one command therefore need
                // different prefixes, or the second would add names that already exist.
                string parameterName = "@" + prefix + index;
                // A null element is sent as the empty string, and every value travels as a
                // parameter rather than as text in the SQL.
                cmd.Parameters.AddWithValue(parameterName, values[index] ?? string.Empty);
                parameterNames.Add(parameterName);
            }
            return string.Join(",", parameterNames);
        }
        #endregion Private Methods

        #region  SendAnalyticsDetails

        /// <summary>
        /// Search analytics data from Server
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public List<DatabaseAnalytics> SearchDbAnalyticsDataFromServer(DateTime datetime, string connectionString)
        {
            // On success the list is created before reading starts, so an interval with no
            // matching sessions returns an empty list, not null.
            List<DatabaseAnalytics> databaseAnalyticsList = null;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                StringBuilder trackingQueryText = new StringBuilder();
                // Groups sys.dm_exec_sessions by program name and database. For each group it
                // counts sessions, sums CPU time, memory usage, reads, writes and logical reads,
                // and tags the row with @@ServerName. NewConnection counts only joined connections
                // whose connect_time falls inside the window; the outer join leaves connect_time
                // null for other sessions, and COUNT skips nulls.
                trackingQueryText.Append("select @@ServerName as ServerName, Count(DM_Session.session_id) as TotalConnection,Count(DM_Connection.connect_time) as NewConnection,DM_Session.program_name as ProgramName,db_name(DM_Session.database_id) as DbName,sum(DM_Session.cpu_time) as CpuTime,sum(DM_Session.memory_usage) as MemoryUsage,sum(DM_Session.reads) as Reads,sum(DM_Session.writes) as Writes,sum(DM_Session.logical_reads) as LogicalReads from SYS.DM_EXEC_SESSIONS as DM_Session");
                // A session is counted only if its last request started after @StartTime and ended
                // by @EndTime. It must not be in the master database, and its program_name must
                // start with the configured program name.
                trackingQueryText.Append(" left outer join sys.dm_exec_connections as DM_Connection on DM_Connection.session_id= DM_Session.session_id and DM_Connection.connect_time>@StartTime and  DM_Connection.connect_time<=@EndTime WHERE DM_Session.program_name like @ProgramName " +
                    "and db_name(DM_Session.database_id) <> 'master' and DM_Session.last_request_start_time > @StartTime  and DM_Session.last_request_end_time < =@EndTime group by DM_Session.program_name,DM_Session.database_id");
                SqlCommand analyticsSelectCommand = new SqlCommand(trackingQueryText.ToString(), connection);
                // The trailing % makes LIKE a prefix match. Every program name that starts with
                // ConfigHelper.ProgramName is captured, including the ProgramName plus tenant id
                // strings that the monitoring queries later match exactly.
                analyticsSelectCommand.Parameters.AddWithValue("@ProgramName", ConfigHelper.ProgramName + "%");
                // The window is the two minutes ending at datetime: for 10:02:00, @StartTime is
                // 10:00:00 and @EndTime is 10:02:00, with the start excluded and the end included
                // by the comparisons above.
                analyticsSelectCommand.Parameters.AddWithValue("@StartTime", datetime.Subtract(new TimeSpan(0, 2, 0)));
                analyticsSelectCommand.Parameters.AddWithValue("@EndTime", datetime);
                using (SqlDataReader dataReader = analyticsSelectCommand.ExecuteReader())
                {
                    databaseAnalyticsList = new List<DatabaseAnalytics>();
                    while (dataReader.Read())
                    {
                        // The names read here must equal the aliases in the query text above, or
                        // the reader throws for a missing column.
                        var analyticsDetail = new DatabaseAnalytics { ProgramName = dataReader["ProgramName"].ToString(), ServerName = dataReader["ServerName"].ToString(), DbName = dataReader["DbName"].ToString() };
                        // GetAnalyticsFromReader reads the seven metric aliases (CpuTime,
                        // MemoryUsage, Reads, Writes, LogicalReads, TotalConnection,
                        // NewConnection) from the same row.
                        analyticsDetail.AnalyticsMetrics = GetAnalyticsFromReader(dataReader);
                        databaseAnalyticsList.Add(analyticsDetail);
                    }
                }
            }
            return databaseAnalyticsList;
        }
        
        /// <summary>
        /// Add Analytics Tracking Details
        /// </summary>
        /// <param name="databaseAnalyticsList"></param>
        public void AddDbAnalyticsTrackingDetails(List<DatabaseAnalytics> databaseAnalyticsList)
        {
            // A null or empty list returns at once, without opening a connection or building a
            // table.
            if (databaseAnalyticsList != null && databaseAnalyticsList.Count() > 0)
            {
                string connectionString = GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName);
                // The column names in GetDbAnalyticsDataTable, the keys set in
                // FillDbAnalyticsDataTable and the bulk copy mappings below all share the same
                // twelve names; renaming one means renaming all three.
                DataTable dbAnalyticsDataTable = GetDbAnalyticsDataTable();
                FillDbAnalyticsDataTable(dbAnalyticsDataTable, databaseAnalyticsList);
                if (dbAnalyticsDataTable.Rows == null || dbAnalyticsDataTable.Rows.Count < 1)
                {
                    return;
                }
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionString))
                {
                    // Mapping by name means the order of the DbAnalyticsTracking columns on the
                    // server does not have to match the DataTable's column order.
                    bulkCopy.ColumnMappings.Clear();
                    bulkCopy.DestinationTableName = "DbAnalyticsTracking";
                    bulkCopy.ColumnMappings.Add("ProgramName", "ProgramName");
                    bulkCopy.ColumnMappings.Add("ServerName", "ServerName");
                    bulkCopy.ColumnMappings.Add("DbName", "DbName");
                    bulkCopy.ColumnMappings.Add("MemoryUsage", "MemoryUsage");
                    bulkCopy.ColumnMappings.Add("CpuTime", "CpuTime");
                    bulkCopy.ColumnMappings.Add("Reads", "Reads");
                    bulkCopy.ColumnMappings.Add("Writes", "Writes");
                    bulkCopy.ColumnMappings.Add("LogicalReads", "LogicalReads");
                    bulkCopy.ColumnMappings.Add("TotalConnection", "TotalConnection");
                    bulkCopy.ColumnMappings.Add("NewConnection", "NewConnection");
                    bulkCopy.ColumnMappings.Add("Status", "Status");
                    bulkCopy.ColumnMappings.Add("AnalyticsDate", "AnalyticsDate");
                    // A batch size equal to the row count sends all rows to the server in one
                    // batch.
                    bulkCopy.BatchSize = dbAnalyticsDataTable.Rows.Count;
                    bulkCopy.WriteToServer(dbAnalyticsDataTable);
                    bulkCopy.Close();
                }
            }
        }
        
        /// <summary>
        /// Get the tracking details based out the status
        /// </summary>
        /// <param name="todayDate"></param>
        /// <returns></returns>
        public List<DatabaseAnalytics> GetTrackingAnalyticsDetails(DateTime todayDate)
        {
            List<DatabaseAnalytics> databaseAnalyticsList = null;
            string connectionString = GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName);

            // Lower bound of the read range: the value StartOfWeek(DayOfWeek.Sunday) gives for the
            // day before todayDate, cut to midnight below. UpdateDbAnalyticsStatus computes the
            // same value on its own, so the read and the status change cover the same rows for one
            // todayDate.
            DateTime previousWeekDate = todayDate.AddDays((-1)).StartOfWeek(DayOfWeek.Sunday);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // The upper bound is exclusive and set to todayDate's midnight, so rows written on
                // todayDate itself are never returned.
                using (SqlCommand analyticsCommand = new SqlCommand("select * from DbAnalyticsTracking where Status=@status and  AnalyticsDate>=@previousDate and AnalyticsDate<@StartDate", connection))
                {

                    // New is the status FillDbAnalyticsDataTable gives every row it writes, so
                    // only rows not yet picked up are read.
                    analyticsCommand.Parameters.Add("@status", SqlDbType.VarChar).Value = "New";
                    analyticsCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = todayDate.Date;
                    analyticsCommand.Parameters.Add("@previousDate", SqlDbType.DateTime).Value = previousWeekDate.Date;
                    using (var dataReader = analyticsCommand.ExecuteReader())
                    {
                        databaseAnalyticsList = new List<DatabaseAnalytics>();
                        while (dataReader.Read())
                        {
                            DatabaseAnalytics tableAnalytics = new DatabaseAnalytics();
                            tableAnalytics.AnalyticsMetrics = GetAnalyticsFromReader(dataReader);
                            tableAnalytics.ProgramName = dataReader["ProgramName"].ToString();
                            tableAnalytics.ServerName = dataReader["ServerName"].ToString();
                            tableAnalytics.DbName = dataReader["DbName"].ToString();
                            tableAnalytics.Status = dataReader["Status"].ToString();
                            // The stored date passes through its string form and back with the
                            // current culture; the metric values come from GetAnalyticsFromReader
                            // on the same row.
                            tableAnalytics.AnalyticsMetrics.AnalyticsDate = Convert.ToDateTime(dataReader["AnalyticsDate"].ToString());
                            databaseAnalyticsList.Add(tableAnalytics);
                        }
                    }
                }
            }
            // The status change runs only when rows were read. It moves the rows in the range from
            // New to Queued, so a second call with the same todayDate does not return them again.
            if (databaseAnalyticsList != null && databaseAnalyticsList.Count > 0)
            {
                UpdateDbAnalyticsStatus(todayDate, "New", "Queued");
            }

            return databaseAnalyticsList;
        }

        /// <summary>
        /// Update Analytics Status
        /// </summary>
        /// <param name="todayDate"></param>
        /// <param name="currentStatus"></param>
        /// <param name="newStatus"></param>
        public void UpdateDbAnalyticsStatus(DateTime todayDate, string currentStatus, string newStatus)
        {
            // Runs on its own connection, after any read has closed. It changes every row in the
            // date range whose Status equals currentStatus, and the affected-row count that
            // ExecuteNonQuery returns is discarded.
            using (SqlConnection connection = new SqlConnection(GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                // @previousStatus carries the status being written (newStatus) and @currentStatus
                // the one being matched. The lower date bound is inclusive and the upper one exclusive.
                using (SqlCommand analyticsCommand = new SqlCommand("Update DbAnalyticsTracking Set Status=@previousStatus where Status=@currentStatus and  AnalyticsDate>=@previousDate and AnalyticsDate<@StartDate", connection))
                {
                    analyticsCommand.Parameters.AddWithValue("@currentStatus", currentStatus);
                    analyticsCommand.Parameters.AddWithValue("@previousStatus", newStatus);
                    analyticsCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = todayDate.Date;
                    // The range matches the tracking read: from the start of the week holding the
                    // day before todayDate, up to but not including todayDate's midnight.
                    analyticsCommand.Parameters.Add("@previousDate", SqlDbType.DateTime).Value = todayDate.AddDays((-1)).StartOfWeek(DayOfWeek.Sunday).Date;
                    analyticsCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Flush DbTracking Details
        /// </summary>
        /// <param name="flushdate"></param>
        public void FlushDbTrackingDetails(DateTime flushdate)
        {
            using (SqlConnection connection = new SqlConnection(GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                using (SqlCommand analyticsCommand = new SqlCommand("delete from  DbAnalyticsTracking where AnalyticsDate< @flushdate", connection))
                {
                    // Every tracking row dated before midnight of flushdate is deleted, whatever
                    // its status; rows from flushdate itself are kept.
                    analyticsCommand.Parameters.Add("@flushdate", SqlDbType.DateTime).Value = flushdate.Date;
                    analyticsCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Get Analytics from reader
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private static AnalyticsMetrics GetAnalyticsFromReader(IDataReader dataReader)
        {
            var analyticsMetrics = new AnalyticsMetrics
            {
                CpuTime = Convert.ToDouble(dataReader["CpuTime"].ToString()),
                LogicalReads = Convert.ToDouble(dataReader["LogicalReads"].ToString()),
                MemoryUsage = Convert.ToDouble(dataReader["MemoryUsage"].ToString()),
                Reads = Convert.ToDouble(dataReader["Reads"].ToString()),
                Writes = Convert.ToDouble(dataReader["Writes"].ToString()),
                NewConnection = Convert.ToDouble(dataReader["NewConnection"].ToString()),
                TotalConnection = Convert.ToDouble(dataReader["TotalConnection"].ToString())
            };
            return analyticsMetrics;
        }

        /// <summary>
        /// Fill Db Analytics DatatTable
        /// </summary>
        /// <param name="AnalyticsDataTable"></param>
        /// <param name="databaseAnalyticsList"></param>
        private void FillDbAnalyticsDataTable(DataTable AnalyticsDataTable, List<DatabaseAnalytics> databaseAnalyticsList)
        {
            // Each item needs a non-null AnalyticsMetrics, because its seven values are copied
            // into the double columns one by one.
            foreach (DatabaseAnalytics analyticsDbSize in databaseAnalyticsList)
            {
                DataRow dataRow = AnalyticsDataTable.NewRow();
                dataRow["ProgramName"] = analyticsDbSize.ProgramName;
                dataRow["ServerName"] = analyticsDbSize.ServerName;
                dataRow["DbName"] = analyticsDbSize.DbName;
                dataRow["CpuTime"] = analyticsDbSize.AnalyticsMetrics.CpuTime;
                dataRow["MemoryUsage"] = analyticsDbSize.AnalyticsMetrics.MemoryUsage;
                dataRow["Reads"] = analyticsDbSize.AnalyticsMetrics.Reads;
                dataRow["Writes"] = analyticsDbSize.AnalyticsMetrics.Writes;
                dataRow["LogicalReads"] = analyticsDbSize.AnalyticsMetrics.LogicalReads;
                dataRow["TotalConnection"] = analyticsDbSize.AnalyticsMetrics.TotalConnection;
                dataRow["NewConnection"] = analyticsDbSize.AnalyticsMetrics.NewConnection;
                // New is the status that GetTrackingAnalyticsDetails selects on and then changes
                // to Queued.
                dataRow["Status"] = "New";
                // Rows get the local clock time at the moment the table is filled, not the
                // sampling time passed to SearchDbAnalyticsDataFromServer. The read, status and
                // flush ranges all compare against this value.
                dataRow["AnalyticsDate"] = DateTime.Now;
                AnalyticsDataTable.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Get Db Ananlytics Data Table
        /// </summary>
        /// <returns></returns>
        private DataTable GetDbAnalyticsDataTable()
        {
            DataTable analyticsTable = new DataTable();
            // The invariant locale fixes how the table compares and formats values, whatever the
            // current culture is.
            analyticsTable.Locale = CultureInfo.InvariantCulture;
            // Columns created without a type are string columns; the three name columns and Status
            // use that default.
            analyticsTable.Columns.Add(new DataColumn("ProgramName"));
            analyticsTable.Columns.Add(new DataColumn("ServerName"));
            analyticsTable.Columns.Add(new DataColumn("DbName"));
            // Metric columns are doubles so the values from AnalyticsMetrics are stored without
            // conversion.
            analyticsTable.Columns.Add(new DataColumn("CpuTime", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("MemoryUsage", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("Reads", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("Writes", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("LogicalReads", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("TotalConnection", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("NewConnection", typeof(double)));
            analyticsTable.Columns.Add(new DataColumn("Status"));
            analyticsTable.Columns.Add(new DataColumn("AnalyticsDate", typeof(DateTime)));
            return analyticsTable;
        }
        #endregion SendAnalyticsDetails

        #region Hourly/Daily

        /// <summary>
        /// Update Analytics Summary
        /// </summary>
        public void UpdateAnalyticsSummary()
        {
            using (SqlConnection connection = new SqlConnection(GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                StringBuilder analyticsTableQueryText = new StringBuilder();
                // SQL Server evaluates every right-hand side against the row as it was before the
                // update. The assignments therefore shift each snapshot one column later in a
                // single statement: old Week14 goes to Week15, old Week1 goes to Week2, and the
                // old Week15 is lost. With no WHERE clause, every summary row ages at once.
                analyticsTableQueryText.Append("Update DbAnalyticsSummary Set Week15=Week14,Week14=Week13,Week13=Week12,Week12=Week11,Week11=Week10,Week10=Week9,Week9=Week8");
                // Week1 is left null until a summary writer fills it again. Until then
                // SearchDatabaseAnalyticsForWeek skips it, and GetExistingAnalyticsSummaryDetails
                // gives it empty metrics.
                analyticsTableQueryText.Append(",Week8=Week7,Week7=Week6,Week6=Week5,Week5=Week4,Week4=Week3,Week3=Week2,Week2=Week1,Week1=null");
                using (SqlCommand analyticsTableCommand = new SqlCommand(analyticsTableQueryText.ToString(), connection))
                {
                    analyticsTableCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Get Existing Analytics details
        /// </summary>
        /// <param name="programNames"></param>
        /// <param name="serverNames"></param>
        /// <param name="dbNames"></param>
        /// <returns></returns>
        public List<DatabaseAnalytics> GetExistingAnalyticsSummaryDetails(List<string> programNames, List<string> serverNames, List<string> dbNames)
        {
            List<DatabaseAnalytics> databaseAnalyticsList = null;
            using (SqlConnection connection = new SqlConnection(GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                StringBuilder analyticsTableQueryText = new StringBuilder();

                using (SqlCommand analyticsTableCommand = new SqlCommand())
                {
                    analyticsTableCommand.Connection = connection;
                    // Each IN list gets its own prefix on the same command, so the parameter names
                    // never collide. AddInClauseParameters turns an empty or null list into one
                    // empty value, so a missing filter here matches only rows whose column is
                    // empty, unlike the monitoring queries, which drop the clause.
                    analyticsTableQueryText.Append("Select Week1 as weekDetails, DbName,ProgramName,ServerName from DbAnalyticsSummary where ProgramName in (" +
                        AddInClauseParameters(analyticsTableCommand, "programNameParam", programNames) +
                        ") and ServerName in (" + AddInClauseParameters(analyticsTableCommand, "serverNameParam", serverNames) +
                        ") and DbName in (" + AddInClauseParameters(analyticsTableCommand, "dbNameParam", dbNames) + ")");
                    analyticsTableCommand.CommandText = analyticsTableQueryText.ToString();
                    using (var dataReader = analyticsTableCommand.ExecuteReader())
                    {
                        databaseAnalyticsList = new List<DatabaseAnalytics>();
                        while (dataReader.Read())
                        {
                            DatabaseAnalytics tableAnalytics = new DatabaseAnalytics 
                            { 
                                DbName = dataReader["DbName"].ToString(), 
                                ProgramName = dataReader["ProgramName"].ToString(), 
                                ServerName = dataReader["ServerName"].ToString() 
                            };
                            // A NULL Week1 arrives as DBNull, whose text is empty, so the
                            // whitespace test sends it to a new AnalyticsMetrics. Any other text
                            // must be JSON that deserializes to AnalyticsMetrics, or Newtonsoft
                            // throws.
                            tableAnalytics.AnalyticsMetrics = dataReader["weekDetails"] != null && !string.IsNullOrWhiteSpace(dataReader["weekDetails"].ToString())
                                ? JsonConvert.DeserializeObject<AnalyticsMetrics>(dataReader["weekDetails"].ToString())
                                : new AnalyticsMetrics();
                            databaseAnalyticsList.Add(tableAnalytics);
                        }
                    }
                }
            }
            return databaseAnalyticsList;
        }

        /// <summary>
        /// Add analytics Summary details
        /// </summary>
        /// <param name="insertDbAnalyticsList"></param>
        /// <param name="todayDate"></param>
        public void AddDbAnalyticsSummaryDetails(List<DatabaseAnalytics> insertDbAnalyticsList, DateTime todayDate)
        {
            // A null or empty list writes nothing and opens no connection.
            if (insertDbAnalyticsList != null && insertDbAnalyticsList.Count() > 0)
            {
                // The list returned by DbAnalytcisHelper.ProcessDatabaseAnalyticsDetails replaces
                // the input, and only that returned list is dated and written.
                insertDbAnalyticsList = DbAnalytcisHelper.ProcessDatabaseAnalyticsDetails(insertDbAnalyticsList);
                // Each item's date becomes the value GetLastDayOfWeek gives for the day before
                // todayDate. Because the whole AnalyticsMetrics is serialized into Week1, this
                // date is stored inside the JSON and not in a column of its own.
                DateTime weekEndDate = DbAnalytcisHelper.GetLastDayOfWeek(todayDate.AddDays(-1));
                insertDbAnalyticsList.ForEach(item => { 
                    item.AnalyticsMetrics.AnalyticsDate = weekEndDate; 
                });
                string connectionString = GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName);
                DataTable dbAnalyticsDataTable = GetDbAnalyticsSummaryDataTable();
                FillDbAnalyticsSummaryDataTable(dbAnalyticsDataTable, insertDbAnalyticsList);
                if (dbAnalyticsDataTable.Rows == null || dbAnalyticsDataTable.Rows.Count < 1)
                {
                    return;
                }
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionString))
                {
                    bulkCopy.ColumnMappings.Clear();
                    // Only ProgramName, ServerName, DbName and Week1 are mapped, so Week2 through
                    // Week15 get no values from this copy.
                    bulkCopy.DestinationTableName = "DbAnalyticsSummary";
                    bulkCopy.ColumnMappings.Add("ProgramName", "ProgramName");
                    bulkCopy.ColumnMappings.Add("ServerName", "ServerName");
                    bulkCopy.ColumnMappings.Add("DbName", "DbName");
                    bulkCopy.ColumnMappings.Add("Week1", "Week1");
                    // All rows go in one batch, as in the tracking insert.
                    bulkCopy.BatchSize = dbAnalyticsDataTable.Rows.Count;
                    bulkCopy.WriteToServer(dbAnalyticsDataTable);
                    bulkCopy.Close();
                }
            }
        }
        
        /// <summary>
        /// Update Database Analytics Details
        /// </summary>
        /// <param name="updateDbAnalyticsList"></param>
        /// <param name="todayDate"></param>
        public void UpdateDbAnalyticsSummaryDetails(List<DatabaseAnalytics> updateDbAnalyticsList, DateTime todayDate)
        {
            // A null or empty list returns before any helper call or connection is made.
            if (updateDbAnalyticsList == null || updateDbAnalyticsList.Count < 1)
                return;
            
            updateDbAnalyticsList = DbAnalytcisHelper.ProcessDatabaseAnalyticsDetails(updateDbAnalyticsList);
            DateTime weekEndDate = DbAnalytcisHelper.GetLastDayOfWeek(todayDate.AddDays(-1));
            // Here the week-end date is cut to midnight with .Date before it is serialized into
            // Week1.
            updateDbAnalyticsList.ForEach(item => { item.AnalyticsMetrics.AnalyticsDate = weekEndDate.Date; });

            using (SqlConnection connection = new SqlConnection(GetLocalConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                DataTable dbAnalyticsDataTable = GetDbAnalyticsSummaryDataTable();
                FillDbAnalyticsSummaryDataTable(dbAnalyticsDataTable, updateDbAnalyticsList);
                SqlCommand cmd = new SqlCommand("Sp_UpdateDbAnalyticsSummaryDetails", connection);
                cmd.CommandType = CommandType.StoredProcedure;
                // The DataTable is sent whole as a table-valued parameter of the server type
                // DbAnalyticsTable. SQL Server matches such columns by position, so the column
                // order in GetDbAnalyticsSummaryDataTable has to agree with that type's
                // definition.
                SqlParameter param = new SqlParameter { ParameterName = "@dbAnalyticsTable", TypeName = "DbAnalyticsTable", Value = dbAnalyticsDataTable };
                cmd.Parameters.Add(param);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get Db Ananlytics Data Table
        /// </summary>
        /// <returns></returns>
        private DataTable GetDbAnalyticsSummaryDataTable()
        {
            DataTable analyticsTable = new DataTable();
            analyticsTable.Locale = CultureInfo.InvariantCulture;
            analyticsTable.Columns.Add(new DataColumn("ProgramName"));
            analyticsTable.Columns.Add(new DataColumn("ServerName"));
            analyticsTable.Columns.Add(new DataColumn("DbName"));
            // Week1 is a string column because it holds the JSON text of one AnalyticsMetrics
            // object.
            analyticsTable.Columns.Add(new DataColumn("Week1"));
            return analyticsTable;
        }

        /// <summary>
        /// Fill Db Analytics DatatTable
        /// </summary>
        /// <param name="dbAnalyticsDataTable"></param>
        /// <param name="insertDbAnalyticsList"></param>
        private static void FillDbAnalyticsSummaryDataTable(DataTable dbAnalyticsDataTable, List<DatabaseAnalytics> insertDbAnalyticsList)
        {
            foreach (DatabaseAnalytics analyticsDbSize in insertDbAnalyticsList)
            {
                DataRow dataRow = dbAnalyticsDataTable.NewRow();
                dataRow["ProgramName"] = analyticsDbSize.ProgramName;
                dataRow["ServerName"] = analyticsDbSize.ServerName;
                dataRow["DbName"] = analyticsDbSize.DbName;
                // The serialized object carries the AnalyticsDate that the caller set just before.
                // The readers of the summary table deserialize the same shape back into
                // AnalyticsMetrics.
                dataRow["Week1"] = JsonConvert.SerializeObject(analyticsDbSize.AnalyticsMetrics);
                dbAnalyticsDataTable.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Get Database Analytics From Reader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private DatabaseAnalytics GetDataBaseAnalyticsFromReader(IDataReader reader, string columnName)
        {
            // Builds one result from a single WeekN column and leaves ProgramName for the caller
            // to set. The column must hold non-blank JSON; SearchDatabaseAnalyticsForWeek checks
            // this before each call.
            DatabaseAnalytics datbaseAnalytics = new DatabaseAnalytics
            {
                DbName = reader["DbName"].ToString(),
                ServerName = reader["ServerName"].ToString(),
                AnalyticsMetrics = JsonConvert.DeserializeObject<AnalyticsMetrics>(reader[columnName].ToString())
            };
            return datbaseAnalytics;
        }

        #endregion Hourly/Daily

        #region Monitoring

        /// <summary>
        /// Get Server Names
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<string> GetServerNames(string tenantId, DbAnalyticsFilter filter)
        {
            List<string> serverNames = null;
            // Monitoring reads go through DbMetaData rather than the local config used by the
            // writers.
            using (SqlConnection connection = new SqlConnection(GetConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = connection;
                    StringBuilder queryText = new StringBuilder();
                    // Only one of two fixed table names is inserted into the text: the Weeks
                    // filter reads the summary table, and any other filter reads the tracking
                    // table. ProgramName must equal the configured program name plus tenantId
                    // exactly.
                    queryText.Append("Select Distinct(ServerName) as serverName from " + (filter.Equals(DbAnalyticsFilter.Weeks) ? "DbAnalyticsSummary" : "DbAnalyticsTracking") + " where ProgramName=@programName");
                    cmd.Parameters.AddWithValue("@programName", ConfigHelper.ProgramName + tenantId);
                    cmd.CommandText = queryText.ToString();
                    using (var dataReader = cmd.ExecuteReader())
                    {
                        serverNames = new List<string>();
                        while (dataReader.Read())
                        {
                            serverNames.Add(dataReader["serverName"].ToString());
                        }
                    }
                }
            }
            return serverNames;
        }

        /// <summary>
        /// Get Database Names
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="serverNames"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<string> GetDatabaseNames(string tenantId, List<string> serverNames, DbAnalyticsFilter filter)
        {
            List<string> databaseNames = null;
            using (SqlConnection connection = new SqlConnection(GetConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = connection;
                    StringBuilder queryText = new StringBuilder();
                    queryText.Append("Select Distinct(DbName) as DbName from " + (filter.Equals(DbAnalyticsFilter.Weeks) ? "DbAnalyticsSummary" : "DbAnalyticsTracking") + " where ProgramName=@programName");
                    cmd.Parameters.AddWithValue("@programName", ConfigHelper.ProgramName + tenantId);
                    // An empty or null server list adds no clause here, so all of the tenant's
                    // databases are returned; AddInClauseParameters is called only when values
                    // exist.
                    if (serverNames != null && serverNames.Count > 0)
                    {
                        queryText.Append(" And ServerName in (" + AddInClauseParameters(cmd, "serverNameParam", serverNames) + ")");
                    }
                    cmd.CommandText = queryText.ToString();
                    using (var dataReader = cmd.ExecuteReader())
                    {
                        databaseNames = new List<string>();
                        while (dataReader.Read())
                        {
                            databaseNames.Add(dataReader["DbName"].ToString());
                        }
                    }
                }
            }
            return databaseNames;
        }

        public List<DatabaseAnalytics> SearchDatabaseAnalyticsForWeek(DbAnalyticsSearchCondition searchCondition)
        {
            List<DatabaseAnalytics> databaseAnalyticsList = null;
            using (SqlConnection connection = new SqlConnection(GetConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = connection;
                    StringBuilder queryText = new StringBuilder();
                    // The 1=1 lets each optional condition be appended with a leading And.
                    queryText.Append("Select * from DbAnalyticsSummary where 1=1");
                    queryText.Append(" And ProgramName=@programName");
                    cmd.Parameters.AddWithValue("@programName", ConfigHelper.ProgramName + searchCondition.TenantId);
                    // As in GetDatabaseNames, an empty or null list of server names or database
                    // names removes that filter instead of matching empty values.
                    if (searchCondition.ServerNames != null && searchCondition.ServerNames.Count > 0)
                    {
                        queryText.Append(" And ServerName in (" + AddInClauseParameters(cmd, "serverNameParam", searchCondition.ServerNames) + ")");
                    }
                    if (searchCondition.DbNames != null && searchCondition.DbNames.Count > 0)
                    {
                        queryText.Append(" And DbName in (" + AddInClauseParameters(cmd, "dbNameParam", searchCondition.DbNames) + ")");
                    }
                    cmd.CommandText = queryText.ToString();
                    using (var dataReader = cmd.ExecuteReader())
                    {
                        databaseAnalyticsList = new List<DatabaseAnalytics>();
                        while (dataReader.Read())
                        {
                            // One summary row can yield up to fifteen results, one per non-blank
                            // WeekN column, added from Week1 to Week15. Because
                            // UpdateAnalyticsSummary moves older snapshots to higher numbers, each
                            // row's most recent week comes first. A NULL column reads as DBNull
                            // with empty text and is skipped.
                            if (dataReader["Week1"] != null && !string.IsNullOrWhiteSpace(dataReader["Week1"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week1");
                                // ProgramName is set to the searched tenant id, not the stored
                                // program name, which also carries the configured prefix.
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week2"] != null && !string.IsNullOrWhiteSpace(dataReader["Week2"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week2");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week3"] != null && !string.IsNullOrWhiteSpace(dataReader["Week3"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week3");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week4"] != null && !string.IsNullOrWhiteSpace(dataReader["Week4"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week4");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week5"] != null && !string.IsNullOrWhiteSpace(dataReader["Week5"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week5");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week6"] != null && !string.IsNullOrWhiteSpace(dataReader["Week6"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week6");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week7"] != null && !string.IsNullOrWhiteSpace(dataReader["Week7"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week7");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week8"] != null && !string.IsNullOrWhiteSpace(dataReader["Week8"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week8");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week9"] != null && !string.IsNullOrWhiteSpace(dataReader["Week9"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week9");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week10"] != null && !string.IsNullOrWhiteSpace(dataReader["Week10"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week10");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week11"] != null && !string.IsNullOrWhiteSpace(dataReader["Week11"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week11");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week12"] != null && !string.IsNullOrWhiteSpace(dataReader["Week12"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week12");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week13"] != null && !string.IsNullOrWhiteSpace(dataReader["Week13"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week13");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week14"] != null && !string.IsNullOrWhiteSpace(dataReader["Week14"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week14");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                            if (dataReader["Week15"] != null && !string.IsNullOrWhiteSpace(dataReader["Week15"].ToString()))
                            {
                                var datbaseAnalytics = GetDataBaseAnalyticsFromReader(dataReader, "Week15");
                                datbaseAnalytics.ProgramName = searchCondition.TenantId;
                                databaseAnalyticsList.Add(datbaseAnalytics);
                            }
                        }
                    }
                }
            }
            return databaseAnalyticsList;
        }

        public List<DatabaseAnalytics> SearchDatabaseAnalyticsForDate(DbAnalyticsSearchCondition searchCondition)
        {
            List<DatabaseAnalytics> databaseAnalyticsList = null;
            using (SqlConnection connection = new SqlConnection(GetConnectionStringName(DbAnalyticsConstant.ConnectionStringName)))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = connection;
                    StringBuilder queryText = new StringBuilder();

                    // The grouped totals from GetAnalyticsQueryForDate become a derived table, so
                    // the date and metric conditions below test summed values, not single tracking
                    // rows. That call also adds @programName and any IN parameters to this same
                    // command.
                    queryText.Append("Select * from (" + GetAnalyticsQueryForDate(searchCondition, cmd) + ") as AnalyticsDetails where 1=1");
                    if (searchCondition.StartDate.HasValue)
                    {
                        // A missing date or DateTime.MinValue leaves that side of the range
                        // unbounded; the same holds for the end date.
                        if (!searchCondition.StartDate.Value.Equals(DateTime.MinValue))
                        {
                            queryText.Append(" And AnalyticsDate>=@startDate");
                            cmd.Parameters.AddWithValue("@startDate", searchCondition.StartDate.Value.Date);
                        }
                    }
                    if (searchCondition.EndDate.HasValue)
                    {
                        if (!searchCondition.EndDate.Value.Equals(DateTime.MinValue))
                        {
                            queryText.Append(" And AnalyticsDate<=@endDate");
                            // The end value gets 23:59:59 added, so a midnight end date covers its
                            // whole day. Unlike the start date, it is not cut to midnight first,
                            // so any time part already present is pushed further.
                            cmd.Parameters.AddWithValue("@endDate", searchCondition.EndDate.Value.Add(new TimeSpan(0, 23, 59, 59)));
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(searchCondition.SearchValue))
                    {
                        // Any operand other than the four listed, including an unset one, compares
                        // for equality.
                        string operand = "=";
                        switch (searchCondition.SearchOperand)
                        {

                            case DbAnalyticsOperands.GreaterThan:
                                operand = ">";
                                break;
                            case DbAnalyticsOperands.LesserThan:
                                operand = "<";
                                break;
                            case DbAnalyticsOperands.GreaterThanorEqual:
                                operand = ">=";
                                break;
                            case DbAnalyticsOperands.LesserThanorEqual:
                                operand = "<=";
                                break;
                            default:
                                operand = "=";
                                break;
                        }
                        string metricsColumn;
                        using (SqlCommandBuilder commandBuilder = new SqlCommandBuilder())
                        {
                            // The Metrics enum value becomes its name and is bracket-quoted, e.g.
                            // CpuTime becomes [CpuTime], so it names one of the derived table's
                            // summed columns as an identifier.
                            metricsColumn = commandBuilder.QuoteIdentifier(Convert.ToString(searchCondition.Metrics, CultureInfo.InvariantCulture));
                        }
                        queryText.Append(" And " + metricsColumn + " " + operand + " @SearchValue");
                        object value = searchCondition.SearchValue;

                        if (DbAnalyticsFilter.Days.Equals(searchCondition.Filter))
                        {
                            value = (Convert.ToDouble(searchCondition.SearchValue) * 48) ;
                        }
                        cmd.Parameters.AddWithValue("@SearchValue", value);
                    }
                    cmd.CommandText = queryText.ToString();
                    using (var dataReader = cmd.ExecuteReader())
                    {
                        databaseAnalyticsList = new List<DatabaseAnalytics>();
                        while (dataReader.Read())
                        {
                            DatabaseAnalytics analyticsDetail = new DatabaseAnalytics();
                            analyticsDetail.AnalyticsMetrics = GetAnalyticsFromReader(dataReader);
                            // Each result carries only summed metrics and the grouped date;
                            // program, server and database names stay unset because the grouping
                            // removes them.
                            analyticsDetail.AnalyticsMetrics.AnalyticsDate = Convert.ToDateTime(dataReader["AnalyticsDate"].ToString());
                            databaseAnalyticsList.Add(analyticsDetail);
                        }
                    }
                }
            }
            return databaseAnalyticsList;
        }

        private string GetAnalyticsQueryForDate(DbAnalyticsSearchCondition searchCondition, SqlCommand cmd)
        {
            StringBuilder analyticsQuerytext = new StringBuilder();
            // Days groups by calendar day through CONVERT(DATE, ...); any other filter makes each
            // distinct stored timestamp its own group. The same expression goes into the GROUP BY,
            // and the alias keeps the outer AnalyticsDate conditions valid in both cases.
            string filterValue = searchCondition.Filter.Equals(DbAnalyticsFilter.Days) ? "CONVERT(DATE, AnalyticsDate)" : "AnalyticsDate";
            analyticsQuerytext.Append("select " + filterValue + " as AnalyticsDate,SUM(CpuTime) as CpuTime,SUM(MemoryUsage) as MemoryUsage," +
                "SUM(Reads) as Reads,SUM(Writes) as Writes,SUM(TotalConnection) as TotalConnection,SUM(NewConnection) as NewConnection,SUM(LogicalReads) as LogicalReads from DbAnalyticsTracking where 1=1");
            analyticsQuerytext.Append(" And ProgramName=@programName");
            // Parameters are added to the caller's command, so the returned SQL text is valid only
            // when run with that command.
            cmd.Parameters.AddWithValue("@programName", ConfigHelper.ProgramName + searchCondition.TenantId);

            if (searchCondition.ServerNames != null && searchCondition.ServerNames.Count > 0)
            {
                analyticsQuerytext.Append(" And ServerName in (" + AddInClauseParameters(cmd, "serverNameParam", searchCondition.ServerNames) + ")");
            }
            if (searchCondition.DbNames != null && searchCondition.DbNames.Count > 0)
            {
                analyticsQuerytext.Append(" And DbName in (" + AddInClauseParameters(cmd, "dbNameParam", searchCondition.DbNames) + ")");
            }
            analyticsQuerytext.Append(" Group by " + filterValue);
            return analyticsQuerytext.ToString();
        }
        #endregion Monitoring   

    }
}

/*
 * Moves database usage metrics through CSV files: ExportCSV appends rows to a per-name file, and
 * GetAnalyticsDetailsFromFile later reads every CSV in a directory, totals the rows per program,
 * server and database, and passes the totals to DbAnalyticsService. Both directions rely on one
 * fixed order of ten columns and on GetFilePath to build the file name. The helper also holds
 * Sunday-based week calculations, a filter over configured "Server" connection strings, a
 * case-insensitive enum parser and a comparer that matches records by their three names.
 */
using NorbeVex.DbAnalytics.Model;
using NorbeVex.DbAnalytics.Services;
using NorbeVex.Library;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NorbeVex.DbAnalytics.Helper
{
    public static class DbAnalytcisHelper
    {
        /// <summary>
        /// Exporting database analytics data to the specified csv file.
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="anlayticsdata">list of database analytics data to be saved in file</param>      
        public static void ExportCSV(string fileName, List<DatabaseAnalytics> anlayticsdata, string directory)
        {
            // The second StreamWriter argument opens the file for append, so repeated calls add
            // lines to one file. No header row is written, which fits the HDR=NO setting used when
            // the file is read back.
            using (StreamWriter streamWriter = new StreamWriter(GetFilePath(fileName, directory), true))
            {
                foreach (var item in anlayticsdata)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(item.ProgramName);
                    sb.Append(",");
                    sb.Append(item.ServerName);
                    sb.Append(",");
                    sb.Append(item.DbName);
                    sb.Append(",");
                    // The memory column holds eight times the stored value (10 is written as 80).
                    // The reader takes the column as written and does not divide it back.
                    sb.Append(item.AnalyticsMetrics.MemoryUsage * 8);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.CpuTime);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.Reads);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.Writes);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.LogicalReads);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.NewConnection);
                    sb.Append(",");
                    sb.Append(item.AnalyticsMetrics.TotalConnection);
                    streamWriter.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Deleting the particular file.
        /// </summary>
        /// <param name="fileName">file name</param>
        public static void DeleteFile(string fileName, string directory)
        {
            File.Delete(GetFilePath(fileName, directory));
        }

        public static string GetFilePath(string fileName, string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Only the text before the first backslash becomes the file name, so "app\\instance"
            // and "app" both map to app.csv in the same directory. The directory is created first
            // if it does not exist.
            return Path.Combine(directory, string.Format("{0}.csv", fileName.Split('\\')[0]));
        }

        public static void GetAnalyticsDetailsFromFile(string directory)
        {
            string[] dbAnalyticsData = Directory.GetFiles(directory, "*.csv");
            if (dbAnalyticsData == null && dbAnalyticsData.Count() < 1)
                return;

            // Each file is handled on its own with its own OLE DB connection and its own service
            // call, so files can be processed in any order and at the same time.
            Parallel.ForEach(dbAnalyticsData, (x) =>
            {
                DispacthFilesIntoDb(x);
            });
        }

        private static void DispacthFilesIntoDb(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    var dbAnalyticsList = new List<DatabaseAnalytics>();
                    var dirName = Path.GetDirectoryName(path);
                    var filename = Path.GetFileName(path);
                    // The Jet text driver treats the folder as the database and each file in it as
                    // a table. HDR=NO makes the first line a data row, and columns are read by
                    // position.
                    using (OleDbConnection con = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=""" + dirName + "\";Extended Properties='text;HDR=NO;FMT=Delimited';"))
                    {
                        using (OleDbCommand cmd = new OleDbCommand("SELECT * FROM [" + filename + "]", con))
                        {
                            con.Open();
                            using (OleDbDataReader rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    // Positions 0 to 9 follow the order ExportCSV writes. A value
                                    // that cannot be converted to an integer throws and sends the
                                    // whole file to the catch block.
                                    var dbAnalytics = new DatabaseAnalytics
                                    {
                                        ProgramName = rdr[0].ToString(),
                                        ServerName = rdr[1].ToString(),
                                        DbName = rdr[2].ToString(),
                                        AnalyticsMetrics = new AnalyticsMetrics
                                        {
                                            MemoryUsage = Convert.ToInt32(rdr[3].ToString()),
                                            CpuTime = Convert.ToInt32(rdr[4].ToString()),
                                            Reads = Convert.ToInt64(rdr[5].ToString()),
                                            Writes = Convert.ToInt64(rdr[6].ToString()),
                                            LogicalReads = Convert.ToInt64(rdr[7].ToString()),
                                            NewConnection = Convert.ToInt64(rdr[8].ToString()),
                                            TotalConnection = Convert.ToInt64(rdr[9].ToString())
                                        }
                                    };
                                    dbAnalyticsList.Add(dbAnalytics);
                                }
                            }
                        }
                    }

                    // The file is deleted only after rows were read and stored. A file with no
                    // rows stays in place and is read again on the next scan.
                    if (dbAnalyticsList != null && dbAnalyticsList.Count() > 0)
                    {
                        dbAnalyticsList = ProcessDatabaseAnalyticsDetails(dbAnalyticsList);
                        var dbAnalyticsService = new DbAnalyticsService();
                        dbAnalyticsService.AddDbAnalyticsTrackingDetails(dbAnalyticsList);

                        File.Delete(path);
                    }
                }
                catch (Exception ex)
                {
                    // After logging, the file is renamed to a new GUID name in the same folder. It
                    // still ends in .csv, so a later scan picks it up again.
                    ExceptionService.HandleException(ex, "DatabaseAnalyticsExceptionLogger");
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                    string newName = Guid.NewGuid().ToString() + ".csv";
                    string destination = System.IO.Path.Combine(fileInfo.DirectoryName, newName);
                    fileInfo.MoveTo(destination);
                }
            }
        }

        /// <summary>
        /// Records with the same program, server and database are merged into one, and each metric
        /// is summed. For example, two rows for (A, S, D) with CpuTime 3 and 4 become one row with
        /// CpuTime 7. The grouping key is an anonymous type, so names are compared
        /// case-sensitively. Status and AnalyticsDate keep their default values. A null or empty
        /// list returns null.
        /// </summary>
        public static List<DatabaseAnalytics> ProcessDatabaseAnalyticsDetails(List<DatabaseAnalytics> analyticsList)
        {
            if (analyticsList != null && analyticsList.Count > 0)
            {
                return analyticsList.GroupBy(c => new { c.ProgramName, c.ServerName, c.DbName }).Select(y => new DatabaseAnalytics
                {
                    ProgramName = y.Key.ProgramName,
                    ServerName = y.Key.ServerName,
                    DbName = y.Key.DbName,
                    AnalyticsMetrics = new AnalyticsMetrics
                    {
                        MemoryUsage = y.Sum(c => c.AnalyticsMetrics.MemoryUsage),
                        CpuTime = y.Sum(c => c.AnalyticsMetrics.CpuTime),
                        Reads = y.Sum(c => c.AnalyticsMetrics.Reads),
                        Writes = y.Sum(c => c.AnalyticsMetrics.Writes),
                        LogicalReads = y.Sum(c => c.AnalyticsMetrics.LogicalReads),
                        NewConnection = y.Sum(c => c.AnalyticsMetrics.NewConnection),
                        TotalConnection = y.Sum(c => c.AnalyticsMetrics.TotalConnection)
                    }
                }).ToList();
            }

            return null;
        }

        /// <summary>
        /// Check the date.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>True if it is sunday, else false.</returns>     
        public static bool IsWeekStartDate(DateTime dateTime)
        {
            var startOfWeek = StartOfWeek(dateTime, DayOfWeek.Sunday);
            // Only the minute is checked, not the hour, so any Sunday time with minutes 0 to 29
            // counts. Sunday 14:10 gives true and Sunday 14:45 gives false.
            if (dateTime.Date == startOfWeek && dateTime.Minute >= 0 && dateTime.Minute < 30)
            {
                return true;
            }

            return false;
        }

        public static DateTime GetLastDayOfWeek(DateTime sourceDateTime)
        {
            DateTime startOfWeek = StartOfWeek(sourceDateTime, DayOfWeek.Sunday);
            // Returns the Saturday that ends the week, at midnight. Any Wednesday gives the
            // following Saturday at 00:00.
            return startOfWeek.AddDays(6);
        }

        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Sunday)
        {
            // This subtracts the DayOfWeek enum values, where Sunday is 0. A Wednesday (3) with a
            // Sunday start gives 3, so it goes back three days. A Sunday (0) with a Monday start
            // gives -1, which wraps to 6.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }

            // .Date drops the time, so the result is always midnight.
            return dt.AddDays(-1 * diff).Date;
        }

        public static Dictionary<string, SqlConnectionStringBuilder> GetConnectionStringList()
        {
            // Keys are compared case-insensitively, so "ServerA" and "servera" count as the same
            // key.
            var dbConnectionList = new Dictionary<string, SqlConnectionStringBuilder>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ConnectionStringSettings connection in ConfigurationManager.ConnectionStrings)
            {
                // Only entries whose name starts with "Server", matched case-sensitively, are
                // considered.
                if (connection.Name.StartsWith("Server"))
                {
                    if (!dbConnectionList.ContainsKey(connection.Name) ||
                        !dbConnectionList.Values.Any(c => c.ConnectionString.Equals(connection.ConnectionString, StringComparison.OrdinalIgnoreCase)))
                    {
                        var sqlConnectionStrings = new SqlConnectionStringBuilder(connection.ConnectionString);
                        // Data sources that begin with "tcp:" are added even when another entry
                        // already uses the same data source. Any other data source is added only
                        // if no stored entry has it yet.
                        if (sqlConnectionStrings.DataSource.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
                        {
                            dbConnectionList.Add(connection.Name, sqlConnectionStrings);
                        }
                        else if (!dbConnectionList.Values.Any(c => c.DataSource.Equals(sqlConnectionStrings.DataSource, StringComparison.OrdinalIgnoreCase)))
                        {
                            dbConnectionList.Add(connection.Name, sqlConnectionStrings);
                        }
                    }
                }
            }

            return dbConnectionList;
        }

        public static T ParseEnum<T>(string value)
        {
            // The match is case-insensitive. Text that does not name a value of T makes Enum.Parse
            // throw.
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }

    /// <summary>
    /// Two records are equal when program, server and database names match, ignoring case. This is
    /// looser than the case-sensitive grouping in ProcessDatabaseAnalyticsDetails.
    /// </summary>
    public class DbAnalyticsCompare : IEqualityComparer<DatabaseAnalytics>
    {
        public bool Equals(DatabaseAnalytics x, DatabaseAnalytics y)
        {
            if (x.DbName.Equals(y.DbName, StringComparison.OrdinalIgnoreCase) &&
                x.ServerName.Equals(y.ServerName, StringComparison.OrdinalIgnoreCase) &&
                x.ProgramName.Equals(y.ProgramName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(DatabaseAnalytics obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Each name is lowercased before hashing, so names that differ only in case get the
            // same hash, which keeps GetHashCode in line with Equals. A null name adds 0.
            int dbHashCode = obj.DbName == null ? 0 : obj.DbName.ToLowerInvariant().GetHashCode();
            int serverHashCode = obj.ServerName == null ? 0 : obj.ServerName.ToLowerInvariant().GetHashCode();
            int programHAshCode = obj.ProgramName == null ? 0 : obj.ProgramName.ToLowerInvariant().GetHashCode();

            // XOR combines the three hashes without regard to which field each came from.
            return dbHashCode ^ serverHashCode ^ programHAshCode;
        }
    }
}

/*
 * Copies a SQL Server database's tables into another SQL Server database. Process validates the
 * request, connects to the source and hands off to BackupData, which gathers table, logon and
 * schema objects, prepares the destination database, splits the tables into groups and runs one
 * bulk-copy task per group. The destination database is either opened as it already exists, or
 * created and filled by running a generated create script. Each DoBulkCopy task keeps one source
 * connection open and streams each table's filtered rows into the table of the same name at the
 * destination. Setting must be assigned before BackupData runs, because it reads the batch,
 * timeout and grouping values from it.
 */
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;
using NorbeVex.Library.Helpers;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.DataBackup.Services
{
    public class DBBackupService : IBackupService
    {
        /// <summary>
        /// Held per instance and replaced by Process on each call.
        /// </summary>
        private BackupSetting Setting
        {
            get; set;
        }

        public void Process(BackupRequest request, BackupSetting setting)
        {
            // Runs first so that a bad request fails before any connection is opened.
            ValidateRequest(request);

            Setting = setting;

            Server srcServer = null;
            try
            {
                // Only InitialCatalog is used from the parsed info; it names the database whose
                // tables are copied.
                var connectionInfo = DatabackupHelper.GetConnectionInfo(request.Source);

                srcServer = DatabackupHelper.ConnectToSqlServer(DatabackupHelper.GetConnection(request.Source));

                // ValidateRequest has already passed, so this cast yields a non-null
                // DBBackupDestination.
                request.BackupSize = BackupData(srcServer, connectionInfo.InitialCatalog, request.BackupMode, request.DestinationDetails as DBBackupDestination, request.TenantIds);

                request.CompletedDate = DateTimeHelper.GetDatabaseDateTime();
            }
            finally
            {
                // Runs on success or failure, so the source connection is released either way.
                DatabackupHelper.Disconnect(srcServer);
            }
        }

        static void ValidateRequest(BackupRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Also throws when DestinationDetails is null, because is returns false for null.
            if (!(request.DestinationDetails is DBBackupDestination))
            {
                throw new ArgumentException("Invalid Backup destination details");
            }
        }

        private double BackupData(Server server, string databaseName, BackupMode backupMode, DBBackupDestination dbDestination, string[] tenantIds)
        {
            Logger.Trace("Finding tables in the database {0}", databaseName);

            var tables = DatabackupHelper.GetTableObjects(server, databaseName, backupMode);

            // With nothing to copy, no destination connection is made and a size of 0 is returned.
            if (tables.Count == 0)
            {
                Logger.Trace("No tables found in the database {0}! Exiting...", databaseName);
                return 0;
            }
            double databaseSize = 0;

            // Object list for the create script, filled in the order logons, schemas, tables.
            var objs = new List<Urn>();
            var logons = DatabackupHelper.GetLogonObjects(server, databaseName);
            if (logons.Count > 0)
            {
                objs.AddRange(logons.Select(x => x.Urn));
            }

            var schemas = DatabackupHelper.GetSchemasObjects(server, databaseName);
            if (schemas.Count > 0)
            {
                objs.AddRange(schemas.Select(x => x.Urn));
            }
            objs.AddRange(tables.Select(x => x.Urn));
            string fileName = string.Empty;
            Server destServer = null;
            try
            {
                Database destDatabase;
                bool enableSkipFeature;
                // Only a value that parses as false turns this off; a blank, missing or
                // unparseable value leaves it true. E.g. "False" gives false, while "no" gives
                // true.
                enableSkipFeature = !string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["SkipDatabaseInDataBackup"]) && bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["SkipDatabaseInDataBackup"], out enableSkipFeature) ? enableSkipFeature : true;
                // When true, the destination database must already exist and no script runs;
                // otherwise a script is generated from objs, a new database is created and the
                // script is executed in it.
                if (enableSkipFeature)
                {
                    destServer = DatabackupHelper.ConnectToSqlServer(DatabackupHelper.GetConnection(dbDestination.ServerName, dbDestination.UserName, dbDestination.Password));
                    destDatabase = DatabackupHelper.GetDatabase(destServer, dbDestination.DBName);
                }
                else
                {
                    Logger.Trace("Creating CREATE SCRIPT File ", new object[0]);
                    // fileName is set only on this path, so the finally block deletes a temp file
                    // only when a script was made.
                    fileName = DatabackupHelper.CreateScriptFile(server, objs.ToArray());
                    Logger.Trace(fileName, new object[0]);


                    destServer = DatabackupHelper.ConnectToSqlServer(DatabackupHelper.GetConnection(dbDestination.ServerName, dbDestination.UserName, dbDestination.Password));
                    destDatabase = DatabackupHelper.CreateDatabase(destServer, dbDestination.DBName);

                    Logger.Trace("EXECUTING Create Scripts...");
                    destDatabase.ExecuteNonQuery(File.ReadAllText(fileName));
                }

                // A separate connection string for the bulk copies, pointing at the destination
                // database by name.
                var destConnInfo = new SqlConnectionInfo(dbDestination.ServerName, dbDestination.UserName, dbDestination.Password);
                destConnInfo.DatabaseName = destDatabase.Name;
                var srcConnectionString = server.ConnectionContext.ConnectionString;

                // Ordinal, case-sensitive match: a source string with Initial Catalog=MASTER is
                // pointed at the backed-up database, e.g. databaseName Sales gives Initial
                // Catalog=Sales; any other form is left as it is.
                if (srcConnectionString.Contains("Initial Catalog=MASTER"))
                    srcConnectionString = srcConnectionString.Replace("Initial Catalog=MASTER", "Initial Catalog=" + databaseName);
                // Groups come from the helper and depend on Setting; one task is started per
                // group.
                var tableGroups = DatabackupHelper.SplitTables(tables, Setting);
                Task[] tasks = new Task[Setting.MaxTableParallelThread];

                for (int i = 0; i < tableGroups.Count; i++)
                {
                    // The group is passed as task state and cast back to TableDetails[];
                    // LongRunning asks the scheduler for a dedicated thread per group.
                    var t = Task.Factory.StartNew(group => DoBulkCopy(srcConnectionString, destConnInfo.ConnectionString, group as TableDetails[], tenantIds, Setting.BatchSize, Setting.BulkCopyTimeout, Setting.NotifyAfter), tableGroups[i], TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                    tasks[i] = t;
                }

                // Blocks until the group tasks finish; a failed copy surfaces here as an
                // AggregateException.
                Task.WaitAll(tasks.ToArray());
                // Reloads SMO's cached state of the destination database after the copies.
                destDatabase.Refresh();
                return databaseSize;
            }
            finally
            {
                // Cleanup runs even when a copy fails: the temp script is removed and the
                // destination connection is dropped.
                if (!string.IsNullOrEmpty(fileName))
                {
                    Logger.Trace("Deleting temp file '{0}'", fileName);
                    File.Delete(fileName);
                }

                if (destServer != null)
                {
                    Logger.Trace("Disconnection from target server '{0}'", destServer.Name);
                }

                DatabackupHelper.Disconnect(destServer);
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        private static void DoBulkCopy(string srcConnectionString, string destConnectionString, IEnumerable<TableDetails> tables, string[] tenantIds, int batchSize, int timeOut, int notifyAfter)
        {
            // One source connection per group, reused for each of its tables in turn, so tables
            // within a group are copied one after another.
            using (var srcConnection = new System.Data.SqlClient.SqlConnection(srcConnectionString))
            {
                srcConnection.Open();

                foreach (var table in tables)
                {
                    using (var cmd = new System.Data.SqlClient.SqlCommand())
                    {
                        // The same timeout, in seconds, applies to the select and to the bulk
                        // write.
                        cmd.CommandTimeout = timeOut;
                        cmd.Connection = srcConnection;

                        // The helper builds the per-table select and is given tenantIds to filter
                        // on.
                        cmd.CommandText = DatabackupHelper.GetSelectQuery(table, tenantIds);

                        Logger.Trace("Copying [{0}] ", cmd.CommandText);

                        using (System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // A table with no matching rows opens no destination connection.
                            if (reader.HasRows)
                            {
                                using (var bulkCopy = new System.Data.SqlClient.SqlBulkCopy(destConnectionString))
                                {
                                    bulkCopy.BatchSize = batchSize;
                                    bulkCopy.BulkCopyTimeout = timeOut;
                                    // SqlRowsCopied fires each time this many rows have been sent;
                                    // 0 turns the progress log off.
                                    bulkCopy.NotifyAfter = notifyAfter;

                                    bulkCopy.SqlRowsCopied += new System.Data.SqlClient.SqlRowsCopiedEventHandler((s, e) =>
                                    {
                                        Logger.Trace("\t{0} Records Copied", e.RowsCopied);
                                    });

                                    // No column mappings are set, so SqlBulkCopy matches source
                                    // columns to destination columns by position.
                                    bulkCopy.DestinationTableName = table.SchemaTableName;

                                    // Streams rows from the open reader into the destination
                                    // table.
                                    bulkCopy.WriteToServer(reader);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

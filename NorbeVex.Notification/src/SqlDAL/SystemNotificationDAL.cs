/*
 * Stores and reads system notification detail rows in SQL Server, and records what happened when
 * they were dispatched. Single rows are inserted or updated with parameterised ADO.NET commands.
 * Batches are first copied into in-memory DataTables, whose column names match the target columns,
 * and then written with SqlBulkCopy or a SqlDataAdapter. Reads join each detail row to its
 * NotificationBatch row and build one shared batch object for each batch. After a dispatch run,
 * callers pass the successful rows to UpdateDispatchedSystemNotifications and the failed rows to
 * UpdateUndispatchedSystemNotification. Each operation opens its own connection from the
 * configured connection string, and the class keeps no state between calls.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.SystemNotification;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Transactions;

namespace NorbeVex.Notification.SqlDAL
{
    /// <summary>
    /// Implements ISystemNotificationDAL with no fields. Each public method builds its command or
    /// tables from its arguments alone, so calls are independent of each other.
    /// </summary>
    public class SystemNotificationDAL : ISystemNotificationDAL
    {
        /// <summary>
        /// Inserts one detail row and returns its new Id as a string. The Id is read from the
        /// OUTPUT clause's result set, not from a parameter. The status, creator and map are
        /// written exactly as given. CreatedOn is taken from the local clock at call time, and
        /// UpdatedBy and UpdatedOn are not part of the insert.
        /// </summary>
        public string AddSystemNotificationDetails(SystemNotificationDetails systemNotificationDetails)
        {
            Guard.Null("systemNotificationDetails", systemNotificationDetails, false);
            Guard.NullOrEmpty("systemNotificationDetails.MapId", systemNotificationDetails.MapId, true);
            // The OUTPUT Inserted.SystemNotificationDetails_Id clause makes the INSERT return a
            // one-row, one-column result set holding the generated Id, which is why the command is
            // run with ExecuteReader below.
            string query = @"Insert into SystemNotificationDetails"+
                        @"(SystemNotificationDetails_BatchId, "+
                        "SystemNotificationDetails_MapId, "+
                        "SystemNotificationDetails_Content, "+
                        "SystemNotificationDetails_SystemNotificationStatus, "+
                        "SystemNotificationDetails_StatusMessage, "+
                        "SystemNotificationDetails_CreatedBy, "+
                        "SystemNotificationDetails_CreatedOn, "+
                        "SystemNotificationDetails_TrackId) OUTPUT Inserted.SystemNotificationDetails_Id " +
                        "values (@SystemNotificationDetails_BatchId, "+
                        "@SystemNotificationDetails_MapId, "+
                        "@SystemNotificationDetails_Content, "+
                        "@SystemNotificationDetails_SystemNotificationStatus, "+
                        "@SystemNotificationDetails_StatusMessage, "+
                        "@SystemNotificationDetails_CreatedBy, "+
                        "@SystemNotificationDetails_CreatedOn, " +
                        "@SystemNotificationDetails_TrackId)";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = "SystemNotificationDetails_Id";
            parameter.Direction = ParameterDirection.Output;
            parameter.DbType = DbType.Guid;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_BatchId";
            // An empty or null BatchId is sent as SQL NULL rather than as an empty string. The
            // same rule is applied below to Content, StatusMessage and TrackId.
            if (string.IsNullOrEmpty(systemNotificationDetails.BatchId))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = systemNotificationDetails.BatchId;
            }

            dbCommand.Parameters.Add(parameter);
            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_MapId";
            // MapId is sent unchanged. The guard at the top has already rejected a null or empty
            // map id before the command is built.
            parameter.Value = systemNotificationDetails.MapId;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_Content";
            if (string.IsNullOrEmpty(systemNotificationDetails.Content))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = systemNotificationDetails.Content;
            }

            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_SystemNotificationStatus";
            // The enum value is handed to SqlParameter as is, and the provider infers the SQL type
            // from it.
            parameter.Value = systemNotificationDetails.SystemNotificationStatus;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_StatusMessage";
            if (string.IsNullOrEmpty(systemNotificationDetails.StatusMessage))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = systemNotificationDetails.StatusMessage;
            }

            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_CreatedBy";
            // CreatedBy is not checked or converted to NULL, so whatever string the caller set is
            // sent as the creator.
            parameter.Value = systemNotificationDetails.CreatedBy;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_CreatedOn";
            // DateTime.Now gives the application server's local time, not the database clock.
            parameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_TrackId";

            if (string.IsNullOrEmpty(systemNotificationDetails.TrackId))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = systemNotificationDetails.TrackId;
            }

            dbCommand.Parameters.Add(parameter);

            // The first row of the OUTPUT result set is read, and the method returns its GUID in
            // the standard 36-character hyphenated string form. Any later rows are never read.
            using (IDataReader rdr = database.ExecuteReader(dbCommand))
            {
                while (rdr.Read())
                {
                    Guid id = rdr.GetGuid(0);
                    return id.ToString();
                }

                // Reached only if the INSERT produced no output row. The caller then gets an empty
                // string instead of an exception.
                return string.Empty;
            }

        }

        /// <summary>
        /// Updates the status, status message and update audit columns of one existing detail row,
        /// found by Id. The Id and the UpdatedBy are both required by the guards.
        /// </summary>
        public void UpdateSystemNotificationDetails(SystemNotificationDetails systemNotificationDetails)
        {
            Guard.Null("systemNotificationDetails", systemNotificationDetails, false);
            Guard.NullOrEmpty("systemNotificationDetails.Id", systemNotificationDetails.Id, true);
            Guard.NullOrEmpty("systemNotificationDetails.UpdatedBy", systemNotificationDetails.UpdatedBy, true);

            // Only status, message, UpdatedBy and UpdatedOn are changed. The batch, map, content,
            // track and creation columns of the row keep their stored values.
            string query = @"Update SystemNotificationDetails set "+
                            "SystemNotificationDetails_SystemNotificationStatus = @SystemNotificationDetails_SystemNotificationStatus , "+
                            "SystemNotificationDetails_StatusMessage = @SystemNotificationDetails_StatusMessage, "+
                            "SystemNotificationDetails_UpdatedBy = @SystemNotificationDetails_UpdatedBy, "+
                            "SystemNotificationDetails_UpdatedOn = @SystemNotificationDetails_UpdatedOn " +
                            " where SystemNotificationDetails_Id = @Id ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            SqlParameter parameter = new SqlParameter();
            // @Id carries the caller's Id string, and SQL Server converts it when comparing it
            // with the key column in the WHERE clause.
            parameter.ParameterName = "@Id";
            parameter.Value = systemNotificationDetails.Id;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_SystemNotificationStatus";
            parameter.Value = systemNotificationDetails.SystemNotificationStatus;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_StatusMessage";
            // An empty message is written as NULL, so the update clears any earlier status message
            // instead of keeping it.
            if (string.IsNullOrEmpty(systemNotificationDetails.StatusMessage))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = systemNotificationDetails.StatusMessage;
            }

            dbCommand.Parameters.Add(parameter);
            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_UpdatedBy";
            parameter.Value = systemNotificationDetails.UpdatedBy;
            dbCommand.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@SystemNotificationDetails_UpdatedOn";
            // UpdatedOn is stamped from the local clock when the update runs.
            parameter.Value = DateTime.Now;
            dbCommand.Parameters.Add(parameter);

            // The affected row count is discarded. An Id that matches no row updates nothing and
            // raises no error.
            database.ExecuteNonQuery(dbCommand);
        }

        
        /// <summary>
        /// Inserts every detail of a batch in one bulk copy. Rows are first built in a DataTable
        /// that matches the SystemNotificationDetails columns, then written in a single batch.
        /// </summary>
        public void AddBatchSystemNotificationDetails(SystemNotificationBatch systemNotificationBatch)
        {
            Guard.Null("systemNotificationBatch", systemNotificationBatch, false);
            // An empty array is rejected here, so the bulk copy below always has at least one row
            // to write.
            if (systemNotificationBatch.SystemNotifications == null || systemNotificationBatch.SystemNotifications.Length == 0)
            {
                throw new ArgumentException("System Notification Details are null.");
            }

            // Order matters: the empty schema is built first, then filled (which can throw on a
            // missing MapId before anything is written), and only then bulk inserted.
            DataTable systemNotificationTable = GetSystemNotificationDetailsDataTable();
            FillSystemNotificationTable(systemNotificationTable, systemNotificationBatch);
            BulkInsertSystemNotificationDetails(systemNotificationTable);
        }

        
        /// <summary>
        /// Updates the status, message and update audit columns of many rows in one adapter pass.
        /// Every item must carry an Id, and each item becomes one row that is sent to the UPDATE
        /// statement.
        /// </summary>
        public void UpdateBatchSystemNotificationDetails(List<SystemNotificationDetails> systemNotificationList)
        {
            if (systemNotificationList == null || systemNotificationList.Count == 0)
            {
                throw new ArgumentException("System Notification Details are null or empty.", "systemNotificationList");
            }

            // The connection is not opened here. SqlDataAdapter.Update opens a closed connection
            // itself for the duration of the call and closes it again afterwards.
            SqlConnection connection = new SqlConnection(GetConnectionString());
            try
            {
                // The table has the full details schema, but only the Id, status, message and
                // update audit columns are filled.
                DataTable table = GetSystemNotificationDetailsDataTable();
                FillSystemNotificationStatusDataTable(table, systemNotificationList);
                // The UPDATE is assigned as the InsertCommand on purpose. Rows added with Rows.Add
                // are in the Added state, and the adapter sends Added rows to InsertCommand, so
                // each row runs this UPDATE statement.
                SqlDataAdapter adapter = new SqlDataAdapter() { InsertCommand = new SqlCommand("Update SystemNotificationDetails set SystemNotificationDetails_SystemNotificationStatus = @SystemNotificationDetails_SystemNotificationStatus, SystemNotificationDetails_StatusMessage = @SystemNotificationDetails_StatusMessage, SystemNotificationDetails_UpdatedBy = @SystemNotificationDetails_UpdatedBy, SystemNotificationDetails_UpdatedOn = @SystemNotificationDetails_UpdatedOn  where SystemNotificationDetails_Id = @SystemNotificationDetails_Id;", connection) };
                // SourceColumn binds each parameter to the table column of the same name, so every
                // row supplies its own values when the command runs for it.
                adapter.InsertCommand.Parameters.Add("@SystemNotificationDetails_SystemNotificationStatus", SqlDbType.VarChar).SourceColumn = "SystemNotificationDetails_SystemNotificationStatus";
                adapter.InsertCommand.Parameters.Add("@SystemNotificationDetails_StatusMessage", SqlDbType.VarChar).SourceColumn = "SystemNotificationDetails_StatusMessage";
                adapter.InsertCommand.Parameters.Add("@SystemNotificationDetails_Id", SqlDbType.UniqueIdentifier).SourceColumn = "SystemNotificationDetails_Id";
                adapter.InsertCommand.Parameters.Add("@SystemNotificationDetails_UpdatedBy", SqlDbType.UniqueIdentifier).SourceColumn = "SystemNotificationDetails_UpdatedBy";
                adapter.InsertCommand.Parameters.Add("@SystemNotificationDetails_UpdatedOn", SqlDbType.DateTime).SourceColumn = "SystemNotificationDetails_UpdatedOn";
                // UpdateRowSource.None stops the adapter from reading output parameters or a
                // result row back into the DataTable after each execution.
                adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                // With the default UpdateBatchSize of one, the UPDATE runs once per row in its own
                // round trip. There is no surrounding transaction, so rows already updated stay
                // updated if a later row fails.
                adapter.Update(table);
            }
            finally
            {
                // Runs whether or not Update threw, and closes the connection only if it was left
                // open.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Records successful dispatches. For each detail it creates a chain of four linked rows
        /// (notification content, system content, notification dispatch, system dispatch), and
        /// writes all four tables together in one transaction scope.
        /// </summary>
        public void UpdateDispatchedSystemNotifications(List<SystemNotificationDetails> successList)
        {
            if (successList == null || successList.Count == 0)
            {
                throw new ArgumentException("System Notification List is empty or null.", "successList");
            }

            DataTable notificationContentTable = NotificationDBHelper.GetNotificationContentDataTable();
            DataTable systemNotificationContentTable = GetSystemNotificationContentDataTable();
            DataTable notificationDispatchTable = NotificationDBHelper.GetNotificationDispatchDataTable();
            DataTable systemNotificationDispatchTable = GetSystemNotificationDispatchDataTable();
            DataTable systemNotificationStatusTable = GetSystemNotificationDetailsDataTable();
            // This table only serves as the row source for the loop below and is never written to
            // the database. It is a copy of the success list with each value already converted to
            // the column types.
            FillProcessedBatchTable(systemNotificationStatusTable, successList);

            // Shared across the whole loop, so rows of the same batch pass the same map to
            // GetAuditId.
            Dictionary<string, string> batchNotificationAuditMap = new Dictionary<string, string>();
            foreach (DataRow row in systemNotificationStatusTable.Rows)
            {
                // The value returned for the row's batch id is what is stored as the batch
                // reference on both the generic content row and the generic dispatch row.
                string batchId = NotificationDBHelper.GetAuditId(batchNotificationAuditMap, row["SystemNotificationDetails_BatchId"].ToString());
                string createdUserId = row["SystemNotificationDetails_CreatedBy"].ToString();
                string updatedUserId = row["SystemNotificationDetails_UpdatedBy"].ToString();
                string mapId = Convert.ToString(row["SystemNotificationDetails_MapId"], CultureInfo.InvariantCulture);
                // The content id returned here links the generic content row to its
                // system-specific content row. It is also needed by the dispatch rows, so content
                // has to be filled first.
                string notificationContentId = NotificationDBHelper.FillNotificationContentDataTable(notificationContentTable, batchId, createdUserId, updatedUserId);
                FillSystemNotificationContentDataTable(systemNotificationContentTable, row, notificationContentId, createdUserId, updatedUserId);
                // The dispatch row is given the content id from above and the detail's map id. Its
                // returned id then links the system dispatch row.
                string notificationDispatchId = NotificationDBHelper.FillNotificationDispatchDataTable(notificationDispatchTable, notificationContentId, batchId, createdUserId, updatedUserId, mapId);
                FillSystemNotificationDispatchDataTable(systemNotificationDispatchTable, row, notificationDispatchId, createdUserId, updatedUserId);
            }

            // ReadCommitted is set explicitly. A TransactionScope created without options defaults
            // to Serializable.
            var options = new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                // The tables are inserted in the same order the ids were chained: each table goes
                // after the one whose id its rows carry.
                NotificationDBHelper.BulkInsertNotificationContent(notificationContentTable);
                BulkInsertSystemNotificationContent(systemNotificationContentTable);
                NotificationDBHelper.BulkInsertNotificationDispatch(notificationDispatchTable);
                BulkInsertSystemNotificationDispatch(systemNotificationDispatchTable);
                // Complete is reached only if all four bulk inserts returned. An exception skips
                // it, so the scope is disposed without being completed.
                scope.Complete();
            }
        }

        /// <summary>
        /// Returns the detail rows of one batch whose status is Success, each with its batch
        /// details attached. A null or empty batchId throws before any query runs.
        /// </summary>
        public List<SystemNotificationDetails> GetProcessedSystemNotificationList(string batchId)
        {
            if (string.IsNullOrEmpty(batchId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Batch Identifier is null or empty.", "batchId"));
            }

            // Passing a non-empty batchId is what adds the batch filter in
            // GetSystemNotificationDetails.
            return GetSystemNotificationDetails(SystemNotificationStatus.Success, batchId);
        }

        public List<SystemNotificationDetails> GetOpenStatusSystemNotification()
        {
            // An empty batchId makes GetSystemNotificationDetails skip the batch filter, so Open
            // rows from every batch are returned.
            return GetSystemNotificationDetails(SystemNotificationStatus.Open, string.Empty);
        }

        /// <summary>
        /// Records failed dispatches as audit failure rows, each holding the XML of a content
        /// object and a destination object built from one detail. The detail rows themselves are
        /// not changed here.
        /// </summary>
        public void UpdateUndispatchedSystemNotification(List<SystemNotificationDetails> failureSystemNotificationList)
        {
            if (failureSystemNotificationList == null || failureSystemNotificationList.Count == 0)
            {
                throw new ArgumentException("System notification List is empty or null.", "failureSystemNotificationList");
            }

            DataTable notificationAuditFailureTable = NotificationDBHelper.GetNotificationAuditFailureTable();
            FillNotificationAuditFailureTable(notificationAuditFailureTable, failureSystemNotificationList);
            NotificationDBHelper.BulkInsertNotificationAuditFailure(notificationAuditFailureTable);
        }

        /// <summary>
        /// Returns, for each batch id that has detail rows, a map from status to the number of rows
        /// in that status.
        /// </summary>
        public Dictionary<string, Dictionary<SystemNotificationStatus, int>> GetBatchDetailsCountWithSystemNotificationStatus()
        {
            StringBuilder countQuery = new StringBuilder();
            // Groups by batch and status. For example, a batch B with three Open rows and two
            // Success rows gives two result rows, (B, Open, 3) and (B, Success, 2). The inner join
            // leaves out details whose batch id has no NotificationBatch row, and batches with no
            // details do not appear at all.
            countQuery.Append(@" select NB.NotificationBatch_Id,SND.SystemNotificationDetails_SystemNotificationStatus,COUNT(SND.SystemNotificationDetails_SystemNotificationStatus) as StatusCount from SystemNotificationDetails as SND inner join NotificationBatch as NB  on NB.NotificationBatch_Id = SND.SystemNotificationDetails_BatchId group by NB.NotificationBatch_Id,  SND.SystemNotificationDetails_SystemNotificationStatus ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = countQuery.ToString();

            dbCommand.CommandType = CommandType.Text;

            Dictionary<string, Dictionary<SystemNotificationStatus, int>> batchCountCollection = new Dictionary<string, Dictionary<SystemNotificationStatus, int>>();
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    string batchId = reader["NotificationBatch_Id"].ToString();
                    // The stored integer is turned into the enum with Enum.ToObject, which accepts
                    // any integer, including one that matches no named member.
                    SystemNotificationStatus status = (SystemNotificationStatus)Enum.ToObject(typeof(SystemNotificationStatus), Convert.ToInt32(reader["SystemNotificationDetails_SystemNotificationStatus"], CultureInfo.InvariantCulture));
                    int count = Convert.ToInt32(reader["StatusCount"], CultureInfo.InvariantCulture);
                    // The GROUP BY returns each (batch, status) pair only once, so the inner Add
                    // below never meets a duplicate status key for the same batch.
                    if (!batchCountCollection.ContainsKey(batchId))
                    {
                        batchCountCollection.Add(batchId, new Dictionary<SystemNotificationStatus, int>() { { status, count } });
                    }
                    else
                    {
                        batchCountCollection[batchId].Add(status, count);
                    }
                }

                return batchCountCollection;
            }
        }
        #region Private Methods


        /// <summary>
        /// Read fresh on every call. If the entry is missing, the indexer returns null and ToString
        /// throws NullReferenceException.
        /// </summary>
        private static string GetConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }

        /// <summary>
        /// Builds the in-memory schema for the details table. The Id, batch, creator, updater and
        /// track columns are typed as Guid and the status as int. Columns given only by name
        /// default to string, which includes MapId, Content, StatusMessage, CreatedOn and
        /// UpdatedOn.
        /// </summary>
        private static DataTable GetSystemNotificationDetailsDataTable()
        {
            return new DataTable() { Locale = CultureInfo.InvariantCulture, Columns = { { "SystemNotificationDetails_Id", typeof(Guid) }, { "SystemNotificationDetails_BatchId", typeof(Guid) }, "SystemNotificationDetails_MapId", "SystemNotificationDetails_Content", { "SystemNotificationDetails_SystemNotificationStatus", typeof(int) }, "SystemNotificationDetails_StatusMessage", { "SystemNotificationDetails_CreatedBy", typeof(Guid) }, "SystemNotificationDetails_CreatedOn", { "SystemNotificationDetails_UpdatedBy", typeof(Guid) }, "SystemNotificationDetails_UpdatedOn", { "SystemNotificationDetails_TrackId", typeof(Guid) } } };
        }

        /// <summary>
        /// Writes the filled details table to SystemNotificationDetails. The Id column is not
        /// mapped, so any Id already in the DataTable is not sent to the server.
        /// </summary>
        private static void BulkInsertSystemNotificationDetails(DataTable systemNotificationTable)
        {
            // A SqlBulkCopy built from a connection string opens and owns its own connection for
            // the duration of WriteToServer.
            var sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            // clear the mapping collection.
            sqlBulkCopy.ColumnMappings.Clear();

            // Mappings are by column name, so the DataTable's column order does not have to match
            // the server table's.
            sqlBulkCopy.DestinationTableName = "SystemNotificationDetails";
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_BatchId", "SystemNotificationDetails_BatchId");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_MapId", "SystemNotificationDetails_MapId");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_Content", "SystemNotificationDetails_Content");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_SystemNotificationStatus", "SystemNotificationDetails_SystemNotificationStatus");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_StatusMessage", "SystemNotificationDetails_StatusMessage");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_CreatedBy", "SystemNotificationDetails_CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_CreatedOn", "SystemNotificationDetails_CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_UpdatedBy", "SystemNotificationDetails_UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_UpdatedOn", "SystemNotificationDetails_UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDetails_TrackId", "SystemNotificationDetails_TrackId");
            // Setting BatchSize to the row count sends every row in a single batch.
            sqlBulkCopy.BatchSize = systemNotificationTable.Rows.Count;
            sqlBulkCopy.WriteToServer(systemNotificationTable);
            // Close releases the connection that the bulk copy opened internally.
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Bulk copies the system-specific content rows. Each row carries the generic content id it
        /// was linked to in UpdateDispatchedSystemNotifications.
        /// </summary>
        private static void BulkInsertSystemNotificationContent(DataTable systemNotificationContentTable)
        {
            var sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            // clear the mapping collection.
            sqlBulkCopy.ColumnMappings.Clear();

            sqlBulkCopy.DestinationTableName = "SystemNotificationContent";
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_NotificationContentId", "SystemNotificationContent_NotificationContentId");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_ProcessedContent", "SystemNotificationContent_ProcessedContent");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_CreatedOn", "SystemNotificationContent_CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_CreatedBy", "SystemNotificationContent_CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_UpdatedOn", "SystemNotificationContent_UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_UpdatedBy", "SystemNotificationContent_UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationContent_Status", "SystemNotificationContent_Status");
            // The caller adds one row per successful detail, so the count is never zero here.
            sqlBulkCopy.BatchSize = systemNotificationContentTable.Rows.Count;
            sqlBulkCopy.WriteToServer(systemNotificationContentTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Bulk copies the system-specific dispatch rows. Each row carries the generic dispatch id
        /// it was linked to and the detail's map id.
        /// </summary>
        private static void BulkInsertSystemNotificationDispatch(DataTable systemNotificationDispatchTable)
        {
            var sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            // clear the mapping collection.
            sqlBulkCopy.ColumnMappings.Clear();

            sqlBulkCopy.DestinationTableName = "SystemNotificationDispatch";
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_NotificationDispatchId", "SystemNotificationDispatch_NotificationDispatchId");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_MapId", "SystemNotificationDispatch_MapId");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_CreatedOn", "SystemNotificationDispatch_CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_CreatedBy", "SystemNotificationDispatch_CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_UpdatedOn", "SystemNotificationDispatch_UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_UpdatedBy", "SystemNotificationDispatch_UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("SystemNotificationDispatch_Status", "SystemNotificationDispatch_Status");
            sqlBulkCopy.BatchSize = systemNotificationDispatchTable.Rows.Count;
            sqlBulkCopy.WriteToServer(systemNotificationDispatchTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Copies each detail into a new details-schema row, turning empty optional strings into
        /// DBNull. Both CreatedOn and UpdatedOn are stamped with the current time.
        /// </summary>
        private static void FillProcessedBatchTable(DataTable table, List<SystemNotificationDetails> systemNotifications)
        {

            foreach (SystemNotificationDetails systemNotification in systemNotifications)
            {
                DataRow row = table.NewRow();

                if (!string.IsNullOrEmpty(systemNotification.Id))
                {
                    // Id is a string, and ToString returns the same string. The Guid-typed column
                    // receives it as text.
                    row["SystemNotificationDetails_Id"] = systemNotification.Id.ToString();
                }
                else
                {
                    row["SystemNotificationDetails_Id"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(systemNotification.BatchId))
                {
                    row["SystemNotificationDetails_BatchId"] = systemNotification.BatchId;
                }
                else
                {
                    row["SystemNotificationDetails_BatchId"] = DBNull.Value;
                }

                // Unlike the other optional fields there is no else branch, so an empty MapId
                // leaves the column at its DBNull default.
                if (!string.IsNullOrEmpty(systemNotification.MapId))
                {
                    row["SystemNotificationDetails_MapId"] = systemNotification.MapId;
                }

                if (!string.IsNullOrEmpty(systemNotification.Content))
                {
                    row["SystemNotificationDetails_Content"] = systemNotification.Content;
                }
                else
                {
                    row["SystemNotificationDetails_Content"] = DBNull.Value;
                }
                // The enum is stored as its integer value, which is what the int-typed status
                // column expects.
                row["SystemNotificationDetails_SystemNotificationStatus"] = (int)systemNotification.SystemNotificationStatus;

                if (!string.IsNullOrEmpty(systemNotification.StatusMessage))
                {
                    row["SystemNotificationDetails_StatusMessage"] = systemNotification.StatusMessage;
                }
                else
                {
                    row["SystemNotificationDetails_StatusMessage"] = DBNull.Value;
                }

                // CreatedBy and UpdatedBy are assigned without an empty check.
                row["SystemNotificationDetails_CreatedBy"] = systemNotification.CreatedBy;
                row["SystemNotificationDetails_CreatedOn"] = DateTime.Now;
                row["SystemNotificationDetails_UpdatedBy"] = systemNotification.UpdatedBy;
                row["SystemNotificationDetails_UpdatedOn"] = DateTime.Now;

                if (string.IsNullOrEmpty(systemNotification.TrackId))
                {
                    row["SystemNotificationDetails_TrackId"] = DBNull.Value;
                }
                else
                {
                    row["SystemNotificationDetails_TrackId"] = systemNotification.TrackId;
                }

                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Builds insert rows for every detail in a batch. Each detail's own BatchId and CreatedBy
        /// take priority, and the batch's values are used when the detail's are missing. Every row
        /// starts in Open status.
        /// </summary>
        private static void FillSystemNotificationTable(DataTable systemNotificationTable, SystemNotificationBatch batch)
        {
            foreach (SystemNotificationDetails systemNotification in batch.SystemNotifications)
            {
                DataRow row = systemNotificationTable.NewRow();
                // MapId is mandatory. A missing one throws an exception that includes the detail's
                // Id, which stops the whole batch before any bulk copy runs.
                if (!string.IsNullOrEmpty(systemNotification.MapId))
                {
                    row["SystemNotificationDetails_MapId"] = systemNotification.MapId;
                }
                else
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "System Notification Map Is is null or empty. SystemNotificationId : {0} ", systemNotification.Id));
                }
                // Each optional column is first set to DBNull and then overwritten only when the
                // detail has a value. The same pattern is used below for Content, StatusMessage
                // and TrackId.
                row["SystemNotificationDetails_Id"] = DBNull.Value;
                if (!string.IsNullOrEmpty(systemNotification.Id))
                {
                    row["SystemNotificationDetails_Id"] = systemNotification.Id.ToString();
                }

                // If a detail has no BatchId of its own, it takes the BatchId of the
                // NotificationBatch attached to the batch, if there is one. Otherwise the column
                // stays DBNull.
                if (!string.IsNullOrEmpty(systemNotification.BatchId))
                {
                    row["SystemNotificationDetails_BatchId"] = systemNotification.BatchId;
                }
                else
                {
                    row["SystemNotificationDetails_BatchId"] = DBNull.Value;
                    if (batch.NotificationBatch != null && !string.IsNullOrEmpty(batch.NotificationBatch.BatchId))
                        {
                            row["SystemNotificationDetails_BatchId"] = batch.NotificationBatch.BatchId;
                        }
                    }

                row["SystemNotificationDetails_Content"] = DBNull.Value;
                if (!string.IsNullOrEmpty(systemNotification.Content))
                {
                    row["SystemNotificationDetails_Content"] = systemNotification.Content;
                }

                // The status of every new row is forced to Open, whatever status the caller set on
                // the detail.
                row["SystemNotificationDetails_SystemNotificationStatus"] = SystemNotificationStatus.Open;
                row["SystemNotificationDetails_StatusMessage"] = DBNull.Value;
                if (!string.IsNullOrEmpty(systemNotification.StatusMessage))
                {
                    row["SystemNotificationDetails_StatusMessage"] = systemNotification.StatusMessage;
                }

                // An empty CreatedBy on the detail falls back to the batch-level CreatedBy.
                row["SystemNotificationDetails_CreatedBy"] = !string.IsNullOrEmpty(systemNotification.CreatedBy) ? systemNotification.CreatedBy : batch.CreatedBy;
                row["SystemNotificationDetails_CreatedOn"] = DateTime.Now;

                row["SystemNotificationDetails_UpdatedBy"] = DBNull.Value;
                // The conditional operator binds more loosely than ??, so this is read as detail
                // UpdatedBy if not null, else batch UpdatedBy if not null, else DBNull. An empty,
                // non-null detail UpdatedBy is still chosen.
                row["SystemNotificationDetails_UpdatedBy"] = systemNotification.UpdatedBy != null ? systemNotification.UpdatedBy : (object)batch.UpdatedBy ?? DBNull.Value;
                // The DataRow indexer returns DBNull, never null, for an unset value, so UpdatedOn
                // is stamped only when an updater is set.
                if (row["SystemNotificationDetails_UpdatedBy"] != DBNull.Value)
                {
                    row["SystemNotificationDetails_UpdatedOn"] = DateTime.Now;
                }

                row["SystemNotificationDetails_TrackId"] = DBNull.Value;
                if (!string.IsNullOrEmpty(systemNotification.TrackId))
                {
                    row["SystemNotificationDetails_TrackId"] = systemNotification.TrackId;
                }

                systemNotificationTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Fills only the columns that UpdateBatchSystemNotificationDetails binds to its UPDATE
        /// parameters, with one row per detail in list order.
        /// </summary>
        private static void FillSystemNotificationStatusDataTable(DataTable systemNotificationStatusTable, List<SystemNotificationDetails> systemNotificationList)
        {
            foreach (SystemNotificationDetails systemNotification in systemNotificationList)
            {
                DataRow row = systemNotificationStatusTable.NewRow();
                // Only Id, status, message and the update audit columns are filled. The remaining
                // columns stay DBNull in the table.
                row["SystemNotificationDetails_Id"] = systemNotification.Id;
                // An empty UpdatedBy becomes DBNull, so the UPDATE writes NULL to the updater
                // column for that row.
                row["SystemNotificationDetails_UpdatedBy"] = !string.IsNullOrEmpty(systemNotification.UpdatedBy) ? (object)systemNotification.UpdatedBy : DBNull.Value;
                // UpdatedOn is the time this row was filled, not the time the adapter runs the
                // command.
                row["SystemNotificationDetails_UpdatedOn"] = DateTime.Now;
                // The enum is put into the int-typed status column, which is then bound to the
                // status parameter.
                row["SystemNotificationDetails_SystemNotificationStatus"] = systemNotification.SystemNotificationStatus;
                if (!string.IsNullOrEmpty(systemNotification.StatusMessage))
                {
                    row["SystemNotificationDetails_StatusMessage"] = systemNotification.StatusMessage;
                }
                else
                {
                    row["SystemNotificationDetails_StatusMessage"] = DBNull.Value;
                }
                systemNotificationStatusTable.Rows.Add(row);
            }
        }


        /// <summary>
        /// Reads the details with the given status, joined to their batch. An empty batchId reads
        /// across all batches. One NotificationBatch object is built per batch id and shared by all
        /// rows of that batch in this call.
        /// </summary>
        private static List<SystemNotificationDetails> GetSystemNotificationDetails(SystemNotificationStatus systemNotificationStatus, string batchId)
        {

            StringBuilder Query = new StringBuilder();
            // The inner join means a detail whose batch id has no NotificationBatch row is never
            // returned.
            Query.Append(" SELECT SystemNotificationDetails.*, NotificationBatch.* FROM SystemNotificationDetails inner join NotificationBatch on SystemNotificationDetails.SystemNotificationDetails_BatchId = NotificationBatch.NotificationBatch_Id where SystemNotificationDetails_SystemNotificationStatus = @status");
            // The clause and its parameter are added under the same condition, so the command
            // never has an unbound @batchId.
            if (!string.IsNullOrEmpty(batchId))
            {
                Query.Append(" and SystemNotificationDetails_BatchId = @batchId ");
            }

            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = Query.ToString();
            cmd.CommandType = CommandType.Text;
            // The status enum is passed directly as the parameter value, and the provider maps it
            // to its underlying integer type.
            cmd.Parameters.Add(new SqlParameter("@status", systemNotificationStatus));
            if (!string.IsNullOrEmpty(batchId))
            {
                cmd.Parameters.Add(new SqlParameter("@batchId", batchId));
            }

            List<SystemNotificationDetails> systemNotificationCollection = new List<SystemNotificationDetails>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                // Created per call, so batch objects are shared only within one result set and
                // never across calls.
                Dictionary<string, NotificationBatch> notificationBatchDetails = new Dictionary<string, NotificationBatch>();
                while (reader.Read())
                {
                    SystemNotificationDetails systemNotificationDetails = GetSystemNotificationDetailsFromReader(reader as SqlDataReader, notificationBatchDetails);
                    systemNotificationCollection.Add(systemNotificationDetails);
                }

                return systemNotificationCollection;
            }
        }

        /// <summary>
        /// Maps the current reader row to a detail. Batch details come from the cache when this
        /// batch id has already been seen in the same reader. Otherwise they are read once from
        /// this row's NotificationBatch columns and cached.
        /// </summary>
        private static SystemNotificationDetails GetSystemNotificationDetailsFromReader(SqlDataReader systemNotificationReader, Dictionary<string, NotificationBatch> notificationBatchDetails)
        {
            SystemNotificationDetails systemNotificationDetails = new SystemNotificationDetails();

            // DBNull.ToString() returns an empty string, so NULL Id, MapId, Content, CreatedBy and
            // TrackId values come back as empty strings, not null.
            systemNotificationDetails.Id = systemNotificationReader["SystemNotificationDetails_Id"].ToString();
            systemNotificationDetails.MapId = systemNotificationReader["SystemNotificationDetails_MapId"].ToString();
            systemNotificationDetails.Content = systemNotificationReader["SystemNotificationDetails_Content"].ToString();
            // A NULL status is read as 0 before the enum conversion, so it maps to whichever
            // SystemNotificationStatus member has the value 0.
            systemNotificationDetails.SystemNotificationStatus = (SystemNotificationStatus)Enum.ToObject(typeof(SystemNotificationStatus), Convert.ToInt32(systemNotificationReader["SystemNotificationDetails_SystemNotificationStatus"] is DBNull ? "0" : systemNotificationReader["SystemNotificationDetails_SystemNotificationStatus"], CultureInfo.InvariantCulture));
            systemNotificationDetails.CreatedBy = systemNotificationReader["SystemNotificationDetails_CreatedBy"].ToString();
            systemNotificationDetails.CreatedOn = Convert.ToDateTime(systemNotificationReader["SystemNotificationDetails_CreatedOn"]);

            // A data reader's indexer returns DBNull rather than null. The ToString check is what
            // actually skips NULL values, which leaves UpdatedBy and UpdatedOn at their defaults.
            if (systemNotificationReader["SystemNotificationDetails_UpdatedBy"] != null && !string.IsNullOrEmpty(systemNotificationReader["SystemNotificationDetails_UpdatedBy"].ToString()))
            {
                systemNotificationDetails.UpdatedBy = systemNotificationReader["SystemNotificationDetails_UpdatedBy"].ToString();
            }

            if (systemNotificationReader["SystemNotificationDetails_UpdatedOn"] != null && !string.IsNullOrEmpty(systemNotificationReader["SystemNotificationDetails_UpdatedOn"].ToString()))
            {
                systemNotificationDetails.UpdatedOn = Convert.ToDateTime(systemNotificationReader["SystemNotificationDetails_UpdatedOn"]);
            }

            // This test is always true because the indexer never returns null. The inner join also
            // ensures that every row returned has a batch id.
            if (systemNotificationReader["SystemNotificationDetails_BatchId"] != null)
            {
                systemNotificationDetails.BatchId = systemNotificationReader["SystemNotificationDetails_BatchId"].ToString();
                // A cache hit reuses the same NotificationBatch instance, so every detail of one
                // batch refers to a single object.
                if (notificationBatchDetails.ContainsKey(systemNotificationDetails.BatchId))
                {
                    systemNotificationDetails.BatchDetails = notificationBatchDetails[systemNotificationDetails.BatchId];
                }
                else
                {
                    // On a cache miss, the helper builds the batch from the NotificationBatch
                    // columns of this same reader row, which the SELECT brings in with
                    // NotificationBatch.*.
                    systemNotificationDetails.BatchDetails = NotificationDBHelper.GetNotificationBatchDetailsFromReader(systemNotificationReader);
                    notificationBatchDetails.Add(systemNotificationDetails.BatchDetails.BatchId, systemNotificationDetails.BatchDetails);
                }
            }

            systemNotificationDetails.TrackId = systemNotificationReader["SystemNotificationDetails_TrackId"].ToString();
            return systemNotificationDetails;
        }

        /// <summary>
        /// Builds one audit failure row per failed detail. The detail's content and destination are
        /// each serialized to XML and stored together with audit fields and the track id.
        /// </summary>
        private static void FillNotificationAuditFailureTable(DataTable notificationAuditFailureTable, List<SystemNotificationDetails> failureSystemNotificationList)
        {
            // Shared across the loop, so details from the same batch pass the same map to
            // GetAuditId.
            Dictionary<string, string> batchNotificationAuditMap = new Dictionary<string, string>();

            foreach (SystemNotificationDetails failureSystemNotification in failureSystemNotificationList)
            {
                SystemNotificationDestination systemNotificationDestination = new SystemNotificationDestination();
                systemNotificationDestination.NotificationAuditId = NotificationDBHelper.GetAuditId(batchNotificationAuditMap, failureSystemNotification.BatchId);
                systemNotificationDestination.MapId = failureSystemNotification.MapId;
                systemNotificationDestination.TrackId = failureSystemNotification.TrackId;

                // The content and destination objects share the same creator, updater and
                // timestamps through the chained assignments below.
                SystemNotificationContent systemNotificationContent = new SystemNotificationContent();
                systemNotificationContent.ProcessedContent = failureSystemNotification.Content;
                systemNotificationContent.CreatedBy = systemNotificationDestination.CreatedBy = failureSystemNotification.CreatedBy;
                systemNotificationContent.UpdatedBy = systemNotificationDestination.UpdatedBy = failureSystemNotification.UpdatedBy;
                systemNotificationContent.CreatedOn = systemNotificationDestination.CreatedOn = DateTime.Now;
                systemNotificationContent.UpdatedOn = systemNotificationDestination.UpdatedOn = DateTime.Now;

                DataRow row = notificationAuditFailureTable.NewRow();
                row["NotificationAuditFailure_NotificationAuditId"] = systemNotificationDestination.NotificationAuditId;
                // The serialized content and destination are what get stored, not the detail's own
                // columns, so the failure rows keep a self-contained copy of each.
                row["NotificationAuditFailure_NotificationContent"] = CelloXmlSerializer.SerializeUsingXmlSerializer(systemNotificationContent);
                row["NotificationAuditFailure_NotificationDispatch"] = CelloXmlSerializer.SerializeUsingXmlSerializer(systemNotificationDestination);
                row["NotificationAuditFailure_CreatedBy"] = failureSystemNotification.CreatedBy;
                row["NotificationAuditFailure_CreatedOn"] = DateTime.Now;
                row["NotificationAuditFailure_UpdatedBy"] = failureSystemNotification.UpdatedBy;
                row["NotificationAuditFailure_UpdatedOn"] = DateTime.Now;
                // Status is copied from a newly created destination, so it holds whatever default
                // SystemNotificationDestination sets.
                row["NotificationAuditFailure_Status"] = systemNotificationDestination.Status;
                row["NotificationAuditFailure_TrackId"] = failureSystemNotification.TrackId;
                notificationAuditFailureTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Adds one system dispatch row that links the generic dispatch id to the detail row's map
        /// id, with the creator and updater taken from that detail.
        /// </summary>
        private static void FillSystemNotificationDispatchDataTable(DataTable systemNotificationDispatchTable, DataRow systemNotificationDetailsRow, string notificationDispatchId, string createdUserId, string updatedUserId)
        {
            DataRow row = systemNotificationDispatchTable.NewRow();
            row["SystemNotificationDispatch_NotificationDispatchId"] = notificationDispatchId;
            row["SystemNotificationDispatch_MapId"] = systemNotificationDetailsRow["SystemNotificationDetails_MapId"];
            row["SystemNotificationDispatch_CreatedOn"] = DateTime.Now;
            row["SystemNotificationDispatch_CreatedBy"] = createdUserId;
            row["SystemNotificationDispatch_UpdatedOn"] = DateTime.Now;
            row["SystemNotificationDispatch_UpdatedBy"] = updatedUserId;
            // Every dispatch row is marked true. Only successful details reach this method.
            row["SystemNotificationDispatch_Status"] = true;
            systemNotificationDispatchTable.Rows.Add(row);
        }

        /// <summary>
        /// Adds one system content row that links the generic content id to the detail row's
        /// content. Empty content is stored as DBNull.
        /// </summary>
        private static void FillSystemNotificationContentDataTable(DataTable systemNotificationContentTable, DataRow systemNotificationDetailsRow, string notificationContentId, string createdUserId, string updatedUserId)
        {
            DataRow row = systemNotificationContentTable.NewRow();
            row["SystemNotificationContent_NotificationContentId"] = notificationContentId;
            // A DBNull content value turns into an empty string through ToString, so it takes the
            // DBNull branch just as an empty string does.
            if (systemNotificationDetailsRow["SystemNotificationDetails_Content"] != null && !string.IsNullOrEmpty(systemNotificationDetailsRow["SystemNotificationDetails_Content"].ToString()))
            {
                row["SystemNotificationContent_ProcessedContent"] = systemNotificationDetailsRow["SystemNotificationDetails_Content"];
            }
            else
            {
                row["SystemNotificationContent_ProcessedContent"] = DBNull.Value;
            }

            row["SystemNotificationContent_CreatedOn"] = DateTime.Now;
            row["SystemNotificationContent_CreatedBy"] = createdUserId;
            row["SystemNotificationContent_UpdatedOn"] = DateTime.Now;
            row["SystemNotificationContent_UpdatedBy"] = updatedUserId;
            row["SystemNotificationContent_Status"] = true;
            systemNotificationContentTable.Rows.Add(row);
        }

        /// <summary>
        /// Schema for the system dispatch rows. The dispatch id and user columns are Guid, and the
        /// map id, timestamps and status are untyped string columns. The names match the bulk copy
        /// mappings one to one.
        /// </summary>
        private static DataTable GetSystemNotificationDispatchDataTable()
        {
            DataTable dataTable = new DataTable() { Locale = CultureInfo.InvariantCulture };
            DataColumn column = new DataColumn("SystemNotificationDispatch_NotificationDispatchId", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_MapId");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_CreatedOn");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_CreatedBy", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_UpdatedOn");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_UpdatedBy", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationDispatch_Status");
            dataTable.Columns.Add(column);

            return dataTable;
        }

        /// <summary>
        /// Schema for the system content rows. The content id and user columns are Guid, and the
        /// processed content, timestamps and status are string columns. The names match
        /// BulkInsertSystemNotificationContent's mappings.
        /// </summary>
        private static DataTable GetSystemNotificationContentDataTable()
        {
            DataTable dataTable = new DataTable() { Locale = CultureInfo.InvariantCulture };
            DataColumn column = new DataColumn("SystemNotificationContent_NotificationContentId", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_ProcessedContent");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_CreatedOn");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_CreatedBy", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_UpdatedOn");
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_UpdatedBy", typeof(Guid));
            dataTable.Columns.Add(column);
            column = new DataColumn("SystemNotificationContent_Status");
            dataTable.Columns.Add(column);

            return dataTable;
        }

        #endregion
    }
}

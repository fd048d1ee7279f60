/*
 * Reads and writes FTP transfer records in the FtpDetails table and, once transfers finish,
 * records their results in the notification content, dispatch and audit failure tables. Single
 * records go through text commands built on the Database handle from CelloDbFactory. Batches are
 * staged in in-memory DataTables whose columns mirror the target tables, then sent with
 * SqlBulkCopy or a SqlDataAdapter. The Get...DataTable builders, the Fill... methods and the
 * BulkInsert... mappings must agree on column names, because rows are filled and mapped by name.
 * Every operation reads the same named connection string, and the dispatched-result path wraps its
 * four bulk inserts in one TransactionScope.
 */
#region NameSpace

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Ftp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Transactions;

#endregion NameSpace

namespace NorbeVex.Notification.SqlDAL
{
    /// <summary>
    ///  Data access layer for FTP Details
    /// </summary>
    public class FtpDetailsDAL : IFtpDetailsDAL
    {
        #region IFtpDetailsDAL Members

        /// <summary>
        /// Adds ftp details..
        /// </summary>
        /// <param name="ftpDetails">The ftp details.</param>
        /// <returns>Returns FTP Id</returns>
        public string AddFtpDetails(FtpDetails ftpDetails)
        {
            #region Parameter Validation

            // Validation runs before the connection string is read, so a rejected record never
            // reaches the database. Each required text field is checked with IsNullOrEmpty, so an
            // empty string fails the same way as null. Batch id, status message and track id are
            // optional and are not checked.
            if (ftpDetails == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp Details is null."), "ftpDetails");
            }

            if (string.IsNullOrEmpty(ftpDetails.FtpAddress))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp Address is null or empty."));
            }

            if (string.IsNullOrEmpty(ftpDetails.FtpUserName))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp User Name is null or empty."));
            }

            if (string.IsNullOrEmpty(ftpDetails.FtpPassword))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp password is null or empty."));
            }

            if (string.IsNullOrEmpty(ftpDetails.FileName))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "File Name is null or empty."));
            }

            if (string.IsNullOrEmpty(ftpDetails.FilePath))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "File Path is null or empty."));
            }

            if (string.IsNullOrEmpty(ftpDetails.CreatedBy))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Created By is null or empty."));
            }

            #endregion Parameter Validation

            // Construct the Sql Query to insert to the Table
            string queryString = @"Insert into FtpDetails(FtpDetails_BatchId,FtpDetails_FtpAddress,FtpDetails_FtpUserName,FtpDetails_FtpPassword,FtpDetails_FilePath,FtpDetails_FileName,FtpDetails_FtpStatus,FtpDetails_StatusMessage, FtpDetails_CreatedOn, FtpDetails_CreatedBy, FtpDetails_IsSecured, FtpDetails_TrackId) OUTPUT Inserted.FtpDetails_Id  values (@FtpDetails_BatchId, @FtpDetails_FtpAddress, @FtpDetails_FtpUserName, @FtpDetails_FtpPassword, @FtpDetails_FilePath, @FtpDetails_FileName, @FtpDetails_FtpStatus,  @FtpDetails_StatusMessage, @FtpDetails_CreatedOn, @FtpDetails_CreatedBy, @FtpDetails_IsSecured, @FtpDetails_TrackId)";

            // Get a handle to the Database
            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());

            // Create a SQL Command from the DBProvider
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            // The OUTPUT Inserted.FtpDetails_Id clause makes the INSERT return the identifier of
            // the new row as a one-row result set, which is why the command is run with
            // ExecuteReader rather than ExecuteNonQuery. The identifier is not in the VALUES list,
            // so the table assigns it.
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = System.Data.CommandType.Text;
            SqlParameter param;

            param = new SqlParameter();
            param.ParameterName = "FtpDetails_Id";
            param.Direction = ParameterDirection.Output;
            param.DbType = DbType.Guid;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_BatchId";
            param.Value = ftpDetails.BatchId;

            // Optional values are sent as DBNull when null or empty, so an empty batch id is
            // stored as NULL rather than as an empty string. The status message and track id below
            // follow the same rule.
            if (string.IsNullOrEmpty(ftpDetails.BatchId))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = ftpDetails.BatchId;
            }
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "FtpDetails_FtpAddress";
            param.Value = ftpDetails.FtpAddress;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_FtpUserName";
            param.Value = ftpDetails.FtpUserName;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_FtpPassword";
            param.Value = ftpDetails.FtpPassword;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_FilePath";
            param.Value = ftpDetails.FilePath;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_FileName";
            param.Value = ftpDetails.FileName;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_FtpStatus";
            // The status goes in as the enum value; every reader in this class turns the stored
            // column back into the enum with Convert.ToInt32 and Enum.ToObject.
            param.Value = ftpDetails.FtpStatus;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_StatusMessage";

            if (!string.IsNullOrEmpty(ftpDetails.StatusMessage))
            {
                param.Value = ftpDetails.StatusMessage;
            }
            else
            {
                param.Value = DBNull.Value;
            }
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_CreatedBy";
            param.Value = ftpDetails.CreatedBy;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_CreatedOn";
            // The creation time comes from the local clock of the machine running this code, not
            // from the database server. Every other timestamp in this class is taken the same way.
            param.Value = DateTime.Now;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_IsSecured";
            param.Value = ftpDetails.IsSecured;
            dbCommand.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@FtpDetails_TrackId";

            if (string.IsNullOrEmpty(ftpDetails.TrackId))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = ftpDetails.TrackId;
            }

            dbCommand.Parameters.Add(param);

            // Execute the SQL Command
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                // Only the first row is read, because the OUTPUT clause yields one row for the
                // single inserted record, and its first column is the new Guid, returned in string
                // form. If the reader yields no row, the loop falls through and the method returns
                // an empty string instead of throwing.
                while (reader.Read())
                {
                    Guid ftpId = reader.GetGuid(0);
                    return ftpId.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Updates FTP Details
        /// </summary>
        /// <param name="ftpDetails">The ftp details.</param>
        public void UpdateFtpDetails(FtpDetails ftpDetails)
        {
            #region Parameter Validation

            if (ftpDetails == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp Details is null."), "ftpDetails");
            }

            // Only the identifier and CreatedBy are required. UpdatedBy is passed through as
            // given. The statement changes only status, status message and the two update columns,
            // so address, credentials and file details stay as they were.
            if (string.IsNullOrEmpty(ftpDetails.Id))
            {
                throw new ArgumentException("Ftp Identifier is null or empty.");
            }

            if (string.IsNullOrEmpty(ftpDetails.CreatedBy))
            {
                throw new ArgumentException("Ftp Created By is null or empty.");
            }

            #endregion Parameter Validation

            // Construct the Sql Query to update the Table
            string queryString = @"Update FtpDetails set FtpDetails_FtpStatus = @FtpDetails_FtpStatus , FtpDetails_StatusMessage = @FtpDetails_StatusMessage,FtpDetails_UpdatedOn = @FtpDetails_UpdatedOn, FtpDetails_UpdatedBy = @FtpDetails_UpdatedBy where FtpDetails_Id = @FtpDetails_Id ";

            // Get a handle to the Database
            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());

            // Create a SQL Command from the DBProvider
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = System.Data.CommandType.Text;

            // Populate Query Parameters with respective values
            DbHelper.AddParameter("@FtpDetails_Id", ftpDetails.Id, db, dbCommand);
            DbHelper.AddParameter("@FtpDetails_FtpStatus", ftpDetails.FtpStatus, db, dbCommand);

            // An empty message is written as NULL, so calling this without a status message clears
            // whatever message the record held before.
            if (string.IsNullOrEmpty(ftpDetails.StatusMessage))
            {
                DbHelper.AddParameter("@FtpDetails_StatusMessage", DBNull.Value, db, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@FtpDetails_StatusMessage", ftpDetails.StatusMessage, db, dbCommand);
            }

            // UpdatedOn is stamped at call time. The row count from the ExecuteNonQuery below is
            // discarded, so an identifier that matches no record completes without any error.
            DbHelper.AddParameter("@FtpDetails_UpdatedOn", DateTime.Now, db, dbCommand);
            DbHelper.AddParameter("@FtpDetails_UpdatedBy", ftpDetails.UpdatedBy, db, dbCommand);

            // Execute the SQL Command
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Adding batch ftps
        /// </summary>
        /// <param name="ftpBatch">The ftp Batch</param>
        public void AddBatchFtpDetails(BatchFtp ftpBatch)
        {
            #region Parameter Validation

            // An array with no elements is rejected as well as a null one, so the bulk copy below
            // always has at least one row to send.
            if (ftpBatch == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp Batch Details are null."), "ftpBatch");
            }

            if (ftpBatch.FtpDetails == null || ftpBatch.FtpDetails.Length == 0)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Ftp Details are null or empty."));
            }

            #endregion Parameter Validation

            // Constructing FtpDetailsTable
            DataTable ftpTable = GetFtpDetailsDataTable();
            // Rows are staged in memory first and then sent in one SqlBulkCopy call. Each row gets
            // Open status and falls back to the batch-level address, credentials, path and creator
            // where the item leaves them empty.
            FillFtpDetailsTable(ftpTable, ftpBatch);

            // Performing BulkInsert
            BulkInsertFtpDetails(ftpTable);
        }

        /// <summary>
        /// Updates ftp status in bulk
        /// </summary>
        /// <param name="ftpList">The ftp list</param>
        public void UpdateBatchFtpDetails(List<FtpDetails> ftpList)
        {
            if (ftpList == null || ftpList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Ftp Details are null or empty."), "ftpList");
            }
            // The full FtpDetails table shape is reused, but FillFtpStatusDataTable fills only the
            // identifier, status, message and update columns, which are the five columns the
            // adapter parameters bind through SourceColumn.
            DataTable table = GetFtpDetailsDataTable();
            FillFtpStatusDataTable(table, ftpList);
            SqlConnection connection = new SqlConnection(GetConnectionString());
            try
            {
                // Freshly added DataRows are in the Added state, and DataAdapter.Update runs
                // InsertCommand for Added rows. That is why this UPDATE statement is registered as
                // the InsertCommand: it then runs once per row. Registered as UpdateCommand
                // instead, it would leave the Added rows without a command, and Update would
                // throw.
                var insertCmd = @"Update FtpDetails set FtpDetails_StatusMessage = @FtpDetails_StatusMessage, FtpDetails_FtpStatus = @FtpDetails_FtpStatus, FtpDetails_UpdatedOn = @FtpDetails_UpdatedOn, FtpDetails_UpdatedBy = @FtpDetails_UpdatedBy where FtpDetails_Id = @FtpDetails_Id ";

                SqlDataAdapter adapter = new SqlDataAdapter()
                {
                    InsertCommand = new SqlCommand(insertCmd, connection)
                };

                // For each row, every parameter takes its value from the column named in
                // SourceColumn. A DBNull in the row is sent as SQL NULL, which is how an absent
                // status message or updater clears the stored value.
                adapter.InsertCommand.Parameters.Add("@FtpDetails_StatusMessage", System.Data.SqlDbType.VarChar).SourceColumn = "FtpDetails_StatusMessage";
                adapter.InsertCommand.Parameters.Add("@FtpDetails_UpdatedOn", System.Data.SqlDbType.DateTime).SourceColumn = "FtpDetails_UpdatedOn";
                adapter.InsertCommand.Parameters.Add("@FtpDetails_UpdatedBy", System.Data.SqlDbType.UniqueIdentifier).SourceColumn = "FtpDetails_UpdatedBy";
                adapter.InsertCommand.Parameters.Add("@FtpDetails_FtpStatus", System.Data.SqlDbType.VarChar).SourceColumn = "FtpDetails_FtpStatus";
                adapter.InsertCommand.Parameters.Add("@FtpDetails_Id", System.Data.SqlDbType.UniqueIdentifier).SourceColumn = "FtpDetails_Id";

                // UpdateRowSource.None stops the adapter from copying output parameters or
                // returned rows back into the DataTable after each command. The UPDATE returns
                // nothing to map.
                adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                // When the connection is closed, Update opens it for the call and closes it again
                // afterwards. The finally block therefore only acts if the connection is left
                // open.
                adapter.Update(table);
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Updates successful ftp dispatch details
        /// </summary>
        /// <param name="successfulFtpDetailsList">The successful ftp details list</param>
        public void UpdateDispatchedFtpDetails(List<FtpDetails> successfulFtpDetailsList)
        {
            #region Parameter Validation

            if (successfulFtpDetailsList == null || successfulFtpDetailsList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "ftp List is empty or null."), "successfulFtpDetailsList");
            }

            #endregion Parameter Validation

            // Construct Tables
            DataTable notificationContentTable = NotificationDBHelper.GetNotificationContentDataTable();
            // Four staging tables are built up front, one per target table. A fifth table holds
            // the processed records as rows, so the loop below can read each record by column
            // name.
            DataTable fileNotificationContentTable = this.GetFileNotificationContentDataTable();
            DataTable notificationDispatchTable = NotificationDBHelper.GetNotificationDispatchDataTable();
            DataTable ftpNotificationDispatchTable = GetFtpNotificationDispatchDataTable();
            DataTable ftpDetailsTable = GetFtpDetailsDataTable();
            // Each record is copied with its existing identifier and batch id, and its update time
            // is set to now. These rows are only read back here and are never written to
            // FtpDetails.
            FillProcessedBatchTable(ftpDetailsTable, successfulFtpDetailsList);

            // Used a dictionary for caching the querying within a scope.
            Dictionary<string, string> AuditCollection = new Dictionary<string, string>();

            // Each processed record produces exactly one row in each of the four staging tables.
            // The audit id is resolved from the record's batch id through one dictionary shared
            // across the whole loop. The content id returned by the first helper links the file
            // content row, and the dispatch id returned by the third helper links the FTP dispatch
            // row.
            foreach (DataRow ftpDetailRow in ftpDetailsTable.Rows)
            {
                string notificationAuditId = NotificationDBHelper.GetAuditId(AuditCollection, ftpDetailRow["FtpDetails_BatchId"].ToString());

                string createdUserId = ftpDetailRow["FtpDetails_CreatedBy"].ToString();
                string updatedUserId = ftpDetailRow["FtpDetails_UpdatedBy"].ToString();
                // IsSecured sits in a string-typed column, so true is held as the text "True" and
                // Convert.ToBoolean turns it back. A NULL track id comes out of Convert.ToString
                // as an empty string.
                bool isSecured = Convert.ToBoolean(ftpDetailRow["FtpDetails_IsSecured"], CultureInfo.InvariantCulture);
                string trackId = Convert.ToString(ftpDetailRow["FtpDetails_TrackId"], CultureInfo.InvariantCulture);
                string notificationContentId = NotificationDBHelper.FillNotificationContentDataTable(notificationContentTable, notificationAuditId, createdUserId, updatedUserId);
                this.FillFileNotificationContentDataTable(fileNotificationContentTable, ftpDetailRow, notificationContentId, createdUserId, updatedUserId);
                var notificationDispatchId = NotificationDBHelper.FillNotificationDispatchDataTable(notificationDispatchTable, notificationContentId, notificationAuditId, createdUserId, updatedUserId, trackId);
                this.FillFtpNotificationDispatchDataTable(ftpNotificationDispatchTable, ftpDetailRow, notificationDispatchId, createdUserId, updatedUserId, isSecured);
            }

            // TransactionsScope for atomicity
            TransactionOptions transactionOption = new TransactionOptions();
            // ReadCommitted is set explicitly because a TransactionScope defaults to Serializable
            // isolation.
            transactionOption.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOption))
            {
                // Content rows are written before file content rows, and dispatch rows before FTP
                // dispatch rows. Each table that carries a content or dispatch id is therefore
                // written after the table whose rows hold that id. The bulk copies in this class
                // open their connections inside the scope, so default enlistment joins them to the
                // ambient transaction. If any insert throws, Complete is skipped and disposing the
                // scope rolls the work back.
                NotificationDBHelper.BulkInsertNotificationContent(notificationContentTable);
                this.BulkInsertFileNotificatonContent(fileNotificationContentTable);
                NotificationDBHelper.BulkInsertNotificationDispatch(notificationDispatchTable);
                this.BulkInsertFtpNotificationDispatch(ftpNotificationDispatchTable);

                scope.Complete();
            }
        }

        /// <summary>
        /// Updates undispatched ftp details
        /// </summary>
        /// <param name="failureFtpDetailsList">The failed ftp details list</param>
        public void UpdateUndispatchedFtpDetails(List<FtpDetails> failureFtpDetailsList)
        {
            #region Parameter Validation

            if (failureFtpDetailsList == null || failureFtpDetailsList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Ftp details List is empty or null."), "failureFtpDetailsList");
            }

            #endregion Parameter Validation

            // Construct NotificationAuditFailureTable
            DataTable notificationAuditFailureTable = NotificationDBHelper.GetNotificationAuditFailureTable();
            // Failed records are not written back to FtpDetails. Each one becomes an audit failure
            // row holding the file and the destination serialized as XML, and all of these rows
            // are sent in a single bulk insert with no transaction scope.
            FillNotificationAuditFailureTable(notificationAuditFailureTable, failureFtpDetailsList);

            // Performing BulkInsert
            NotificationDBHelper.BulkInsertNotificationAuditFailure(notificationAuditFailureTable);
        }

        /// <summary>
        /// Gets processed ftp list
        /// </summary>
        /// <param name="batchId">The id of the batch</param>
        /// <returns> The ftp details</returns>
        public List<FtpDetails> GetProcessedFtpList(string batchId)
        {
            if (string.IsNullOrEmpty(batchId))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Batch Identifier is null or empty.", "batchId"));
            }

            // Only records in Success status for the given batch are returned, each joined with
            // its NotificationBatch row.
            return GetFtpDetails(FtpStatus.Success, batchId);
        }

        /// <summary>
        /// Gets open FTP Status Notifications List
        /// </summary>
        /// <returns>ftpStatusDetails List</returns>
        public List<FtpDetails> GetOpenStatusFtpDetails()
        {
            // An empty batch id makes GetFtpDetails leave out the batch filter, so Open records
            // from every batch are returned.
            return GetFtpDetails(FtpStatus.Open, string.Empty);
        }

        /// <summary>
        /// Gets the count of ftp details per status for the batches
        /// </summary>
        /// <returns>Dictionary of batch and the status along with the count</returns>
        public Dictionary<string, Dictionary<FtpStatus, int>> GetBatchDetailsCountWithFtpStatus()
        {
            string queryString = @" select NB.NotificationBatch_Id,FD.FtpDetails_FtpStatus,COUNT(FD.FtpDetails_FtpStatus) as StatusCount from FtpDetails as FD inner join NotificationBatch as NB "
                + " on NB.NotificationBatch_Id = FD.FtpDetails_BatchId group by NB.NotificationBatch_Id, FD.FtpDetails_FtpStatus ";

            // The inner join keeps only batches that have at least one FtpDetails row. The
            // grouping yields one row per batch and status pair, carrying that pair's count.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = System.Data.CommandType.Text;

            Dictionary<string, Dictionary<FtpStatus, int>> countDictionary = new Dictionary<string, Dictionary<FtpStatus, int>>();
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // {Get Batch ID and State}
                    string batchId = reader["NotificationBatch_Id"].ToString();
                    // The status arrives as an integer and is cast to the enum. Enum.ToObject
                    // accepts a number that has no named member without throwing.
                    FtpStatus status = (FtpStatus)Enum.ToObject(typeof(FtpStatus), Convert.ToInt32(reader["FtpDetails_FtpStatus"], CultureInfo.InvariantCulture));
                    int statusCount = Convert.ToInt32(reader["StatusCount"], CultureInfo.InvariantCulture);

                    // Because each batch and status pair appears only once in the result, Add on
                    // the inner dictionary never meets a duplicate key. Example: a batch with
                    // three Open records and one Success record produces two result rows and ends
                    // as { batchId: { Open: 3, Success: 1 } }.
                    if (!countDictionary.ContainsKey(batchId))
                    {
                        countDictionary.Add(batchId, new Dictionary<FtpStatus, int>() { { status, statusCount } });
                    }
                    else
                    {
                        countDictionary[batchId].Add(status, statusCount);
                    }
                }
                return countDictionary;
            }
        }

        /// <summary>
        /// Gets batch ftp details for a Batch Id.
        /// </summary>
        /// <param name="batchId">batch Id</param>
        /// <returns>BachFtpDetails</returns>
        public FtpDetails GetBatchFtpDetailsForBatchId(string batchId)
        {
            string queryString = @" SELECT BatchFtpDetails.*, NotificationBatch.* FROM BatchFtpDetails inner join NotificationBatch on NotificationBatch.NotificationBatch_Id  = BatchFtpDetails.BatchFtpDetails_BatchId where BatchFtpDetails_BatchId = @batchId";

            // The query reads BatchFtpDetails, a different table from the FtpDetails rows written
            // elsewhere in this class, joined with its NotificationBatch row.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@batchId", batchId, db, dbCommand);

            FtpDetails ftp = null;
            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                // Every matching row is read, and each one overwrites the previous result, so the
                // last row the reader returns wins. With no match the method returns null.
                while (reader.Read())
                {
                    ftp = GetBatchFtpDetailsFromReader(reader);
                }

                return ftp;
            }
        }

        #endregion IFtpDetailsDAL Members

        #region Private methods

        /// <summary>
        /// Returns configuration string
        /// </summary>
        /// <returns>A string connection string representing the connection info to the database connection string defined.</returns>
        private static string GetConnectionString()
        {
            try
            {
                // Every operation in this class reads this same named entry. A configuration error
                // is rethrown as an ArgumentException, with the original kept as its inner
                // exception.
                return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
            }
            catch (ConfigurationErrorsException exception)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Database connection error."), exception);
            }
        }

        /// <summary>
        /// Constructs a Table for Ftp Details
        /// </summary>
        /// <returns> FTP Details data table data type</returns>
        private static DataTable GetFtpDetailsDataTable()
        {
            // The id, batch id and both user columns are typed Guid. Every other column has the
            // default string type, which is why status and the secured flag are held as text and
            // converted back where they are read. This one shape serves the bulk insert, the
            // status update and the processed-record paths.
            DataTable ftpTable = new DataTable()
            {
                Locale = CultureInfo.InvariantCulture,
                Columns = {
                    {"FtpDetails_Id", typeof(Guid)},
                    {"FtpDetails_BatchId", typeof(Guid)},
                    "FtpDetails_FtpAddress",
                    "FtpDetails_FtpUserName",
                    "FtpDetails_FtpPassword",
                    "FtpDetails_FilePath",
                    "FtpDetails_FileName",
                    "FtpDetails_FtpStatus",
                    "FtpDetails_StatusMessage",
                    "FtpDetails_CreatedOn",
                    { "FtpDetails_CreatedBy", typeof(Guid)},
                    "FtpDetails_UpdatedOn",
                    { "FtpDetails_UpdatedBy", typeof(Guid)},
                    "FtpDetails_IsSecured",
                    "FtpDetails_TrackId"
                }
            };
            return ftpTable;
        }

        /// <summary>
        /// Performing Bulk Insert to Ftp Details Table
        /// </summary>
        /// <param name="ftpTable">The ftp details table</param>
        private static void BulkInsertFtpDetails(DataTable ftpTable)
        {
            // The mappings list every staged column except FtpDetails_Id, so identifiers set on
            // incoming items are never written by this insert.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();

            bulkCopy.DestinationTableName = "FtpDetails";
            bulkCopy.ColumnMappings.Add("FtpDetails_BatchId", "FtpDetails_BatchId");
            bulkCopy.ColumnMappings.Add("FtpDetails_FtpAddress", "FtpDetails_FtpAddress");
            bulkCopy.ColumnMappings.Add("FtpDetails_FtpUserName", "FtpDetails_FtpUserName");
            bulkCopy.ColumnMappings.Add("FtpDetails_FtpPassword", "FtpDetails_FtpPassword");
            bulkCopy.ColumnMappings.Add("FtpDetails_FilePath", "FtpDetails_FilePath");
            bulkCopy.ColumnMappings.Add("FtpDetails_FileName", "FtpDetails_FileName");
            bulkCopy.ColumnMappings.Add("FtpDetails_FtpStatus", "FtpDetails_FtpStatus");
            bulkCopy.ColumnMappings.Add("FtpDetails_StatusMessage", "FtpDetails_StatusMessage");
            bulkCopy.ColumnMappings.Add("FtpDetails_CreatedOn", "FtpDetails_CreatedOn");
            bulkCopy.ColumnMappings.Add("FtpDetails_CreatedBy", "FtpDetails_CreatedBy");
            bulkCopy.ColumnMappings.Add("FtpDetails_UpdatedOn", "FtpDetails_UpdatedOn");
            bulkCopy.ColumnMappings.Add("FtpDetails_UpdatedBy", "FtpDetails_UpdatedBy");
            bulkCopy.ColumnMappings.Add("FtpDetails_IsSecured", "FtpDetails_IsSecured");
            bulkCopy.ColumnMappings.Add("FtpDetails_TrackId", "FtpDetails_TrackId");

            // A BatchSize equal to the row count sends the whole table as one batch. The caller
            // rejects empty input, so the count is at least one.
            bulkCopy.BatchSize = ftpTable.Rows.Count;
            bulkCopy.WriteToServer(ftpTable);
            bulkCopy.Close();
        }

        /// <summary>
        /// Gets the Ftp Details from Reader
        /// </summary>
        /// <param name="ftpReader">The Ftp Reader</param>
        /// <returns> FtpDetails entity </returns>
        private static FtpDetails GetBatchFtpDetailsFromReader(IDataReader ftpReader)
        {
            // Builds a record from a BatchFtpDetails row joined with its batch. Unlike
            // GetFtpDetailsFromReader, it sets neither Id nor TrackId.
            FtpDetails ftp = new FtpDetails();
            ftp.FtpAddress = ftpReader["BatchFtpDetails_FtpAddress"].ToString();
            ftp.FtpUserName = ftpReader["BatchFtpDetails_FtpUserName"].ToString();
            ftp.FtpPassword = ftpReader["BatchFtpDetails_FtpPassword"].ToString();
            ftp.FtpStatus = (FtpStatus)Enum.ToObject(typeof(FtpStatus), Convert.ToInt32(ftpReader["BatchFtpDetails_FtpStatus"], CultureInfo.InvariantCulture));
            ftp.CreatedBy = ftpReader["BatchFtpDetails_CreatedBy"].ToString();
            ftp.CreatedOn = Convert.ToDateTime(ftpReader["BatchFtpDetails_CreatedOn"], CultureInfo.InvariantCulture);

            // A database NULL arrives as DBNull, never as null, so the null test alone always
            // passes. The IsNullOrEmpty check on its text is what leaves UpdatedBy and UpdatedOn
            // unset for NULL columns, because DBNull prints as an empty string.
            if (ftpReader["BatchFtpDetails_UpdatedBy"] != null && !string.IsNullOrEmpty(ftpReader["BatchFtpDetails_UpdatedBy"].ToString()))
            {
                  ftp.UpdatedBy = ftpReader["BatchFtpDetails_UpdatedBy"].ToString();
            }

            if (ftpReader["BatchFtpDetails_UpdatedOn"] != null && !string.IsNullOrEmpty(ftpReader["BatchFtpDetails_UpdatedOn"].ToString()))
            {
                ftp.UpdatedOn = Convert.ToDateTime(ftpReader["BatchFtpDetails_UpdatedOn"], CultureInfo.InvariantCulture);
            }

            // Batch id, file path, file name and status message get only the null test, so a NULL
            // column yields an empty string instead of leaving the property unset. The batch
            // details are read from this same row, which carries the joined NotificationBatch
            // columns.
            if (ftpReader["BatchFtpDetails_BatchId"] != null)
            {
                ftp.BatchId = ftpReader["BatchFtpDetails_BatchId"].ToString();
                ftp.BatchDetails = NotificationDBHelper.GetNotificationBatchDetailsFromReader(ftpReader);
            }

            if (ftpReader["BatchFtpDetails_FilePath"] != null)
            {
                ftp.FilePath = ftpReader["BatchFtpDetails_FilePath"].ToString();
            }

            if (ftpReader["BatchFtpDetails_FileName"] != null)
            {
                ftp.FileName = ftpReader["BatchFtpDetails_FileName"].ToString();
            }

            if (ftpReader["BatchFtpDetails_StatusMessage"] != null)
            {
                ftp.StatusMessage = ftpReader["BatchFtpDetails_StatusMessage"].ToString();
            }

            ftp.IsSecured = Convert.ToBoolean(ftpReader["BatchFtpDetails_IsSecured"], CultureInfo.InvariantCulture);
            return ftp;
        }

        /// <summary>
        /// Performs Bulk insert for File Notification Content
        /// </summary>
        /// <param name="fileNotificaitonContentTable">The notification content data table</param>
        private void BulkInsertFileNotificatonContent(DataTable fileNotificaitonContentTable)
        {
            // The eight mapped names must match the columns created in
            // GetFileNotificationContentDataTable and filled in
            // FillFileNotificationContentDataTable. A mismatch makes the bulk copy fail at
            // WriteToServer.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();

            bulkCopy.DestinationTableName = "FileNotificationContent";
            bulkCopy.ColumnMappings.Add("FileNotificationContent_NotificationContentId", "FileNotificationContent_NotificationContentId");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_ArchivedFilePath", "FileNotificationContent_ArchivedFilePath");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_FileName", "FileNotificationContent_FileName");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_CreatedOn", "FileNotificationContent_CreatedOn");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_CreatedBy", "FileNotificationContent_CreatedBy");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_UpdatedOn", "FileNotificationContent_UpdatedOn");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_UpdatedBy", "FileNotificationContent_UpdatedBy");
            bulkCopy.ColumnMappings.Add("FileNotificationContent_Status", "FileNotificationContent_Status");

            bulkCopy.BatchSize = fileNotificaitonContentTable.Rows.Count;
            bulkCopy.WriteToServer(fileNotificaitonContentTable);
            bulkCopy.Close();
        }

        /// <summary>
        /// Bulk insert for FTP Notification dispatch
        /// </summary>
        /// <param name="ftpNotificationDispatchTable"> The table</param>
        private void BulkInsertFtpNotificationDispatch(DataTable ftpNotificationDispatchTable)
        {
            // The ten mapped names must match the columns created in
            // GetFtpNotificationDispatchDataTable and filled in
            // FillFtpNotificationDispatchDataTable.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();

            bulkCopy.DestinationTableName = "FtpNotificationDispatch";
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_NotificationDispatchId", "FtpNotificationDispatch_NotificationDispatchId");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_FtpAddress", "FtpNotificationDispatch_FtpAddress");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_UserName", "FtpNotificationDispatch_UserName");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_Password", "FtpNotificationDispatch_Password");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_IsSecured", "FtpNotificationDispatch_IsSecured");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_CreatedOn", "FtpNotificationDispatch_CreatedOn");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_CreatedBy", "FtpNotificationDispatch_CreatedBy");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_UpdatedOn", "FtpNotificationDispatch_UpdatedOn");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_UpdatedBy", "FtpNotificationDispatch_UpdatedBy");
            bulkCopy.ColumnMappings.Add("FtpNotificationDispatch_Status", "FtpNotificationDispatch_Status");

            bulkCopy.BatchSize = ftpNotificationDispatchTable.Rows.Count;
            bulkCopy.WriteToServer(ftpNotificationDispatchTable);
            bulkCopy.Close();
        }

        /// <summary>
        /// Fills ftp details table
        /// </summary>
        /// <param name="successfulFtpDetails"> The successful ftp details</param>
        /// <param name="ftpTable">The ftpTable</param>
        private static void FillProcessedBatchTable(DataTable ftpTable, List<FtpDetails> successfulFtpDetails)
        {
            // Populating FtpDetails table
            foreach (FtpDetails successfulFtp in successfulFtpDetails)
            {
                // Each record is copied as it stands, including its current status and identifier.
                // An empty identifier, batch id, message or track id becomes DBNull.
                DataRow newRow = ftpTable.NewRow();

                if (!string.IsNullOrEmpty(successfulFtp.Id))
                {
                    newRow["FtpDetails_Id"] = successfulFtp.Id;
                }
                else
                {
                    newRow["FtpDetails_Id"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(successfulFtp.BatchId))
                {
                    newRow["FtpDetails_BatchId"] = successfulFtp.BatchId;
                }
                else
                {
                    newRow["FtpDetails_BatchId"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(successfulFtp.StatusMessage))
                {
                    newRow["FtpDetails_StatusMessage"] = successfulFtp.StatusMessage;
                }
                else
                {
                    newRow["FtpDetails_StatusMessage"] = DBNull.Value;
                }

                newRow["FtpDetails_FtpAddress"] = successfulFtp.FtpAddress;
                newRow["FtpDetails_FtpUserName"] = successfulFtp.FtpUserName;
                newRow["FtpDetails_FtpPassword"] = successfulFtp.FtpPassword;
                newRow["FtpDetails_FilePath"] = successfulFtp.FilePath;
                // The status is held as its integer value and IsSecured as its text form, both in
                // string-typed columns. UpdateDispatchedFtpDetails reads the secured flag back
                // with Convert.ToBoolean.
                newRow["FtpDetails_FtpStatus"] = (int)successfulFtp.FtpStatus;
                newRow["FtpDetails_FileName"] = successfulFtp.FileName;
                newRow["FtpDetails_CreatedBy"] = successfulFtp.CreatedBy;
                newRow["FtpDetails_UpdatedBy"] = successfulFtp.UpdatedBy;
                // Only the update time is stamped here; CreatedOn is never set, so it stays DBNull
                // in the staged row.
                newRow["FtpDetails_UpdatedOn"] = DateTime.Now;
                newRow["FtpDetails_IsSecured"] = successfulFtp.IsSecured;
                if (string.IsNullOrEmpty(successfulFtp.TrackId))
                {
                    newRow["FtpDetails_TrackId"] = DBNull.Value;
                }
                else
                {
                    newRow["FtpDetails_TrackId"] = successfulFtp.TrackId;
                }

                ftpTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Fills FTP Details Table
        /// </summary>
        /// <param name="ftpTable"> The table to be populated</param>
        /// <param name="ftpBatch"> The batch which has list of ftp details </param>
        private static void FillFtpDetailsTable(DataTable ftpTable, BatchFtp ftpBatch)
        {
            // Populating FtpDetails table
            foreach (FtpDetails ftp in ftpBatch.FtpDetails)
            {
                DataRow newRow = ftpTable.NewRow();

                if (!string.IsNullOrEmpty(ftp.Id))
                {
                    newRow["FtpDetails_Id"] = ftp.Id;
                }
                else
                {
                    newRow["FtpDetails_Id"] = DBNull.Value;
                }

                // The batch id falls back from the item, to the batch's NotificationBatch, to
                // DBNull. Example: an item with no BatchId inside a batch whose
                // NotificationBatch.BatchId is set is staged with that batch's id.
                if (!string.IsNullOrEmpty(ftp.BatchId))
                {
                    newRow["FtpDetails_BatchId"] = ftp.BatchId;
                }
                else if (ftpBatch.NotificationBatch != null && !string.IsNullOrEmpty(ftpBatch.NotificationBatch.BatchId))
                {
                    newRow["FtpDetails_BatchId"] = ftpBatch.NotificationBatch.BatchId;
                }
                else
                {
                    newRow["FtpDetails_BatchId"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(ftp.StatusMessage))
                {
                    newRow["FtpDetails_StatusMessage"] = ftp.StatusMessage;
                }
                else
                {
                    newRow["FtpDetails_StatusMessage"] = DBNull.Value;
                }

                // Address, user name, password and path each fall back to the batch-level value
                // when the item's value is null or empty. Example: an item with an empty
                // FtpAddress is staged with the batch's address, while an item with its own
                // address keeps it. File name has no fallback.
                newRow["FtpDetails_FtpAddress"] = string.IsNullOrEmpty(ftp.FtpAddress) ? ftpBatch.FtpAddress : ftp.FtpAddress;
                newRow["FtpDetails_FtpUserName"] = string.IsNullOrEmpty(ftp.FtpUserName) ? ftpBatch.FtpUserName : ftp.FtpUserName;
                newRow["FtpDetails_FtpPassword"] = string.IsNullOrEmpty(ftp.FtpPassword) ? ftpBatch.FtpPassword : ftp.FtpPassword;
                newRow["FtpDetails_FilePath"] = string.IsNullOrEmpty(ftp.FilePath) ? ftpBatch.FilePath : ftp.FilePath;
                // Every staged record starts as Open whatever status the item carries, and Open is
                // the status that GetOpenStatusFtpDetails selects.
                newRow["FtpDetails_FtpStatus"] = (int)FtpStatus.Open;
                newRow["FtpDetails_FileName"] = ftp.FileName;

                if (!string.IsNullOrEmpty(ftp.CreatedBy))
                {
                    newRow["FtpDetails_CreatedBy"] = ftp.CreatedBy;
                }
                else
                {
                    newRow["FtpDetails_CreatedBy"] = ftpBatch.CreatedBy;
                }

                newRow["FtpDetails_CreatedOn"] = DateTime.Now;

                // UpdatedBy falls back on a null test only, so an empty-string item value is kept
                // and not replaced by the batch's value.
                if (ftp.UpdatedBy != null)
                {
                    newRow["FtpDetails_UpdatedBy"] = ftp.UpdatedBy;
                }
                else if (ftpBatch.UpdatedBy != null)
                {
                    newRow["FtpDetails_UpdatedBy"] = ftpBatch.UpdatedBy;
                }
                else
                {
                    newRow["FtpDetails_UpdatedBy"] = DBNull.Value;
                }

                // UpdatedOn is stamped only when an updater was found; otherwise it stays DBNull.
                if (newRow["FtpDetails_UpdatedBy"] != DBNull.Value)
                {
                    newRow["FtpDetails_UpdatedOn"] = DateTime.Now;
                }

                newRow["FtpDetails_IsSecured"] = ftp.IsSecured;

                if (string.IsNullOrEmpty(ftp.TrackId))
                {
                    newRow["FtpDetails_TrackId"] = DBNull.Value;
                }
                else
                {
                    newRow["FtpDetails_TrackId"] = ftp.TrackId;
                }
                ftpTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Fills Ftp Status DataTable
        /// </summary>
        /// <param name="ftpStatusTable">Table to be populated</param>
        /// <param name="ftpList">List which has the ftp Details</param>
        private static void FillFtpStatusDataTable(DataTable ftpStatusTable, List<FtpDetails> ftpList)
        {
            foreach (FtpDetails ftpDetail in ftpList)
            {
                DataRow newRow = ftpStatusTable.NewRow();
                newRow["FtpDetails_Id"] = ftpDetail.Id;
                // The status is held as its integer value in a string column, and the VarChar
                // parameter sends that text. A null or empty UpdatedBy is written as DBNull.
                newRow["FtpDetails_FtpStatus"] = (int)ftpDetail.FtpStatus;
                newRow["FtpDetails_UpdatedOn"] = DateTime.Now;
                newRow["FtpDetails_UpdatedBy"] = string.IsNullOrEmpty(ftpDetail.UpdatedBy) ? (object)DBNull.Value : ftpDetail.UpdatedBy;

                // The message check runs first and the Success check after it. A Success record is
                // therefore written with a NULL message even when the caller supplied one.
                if (!string.IsNullOrEmpty(ftpDetail.StatusMessage))
                {
                    newRow["FtpDetails_StatusMessage"] = ftpDetail.StatusMessage;
                }
                else
                {
                    newRow["FtpDetails_StatusMessage"] = DBNull.Value;
                }

                // Removes the previous status message if the status is updated to Success
                if (ftpDetail.FtpStatus == FtpStatus.Success)
                {
                    newRow["FtpDetails_StatusMessage"] = DBNull.Value;
                }
                ftpStatusTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Gets the Ftp Details based on its status
        /// </summary>
        /// <param name="ftpStatus">The ftp status</param>
        /// <param name="batchId">The id of the batch</param>
        /// <returns>ftp details List</returns>
        private static List<FtpDetails> GetFtpDetails(FtpStatus ftpStatus, string batchId)
        {
            // Construct the Sql Query to select from the Table
            StringBuilder queryString = new StringBuilder();
            // The inner join with NotificationBatch means records whose batch id has no batch row
            // are never returned.
            queryString.Append(@" SELECT FtpDetails.*, NotificationBatch.* FROM FtpDetails inner join NotificationBatch on FtpDetails.FtpDetails_BatchId = NotificationBatch.NotificationBatch_Id where FtpDetails_FtpStatus = @status");

            // The batch filter text and its parameter are added under the same condition. Adding
            // one without the other would leave @batchId either undeclared or unused.
            if (!string.IsNullOrEmpty(batchId))
            {
                queryString.Append(" and FtpDetails_BatchId = @batchId ");
            }

            // Get a handle to the Database
            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());

            // Create a SQL Command from the DBProvider
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = System.Data.CommandType.Text;

            // Populate Query Parameters with respective values
            DbHelper.AddParameter("@status", ftpStatus, db, dbCommand);

            if (!string.IsNullOrEmpty(batchId))
            {
                DbHelper.AddParameter("@batchId", batchId, db, dbCommand);
            }

            List<FtpDetails> ftpList = new List<FtpDetails>();
            // Caches the batch objects already built during this one query, keyed by batch id.
            // Rows of the same batch then share one NotificationBatch instance instead of reading
            // a new one per row.
            Dictionary<string, NotificationBatch> notificationBatchDetails = new Dictionary<string, NotificationBatch>();

            using (IDataReader reader = db.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    FtpDetails ftp = GetFtpDetailsFromReader(reader, notificationBatchDetails);

                    ftpList.Add(ftp);
                }

                return ftpList;
            }
        }

        /// <summary>
        /// Gets the Ftp Details from Reader
        /// </summary>
        /// <param name="ftpReader">The Ftp Reader</param>
        /// <param name="notificationBatchDetails">The already read notification batches by batch id</param>
        /// <returns> FtpDetails entity </returns>
        private static FtpDetails GetFtpDetailsFromReader(IDataReader ftpReader, Dictionary<string, NotificationBatch> notificationBatchDetails)
        {
            FtpDetails ftp = new FtpDetails();
            ftp.Id = ftpReader["FtpDetails_Id"].ToString();
            ftp.FtpAddress = ftpReader["FtpDetails_FtpAddress"].ToString();
            ftp.FtpUserName = ftpReader["FtpDetails_FtpUserName"].ToString();
            ftp.FtpPassword = ftpReader["FtpDetails_FtpPassword"].ToString();
            // The status column holds the enum's integer value, as written by the insert and
            // update paths above.
            ftp.FtpStatus = (FtpStatus)Enum.ToObject(typeof(FtpStatus), Convert.ToInt32(ftpReader["FtpDetails_FtpStatus"], CultureInfo.InvariantCulture));
            ftp.CreatedBy = ftpReader["FtpDetails_CreatedBy"].ToString();
            ftp.CreatedOn = Convert.ToDateTime(ftpReader["FtpDetails_CreatedOn"], CultureInfo.InvariantCulture);

            if (ftpReader["FtpDetails_UpdatedBy"] != null && !string.IsNullOrEmpty(ftpReader["FtpDetails_UpdatedBy"].ToString()))
            {
                  ftp.UpdatedBy = ftpReader["FtpDetails_UpdatedBy"].ToString();
            }

            if (ftpReader["FtpDetails_UpdatedOn"] != null && !string.IsNullOrEmpty(ftpReader["FtpDetails_UpdatedOn"].ToString()))
            {
                ftp.UpdatedOn = Convert.ToDateTime(ftpReader["FtpDetails_UpdatedOn"], CultureInfo.InvariantCulture);
            }

            // The inner join in GetFtpDetails ensures the batch id is present, so this branch runs
            // for each row.
            if (ftpReader["FtpDetails_BatchId"] != null)
            {
                ftp.BatchId = ftpReader["FtpDetails_BatchId"].ToString();

                // The first row of a batch reads the joined batch columns and caches the result;
                // later rows of that batch reuse the cached object.
                if (notificationBatchDetails.ContainsKey(ftp.BatchId))
                {
                    ftp.BatchDetails = notificationBatchDetails[ftp.BatchId];
                }
                else
                {
                    ftp.BatchDetails = NotificationDBHelper.GetNotificationBatchDetailsFromReader(ftpReader);
                    notificationBatchDetails.Add(ftp.BatchDetails.BatchId, ftp.BatchDetails);
                }
            }

            if (ftpReader["FtpDetails_FilePath"] != null)
            {
                ftp.FilePath = ftpReader["FtpDetails_FilePath"].ToString();
            }

            if (ftpReader["FtpDetails_FileName"] != null)
            {
                ftp.FileName = ftpReader["FtpDetails_FileName"].ToString();
            }

            // As in GetBatchFtpDetailsFromReader, a NULL path, name or message becomes an empty
            // string, and a NULL track id becomes an empty string too.
            if (ftpReader["FtpDetails_StatusMessage"] != null)
            {
                ftp.StatusMessage = ftpReader["FtpDetails_StatusMessage"].ToString();
            }

            ftp.IsSecured = Convert.ToBoolean(ftpReader["FtpDetails_IsSecured"], CultureInfo.InvariantCulture);
            ftp.TrackId = ftpReader["FtpDetails_TrackId"].ToString();
            return ftp;
        }

        /// <summary>
        /// Constructing a notification audit failure table for the failed notifications
        /// </summary>
        /// <param name="notificationAuditFailureTable"> The table data</param>
        /// <param name="failureFtpDetailsList">The failed notification list</param>
        private static void FillNotificationAuditFailureTable(DataTable notificationAuditFailureTable, List<FtpDetails> failureFtpDetailsList)
        {
            #region Populating NotificationAuditFailureTable

            // Used a dictionary for caching the querying within a scope.
            Dictionary<string, string> AuditCollection = new Dictionary<string, string>();

            // Each failed record becomes a file content object and an FTP destination object, and
            // both are serialized to XML. The failure row thus keeps the attempted file and
            // destination.
            foreach (FtpDetails notificationFailure in failureFtpDetailsList)
            {
                FileContent fileContent = new FileContent();
                fileContent.FileName = notificationFailure.FileName;
                fileContent.FilePath = notificationFailure.FilePath;
                FtpDestination ftpDispatchDetails = new FtpDestination();
                // The same dictionary is passed for every record, so lookups for records that
                // share a batch id go through shared state for the whole call.
                ftpDispatchDetails.NotificationAuditId = NotificationDBHelper.GetAuditId(AuditCollection, notificationFailure.BatchId);
                ftpDispatchDetails.FtpAddress = notificationFailure.FtpAddress;
                ftpDispatchDetails.UserName = notificationFailure.FtpUserName;
                ftpDispatchDetails.Password = notificationFailure.FtpPassword;
                ftpDispatchDetails.TrackId = notificationFailure.TrackId;
                ftpDispatchDetails.CreatedBy = notificationFailure.CreatedBy;
                // UpdatedBy falls back to CreatedBy only when it is null; an empty string is kept.
                ftpDispatchDetails.UpdatedBy = notificationFailure.UpdatedBy == null ? notificationFailure.CreatedBy : notificationFailure.UpdatedBy;

                DataRow newRow = notificationAuditFailureTable.NewRow();
                newRow["NotificationAuditFailure_NotificationAuditId"] = ftpDispatchDetails.NotificationAuditId;
                newRow["NotificationAuditFailure_NotificationContent"] = CelloXmlSerializer.SerializeUsingXmlSerializer(fileContent);
                newRow["NotificationAuditFailure_NotificationDispatch"] = CelloXmlSerializer.SerializeUsingXmlSerializer(ftpDispatchDetails);
                newRow["NotificationAuditFailure_CreatedBy"] = ftpDispatchDetails.CreatedBy;
                newRow["NotificationAuditFailure_CreatedOn"] = DateTime.Now;
                newRow["NotificationAuditFailure_UpdatedBy"] = ftpDispatchDetails.UpdatedBy;
                newRow["NotificationAuditFailure_UpdatedOn"] = DateTime.Now;
                newRow["NotificationAuditFailure_Status"] = ftpDispatchDetails.Status;
                newRow["NotificationAuditFailure_TrackId"] = ftpDispatchDetails.TrackId;
                notificationAuditFailureTable.Rows.Add(newRow);
            }

            #endregion Populating NotificationAuditFailureTable
        }

        /// <summary>
        /// Fills the ftp Details of the particular row
        /// </summary>
        /// <param name="ftpNotificationDispatchTable">Table to be populated</param>
        /// <param name="ftpDetailRow">The ftp details row</param>
        /// <param name="notificationDispatchId">The notification dispatch id</param>
        /// <param name="createdUserId">The created user id</param>
        /// <param name="updatedUserId">The updated user id</param>
        /// <param name="isSecured">Whether the ftp is secured</param>
        private void FillFtpNotificationDispatchDataTable(DataTable ftpNotificationDispatchTable, DataRow ftpDetailRow, string notificationDispatchId, string createdUserId, string updatedUserId, bool isSecured)
        {
            // Adds one dispatch row per processed record, linked by the dispatch id returned by
            // NotificationDBHelper. Address, user name and password are copied unchanged from the
            // staged row, and Status is always true.
            DataRow newRow = ftpNotificationDispatchTable.NewRow();
            newRow["FtpNotificationDispatch_NotificationDispatchId"] = notificationDispatchId;
            newRow["FtpNotificationDispatch_FtpAddress"] = ftpDetailRow["FtpDetails_FtpAddress"];
            newRow["FtpNotificationDispatch_UserName"] = ftpDetailRow["FtpDetails_FtpUserName"];
            newRow["FtpNotificationDispatch_Password"] = ftpDetailRow["FtpDetails_FtpPassword"];
            newRow["FtpNotificationDispatch_IsSecured"] = isSecured;
            newRow["FtpNotificationDispatch_CreatedOn"] = DateTime.Now;
            newRow["FtpNotificationDispatch_CreatedBy"] = createdUserId;
            newRow["FtpNotificationDispatch_UpdatedOn"] = DateTime.Now;
            newRow["FtpNotificationDispatch_UpdatedBy"] = updatedUserId;
            newRow["FtpNotificationDispatch_Status"] = true;
            ftpNotificationDispatchTable.Rows.Add(newRow);
        }

        /// <summary>
        /// Fills File Notification Content Data Table
        /// </summary>
        /// <param name="fileNotificationContentTable">Table to be populated</param>
        /// <param name="ftpDetailsRow">The row from which the data is to be taken</param>
        /// <param name="notificationContentId">The notification content id</param>
        /// <param name="createdUserId">The created user id</param>
        /// <param name="updatedUserId">The updated user id</param>
        private void FillFileNotificationContentDataTable(DataTable fileNotificationContentTable, DataRow ftpDetailsRow, string notificationContentId, string createdUserId, string updatedUserId)
        {
            DataRow newRow = fileNotificationContentTable.NewRow();
            newRow["FileNotificationContent_NotificationContentId"] = notificationContentId;
            // DataRow indexers return DBNull rather than null for missing values, so it is the
            // IsNullOrEmpty test on the text that turns a NULL or empty path or name into DBNull.
            if ((ftpDetailsRow["FtpDetails_FilePath"] != null) && (!string.IsNullOrEmpty(ftpDetailsRow["FtpDetails_FilePath"].ToString())))
            {
                newRow["FileNotificationContent_ArchivedFilePath"] = ftpDetailsRow["FtpDetails_FilePath"];
            }
            else
            {
                newRow["FileNotificationContent_ArchivedFilePath"] = DBNull.Value;
            }
            if ((ftpDetailsRow["FtpDetails_FileName"] != null) && (!string.IsNullOrEmpty(ftpDetailsRow["FtpDetails_FileName"].ToString())))
            {
                newRow["FileNotificationContent_FileName"] = ftpDetailsRow["FtpDetails_FileName"];
            }
            else
            {
                newRow["FileNotificationContent_FileName"] = DBNull.Value;
            }
            if ((ftpDetailsRow["FtpDetails_FileName"] != null) && (!string.IsNullOrEmpty(ftpDetailsRow["FtpDetails_FileName"].ToString())))
            {
                newRow["FileNotificationContent_FileName"] = ftpDetailsRow["FtpDetails_FileName"];
            }
            else
            {
                newRow["FileNotificationContent_FileName"] = DBNull.Value;
            }
            newRow["FileNotificationContent_CreatedOn"] = DateTime.Now;
            newRow["FileNotificationContent_CreatedBy"] = createdUserId;
            newRow["FileNotificationContent_UpdatedOn"] = DateTime.Now;
            newRow["FileNotificationContent_UpdatedBy"] = updatedUserId;
            // Every content row written by this path is marked with a true status, matching the
            // dispatch row built for the same record.
            newRow["FileNotificationContent_Status"] = true;

            fileNotificationContentTable.Rows.Add(newRow);
        }

        /// <summary>
        /// Gets Ftp Notifaction Dispatch Table
        /// </summary>
        /// <returns>Returns the Datatable</returns>
        private static DataTable GetFtpNotificationDispatchDataTable()
        {
            // Column names must match the mappings in BulkInsertFtpNotificationDispatch. The
            // dispatch id and both user columns are typed Guid; the rest default to string.
            DataTable ftpNotificationDispatchTable = new DataTable();
            ftpNotificationDispatchTable.Locale = CultureInfo.InvariantCulture;

            DataColumn col;

            col = new DataColumn("FtpNotificationDispatch_NotificationDispatchId", typeof(Guid));
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_FtpAddress");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_UserName");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_Password");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_IsSecured");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_CreatedOn");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_CreatedBy", typeof(Guid));
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_UpdatedOn");
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_UpdatedBy", typeof(Guid));
            ftpNotificationDispatchTable.Columns.Add(col);

            col = new DataColumn("FtpNotificationDispatch_Status");
            ftpNotificationDispatchTable.Columns.Add(col);

            return ftpNotificationDispatchTable;
        }

        /// <summary>
        /// Gets File Notification Content Data Table
        /// </summary>
        /// <returns>Returns the Datatable</returns>
        private DataTable GetFileNotificationContentDataTable()
        {
            // Column names must match the mappings in BulkInsertFileNotificatonContent. The
            // content id and both user columns are typed Guid; the rest default to string.
            DataTable fileNotificationContentTable = new DataTable();
            fileNotificationContentTable.Locale = CultureInfo.InvariantCulture;

            DataColumn col;

            col = new DataColumn("FileNotificationContent_NotificationContentId", typeof(Guid));
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_ArchivedFilePath");
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_FileName");
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_FileType");
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_CreatedOn");
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_CreatedBy", typeof(Guid));
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_UpdatedOn");
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_UpdatedBy", typeof(Guid));
            fileNotificationContentTable.Columns.Add(col);

            col = new DataColumn("FileNotificationContent_Status");
            fileNotificationContentTable.Columns.Add(col);

            return fileNotificationContentTable;
        }

        #endregion Private methods
    }
}

/*
 * Builds in-memory DataTables shaped like the NotificationContent, NotificationDispatch and
 * NotificationAuditFailure tables, adds rows to them, and writes each whole table to SQL Server
 * with SqlBulkCopy using a connection string from configuration. The usual order is to create a
 * table with one of the Get...Table methods, add rows with the matching Fill method, then pass the
 * table to the matching BulkInsert method. The column names in each table builder must match the
 * names in the bulk-copy mappings. The helper also turns a data reader row into a
 * NotificationBatch, and caches audit ids per batch id in a dictionary that the caller owns.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;

#endregion

namespace NorbeVex.Notification.SqlDAL
{
    /// <summary>
    /// User defined class represents NotificationDBHelper
    /// </summary>
    internal static class NotificationDBHelper
    {
        /// <summary>
        /// Writes every row of a table built by GetNotificationContentDataTable to
        /// NotificationContent. Columns are mapped by name, so renaming a column in the builder
        /// without changing the mapping here makes WriteToServer fail.
        /// </summary>
        internal static void BulkInsertNotificationContent(DataTable notificationContentTable)
        {
            // Built from a connection string, the bulk copy opens and manages its own connection
            // rather than sharing one with other calls in this class.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();
            bulkCopy.DestinationTableName = "NotificationContent";
            bulkCopy.ColumnMappings.Add("NotificationContent_Id", "NotificationContent_Id");
            bulkCopy.ColumnMappings.Add("NotificationContent_NotificationAuditId", "NotificationContent_NotificationAuditId");
            bulkCopy.ColumnMappings.Add("NotificationContent_CreatedOn", "NotificationContent_CreatedOn");
            bulkCopy.ColumnMappings.Add("NotificationContent_CreatedBy", "NotificationContent_CreatedBy");
            bulkCopy.ColumnMappings.Add("NotificationContent_UpdatedOn", "NotificationContent_UpdatedOn");
            bulkCopy.ColumnMappings.Add("NotificationContent_UpdatedBy", "NotificationContent_UpdatedBy");
            bulkCopy.ColumnMappings.Add("NotificationContent_Status", "NotificationContent_Status");
            // Setting the batch size to the row count sends all rows in one batch, so 500 rows go
            // as a single batch of 500. For an empty table the size is 0, which SqlBulkCopy treats
            // as its default of one batch for the whole write.
            bulkCopy.BatchSize = notificationContentTable.Rows.Count;
            bulkCopy.WriteToServer(notificationContentTable);
            bulkCopy.Close();
        }

        /// <summary>
        /// Same flow as the content insert, with an extra TrackId mapping. The source table should
        /// come from GetNotificationDispatchDataTable so that every mapped column exists.
        /// </summary>
        internal static void BulkInsertNotificationDispatch(DataTable notificationDispatchTable)
        {
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();
            bulkCopy.DestinationTableName = "NotificationDispatch";
            bulkCopy.ColumnMappings.Add("NotificationDispatch_Id", "NotificationDispatch_Id");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_NotificationAuditId", "NotificationDispatch_NotificationAuditId");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_CreatedOn", "NotificationDispatch_CreatedOn");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_CreatedBy", "NotificationDispatch_CreatedBy");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_UpdatedOn", "NotificationDispatch_UpdatedOn");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_UpdatedBy", "NotificationDispatch_UpdatedBy");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_Status", "NotificationDispatch_Status");
            bulkCopy.ColumnMappings.Add("NotificationDispatch_TrackId", "NotificationDispatch_TrackId");
            bulkCopy.BatchSize = notificationDispatchTable.Rows.Count;
            bulkCopy.WriteToServer(notificationDispatchTable);
            bulkCopy.Close();
        }
        /// <summary>
        /// Reads the reader's current row, so the caller must already have called Read and got
        /// true. Id, content type, dispatch type, Combine, CreatedBy, CreatedOn and Status are read
        /// without a null check, and a SQL NULL in Combine, Status or CreatedOn makes the Convert
        /// call throw.
        /// </summary>
        internal static NotificationBatch GetNotificationBatchDetailsFromReader(IDataReader notificationBatchReader)
        {
            NotificationBatch batch = new NotificationBatch();

            batch.BatchId = notificationBatchReader["NotificationBatch_Id"].ToString();
            // The reader indexer returns DBNull.Value rather than null for SQL NULL, so this test
            // passes and DBNull.ToString() yields an empty string. A NULL comment therefore
            // becomes "".
            if (notificationBatchReader["NotificationBatch_Comments"] != null)
                batch.Comments = notificationBatchReader["NotificationBatch_Comments"].ToString();
            // Enum.ToObject accepts any integer, so a stored value with no matching enum member,
            // such as 7, becomes (NotificationContentType)7 without an error.
            batch.ContentType = (NotificationContentType)Enum.ToObject(typeof(NotificationContentType), Convert.ToInt32(notificationBatchReader["NotificationBatch_NotificationContentType"], CultureInfo.InvariantCulture));
            batch.DestinationType = (NotificationDestinationType)Enum.ToObject(typeof(NotificationDestinationType), Convert.ToInt32(notificationBatchReader["NotificationBatch_NotificationDispatchType"], CultureInfo.InvariantCulture));
            // For optional columns the IsNullOrEmpty test does the real filtering, because DBNull
            // converts to an empty string. A NULL value skips the assignment and leaves the
            // property at its default.
            if (notificationBatchReader["NotificationBatch_Priority"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_Priority"].ToString()))
                batch.Priority = (Priority)Enum.ToObject(typeof(Priority), Convert.ToInt32(notificationBatchReader["NotificationBatch_Priority"], CultureInfo.InvariantCulture));
            batch.Combine = Convert.ToBoolean(notificationBatchReader["NotificationBatch_Combine"], CultureInfo.InvariantCulture);
            if (notificationBatchReader["NotificationBatch_DispatchedStatus"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_DispatchedStatus"].ToString()))
                batch.DispatchStatus = (DispatchStatus)Enum.ToObject(typeof(DispatchStatus), Convert.ToInt32(notificationBatchReader["NotificationBatch_DispatchedStatus"], CultureInfo.InvariantCulture));
            batch.CreatedBy = notificationBatchReader["NotificationBatch_CreatedBy"].ToString();
            // The invariant culture matters only when the value arrives as text. A datetime column
            // comes back as a DateTime and is returned unchanged.
            batch.CreatedOn = Convert.ToDateTime(notificationBatchReader["NotificationBatch_CreatedOn"], CultureInfo.InvariantCulture);
            batch.Status = Convert.ToBoolean(notificationBatchReader["NotificationBatch_Status"], CultureInfo.InvariantCulture);
            if (notificationBatchReader["NotificationBatch_UpdatedBy"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_UpdatedBy"].ToString()))
                batch.UpdatedBy = notificationBatchReader["NotificationBatch_UpdatedBy"].ToString();
            if (notificationBatchReader["NotificationBatch_UpdatedOn"] != null && !string.IsNullOrEmpty(notificationBatchReader["NotificationBatch_UpdatedOn"].ToString()))
                batch.UpdatedOn = Convert.ToDateTime(notificationBatchReader["NotificationBatch_UpdatedOn"], CultureInfo.InvariantCulture);

            return batch;
        }
        /// <summary>
        /// Builds an empty table with the same column names as the mappings in
        /// BulkInsertNotificationDispatch. The id, audit id and user columns are typed Guid, so the
        /// strings assigned in FillNotificationDispatchDataTable are converted to Guid when they
        /// are set, and a malformed id fails there rather than during the insert.
        /// </summary>
        internal static DataTable GetNotificationDispatchDataTable()
        {
            // The invariant Locale keeps culture-sensitive conversions inside the table from
            // depending on the machine's culture.
            DataTable notificationDispatchTable = new DataTable { Locale = CultureInfo.InvariantCulture };
            DataColumn column = new DataColumn("NotificationDispatch_Id", typeof(Guid));
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_NotificationAuditId", typeof(Guid));
            notificationDispatchTable.Columns.Add(column);
            // A DataColumn with no type defaults to string, so the DateTime assigned later is held
            // as text until SQL Server converts it during the bulk copy.
            column = new DataColumn("NotificationDispatch_CreatedOn");
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_CreatedBy", typeof(Guid));
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_UpdatedOn");
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_UpdatedBy", typeof(Guid));
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_Status");
            notificationDispatchTable.Columns.Add(column);
            column = new DataColumn("NotificationDispatch_TrackId");
            notificationDispatchTable.Columns.Add(column);

            return notificationDispatchTable;
        }

        /// <summary>
        /// Content counterpart of the dispatch builder, without a TrackId column. Its column names
        /// must match the mappings in BulkInsertNotificationContent.
        /// </summary>
        internal static DataTable GetNotificationContentDataTable()
        {
            DataTable notificationContentTable = new DataTable { Locale = CultureInfo.InvariantCulture };
            DataColumn column = new DataColumn("NotificationContent_Id", typeof(Guid));
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_NotificationAuditId", typeof(Guid));
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_CreatedOn");
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_CreatedBy", typeof(Guid));
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_UpdatedOn");
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_UpdatedBy", typeof(Guid));
            notificationContentTable.Columns.Add(column);
            column = new DataColumn("NotificationContent_Status");
            notificationContentTable.Columns.Add(column);

            return notificationContentTable;
        }

        /// <summary>
        /// Generates a fresh Guid for the row, marks it active with Status true, and returns the id
        /// as a string so the caller can link other records to it. The row is only staged in memory
        /// until BulkInsertNotificationContent writes the table.
        /// </summary>
        internal static string FillNotificationContentDataTable(DataTable notificationContentTable
            , string auditId, string createdUserId, string updatedUserId)
        {
            Guid notificationContentId = Guid.NewGuid();
            DataRow row = notificationContentTable.NewRow();
            row["NotificationContent_Id"] = notificationContentId;
            row["NotificationContent_NotificationAuditId"] = auditId;
            // DateTime.Now is local time, and it is read twice, so CreatedOn and UpdatedOn can
            // differ by a few ticks.
            row["NotificationContent_CreatedOn"] = DateTime.Now;
            row["NotificationContent_CreatedBy"] = createdUserId;
            row["NotificationContent_UpdatedOn"] = DateTime.Now;
            row["NotificationContent_UpdatedBy"] = updatedUserId;
            row["NotificationContent_Status"] = true;

            notificationContentTable.Rows.Add(row);

            return notificationContentId.ToString();
        }

        /// <summary>
        /// Unlike the content fill, the caller supplies the dispatch id, and it is returned
        /// unchanged. The DataTable defines no key, so a duplicate id is not caught here.
        /// </summary>
        internal static string FillNotificationDispatchDataTable(DataTable notificationDispatchTable
            , string notificationDispatchId
            , string auditId, string createdUserId, string updatedUserId, string trackId)
        {
            DataRow row = notificationDispatchTable.NewRow();
            row["NotificationDispatch_Id"] = notificationDispatchId;
            row["NotificationDispatch_NotificationAuditId"] = auditId;
            row["NotificationDispatch_CreatedOn"] = DateTime.Now;
            row["NotificationDispatch_CreatedBy"] = createdUserId;
            row["NotificationDispatch_UpdatedOn"] = DateTime.Now;
            row["NotificationDispatch_UpdatedBy"] = updatedUserId;
            row["NotificationDispatch_Status"] = true;
            row["NotificationDispatch_TrackId"] = trackId;

            notificationDispatchTable.Rows.Add(row);

            return notificationDispatchId;
        }

        /// <summary>
        /// Writes audit failure rows. Unlike the other two inserts it maps no row id column, and
        /// the content and dispatch values come from untyped string columns.
        /// </summary>
        internal static void BulkInsertNotificationAuditFailure(DataTable notificationAuditFailureTable)
        {
            SqlBulkCopy bulkCopy = new SqlBulkCopy(GetConnectionString());
            bulkCopy.ColumnMappings.Clear();
            bulkCopy.DestinationTableName = "NotificationAuditFailure";
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_NotificationAuditId", "NotificationAuditFailure_NotificationAuditId");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_NotificationContent", "NotificationAuditFailure_NotificationContent");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_NotificationDispatch", "NotificationAuditFailure_NotificationDispatch");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_CreatedBy", "NotificationAuditFailure_CreatedBy");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_CreatedOn", "NotificationAuditFailure_CreatedOn");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_UpdatedBy", "NotificationAuditFailure_UpdatedBy");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_UpdatedOn", "NotificationAuditFailure_UpdatedOn");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_Status", "NotificationAuditFailure_Status");
            bulkCopy.ColumnMappings.Add("NotificationAuditFailure_TrackId", "NotificationAuditFailure_TrackId");
            bulkCopy.BatchSize = notificationAuditFailureTable.Rows.Count;
            bulkCopy.WriteToServer(notificationAuditFailureTable);
            bulkCopy.Close();
        }

        /// <summary>
        /// Memoizes audit ids in the caller's dictionary, so each batch id is looked up through the
        /// DAL once for the life of that dictionary; a batch id met twice costs one lookup.
        /// Whatever the DAL returns, including null, is cached and returned on later calls without
        /// retrying. A null batchId makes ContainsKey throw ArgumentNullException.
        /// </summary>
        internal static string GetAuditId(Dictionary<string, string> batchAndAuditDetails, string batchId)
        {
            if (!batchAndAuditDetails.ContainsKey(batchId))
            {
                // The audit DAL is resolved through the factory by interface type on each cache
                // miss.
                string auditId = ((INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL))).GetAuditId(batchId);
                batchAndAuditDetails.Add(batchId, auditId);
            }

            return batchAndAuditDetails[batchId];
        }

        /// <summary>
        /// Column names and order here must match the mappings in
        /// BulkInsertNotificationAuditFailure. The content and dispatch columns have no type, so
        /// they hold strings.
        /// </summary>
        internal static DataTable GetNotificationAuditFailureTable()
        {
            DataTable notificationAuditFailureTable = new DataTable { Locale = CultureInfo.InvariantCulture };
            DataColumn column = new DataColumn("NotificationAuditFailure_NotificationAuditId", typeof(Guid));
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_NotificationContent");
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_NotificationDispatch");
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_CreatedBy", typeof(Guid));
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_CreatedOn");
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_UpdatedBy", typeof(Guid));
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_UpdatedOn");
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_Status");
            notificationAuditFailureTable.Columns.Add(column);
            column = new DataColumn("NotificationAuditFailure_TrackId");
            notificationAuditFailureTable.Columns.Add(column);

            return notificationAuditFailureTable;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns>Connection string.</returns>
        private static string GetConnectionString()
        {
            // ConnectionStrings returns null for a name that is not configured, so ToString then
            // throws NullReferenceException. Every bulk insert in this class depends on this
            // entry.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }
    }
}

/*
 * Stores and reads outgoing email records in SQL Server, and records the outcome of each send.
 * Single emails are written with parameterized commands, while batches go through in-memory
 * DataTables and SqlBulkCopy. For a batch, a fill method builds one row per email and a
 * bulk-insert method writes the finished table, so nothing reaches the database until every row
 * has been built. Sent emails are copied into content and dispatch tables inside one transaction.
 * Failed ones are saved as XML snapshots. Read methods turn EmailDetails rows joined to
 * NotificationBatch back into EmailDetails objects.
 */
namespace NorbeVex.Notification.SqlDAL
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Text;
    using System.Transactions;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.Email;

    /// <summary>
    /// This class contians the methods which deals with the database operations for the email details.
    /// </summary>
    public class EmailDetailsDAL : NorbeVex.Notification.DAL.IEmailDetailsDAL
    {
        /// <summary>
        /// This method adds the Email details and returns the EmailDetailsId as strings
        /// </summary>
        /// <param name="emailDetails">The instance of EmailDetails</param>
        /// <returns>String - EmailDetailsId</returns>
        public string AddEmailDetails(EmailDetails emailDetails)
        {
            // Recipient, Sender and SmtpAddress are checked by Guard before any SQL is built.
            // Every other field is optional: below, an empty value becomes DBNull, or an empty
            // string for the SMTP credentials.
            Guard.Null("emailDetails", emailDetails);
            Guard.NullOrEmpty("emailDetails.Recipient", emailDetails.Recipient, true);
            Guard.NullOrEmpty("emailDetails.Sender", emailDetails.Sender, true);
            Guard.NullOrEmpty("emailDetails.SmtpAddress", emailDetails.SmtpAddress, true);

            // The OUTPUT clause returns the new EmailDetails_Id as a one-column result set, which
            // is why the command is run with ExecuteReader rather than ExecuteNonQuery. CreatedOn
            // comes from the server clock through Getdate(), so it is not passed in. The SSL value
            // is bound to a placeholder named @sslStatus, not a column-style name, so the
            // parameter added near the end must keep that exact name.
            string query = "Insert into EmailDetails"
                + "(EmailDetails_BatchId, "
                + "EmailDetails_Sender, "
                + "EmailDetails_Recipient, "
                + "EmailDetails_Subject, "
                + "EmailDetails_SecondaryRecipient, "
                + "EmailDetails_Content, "
                + "EmailDetails_AttachmentFileFolderPath, "
                + "EmailDetails_AttachmentFiles, "
                + "EmailDetails_SmtpUserName, "
                + " EmailDetails_SmtpPassword, "
                + "EmailDetails_SmtpAddress, "
                + "EmailDetails_EmailStatus, "
                + "EmailDetails_StatusMessage, "
                + "EmailDetails_CreatedBy, "
                + "EmailDetails_CreatedOn, "
                + "EmailDetails_TrackId, "
                + "EmailDetails_Bcc, "
                + "EmailDetails_PortNumber,"
                + "EmailDetails_EnableSSL) "
                + "OUTPUT Inserted.EmailDetails_Id "
                + "values "
                + "(@EmailDetails_BatchId, "
                + "@EmailDetails_Sender, "
                + "@EmailDetails_Recipient, "
                + "@EmailDetails_Subject, "
                + "@EmailDetails_SecondaryRecipient, "
                + "@EmailDetails_Content, "
                + "@EmailDetails_AttachmentFileFolderPath, "
                + "@EmailDetails_AttachmentFiles, "
                + " @EmailDetails_SmtpUserName, "
                + " @EmailDetails_SmtpPassword, "
                + "@EmailDetails_SmtpAddress, "
                + "@EmailDetails_EmailStatus,"
                + "@EmailDetails_StatusMessage, "
                + "@EmailDetails_CreatedBy, "
                + "Getdate(), "
                + "@EmailDetails_TrackId, "
                + "@EmailDetails_Bcc, "
                + "@EmailDetails_PortNumber,"
                + "@sslStatus)";

            // Each call builds its own Database and command from the configured connection string,
            // so nothing is shared between calls to this class.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = new SqlParameter();
            param.ParameterName = "EmailDetails_Id";
            param.Direction = ParameterDirection.Output;
            param.DbType = DbType.Guid;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_BatchId";
            // A null or empty BatchId is stored as NULL, so a single email does not have to belong
            // to a batch.
            if (string.IsNullOrEmpty(emailDetails.BatchId))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = emailDetails.BatchId;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_Sender";
            param.Value = emailDetails.Sender;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_Recipient";
            param.Value = emailDetails.Recipient;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_SecondaryRecipient";
            if (emailDetails.SecondaryRecipient != null && emailDetails.SecondaryRecipient.Length > 0)
            {
                param.Value = string.Join(",", emailDetails.SecondaryRecipient);
            }
            else
            {
                param.Value = DBNull.Value;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_Subject";
            if (!string.IsNullOrEmpty(emailDetails.Subject))
            {
                param.Value = emailDetails.Subject;
            }
            else
            {
                param.Value = DBNull.Value;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_Content";
            if (string.IsNullOrEmpty(emailDetails.Content))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = emailDetails.Content;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_AttachmentFileFolderPath";
            if (string.IsNullOrEmpty(emailDetails.AttachmentFileFolderPath))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = emailDetails.AttachmentFileFolderPath;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_AttachmentFiles";
            if (emailDetails.AttachmentFiles != null && emailDetails.AttachmentFiles.Length > 0)
            {
                param.Value = string.Join(",", emailDetails.AttachmentFiles);
            }
            else
            {
                param.Value = DBNull.Value;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_SmtpUserName";
            // Only a null user name or password is replaced by an empty string. An empty string is
            // passed through unchanged. In both cases the column receives text and never NULL.
            param.Value = emailDetails.SmtpUserName == null ? string.Empty : emailDetails.SmtpUserName;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_SmtpPassword";
            param.Value = emailDetails.SmtpPassword == null ? string.Empty : emailDetails.SmtpPassword;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_SmtpAddress";
            param.Value = emailDetails.SmtpAddress;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_EmailStatus";
            // EmailStatus is passed as the enum value itself. The parameter type is left for
            // SqlParameter to infer from that value.
            param.Value = emailDetails.EmailStatus;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_StatusMessage";
            if (string.IsNullOrEmpty(emailDetails.StatusMessage))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = emailDetails.StatusMessage;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_CreatedBy";
            param.Value = emailDetails.CreatedBy;
            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_TrackId";
            if (string.IsNullOrEmpty(emailDetails.TrackId))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = emailDetails.TrackId;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_Bcc";
            if (emailDetails.Bcc != null && emailDetails.Bcc.Length > 0)
            {
                param.Value = string.Join(",", emailDetails.Bcc);
            }
            else
            {
                param.Value = DBNull.Value;
            }

            cmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@EmailDetails_PortNumber";
            // The port is chosen in this order: the email's own positive PortNumber, then the
            // DefaultSMTPMailPort app setting, then the literal 25. For example, PortNumber 0 with
            // the setting "587" stores 587. PortNumber 0 with no setting stores 25.
            if (emailDetails.PortNumber > 0)
            {
                param.Value = emailDetails.PortNumber;
            }
            else if (ConfigurationManager.AppSettings["DefaultSMTPMailPort"] != null
                && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultSMTPMailPort"]))
            {
                // int.Parse with the invariant culture throws FormatException if the app setting
                // is not a whole number, so a bad setting fails the whole insert before anything
                // is written.
                param.Value = int.Parse(ConfigurationManager.AppSettings["DefaultSMTPMailPort"], CultureInfo.InvariantCulture);
            }
            else
            {
                param.Value = 25;
            }

            cmd.Parameters.Add(param);

            cmd.Parameters.Add(new SqlParameter("@sslStatus", false));
            // The value passed to the constructor is replaced right away by the email's EnableSSL
            // flag.
            cmd.Parameters["@sslStatus"].Value = emailDetails.EnableSSL;

            // The loop returns on the first row it reads, which holds the generated id from the
            // OUTPUT clause, formatted by Guid.ToString. An empty string is returned only if the
            // insert produced no row. The using block disposes the reader on both return paths.
            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    Guid emailDetailsId = reader.GetGuid(0);
                    return emailDetailsId.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Updates the email status and message on completion of Email dispatch.
        /// </summary>
        /// <param name="emailDetails">The instance of EmailDetails.</param>
        public void UpdateEmailDetails(EmailDetails emailDetails)
        {
            // Only Id and UpdatedBy are required here, because the statement changes only status,
            // status message and the update audit columns. The recipient, content and SMTP
            // settings are left as they are.
            Guard.Null("emailDetails", emailDetails);
            Guard.NullOrEmpty("emailDetails.Id", emailDetails.Id, true);
            Guard.NullOrEmpty("emailDetails.UpdatedBy", emailDetails.UpdatedBy, true);

            // UpdatedOn is taken from the server clock. The batch version,
            // UpdateBatchEmailDetails, uses the caller's DateTime.Now instead. The row count from
            // ExecuteNonQuery is not checked, so an unknown Id updates nothing and raises no
            // error.
            string query = "Update EmailDetails set "
                            + "EmailDetails_EmailStatus = @EmailDetails_EmailStatus , "
                            + "EmailDetails_StatusMessage = @EmailDetails_StatusMessage, "
                            + "EmailDetails_UpdatedBy = @EmailDetails_UpdatedBy, "
                            + "EmailDetails_UpdatedOn = Getdate() "
                            + " where EmailDetails_Id = @Id ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Id", emailDetails.Id, database, cmd);
            DbHelper.AddParameter("@EmailDetails_EmailStatus", emailDetails.EmailStatus, database, cmd);
            // An empty StatusMessage writes NULL, so a later status update clears any earlier
            // message instead of keeping it.
            if (string.IsNullOrEmpty(emailDetails.StatusMessage))
            {
                DbHelper.AddParameter("@EmailDetails_StatusMessage", DBNull.Value, database, cmd);
            }
            else
            {
                DbHelper.AddParameter("@EmailDetails_StatusMessage", emailDetails.StatusMessage, database, cmd);
            }

            DbHelper.AddParameter("@EmailDetails_UpdatedBy", emailDetails.UpdatedBy, database, cmd);
            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Saves the batch of Emails.
        /// </summary>
        /// <param name="emailBatch">The instance of EmailBatch.</param>
        public void AddBatchEmailDetails(EmailBatch emailBatch)
        {
            // Either the whole batch goes to the database in one bulk copy or none of it does.
            // FillEmailTable can throw partway through the loop, but its rows exist only in memory
            // until BulkInsertEmailDetails runs.
            Guard.Null("emailBatch", emailBatch);

            if (emailBatch.Emails == null || emailBatch.Emails.Length == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Email Details are null."));
            }

            // The same EmailDetails-shaped schema is used by three callers: here as insert rows,
            // in UpdateBatchEmailDetails as status rows, and in UpdateDispatchedEmails as an
            // in-memory staging table. A column rename must be made in all of their fill methods.
            DataTable emailTable = GetEmailDetailsDataTable();
            FillEmailTable(emailTable, emailBatch);
            BulkInsertEmailDetails(emailTable);
        }

        /// <summary>
        /// Updates the batch Email Details.
        /// </summary>
        /// <param name="emailList">List of EmailDetails.</param>
        public void UpdateBatchEmailDetails(List<EmailDetails> emailList)
        {
            // An empty list is rejected before any connection is created, just as a null list is.
            if (emailList == null || emailList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Email Details are null or empty."), "emailList");
            }

            // The connection is not opened here. SqlDataAdapter.Update opens a closed connection
            // for the duration of the update and closes it again, and the finally block closes it
            // if it is still open after an exception.
            SqlConnection connection = new SqlConnection(GetConnectionString());

            try
            {
                // Only the Id, status, message and update audit columns are filled. The other
                // columns of the shared schema stay DBNull and are never read by the update
                // command.
                DataTable emailStatusTable = GetEmailDetailsDataTable();
                FillEmailStatusDataTable(emailStatusTable, emailList);

                // The UPDATE statement is assigned as InsertCommand on purpose. Rows just added to
                // a DataTable have the Added state, and SqlDataAdapter.Update runs InsertCommand
                // for Added rows. With an UpdateCommand instead, these rows would be sent through
                // InsertCommand, which would be null, and Update would throw.
                SqlDataAdapter updateSqlDataAdapter =
                    new SqlDataAdapter
                    {
                        InsertCommand = new SqlCommand("Update EmailDetails set "
                                        + "EmailDetails_EmailStatus = @EmailDetails_EmailStatus, "
                                        + "EmailDetails_StatusMessage = @EmailDetails_StatusMessage, "
                                        + "EmailDetails_UpdatedBy = @EmailDetails_UpdatedBy, "
                                        + "EmailDetails_UpdatedOn = @EmailDetails_UpdatedOn "
                                        + " where EmailDetails_Id = @EmailDetails_Id;", connection)
                    };

                // Each parameter gets its value from the DataRow column named in SourceColumn,
                // once for every row, so these names must match the columns of
                // GetEmailDetailsDataTable exactly.
                updateSqlDataAdapter.InsertCommand.Parameters.Add("@EmailDetails_EmailStatus", SqlDbType.VarChar).SourceColumn = "EmailDetails_EmailStatus";
                updateSqlDataAdapter.InsertCommand.Parameters.Add("@EmailDetails_StatusMessage", SqlDbType.VarChar).SourceColumn = "EmailDetails_StatusMessage";
                updateSqlDataAdapter.InsertCommand.Parameters.Add("@EmailDetails_Id", SqlDbType.UniqueIdentifier).SourceColumn = "EmailDetails_Id";
                updateSqlDataAdapter.InsertCommand.Parameters.Add("@EmailDetails_UpdatedBy", SqlDbType.UniqueIdentifier).SourceColumn = "EmailDetails_UpdatedBy";
                updateSqlDataAdapter.InsertCommand.Parameters.Add("@EmailDetails_UpdatedOn", SqlDbType.DateTime).SourceColumn = "EmailDetails_UpdatedOn";
                // None stops the adapter from reading output values or a returned row back into
                // the DataTable after each statement. The UPDATE returns nothing that needs to be
                // copied back.
                updateSqlDataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;

                // Update runs the statement once for each row in the table. For example, a list of
                // 50 emails sends 50 UPDATE statements over the one connection.
                updateSqlDataAdapter.Update(emailStatusTable);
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
        /// Updates the dispatch details of Email.
        /// </summary>
        /// <param name="successList">List of EmailDetails.</param>
        public void UpdateDispatchedEmails(List<EmailDetails> successList)
        {
            // Each email in successList turns into one row in each of four tables. The list must
            // be non-empty, so every bulk copy below has at least one row to write.
            if (successList == null || successList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Email List is empty or null."), "successList");
            }

            // Two schemas come from NotificationDBHelper and two from this class. All four are
            // filled row by row in the loop, and none of them is written until the transaction
            // scope below.
            DataTable notificationContentTable = NotificationDBHelper.GetNotificationContentDataTable();
            DataTable textNotificationContentTable = GetTextNotificationContentDataTable();
            DataTable notificationDispatchTable = NotificationDBHelper.GetNotificationDispatchDataTable();
            DataTable emailNotificationDispatchTable = GetEmailNotificationDispatchDataTable();
            DataTable processedEmailsTable = GetEmailDetailsDataTable();
            // processedEmailsTable is never written to the database. It only turns the
            // EmailDetails objects into rows with resolved defaults, such as the port, which the
            // per-table fill methods then read.
            FillProcessedBatchTable(processedEmailsTable, successList);

            // AuditId  - BatchId
            Dictionary<string, string> auditIdDictionary = new Dictionary<string, string>();

            // auditIdDictionary lives for the whole call, so GetAuditId can reuse the audit id of
            // a batch that has already been seen. Emails from the same batch then share one audit
            // id.
            foreach (DataRow processedEmailRecipientRow in processedEmailsTable.Rows)
            {
                string auditId = NotificationDBHelper.GetAuditId(auditIdDictionary, processedEmailRecipientRow["EmailDetails_BatchId"].ToString());
                // Created and updated user ids are read from the staging row as strings and copied
                // into all four tables, so the content and dispatch rows carry the same audit
                // users as the email.
                string createdUserId = processedEmailRecipientRow["EmailDetails_CreatedBy"].ToString();
                string updatedUserId = processedEmailRecipientRow["EmailDetails_UpdatedBy"].ToString();
                string trackId = Convert.ToString(processedEmailRecipientRow["EmailDetails_TrackId"], CultureInfo.InvariantCulture);
                // The id returned for the new NotificationContent row links the rows together. It
                // becomes the foreign value in the TextNotificationContent row and is passed to
                // FillNotificationDispatchDataTable. The returned dispatch id is then used in turn
                // by the EmailNotificationDispatch row.
                string notificationContentId = NotificationDBHelper.FillNotificationContentDataTable(notificationContentTable, auditId, createdUserId, updatedUserId);
                FillTextNotificationContentDataTable(textNotificationContentTable, processedEmailRecipientRow, notificationContentId, createdUserId, updatedUserId);
                string notificationDispatchId = NotificationDBHelper.FillNotificationDispatchDataTable(notificationDispatchTable, notificationContentId, auditId, createdUserId, updatedUserId, trackId);
                FillEmailNotificationDispatchDataTable(emailNotificationDispatchTable, processedEmailRecipientRow, notificationDispatchId, createdUserId, updatedUserId);
            }

            // Transaction Scope
            TransactionOptions options = new TransactionOptions();
            // ReadCommitted is set explicitly because the default isolation level of
            // TransactionScope is Serializable.
            options.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                // Each bulk copy opens its own connection from the connection string. Opened
                // inside this scope, those connections enlist in the ambient transaction. The
                // tables are written in the order their ids were handed out, so content rows come
                // before the rows that point at them.
                NotificationDBHelper.BulkInsertNotificationContent(notificationContentTable);
                BulkInsertTextNotificationContent(textNotificationContentTable);
                NotificationDBHelper.BulkInsertNotificationDispatch(notificationDispatchTable);
                BulkInsertEmailNotificationDispatch(emailNotificationDispatchTable);
                // Complete is reached only if all four inserts succeed. If any insert throws,
                // disposing the scope without Complete rolls back every table, so a partly
                // recorded dispatch is never left behind.
                scope.Complete();
            }
        }

        /// <summary>
        /// Update Email Details of the undispatched email record to NotificationAuditFailure table.
        /// </summary>
        /// <param name="failureEmailList">The list of EmailDetails.</param>
        public void UpdateUndispatchedEmails(List<EmailDetails> failureEmailList)
        {
            // Failed emails are not written as separate content and dispatch rows. Each one
            // becomes a single NotificationAuditFailure row holding XML snapshots. An empty list
            // is rejected, just as a null list is.
            if (failureEmailList == null || failureEmailList.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Email List is empty or null."), "failureEmailList");
            }

            DataTable notificationAuditFailureTable = NotificationDBHelper.GetNotificationAuditFailureTable();
            FillNotificationAuditFailureTable(notificationAuditFailureTable, failureEmailList);
            NotificationDBHelper.BulkInsertNotificationAuditFailure(notificationAuditFailureTable);
        }

        /// <summary>
        /// Gets the sent status of email record.
        /// </summary>
        /// <param name="batchId">The batch Identifier.</param>
        /// <returns>
        /// The list of <see cref="EmailDetails"/>
        /// </returns>
        public List<EmailDetails> GetProcessedEmailsList(string batchId)
        {
            // An empty batch id is rejected here because GetEmailDetails treats it as "no batch
            // filter", which would return successful emails from every batch.
            if (string.IsNullOrEmpty(batchId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Batch Identifier is null or empty.", "batchId"));
            }

            // Only emails whose status is Success are returned, and each one carries its batch
            // details from the join.
            return GetEmailDetails(EmailStatus.Success, batchId);
        }

        /// <summary>
        /// Gets the list of email Ids of batch whose status has been updated.
        /// </summary>
        /// <returns>
        /// Returns a list of <see cref="EmailDetails"/>.
        /// </returns>
        public List<EmailDetails> GetOpenStatusEmails()
        {
            // Passing string.Empty turns off the batch filter in GetEmailDetails, so Open emails
            // from all batches are returned.
            return GetEmailDetails(EmailStatus.Open, string.Empty);
        }

        /// <summary>
        /// Gets the count of email status for the batch.
        /// </summary>
        /// <returns>
        /// Dictionary - Batch Id, Dictionary -Email Status, Counts 
        /// </returns>
        public Dictionary<string, Dictionary<EmailStatus, int>> GetBatchDetailsCountWithEmailStatus()
        {
            StringBuilder query = new StringBuilder();
            // Grouping by batch and status returns one row per pair that occurs. Because of the
            // inner join, a batch with no emails and an email with no matching batch are both left
            // out.
            query.Append(" select NB.NotificationBatch_Id,ED.EmailDetails_EmailStatus,COUNT(ED.EmailDetails_EmailStatus) as StatusCount from EmailDetails as ED inner join NotificationBatch as NB  on NB.NotificationBatch_Id = ED.EmailDetails_BatchId group by NB.NotificationBatch_Id,  ED.EmailDetails_EmailStatus ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            Dictionary<string, Dictionary<EmailStatus, int>> emailStatusCollection = new Dictionary<string, Dictionary<EmailStatus, int>>();

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    string identifier = reader["NotificationBatch_Id"].ToString();
                    // The stored integer status is turned back into the enum without range
                    // checking. An integer with no named member still produces an EmailStatus
                    // value.
                    EmailStatus emailStatus = (EmailStatus)Enum.ToObject(typeof(EmailStatus), Convert.ToInt32(reader["EmailDetails_EmailStatus"], CultureInfo.InvariantCulture));
                    int emailStatusCount = Convert.ToInt32(reader["StatusCount"], CultureInfo.InvariantCulture);

                    // The outer key is the batch id and the inner key is the status. For example,
                    // rows (B, Open, 3) and (B, Success, 2) give {B: {Open: 3, Success: 2}}. The
                    // GROUP BY makes each (batch, status) pair unique, so the inner Add never
                    // meets a duplicate key.
                    if (!emailStatusCollection.ContainsKey(identifier))
                    {
                        emailStatusCollection.Add(identifier, new Dictionary<EmailStatus, int>() { { emailStatus, emailStatusCount } });
                    }
                    else
                    {
                        emailStatusCollection[identifier].Add(emailStatus, emailStatusCount);
                    }
                }

                return emailStatusCollection;
            }
        }

        /// <summary>
        /// Gets the Notification ConnectionString
        /// </summary>
        /// <returns>string</returns>
        private static string GetConnectionString()
        {
            // The connection string is read from configuration on every call. If the
            // NorbeVexConnectionString entry is missing, the indexer returns null and ToString
            // throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }

        /// <summary>
        /// Columns added by name alone are string columns, while ids, status, port and SSL are
        /// typed. The invariant locale keeps value conversions from depending on the machine's
        /// culture settings.
        /// </summary>
        private static DataTable GetEmailDetailsDataTable()
        {
            // Email_Details Table -Start
            DataTable emailTable = new DataTable()
            {
                Locale = CultureInfo.InvariantCulture,
                Columns =
                {
                    { "EmailDetails_Id", typeof(Guid) },
                    { "EmailDetails_BatchId", typeof(Guid) },
                    "EmailDetails_Sender",
                    "EmailDetails_Recipient",
                    "EmailDetails_Subject",
                    "EmailDetails_Content",
                    "EmailDetails_SecondaryRecipient",
                    "EmailDetails_AttachmentFileFolderPath",
                    "EmailDetails_AttachmentFiles",
                    "EmailDetails_SmtpUserName",
                    "EmailDetails_SmtpPassword",
                    "EmailDetails_SmtpAddress",
                    { "EmailDetails_EmailStatus", typeof(int) },
                    "EmailDetails_StatusMessage",
                    { "EmailDetails_CreatedBy", typeof(Guid) },
                    "EmailDetails_CreatedOn",
                    { "EmailDetails_UpdatedBy", typeof(Guid) },
                    "EmailDetails_UpdatedOn",
                    "EmailDetails_TrackId",
                    "EmailDetails_Bcc",
                    { "EmailDetails_PortNumber", typeof(int) },
                    { "EmailDetails_EnableSSL", typeof(bool) }
                }
            };

            return emailTable;
        }

        /// <summary>
        /// Bulk Insert Email Details.
        /// </summary>
        /// <param name="emailTable">Email Details DataTable.</param>
        private static void BulkInsertEmailDetails(DataTable emailTable)
        {
            // Bulk Insert to EmailDetails
            SqlBulkCopy emailDetailsBulkCopy = new SqlBulkCopy(GetConnectionString());
            // Every source column is mapped explicitly except EmailDetails_Id, so values in that
            // DataTable column are never sent to the server. Mapping by name, not by position,
            // lets the DataTable order differ from the table's column order.
            emailDetailsBulkCopy.ColumnMappings.Clear();
            emailDetailsBulkCopy.DestinationTableName = "EmailDetails";
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_BatchId", "EmailDetails_BatchId");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_Sender", "EmailDetails_Sender");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_Recipient", "EmailDetails_Recipient");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_Subject", "EmailDetails_Subject");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_Content", "EmailDetails_Content");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_SecondaryRecipient", "EmailDetails_SecondaryRecipient");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_AttachmentFileFolderPath", "EmailDetails_AttachmentFileFolderPath");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_AttachmentFiles", "EmailDetails_AttachmentFiles");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_SmtpUserName", "EmailDetails_SmtpUserName");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_SmtpPassword", "EmailDetails_SmtpPassword");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_SmtpAddress", "EmailDetails_SmtpAddress");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_EmailStatus", "EmailDetails_EmailStatus");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_StatusMessage", "EmailDetails_StatusMessage");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_CreatedBy", "EmailDetails_CreatedBy");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_CreatedOn", "EmailDetails_CreatedOn");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_UpdatedBy", "EmailDetails_UpdatedBy");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_UpdatedOn", "EmailDetails_UpdatedOn");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_TrackId", "EmailDetails_TrackId");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_Bcc", "EmailDetails_Bcc");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_PortNumber", "EmailDetails_PortNumber");
            emailDetailsBulkCopy.ColumnMappings.Add("EmailDetails_EnableSSL", "EmailDetails_EnableSSL");
            // BatchSize is set to the row count, so every row is sent in a single batch.
            // AddBatchEmailDetails rejects empty input, so the count here is at least one.
            emailDetailsBulkCopy.BatchSize = emailTable.Rows.Count;
            emailDetailsBulkCopy.WriteToServer(emailTable);
            emailDetailsBulkCopy.Close();
        }

        /// <summary>
        /// Bulk insert Text Notification Content.
        /// </summary>
        /// <param name="textNotificationContentTable">Text Notification Content DataTable.</param>
        private static void BulkInsertTextNotificationContent(DataTable textNotificationContentTable)
        {
            // Bulk Insert to TextNotificationContent
            SqlBulkCopy emailDetailsBulkCopy = new SqlBulkCopy(GetConnectionString());
            // Maps every column built by GetTextNotificationContentDataTable by name. A column
            // added to that schema is not sent unless a mapping is added here as well.
            emailDetailsBulkCopy.ColumnMappings.Clear();
            emailDetailsBulkCopy.DestinationTableName = "TextNotificationContent";
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_NotificationContentId", "TextNotificationContent_NotificationContentId");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_AttachmentFileFolderPath", "TextNotificationContent_AttachmentFileFolderPath");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_AttachmentFiles", "TextNotificationContent_AttachmentFiles");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_Subject", "TextNotificationContent_Subject");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_ProcessedContent", "TextNotificationContent_ProcessedContent");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_CreatedOn", "TextNotificationContent_CreatedOn");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_CreatedBy", "TextNotificationContent_CreatedBy");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_UpdatedOn", "TextNotificationContent_UpdatedOn");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_UpdatedBy", "TextNotificationContent_UpdatedBy");
            emailDetailsBulkCopy.ColumnMappings.Add("TextNotificationContent_Status", "TextNotificationContent_Status");
            emailDetailsBulkCopy.BatchSize = textNotificationContentTable.Rows.Count;
            emailDetailsBulkCopy.WriteToServer(textNotificationContentTable);
            emailDetailsBulkCopy.Close();
        }

        /// <summary>
        /// Bulk Insert Email Notification Dispatch.
        /// </summary>
        /// <param name="emailNotificationDispatchTable">Email Notification Dispatch DataTable.</param>
        private static void BulkInsertEmailNotificationDispatch(DataTable emailNotificationDispatchTable)
        {
            // Bulk Insert to EmailNotificationDispatch
            SqlBulkCopy emailNotificationDispatchBulkCopy = new SqlBulkCopy(GetConnectionString());
            // Maps every column built by GetEmailNotificationDispatchDataTable by name. It runs
            // last inside the transaction in UpdateDispatchedEmails, after the dispatch rows that
            // these rows refer to.
            emailNotificationDispatchBulkCopy.ColumnMappings.Clear();
            emailNotificationDispatchBulkCopy.DestinationTableName = "EmailNotificationDispatch";
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_NotificationDispatchId", "EmailNotificationDispatch_NotificationDispatchId");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_SenderAddress", "EmailNotificationDispatch_SenderAddress");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_RecipientAddress", "EmailNotificationDispatch_RecipientAddress");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_SecondaryRecipientAddress", "EmailNotificationDispatch_SecondaryRecipientAddress");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_SmtpAddress", "EmailNotificationDispatch_SmtpAddress");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_SmtpUserName", "EmailNotificationDispatch_SmtpUserName");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_SmtpPassword", "EmailNotificationDispatch_SmtpPassword");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_CreatedOn", "EmailNotificationDispatch_CreatedOn");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_CreatedBy", "EmailNotificationDispatch_CreatedBy");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_UpdatedOn", "EmailNotificationDispatch_UpdatedOn");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_UpdatedBy", "EmailNotificationDispatch_UpdatedBy");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_Status", "EmailNotificationDispatch_Status");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_Bcc", "EmailNotificationDispatch_Bcc");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_PortNumber", "EmailNotificationDispatch_PortNumber");
            emailNotificationDispatchBulkCopy.ColumnMappings.Add("EmailNotificationDispatch_EnableSSL", "EmailNotificationDispatch_EnableSSL");
            emailNotificationDispatchBulkCopy.BatchSize = emailNotificationDispatchTable.Rows.Count;
            emailNotificationDispatchBulkCopy.WriteToServer(emailNotificationDispatchTable);
            emailNotificationDispatchBulkCopy.Close();
        }

        /// <summary>
        /// Fills the Email Details to datatable.
        /// </summary>
        /// <param name="table">Table - Email DataTable.</param>
        /// <param name="mails">List of EmailDetails.</param>
        private static void FillProcessedBatchTable(DataTable table, List<EmailDetails> mails)
        {
            // Copies each EmailDetails into the shared schema with the same null rules as
            // AddEmailDetails. Unlike FillEmailTable, it keeps the email's own status, Id and
            // UpdatedBy, and it has no batch-level fallbacks to draw on.
            foreach (EmailDetails mail in mails)
            {
                DataRow emailTableRow = table.NewRow();

                if (!string.IsNullOrEmpty(mail.Id))
                {
                    emailTableRow["EmailDetails_Id"] = mail.Id.ToString();
                }
                else
                {
                    emailTableRow["EmailDetails_Id"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(mail.BatchId))
                {
                    emailTableRow["EmailDetails_BatchId"] = mail.BatchId;
                }
                else
                {
                    emailTableRow["EmailDetails_BatchId"] = DBNull.Value;
                }

                // Sender has no else branch. An empty sender leaves the new row's default, which
                // is DBNull, and FillEmailNotificationDispatchDataTable copies that DBNull on.
                if (!string.IsNullOrEmpty(mail.Sender))
                {
                    emailTableRow["EmailDetails_Sender"] = mail.Sender;
                }

                if (!string.IsNullOrEmpty(mail.Subject))
                {
                    emailTableRow["EmailDetails_Subject"] = mail.Subject;
                }
                else
                {
                    emailTableRow["EmailDetails_Subject"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(mail.Content))
                {
                    emailTableRow["EmailDetails_Content"] = mail.Content;
                }
                else
                {
                    emailTableRow["EmailDetails_Content"] = DBNull.Value;
                }

                //// SMTP User Name cannot be null
                if (string.IsNullOrEmpty(mail.SmtpUserName))
                {
                    // Here an empty name is also turned into an empty string, so the dispatch copy
                    // later always finds text rather than DBNull.
                    emailTableRow["EmailDetails_SmtpUserName"] = string.Empty;
                }
                else
                {
                    emailTableRow["EmailDetails_SmtpUserName"] = mail.SmtpUserName;
                }

                //// SMTP Password cannot be null

                if (string.IsNullOrEmpty(mail.SmtpPassword))
                {
                    emailTableRow["EmailDetails_SmtpPassword"] = string.Empty;
                }
                else
                {
                    emailTableRow["EmailDetails_SmtpPassword"] = mail.SmtpPassword;
                }

                // SmtpAddress and Recipient are copied as they are, with no empty check, because a
                // processed email is expected to have both already.
                emailTableRow["EmailDetails_SmtpAddress"] = mail.SmtpAddress;

                emailTableRow["EmailDetails_Recipient"] = mail.Recipient;

                if (mail.SecondaryRecipient != null && mail.SecondaryRecipient.Length > 0)
                {
                    emailTableRow["EmailDetails_SecondaryRecipient"] = string.Join(",", mail.SecondaryRecipient);
                }
                else
                {
                    emailTableRow["EmailDetails_SecondaryRecipient"] = DBNull.Value;
                }

                if (!string.IsNullOrEmpty(mail.AttachmentFileFolderPath))
                {
                    emailTableRow["EmailDetails_AttachmentFileFolderPath"] = mail.AttachmentFileFolderPath;
                }
                else
                {
                    emailTableRow["EmailDetails_AttachmentFileFolderPath"] = DBNull.Value;
                }

                if (mail.AttachmentFiles != null && mail.AttachmentFiles.Length > 0)
                {
                    emailTableRow["EmailDetails_AttachmentFiles"] = string.Join(",", mail.AttachmentFiles);
                }
                else
                {
                    emailTableRow["EmailDetails_AttachmentFiles"] = DBNull.Value;
                }

                // The enum is stored as its integer value to match the typed int column.
                emailTableRow["EmailDetails_EmailStatus"] = (int)mail.EmailStatus;

                if (!string.IsNullOrEmpty(mail.StatusMessage))
                {
                    emailTableRow["EmailDetails_StatusMessage"] = mail.StatusMessage;
                }
                else
                {
                    emailTableRow["EmailDetails_StatusMessage"] = DBNull.Value;
                }

                emailTableRow["EmailDetails_CreatedBy"] = mail.CreatedBy;
                // Both timestamps use the caller's clock at the time the row is built. They exist
                // only in the staging table, because the fill methods stamp their own times.
                emailTableRow["EmailDetails_CreatedOn"] = DateTime.Now;
                emailTableRow["EmailDetails_UpdatedBy"] = mail.UpdatedBy;
                emailTableRow["EmailDetails_UpdatedOn"] = DateTime.Now;

                if (string.IsNullOrEmpty(mail.TrackId))
                {
                    emailTableRow["EmailDetails_TrackId"] = DBNull.Value;
                }
                else
                {
                    emailTableRow["EmailDetails_TrackId"] = mail.TrackId;
                }

                if (mail.Bcc != null && mail.Bcc.Length > 0)
                {
                    emailTableRow["EmailDetails_Bcc"] = string.Join(",", mail.Bcc);
                }
                else
                {
                    emailTableRow["EmailDetails_Bcc"] = DBNull.Value;
                }

                // The same three-step port choice as AddEmailDetails, but with no batch-level
                // step, because this method gets individual emails and no batch.
                if (mail.PortNumber > 0)
                {
                    emailTableRow["EmailDetails_PortNumber"] = mail.PortNumber;
                }
                else if (ConfigurationManager.AppSettings["DefaultSMTPMailPort"] != null
                    && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultSMTPMailPort"]))
                {
                    emailTableRow["EmailDetails_PortNumber"] = int.Parse(ConfigurationManager.AppSettings["DefaultSMTPMailPort"], CultureInfo.InvariantCulture);
                }
                else
                {
                    emailTableRow["EmailDetails_PortNumber"] = 25;
                }

                emailTableRow["EmailDetails_EnableSSL"] = mail.EnableSSL;
                table.Rows.Add(emailTableRow);
            }
        }

        /// <summary>
        /// Fills the concerned email details to DataTable.
        /// </summary>
        /// <param name="emailTable">Email DataTable.</param>
        /// <param name="batch">EmailBatch.</param>
        private static void FillEmailTable(DataTable emailTable, EmailBatch batch)
        {
            // Builds one insert row per email in the batch. A blank field on the email falls back
            // to the matching EmailBatch field wherever the batch has one. Every new email starts
            // with status 0, whatever the EmailStatus set on it.
            foreach (EmailDetails email in batch.Emails)
            {
                DataRow emailTableRow = emailTable.NewRow();

                // Email Recipient is required
                if (!string.IsNullOrEmpty(email.Recipient))
                {
                    // Only Recipient throws when missing, and the message carries the email's Id
                    // for identification. Rows added before the throw stay in the in-memory table,
                    // but AddBatchEmailDetails never reaches the bulk copy.
                    emailTableRow["EmailDetails_Recipient"] = email.Recipient;
                }
                else
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Recipient Name is null or empty. EmailId : {0} ", email.Id));
                }

                // The value is first set to DBNull and overwritten only when data is present, so
                // every column ends up explicitly set. Because the bulk copy does not map this
                // column, the value never reaches the database.
                emailTableRow["EmailDetails_Id"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.Id))
                {
                    emailTableRow["EmailDetails_Id"] = email.Id.ToString();
                }

                // BatchId is taken from the email first, then from
                // batch.NotificationBatch.BatchId, and otherwise stays NULL. For example, an email
                // with no BatchId inside a batch whose NotificationBatch has id X is stored under
                // X.
                if (!string.IsNullOrEmpty(email.BatchId))
                {
                    emailTableRow["EmailDetails_BatchId"] = email.BatchId;
                }
                else
                {
                    emailTableRow["EmailDetails_BatchId"] = DBNull.Value;
                    if (batch.NotificationBatch != null && !string.IsNullOrEmpty(batch.NotificationBatch.BatchId))
                    {
                        emailTableRow["EmailDetails_BatchId"] = batch.NotificationBatch.BatchId;
                    }
                }

                // Sender uses the email's value when it is not empty and otherwise the batch's.
                // The batch value is used even if it is empty too.
                emailTableRow["EmailDetails_Sender"] = !string.IsNullOrEmpty(email.Sender) ? email.Sender : batch.Sender;

                emailTableRow["EmailDetails_Subject"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.Subject))
                {
                    emailTableRow["EmailDetails_Subject"] = email.Subject;
                }

                emailTableRow["EmailDetails_Content"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.Content))
                {
                    emailTableRow["EmailDetails_Content"] = email.Content;
                }

                // The SMTP credentials are chosen in this order: the email's value, then the
                // batch's, then an empty string. So the column always holds text and never NULL.
                if (!string.IsNullOrEmpty(email.SmtpUserName))
                {
                    emailTableRow["EmailDetails_SmtpUserName"] = email.SmtpUserName;
                }
                else if (!string.IsNullOrEmpty(batch.SmtpUserName))
                {
                    emailTableRow["EmailDetails_SmtpUserName"] = batch.SmtpUserName;
                }
                else
                {
                    emailTableRow["EmailDetails_SmtpUserName"] = string.Empty;
                }

                if (!string.IsNullOrEmpty(email.SmtpPassword))
                {
                    emailTableRow["EmailDetails_SmtpPassword"] = email.SmtpPassword;
                }
                else if (!string.IsNullOrEmpty(batch.SmtpPassword))
                {
                    emailTableRow["EmailDetails_SmtpPassword"] = batch.SmtpPassword;
                }
                else
                {
                    emailTableRow["EmailDetails_SmtpPassword"] = string.Empty;
                }

                // SmtpAddress falls back to the batch without any further default, so it can still
                // be null if both the email and the batch leave it empty.
                emailTableRow["EmailDetails_SmtpAddress"] = !string.IsNullOrEmpty(email.SmtpAddress) ? email.SmtpAddress : batch.SmtpAddress;

                emailTableRow["EmailDetails_SecondaryRecipient"] = DBNull.Value;
                if (email.SecondaryRecipient != null && email.SecondaryRecipient.Length > 0)
                {
                    emailTableRow["EmailDetails_SecondaryRecipient"] = string.Join(",", email.SecondaryRecipient);
                }

                emailTableRow["EmailDetails_AttachmentFileFolderPath"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.AttachmentFileFolderPath))
                {
                    emailTableRow["EmailDetails_AttachmentFileFolderPath"] = email.AttachmentFileFolderPath;
                }

                emailTableRow["EmailDetails_AttachmentFiles"] = DBNull.Value;

                if (email.AttachmentFiles != null && email.AttachmentFiles.Length > 0)
                {
                    emailTableRow["EmailDetails_AttachmentFiles"] = string.Join(",", email.AttachmentFiles);
                }

                // Every new email starts with status 0, whatever EmailStatus the caller set.
                // GetEmailDetailsFromReader also treats a NULL status as 0.
                emailTableRow["EmailDetails_EmailStatus"] = 0;

                emailTableRow["EmailDetails_StatusMessage"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.StatusMessage))
                {
                    emailTableRow["EmailDetails_StatusMessage"] = email.StatusMessage;
                }

                // CreatedBy falls back to batch.CreatedBy when the email's value is empty. The
                // column is typed Guid, so the chosen value must convert to a Guid.
                emailTableRow["EmailDetails_CreatedBy"] = !string.IsNullOrEmpty(email.CreatedBy) ? email.CreatedBy : batch.CreatedBy;
                emailTableRow["EmailDetails_CreatedOn"] = DateTime.Now;

                emailTableRow["EmailDetails_UpdatedBy"] = DBNull.Value;
                // This test is for null only, not empty. An empty-string UpdatedBy on the email is
                // kept instead of falling back to the batch. The result becomes DBNull only when
                // both the email and the batch give null.
                emailTableRow[("EmailDetails_UpdatedBy")] = (object)(email.UpdatedBy != null ? email.UpdatedBy : batch.UpdatedBy) ?? DBNull.Value;
                // DBNull.Value is a singleton, so this reference comparison reliably tells whether
                // an UpdatedBy was stored. UpdatedOn is stamped only then, and otherwise stays
                // DBNull.
                if (emailTableRow["EmailDetails_UpdatedBy"] != DBNull.Value)
                {
                    emailTableRow["EmailDetails_UpdatedOn"] = DateTime.Now;
                }

                emailTableRow["EmailDetails_TrackId"] = DBNull.Value;
                if (!string.IsNullOrEmpty(email.TrackId))
                {
                    emailTableRow["EmailDetails_TrackId"] = email.TrackId;
                }

                emailTableRow["EmailDetails_Bcc"] = DBNull.Value;
                if (email.Bcc != null && email.Bcc.Length > 0)
                {
                    emailTableRow["EmailDetails_Bcc"] = string.Join(",", email.Bcc);
                }

                // The port check has four steps: a positive PortNumber on the email, then on the
                // batch, then the DefaultSMTPMailPort setting, then 25. For example, email 0,
                // batch 465 and a setting of "587" give 465.
                if (email.PortNumber > 0)
                {
                    emailTableRow["EmailDetails_PortNumber"] = email.PortNumber;
                }
                else if (batch.PortNumber > 0)
                {
                    emailTableRow["EmailDetails_PortNumber"] = batch.PortNumber;
                }
                else if (ConfigurationManager.AppSettings["DefaultSMTPMailPort"] != null
                    && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultSMTPMailPort"]))
                {
                    emailTableRow["EmailDetails_PortNumber"] = int.Parse(ConfigurationManager.AppSettings["DefaultSMTPMailPort"], CultureInfo.InvariantCulture);
                }
                else
                {
                    emailTableRow["EmailDetails_PortNumber"] = 25;
                }

                emailTableRow["EmailDetails_EnableSSL"] = email.EnableSSL;
                emailTable.Rows.Add(emailTableRow);
            }
        }

        /// <summary>
        /// Fill Email Status.
        /// </summary>
        /// <param name="emailStatusTable">Email Status DataTable.</param>
        /// <param name="emailList">List of EmailDetails.</param>
        private static void FillEmailStatusDataTable(DataTable emailStatusTable, List<EmailDetails> emailList)
        {
            // Only the columns bound by the UPDATE in UpdateBatchEmailDetails are filled. Each row
            // is added in the Added state, which is what makes the adapter run its InsertCommand.
            foreach (EmailDetails email in emailList)
            {
                DataRow emailDetailsRow = emailStatusTable.NewRow();
                emailDetailsRow["EmailDetails_Id"] = email.Id;
                emailDetailsRow["EmailDetails_EmailStatus"] = email.EmailStatus;

                if (!string.IsNullOrEmpty(email.StatusMessage))
                {
                    emailDetailsRow["EmailDetails_StatusMessage"] = email.StatusMessage;
                }
                else
                {
                    emailDetailsRow["EmailDetails_StatusMessage"] = DBNull.Value;
                }

                // UpdatedBy becomes DBNull when it is null. UpdatedOn is the caller's current
                // time, so all rows in one call get nearly the same timestamp.
                emailDetailsRow["EmailDetails_UpdatedBy"] = (object)email.UpdatedBy ?? DBNull.Value;
                emailDetailsRow["EmailDetails_UpdatedOn"] = DateTime.Now;

                emailStatusTable.Rows.Add(emailDetailsRow);
            }
        }

        /// <summary>
        /// Gets the email details.
        /// </summary>
        /// <param name="emailStatus">The email status.</param>
        /// <param name="batchId">The batch identifier.</param>
        /// <returns>
        /// The list of <see cref="EmailDetails"/>
        /// </returns>
        private static List<EmailDetails> GetEmailDetails(EmailStatus emailStatus, string batchId)
        {
            // EmailDetails.* and NotificationBatch.* are selected together so that
            // GetEmailDetailsFromReader and NotificationDBHelper can read both sets of columns
            // from one row. Emails whose batch id matches no NotificationBatch row are left out by
            // the inner join.
            StringBuilder query = new StringBuilder();
            query.Append(" SELECT EmailDetails.*, NotificationBatch.* FROM EmailDetails inner join NotificationBatch on EmailDetails.EmailDetails_BatchId = NotificationBatch.NotificationBatch_Id where EmailDetails_EmailStatus = @status");

            // The batch condition is added only when an id is given, and the @batchId parameter
            // further down is added under the same test, so the SQL text and the parameter list
            // always agree.
            if (!string.IsNullOrEmpty(batchId))
            {
                query.Append(" and EmailDetails_BatchId = @batchId ");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@status", emailStatus, database, cmd);

            if (!string.IsNullOrEmpty(batchId))
            {
                DbHelper.AddParameter("@batchId", batchId, database, cmd);
            }

            List<EmailDetails> emailList = new List<EmailDetails>();
            // This cache lives for one query only. Emails from the same batch share one
            // NotificationBatch instance, and the batch columns are parsed once per batch instead
            // of once per row.
            Dictionary<string, NotificationBatch> notificationBatchDetails = new Dictionary<string, NotificationBatch>();

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // The cast to SqlDataReader depends on the Database returned by CelloDbFactory
                    // producing SQL Server readers.
                    EmailDetails email = GetEmailDetailsFromReader(reader as SqlDataReader, notificationBatchDetails);
                    emailList.Add(email);
                }

                return emailList;
            }
        }

        /// <summary>
        /// Gets the email details from reader.
        /// </summary>
        /// <param name="emailReader">The email SQL data reader.</param>
        /// <param name="notificationBatchDetails">The notification batch details.</param>
        /// <returns>
        /// The <see cref="EmailDetails"/>.
        /// </returns>
        private static EmailDetails GetEmailDetailsFromReader(SqlDataReader emailReader, Dictionary<string, NotificationBatch> notificationBatchDetails)
        {
            // Maps one joined row to an EmailDetails. NULL text columns become empty strings,
            // because DBNull.ToString() returns "". Optional lists, UpdatedBy, UpdatedOn and
            // PortNumber are set only when the column has a value.
            EmailDetails emailDetails = new EmailDetails();
            emailDetails.Id = emailReader["EmailDetails_Id"].ToString();
            emailDetails.Sender = emailReader["EmailDetails_Sender"].ToString();
            emailDetails.Recipient = emailReader["EmailDetails_Recipient"].ToString();
            emailDetails.Subject = emailReader["EmailDetails_Subject"].ToString();
            emailDetails.Content = emailReader["EmailDetails_Content"].ToString();
            emailDetails.AttachmentFileFolderPath = emailReader["EmailDetails_AttachmentFileFolderPath"].ToString();
            emailDetails.SmtpAddress = emailReader["EmailDetails_SmtpAddress"].ToString();
            emailDetails.SmtpUserName = string.IsNullOrEmpty(emailReader["EmailDetails_SmtpUserName"].ToString()) ? string.Empty : emailReader["EmailDetails_SmtpUserName"].ToString();
            emailDetails.SmtpPassword = string.IsNullOrEmpty(emailReader["EmailDetails_SmtpPassword"].ToString()) ? string.Empty : emailReader["EmailDetails_SmtpPassword"].ToString();
            // EnableSSL is parsed from the text form of the bit value, which is "True" or "False".
            emailDetails.EnableSSL = Convert.ToBoolean(emailReader["EmailDetails_EnableSSL"].ToString(), CultureInfo.InvariantCulture);
            // A NULL status is read as 0 before the enum conversion, matching the 0 that
            // FillEmailTable stores for new emails.
            emailDetails.EmailStatus = (EmailStatus)Enum.ToObject(typeof(EmailStatus), Convert.ToInt32(emailReader["EmailDetails_EmailStatus"] is DBNull ? "0" : emailReader["EmailDetails_EmailStatus"], CultureInfo.InvariantCulture));
            emailDetails.CreatedBy = emailReader["EmailDetails_CreatedBy"].ToString();
            emailDetails.CreatedOn = Convert.ToDateTime(emailReader["EmailDetails_CreatedOn"], CultureInfo.InvariantCulture);

            if (emailReader["EmailDetails_UpdatedBy"] != null && !string.IsNullOrEmpty(emailReader["EmailDetails_UpdatedBy"].ToString()))
            {
                emailDetails.UpdatedBy = emailReader["EmailDetails_UpdatedBy"].ToString();
            }

            if (emailReader["EmailDetails_UpdatedOn"] != null && !string.IsNullOrEmpty(emailReader["EmailDetails_UpdatedOn"].ToString()))
            {
                emailDetails.UpdatedOn = Convert.ToDateTime(emailReader["EmailDetails_UpdatedOn"], CultureInfo.InvariantCulture);
            }

            // The batch found in the cache is reused. Otherwise NotificationDBHelper reads the
            // batch columns from this same row and the result is cached. The cache key on Add is
            // the parsed BatchDetails.BatchId, while the lookup uses the BatchId text read from
            // this row.
            if (emailReader["EmailDetails_BatchId"] != null)
            {
                emailDetails.BatchId = emailReader["EmailDetails_BatchId"].ToString();

                if (notificationBatchDetails.ContainsKey(emailDetails.BatchId))
                {
                    emailDetails.BatchDetails = notificationBatchDetails[emailDetails.BatchId];
                }
                else
                {
                    emailDetails.BatchDetails = NotificationDBHelper.GetNotificationBatchDetailsFromReader(emailReader);
                    notificationBatchDetails.Add(emailDetails.BatchDetails.BatchId, emailDetails.BatchDetails);
                }
            }

            if (emailReader["EmailDetails_SecondaryRecipient"] != null && !string.IsNullOrEmpty(emailReader["EmailDetails_SecondaryRecipient"].ToString()))
            {
                emailDetails.SecondaryRecipient = emailReader["EmailDetails_SecondaryRecipient"].ToString().Split(',');
            }

            if (emailReader["EmailDetails_AttachmentFiles"] != null && !string.IsNullOrEmpty(emailReader["EmailDetails_AttachmentFiles"].ToString()))
            {
                emailDetails.AttachmentFiles = emailReader["EmailDetails_AttachmentFiles"].ToString().Split(',');
            }

            if (emailReader["EmailDetails_Bcc"] != null && !string.IsNullOrEmpty(emailReader["EmailDetails_Bcc"].ToString()))
            {
                emailDetails.Bcc = emailReader["EmailDetails_Bcc"].ToString().Split(',');
            }

            // PortNumber is set only for a stored value above zero. A NULL or zero port leaves the
            // property at its default, so the sending side has to resolve the port itself.
            if (emailReader["EmailDetails_PortNumber"] != null
                && !string.IsNullOrEmpty(emailReader["EmailDetails_PortNumber"].ToString())
                && emailReader["EmailDetails_PortNumber"] != DBNull.Value
                && Convert.ToInt32(emailReader["EmailDetails_PortNumber"], CultureInfo.InvariantCulture) > 0)
            {
                emailDetails.PortNumber = Convert.ToInt32(emailReader["EmailDetails_PortNumber"], CultureInfo.InvariantCulture);
            }

            emailDetails.TrackId = emailReader["EmailDetails_TrackId"].ToString();
            return emailDetails;
        }

        /// <summary>
        /// Fill Notification Audit Failure table
        /// </summary>
        /// <param name="notificationAuditFailureTable">NotificationAuditFailure DataTable</param>
        /// <param name="failureEmailList">List of EmailDetails which are not dispatched.</param>
        private static void FillNotificationAuditFailureTable(DataTable notificationAuditFailureTable, List<EmailDetails> failureEmailList)
        {
            // The audit-id cache is shared by all emails in this call, so failures from the same
            // batch get one audit id through GetAuditId.
            Dictionary<string, string> auditIdDictionary = new Dictionary<string, string>();

            foreach (EmailDetails failureEmail in failureEmailList)
            {
                EmailDestination failureDispatch = new EmailDestination();
                // Builds an EmailDestination snapshot of how the email was to be sent: addresses,
                // SMTP settings, port and SSL. A null SMTP user name or password is stored as an
                // empty string.
                failureDispatch.NotificationAuditId = NotificationDBHelper.GetAuditId(auditIdDictionary, failureEmail.BatchId);
                failureDispatch.SenderAddress = failureEmail.Sender;
                failureDispatch.RecipientAddress = failureEmail.Recipient;
                failureDispatch.SecondaryRecipientAddress = failureEmail.SecondaryRecipient;
                failureDispatch.SmtpAddress = failureEmail.SmtpAddress;
                failureDispatch.SmtpUserName = failureEmail.SmtpUserName == null ? string.Empty : failureEmail.SmtpUserName;
                failureDispatch.SmtpPassword = failureEmail.SmtpPassword == null ? string.Empty : failureEmail.SmtpPassword;
                failureDispatch.TrackId = failureEmail.TrackId;
                failureDispatch.Bcc = failureEmail.Bcc;
                failureDispatch.PortNumber = failureEmail.PortNumber;
                failureDispatch.EnableSSL = failureEmail.EnableSSL;
                ////Notification Content Object
                TextMessageContent tempMessageOrchestration = new TextMessageContent();
                // A TextMessageContent snapshot holds the message itself: subject, processed
                // content and attachments. It is serialized alongside the destination so that a
                // failed email can be rebuilt from this row alone.
                tempMessageOrchestration.Subject = failureEmail.Subject;
                tempMessageOrchestration.ProcessedContent = failureEmail.Content;
                tempMessageOrchestration.AttachmentFileFolderPath = failureEmail.AttachmentFileFolderPath;
                tempMessageOrchestration.AttachmentFiles = failureEmail.AttachmentFiles;
                tempMessageOrchestration.Subject = failureEmail.Subject;
                // The chained assignments give the content and the destination the same audit
                // users and timestamps as the failure row.
                tempMessageOrchestration.CreatedBy = failureDispatch.CreatedBy = failureEmail.CreatedBy;
                tempMessageOrchestration.UpdatedBy = failureDispatch.UpdatedBy = failureEmail.UpdatedBy;
                tempMessageOrchestration.CreatedOn = failureDispatch.CreatedOn = DateTime.Now;
                tempMessageOrchestration.UpdatedOn = failureDispatch.UpdatedOn = DateTime.Now;

                DataRow failureAuditDataRow = notificationAuditFailureTable.NewRow();
                failureAuditDataRow["NotificationAuditFailure_NotificationAuditId"] = failureDispatch.NotificationAuditId;
                // Both snapshots are stored as XML strings from XmlSerializer, so renaming a
                // public property on either class changes the stored XML.
                failureAuditDataRow["NotificationAuditFailure_NotificationContent"] = CelloXmlSerializer.SerializeUsingXmlSerializer(tempMessageOrchestration);
                failureAuditDataRow["NotificationAuditFailure_NotificationDispatch"] = CelloXmlSerializer.SerializeUsingXmlSerializer(failureDispatch);
                failureAuditDataRow["NotificationAuditFailure_CreatedBy"] = failureEmail.CreatedBy;
                failureAuditDataRow["NotificationAuditFailure_CreatedOn"] = DateTime.Now;
                failureAuditDataRow["NotificationAuditFailure_UpdatedBy"] = failureEmail.UpdatedBy;
                failureAuditDataRow["NotificationAuditFailure_UpdatedOn"] = DateTime.Now;
                // Status is copied from the new EmailDestination object, which none of the code
                // shown sets, so the row gets that object's initial Status value.
                failureAuditDataRow["NotificationAuditFailure_Status"] = failureDispatch.Status;
                failureAuditDataRow["NotificationAuditFailure_TrackId"] = failureEmail.TrackId;
                notificationAuditFailureTable.Rows.Add(failureAuditDataRow);
            }
        }

        /// <summary>
        /// Fills the Email Notification Dispatch DataTable.
        /// </summary>
        /// <param name="emailNotificationDispatchTable">Email Notification Dispatch DataTable.</param>
        /// <param name="emailDetailsRow">Email Details Row.</param>
        /// <param name="notificationDispatchId">Notification Dispatch Id.</param>
        /// <param name="createdUserId">Created By.</param>
        /// <param name="updatedUserId">Updated By.</param>
        private static void FillEmailNotificationDispatchDataTable(DataTable emailNotificationDispatchTable, DataRow emailDetailsRow, string notificationDispatchId, string createdUserId, string updatedUserId)
        {
            // Builds one EmailNotificationDispatch row from a staging row and the dispatch id
            // created just before it. Credentials become empty strings rather than NULL, and the
            // row is marked active with Status true.
            DataRow emailNotificationDispatchRow = emailNotificationDispatchTable.NewRow();
            emailNotificationDispatchRow["EmailNotificationDispatch_NotificationDispatchId"] = notificationDispatchId;
            emailNotificationDispatchRow["EmailNotificationDispatch_SenderAddress"] = emailDetailsRow["EmailDetails_Sender"];
            emailNotificationDispatchRow["EmailNotificationDispatch_RecipientAddress"] = emailDetailsRow["EmailDetails_Recipient"];
            emailNotificationDispatchRow["EmailNotificationDispatch_SmtpAddress"] = emailDetailsRow["EmailDetails_SmtpAddress"];

            // DBNull.ToString() returns "", so this test catches both a NULL and an empty
            // credential and writes an empty string in either case.
            if (string.IsNullOrEmpty(emailDetailsRow["EmailDetails_SmtpUserName"].ToString()))
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SmtpUserName"] = string.Empty;
            }
            else
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SmtpUserName"] = emailDetailsRow["EmailDetails_SmtpUserName"];
            }

            if (string.IsNullOrEmpty(emailDetailsRow["EmailDetails_SmtpPassword"].ToString()))
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SmtpPassword"] = string.Empty;
            }
            else
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SmtpPassword"] = emailDetailsRow["EmailDetails_SmtpPassword"];
            }

            // The comma-joined secondary recipient string is copied unchanged. It is not split
            // into separate rows.
            if (emailDetailsRow["EmailDetails_SecondaryRecipient"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_SecondaryRecipient"].ToString()))
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SecondaryRecipientAddress"] = emailDetailsRow["EmailDetails_SecondaryRecipient"];
            }
            else
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_SecondaryRecipientAddress"] = DBNull.Value;
            }

            emailNotificationDispatchRow["EmailNotificationDispatch_CreatedOn"] = DateTime.Now;
            emailNotificationDispatchRow["EmailNotificationDispatch_CreatedBy"] = createdUserId;
            emailNotificationDispatchRow["EmailNotificationDispatch_UpdatedOn"] = DateTime.Now;
            emailNotificationDispatchRow["EmailNotificationDispatch_UpdatedBy"] = updatedUserId;
            emailNotificationDispatchRow["EmailNotificationDispatch_Status"] = true;

            if (emailDetailsRow["EmailDetails_Bcc"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_Bcc"].ToString()))
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_Bcc"] = emailDetailsRow["EmailDetails_Bcc"];
            }
            else
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_Bcc"] = DBNull.Value;
            }

            // The port is already resolved in the staging row by FillProcessedBatchTable, so the
            // fallback branches run only if that stored value is zero or less. For example, a
            // DefaultSMTPMailPort setting of "0" reaches the setting branch here again and stores
            // 0.
            if (emailDetailsRow["EmailDetails_PortNumber"] != null
                && emailDetailsRow["EmailDetails_PortNumber"] != DBNull.Value
                && Convert.ToInt32(emailDetailsRow["EmailDetails_PortNumber"], CultureInfo.InvariantCulture) > 0)
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_PortNumber"] = emailDetailsRow["EmailDetails_PortNumber"];
            }
            else if (ConfigurationManager.AppSettings["DefaultSMTPMailPort"] != null
                && !string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultSMTPMailPort"]))
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_PortNumber"] = int.Parse(ConfigurationManager.AppSettings["DefaultSMTPMailPort"], CultureInfo.InvariantCulture);
            }
            else
            {
                emailNotificationDispatchRow["EmailNotificationDispatch_PortNumber"] = 25;
            }

            // The SSL flag is copied as is. The staging column is typed bool, which matches the
            // typed EnableSSL column here.
            emailNotificationDispatchRow["EmailNotificationDispatch_EnableSSL"] = emailDetailsRow["EmailDetails_EnableSSL"];
            emailNotificationDispatchTable.Rows.Add(emailNotificationDispatchRow);
        }

        /// <summary>
        /// Fills the Text Notification Content DataTable.
        /// </summary>
        /// <param name="textNotificationContentTable">Text Notification Content DataTable.</param>
        /// <param name="emailDetailsRow">Email Details Row.</param>
        /// <param name="notificationContentId">Notification Content Id.</param>
        /// <param name="createdUserId">Created By.</param>
        /// <param name="updatedUserId">Updated By.</param>
        private static void FillTextNotificationContentDataTable(DataTable textNotificationContentTable, DataRow emailDetailsRow, string notificationContentId, string createdUserId, string updatedUserId)
        {
            // Builds one TextNotificationContent row from a staging row and its content id. A
            // subject, content or attachment value that is NULL or empty becomes DBNull.
            DataRow textNotificationContentRow = textNotificationContentTable.NewRow();
            textNotificationContentRow["TextNotificationContent_NotificationContentId"] = notificationContentId;

            if (emailDetailsRow["EmailDetails_AttachmentFileFolderPath"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_AttachmentFileFolderPath"].ToString()))
            {
                textNotificationContentRow["TextNotificationContent_AttachmentFileFolderPath"] = emailDetailsRow["EmailDetails_AttachmentFileFolderPath"];
            }
            else
            {
                textNotificationContentRow["TextNotificationContent_AttachmentFileFolderPath"] = DBNull.Value;
            }

            if (emailDetailsRow["EmailDetails_AttachmentFiles"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_AttachmentFiles"].ToString()))
            {
                textNotificationContentRow["TextNotificationContent_AttachmentFiles"] = emailDetailsRow["EmailDetails_AttachmentFiles"];
            }
            else
            {
                textNotificationContentRow["TextNotificationContent_AttachmentFiles"] = DBNull.Value;
            }

            if (emailDetailsRow["EmailDetails_Subject"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_Subject"].ToString()))
            {
                textNotificationContentRow["TextNotificationContent_Subject"] = emailDetailsRow["EmailDetails_Subject"];
            }
            else
            {
                textNotificationContentRow["TextNotificationContent_Subject"] = DBNull.Value;
            }

            if (emailDetailsRow["EmailDetails_Content"] != null && !string.IsNullOrEmpty(emailDetailsRow["EmailDetails_Content"].ToString()))
            {
                textNotificationContentRow["TextNotificationContent_ProcessedContent"] = emailDetailsRow["EmailDetails_Content"];
            }
            else
            {
                textNotificationContentRow["TextNotificationContent_ProcessedContent"] = DBNull.Value;
            }

            textNotificationContentRow["TextNotificationContent_CreatedOn"] = DateTime.Now;
            textNotificationContentRow["TextNotificationContent_CreatedBy"] = createdUserId;
            textNotificationContentRow["TextNotificationContent_UpdatedOn"] = DateTime.Now;
            textNotificationContentRow["TextNotificationContent_UpdatedBy"] = updatedUserId;
            // Status is set to true in the same way as the dispatch row, so every row written by
            // UpdateDispatchedEmails starts out active.
            textNotificationContentRow["TextNotificationContent_Status"] = true;
            textNotificationContentTable.Rows.Add(textNotificationContentRow);
        }

        /// <summary>
        /// Gets the Email Notification Dispatch DataTable.
        /// </summary>
        /// <returns>DataTable</returns>
        private static DataTable GetEmailNotificationDispatchDataTable()
        {
            // The column names must match the mappings in BulkInsertEmailNotificationDispatch. The
            // id and user columns are typed Guid, and the remaining columns other than EnableSSL
            // are strings.
            DataTable emailNotificationDispatchTable = new DataTable()
            {
                Locale = CultureInfo.InvariantCulture
            };

            DataColumn emailNotificationDispatchColumn;
            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_NotificationDispatchId", typeof(Guid));
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_SenderAddress");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_RecipientAddress");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_SecondaryRecipientAddress");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_SmtpAddress");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_SmtpUserName");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_SmtpPassword");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_CreatedOn");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_CreatedBy", typeof(Guid));
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_UpdatedOn");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_UpdatedBy", typeof(Guid));
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_Status");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_Bcc");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_PortNumber");
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            emailNotificationDispatchColumn = new DataColumn("EmailNotificationDispatch_EnableSSL", typeof(bool));
            emailNotificationDispatchTable.Columns.Add(emailNotificationDispatchColumn);

            return emailNotificationDispatchTable;
        }

        /// <summary>
        /// Gets the Text Notification Content DataTable.
        /// </summary>
        /// <returns>DataTable</returns>
        private static DataTable GetTextNotificationContentDataTable()
        {
            // The column names must match the mappings in BulkInsertTextNotificationContent. The
            // content id and user columns are typed Guid, and all the others are strings.
            DataTable textNotificationContentTable = new DataTable()
            {
                Locale = CultureInfo.InvariantCulture
            };

            DataColumn textNotificationContentColumn;
            textNotificationContentColumn = new DataColumn("TextNotificationContent_NotificationContentId", typeof(Guid));
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_AttachmentFileFolderPath");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_AttachmentFiles");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_Subject");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_ProcessedContent");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_CreatedOn");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_CreatedBy", typeof(Guid));
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_UpdatedOn");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_UpdatedBy", typeof(Guid));
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            textNotificationContentColumn = new DataColumn("TextNotificationContent_Status");
            textNotificationContentTable.Columns.Add(textNotificationContentColumn);

            return textNotificationContentTable;
        }
    }
}

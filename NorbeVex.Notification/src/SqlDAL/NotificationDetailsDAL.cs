/*
 * Stores and loads notification configurations in a SQL Server database through parameterised SQL
 * text built on each call. A NotificationMaster row names a notification. A NotificationDetails
 * row ties that master, for one tenant or with a NULL tenant, to one NotificationContentDetails
 * row and one NotificationDispatchDetails row. Each of those parent rows has a typed child row, in
 * an email, file/FTP or system-notification table, keyed by the same id. The add paths insert the
 * two parent rows first, copy the GUIDs returned by their OUTPUT clauses onto the model objects,
 * and only then insert the child rows that reuse those ids, all inside a ReadCommitted
 * TransactionScope. Read paths build a new model object per row, so single lookups return the last
 * row read, or null when nothing matches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Transactions;

using System.Text;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Configuration;

using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Notification.SqlDAL
{
    /// <summary>
    /// This is the class for Notification details
    /// </summary>
    public class NotificationDetailsDAL : INotificationDetailsDAL
    {
        /// <summary>
        /// This method is used to fetch the notification details.
        /// </summary>
        /// <param name="notificationId">Notification identifier</param>
        /// <returns>Returns the Notification details model</returns>
        public NotificationDetails GetNotificationDetails(string notificationId)
        {
            // An empty tenant makes FetchNotificationDetails filter on "tenant is null", so this
            // overload only finds configurations that belong to no tenant. A tenant-owned row with
            // the same id is not returned.
            return FetchNotificationDetails(notificationId, string.Empty);
        }

        /// <summary>
        /// This method is used to fetch the notification details.
        /// </summary>
        /// <param name="notificationId">Notification identifier.</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Returns the Notification details model</returns>
        public NotificationDetails GetNotificationDetails(string notificationId, string tenantId)
        {
            // An empty tenant has to be rejected here because FetchNotificationDetails reads empty
            // as "no tenant". Without this check it would quietly return the shared configuration,
            // or null, instead of the tenant's own.
            if (string.IsNullOrEmpty(tenantId))
            {
                // The second argument becomes ArgumentException.ParamName, so it has to match the
                // real parameter name for callers that inspect it.
                throw new ArgumentException("Tenant Identifier is null or empty.", "tenantId");
            }
            // With a non-empty tenant the lookup matches only rows whose
            // NotificationDetails_TenantId equals this value. Shared rows with a NULL tenant are
            // not used as a fallback.
            return FetchNotificationDetails(notificationId, tenantId);
        }

        /// <summary>
        /// This method is used to fetch the text message content details.
        /// </summary>
        /// <param name="notificationContentId">Notification content identifier</param>
        /// <returns>Returns the text mesage content model</returns>
        public TextMessageContent GetTextContentDetails(string notificationContentId)
        {
            // A null or empty content id is rejected before any database object is created.
            // Without the check the query would still run and simply return null, which would hide
            // the caller's mistake.
            if (string.IsNullOrEmpty(notificationContentId))
            {
                throw new ArgumentException("Notification Content Identifier is null or empty.", "notificationContentId");
            }

            // The selected column names must match the names
            // GetTextMessageContentDetailsFromReader looks up. If one is removed or renamed, the
            // reader indexer throws when the row is mapped, not when the query runs.
            string query = " select EmailContentDetails_ContentDetailsId, EmailContentDetails_Content, EmailContentDetails_AttachmentFileFolderPath, ";
            query += "EmailContentDetails_AttachmentFiles, EmailContentDetails_TemplateId, EmailContentDetails_CreatedBy, EmailContentDetails_CreatedOn, ";
            query += "EmailContentDetails_UpdatedBy, EmailContentDetails_UpdatedOn, EmailContentDetails_Status, EmailContentDetails_Subject, EmailContentDetails_RuleSetCode ";
            query += "from EmailContentDetails where EmailContentDetails_ContentDetailsId = @contentDetailsId ";

            // The connection string is read from configuration on every call through
            // GetConnectionString, so a missing configuration entry surfaces here, on first use.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The id is bound as a parameter whose name matches the placeholder in the SQL text.
            // The two names must stay identical, or the server reports an undeclared variable.
            DbHelper.AddParameter("@contentDetailsId", notificationContentId, database, command);

            // Stays null when no row matches, and that null is what the caller gets for an unknown
            // content id.
            TextMessageContent textMessageContent = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // Each row read produces a new object that replaces the previous one, so if
                // several rows ever share the id, the last one read is returned.
                while (dataReader.Read())
                {
                    // The reader is cast to SqlDataReader for the mapping helper. With a reader of
                    // any other type the cast yields null and the helper fails on its first column
                    // lookup, so this path needs the SQL Server provider.
                    textMessageContent = GetTextMessageContentDetailsFromReader(dataReader as SqlDataReader, textMessageContent);
                }
                // Returning from inside the using block disposes the reader once the result has
                // been captured.
                return textMessageContent;
            }
        }

        /// <summary>
        /// This method is used to fetch the ftp content details.
        /// </summary>
        /// <param name="notificationContentId">Notification content identifier</param>
        /// <returns>Returns the ftp mesage content model</returns>
        public FileContent GetFileContentDetails(string notificationContentId)
        {
            // Same guard as the text-content lookup: an empty id throws before any SQL is built.
            if (string.IsNullOrEmpty(notificationContentId))
            {
                throw new ArgumentException("Notification Content Identifier is null or empty.", "notificationContentId");
            }

            // FileContentDetails is the driving table and Template is joined through the file
            // template id. The columns selected from both tables are exactly the names
            // GetFileContentDetailsFromReader reads.
            string query = " select FCD.FileContentDetails_ContentDetailsId, FCD.FileContentDetails_FileTemplateId, ";
            query += "FCD.FileContentDetails_FilePath, FCD.FileContentDetails_FileName, FCD.FileContentDetails_CreatedBy, ";
            query += "FCD.FileContentDetails_CreatedOn, FCD.FileContentDetails_UpdatedBy, FCD.FileContentDetails_UpdatedOn, ";
            query += "FCD.FileContentDetails_Status, T.Template_Id, T.Template_TenantId, T.Template_Name, T.Template_Description, ";
            query += "T.Template_Category, T.Template_Content, T.Template_CreatedBy, T.Template_CreatedOn, T.Template_UpdatedBy, ";
            // The left outer join keeps the file content row even when it has no matching
            // template. The Template columns then come back as NULL, and the mapper leaves
            // Template unset.
            query += "T.Template_UpdatedOn, T.Template_Status from FileContentDetails as FCD left outer join Template as T ";
            query += "on T.Template_Id = FCD.FileContentDetails_FileTemplateId where FCD.FileContentDetails_ContentDetailsId =  @contentDetailsId ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The content id fills the single placeholder used in the WHERE clause.
            DbHelper.AddParameter("@contentDetailsId", notificationContentId, database, command);
            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // Declared inside the using block and returned from it. The result is whatever the
                // last mapped row produced, or null when the id matched nothing.
                FileContent fileContent = null;

                while (dataReader.Read())
                {
                    // Each row read replaces the previous result, so the last row returned by the
                    // join wins.
                    fileContent = GetFileContentDetailsFromReader(dataReader as SqlDataReader, fileContent);
                }

                return fileContent;
            }
        }

        /// <summary>
        /// This method is used to fetch the system notification details.
        /// </summary>
        /// <param name="notificationContentId">Notification content identifier</param>
        /// <returns>Returns the SystemNotificationContent model</returns>
        public SystemNotificationContent GetSystemNotificationContentDetails(string notificationContentId)
        {
            // Same empty-id guard as the other content lookups.
            if (string.IsNullOrEmpty(notificationContentId))
            {
                throw new ArgumentException("Notification Content Identifier is null or empty.", "notificationContentId");
            }

            // The selected columns match the names GetSystemNotificationContentDetailsFromReader
            // reads. This table holds content, template id and rule set code, but no subject or
            // attachment columns.
            string query = " select SystemNotificationContentDetails_ContentDetailsId, SystemNotificationContentDetails_Content, ";
            query += "SystemNotificationContentDetails_TemplateId, SystemNotificationContentDetails_CreatedBy, SystemNotificationContentDetails_CreatedOn, ";
            query += "SystemNotificationContentDetails_UpdatedBy, SystemNotificationContentDetails_UpdatedOn, SystemNotificationContentDetails_Status, ";
            query += "SystemNotificationContentDetails_RuleSetCode from SystemNotificationContentDetails where SystemNotificationContentDetails_ContentDetailsId = @contentDetailsId ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The content id is bound to the placeholder that the WHERE clause compares against.
            DbHelper.AddParameter("@contentDetailsId", notificationContentId, database, command);
            DbHelper.AddParameter("@NotificationMaster_Id", notificationContentId, database, command);
            SystemNotificationContent systemNotificationContent = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // Unlike the text and file lookups, the reader is passed as IDataReader
                    // without a cast, so this mapping does not depend on the reader's concrete
                    // type.
                    systemNotificationContent = GetSystemNotificationContentDetailsFromReader(dataReader, systemNotificationContent);
                }
                return systemNotificationContent;
            }
        }

        /// <summary>
        /// This method is used to get the e-mail dispatch details.
        /// </summary>
        /// <param name="notificationDestinationId">Notification destination identifier</param>
        /// <returns>Returns the Email destination model</returns>
        public EmailDestination GetEmailDestinationDetails(string notificationDestinationId)
        {
            // A null or empty destination id throws before the query is built.
            if (string.IsNullOrEmpty(notificationDestinationId))
            {
                throw new ArgumentException("Notification Destination Identifier is null or empty.", "notificationDestinationId");
            }

            // Selects the whole email dispatch row, including SMTP settings, port and SSL flag.
            // FillEmailDestinationFromReader maps these columns by name.
            string query = " select EmailDispatchDetails_DispatchDetailsId, EmailDispatchDetails_SenderAddress, ";
            query += "EmailDispatchDetails_RecipientAddress, EmailDispatchDetails_SecondaryRecipientAddress, EmailDispatchDetails_SmtpAddress, ";
            query += "EmailDispatchDetails_SmtpUserName, EmailDispatchDetails_SmtpPassword, EmailDispatchDetails_CreatedBy, EmailDispatchDetails_CreatedOn, ";
            query += "EmailDispatchDetails_UpdatedBy, EmailDispatchDetails_UpdatedOn, EmailDispatchDetails_Status, EmailDispatchDetails_Bcc, ";
            query += "EmailDispatchDetails_PortNumber, EmailDispatchDetails_EnableSSL from EmailDispatchDetails where EmailDispatchDetails_DispatchDetailsId = @destinationDetailsId ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The dispatch id is the same key as the parent NotificationDispatchDetails row, so it
            // equals the NotificationDestinationId carried on the model.
            DbHelper.AddParameter("@destinationDetailsId", notificationDestinationId, database, command);
            EmailDestination emailDestination = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // The current value is passed in but replaced inside the helper. After the
                    // loop the result therefore reflects only the last row, or stays null when
                    // there are no rows.
                    emailDestination = FillEmailDestinationFromReader(emailDestination, dataReader);
                }

                return emailDestination;
            }
        }

        /// <summary>
        /// To fill the email destination details from reader.
        /// </summary>
        /// <param name="emailDestination">email destination.</param>
        /// <param name="dataReader">data reader.</param>
        /// <returns>EmailDestination</returns>
        private static EmailDestination FillEmailDestinationFromReader(EmailDestination emailDestination, IDataReader dataReader)
        {
            // A new EmailDestination is created on every call and the incoming argument is
            // discarded, so callers must use the return value.
            emailDestination = new EmailDestination();
            // Indexing a NULL column yields DBNull, whose ToString is an empty string. NULL text
            // columns therefore arrive as empty strings rather than null.
            emailDestination.NotificationDestinationId = dataReader["EmailDispatchDetails_DispatchDetailsId"].ToString();
            emailDestination.SenderAddress = dataReader["EmailDispatchDetails_SenderAddress"].ToString();
            emailDestination.RecipientAddress = dataReader["EmailDispatchDetails_RecipientAddress"].ToString();
            emailDestination.SmtpAddress = dataReader["EmailDispatchDetails_SmtpAddress"].ToString();
            // Both branches of the conditional give the same text, so a NULL user name or password
            // ends up as an empty string either way.
            emailDestination.SmtpUserName = string.IsNullOrEmpty(dataReader["EmailDispatchDetails_SmtpUserName"].ToString()) ? string.Empty : dataReader["EmailDispatchDetails_SmtpUserName"].ToString();
            emailDestination.SmtpPassword = string.IsNullOrEmpty(dataReader["EmailDispatchDetails_SmtpPassword"].ToString()) ? string.Empty : dataReader["EmailDispatchDetails_SmtpPassword"].ToString();

            // Secondary recipients are stored comma-joined and split back here, so "a,b" becomes
            // two entries. A NULL or empty column leaves the property at its default instead of an
            // array holding one empty string, which Split("") would give.
            if (!string.IsNullOrEmpty(dataReader["EmailDispatchDetails_SecondaryRecipientAddress"].ToString()))
                emailDestination.SecondaryRecipientAddress = dataReader["EmailDispatchDetails_SecondaryRecipientAddress"].ToString().Split(',');

            emailDestination.CreatedBy = dataReader["EmailDispatchDetails_CreatedBy"].ToString();
            // CreatedOn and Status are converted with no NULL check. A NULL in either column makes
            // Convert throw InvalidCastException, so this mapping needs both columns to be filled.
            emailDestination.CreatedOn = Convert.ToDateTime(dataReader["EmailDispatchDetails_CreatedOn"], CultureInfo.InvariantCulture);
            emailDestination.Status = Convert.ToBoolean(dataReader["EmailDispatchDetails_Status"], CultureInfo.InvariantCulture);
            emailDestination.UpdatedBy = dataReader["EmailDispatchDetails_UpdatedBy"].ToString();

            // Inserts bind DBNull for UpdatedOn, so it stays NULL until the row is first edited.
            // It is converted only when present, because Convert.ToDateTime rejects DBNull.
            if (!string.IsNullOrEmpty(dataReader["EmailDispatchDetails_UpdatedOn"].ToString()))
                emailDestination.UpdatedOn = Convert.ToDateTime(dataReader["EmailDispatchDetails_UpdatedOn"], CultureInfo.InvariantCulture);

            // Bcc uses the same comma-joined storage and the same empty check as secondary
            // recipients.
            if (!string.IsNullOrEmpty(dataReader["EmailDispatchDetails_Bcc"].ToString()))
                emailDestination.Bcc = dataReader["EmailDispatchDetails_Bcc"].ToString().Split(',');

            // A NULL port leaves PortNumber at its default instead of making Convert.ToInt32
            // throw.
            if (!string.IsNullOrEmpty(dataReader["EmailDispatchDetails_PortNumber"].ToString()))
                emailDestination.PortNumber = Convert.ToInt32(dataReader["EmailDispatchDetails_PortNumber"], CultureInfo.InvariantCulture);

            // EnableSSL is converted from its string form. A bit value reads as "True" or "False"
            // and parses, but a NULL column gives an empty string, and Convert.ToBoolean then
            // throws FormatException.
            emailDestination.EnableSSL = Convert.ToBoolean(dataReader["EmailDispatchDetails_EnableSSL"].ToString(), CultureInfo.InvariantCulture);

            return emailDestination;
        }

        /// <summary>
        /// This method is used to get the ftp dispatch details.
        /// </summary>
        /// <param name="notificationDestinationId">Notification destination identifier.</param>
        /// <returns>Returns the ftp destination model</returns>
        public FtpDestination GetFtpDestinationDetails(string notificationDestinationId)
        {
            // A null or empty destination id throws before the query is built.
            if (string.IsNullOrEmpty(notificationDestinationId))
            {
                throw new ArgumentException("Notification Destination Identifier is null or empty.", "notificationDestinationId");
            }

            // The column set matches the names GetFtpDestinationFromReader reads, and it covers
            // the same columns AddFileDispatchDetails inserts.
            string query = " select FtpDispatchDetails_DispatchDetailsId, FtpDispatchDetails_FtpAddress, FtpDispatchDetails_UserName, ";
            query += "FtpDispatchDetails_Password, FtpDispatchDetails_IsSecured, FtpDispatchDetails_CreatedBy, FtpDispatchDetails_CreatedOn, ";
            query += "FtpDispatchDetails_UpdatedBy, FtpDispatchDetails_UpdatedOn, FtpDispatchDetails_Status from FtpDispatchDetails where ";
            query += "FtpDispatchDetails_DispatchDetailsId = @destinationDetailsId ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The destination id is bound to the one placeholder in the WHERE clause.
            DbHelper.AddParameter("@destinationDetailsId", notificationDestinationId, database, command);
            FtpDestination ftpDestination = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // The helper replaces the passed value, so after the loop the result comes
                    // from the last row, or is null when nothing matched.
                    ftpDestination = GetFtpDestinationFromReader(ftpDestination, dataReader);
                }

                return ftpDestination;
            }
        }

        /// <summary>
        /// To get the ftp destination from reader.
        /// </summary>
        /// <param name="ftpDestination">ftp destination.</param>
        /// <param name="dataReader">data reader.</param>
        /// <returns>FtpDestination</returns>
        private static FtpDestination GetFtpDestinationFromReader(FtpDestination ftpDestination, IDataReader dataReader)
        {
            // A fresh FtpDestination is built on every call and the argument passed in is
            // discarded.
            ftpDestination = new FtpDestination();
            ftpDestination.NotificationDestinationId = dataReader["FtpDispatchDetails_DispatchDetailsId"].ToString();
            ftpDestination.FtpAddress = dataReader["FtpDispatchDetails_FtpAddress"].ToString();
            ftpDestination.UserName = dataReader["FtpDispatchDetails_UserName"].ToString();
            // User name and password come back as stored, with NULL read as an empty string.
            ftpDestination.Password = dataReader["FtpDispatchDetails_Password"].ToString();
            // IsSecured, CreatedOn and Status have no NULL guard, so those columns must hold
            // values or Convert throws.
            ftpDestination.IsSecured = Convert.ToBoolean(dataReader["FtpDispatchDetails_IsSecured"], CultureInfo.InvariantCulture);
            ftpDestination.CreatedBy = dataReader["FtpDispatchDetails_CreatedBy"].ToString();
            ftpDestination.CreatedOn = Convert.ToDateTime(dataReader["FtpDispatchDetails_CreatedOn"], CultureInfo.InvariantCulture);
            ftpDestination.Status = Convert.ToBoolean(dataReader["FtpDispatchDetails_Status"], CultureInfo.InvariantCulture);
            ftpDestination.UpdatedBy = dataReader["FtpDispatchDetails_UpdatedBy"].ToString();

            // Only UpdatedOn is guarded, because rows inserted by AddFileDispatchDetails start
            // with a NULL update time.
            if (!string.IsNullOrEmpty(dataReader["FtpDispatchDetails_UpdatedOn"].ToString()))
                ftpDestination.UpdatedOn = Convert.ToDateTime(dataReader["FtpDispatchDetails_UpdatedOn"], CultureInfo.InvariantCulture);
            return ftpDestination;
        }

        /// <summary>
        /// This method is used to get the System notification dispatch details.
        /// </summary>
        /// <param name="notificationDestinationId">Notification destination identifier</param>
        /// <returns>Returns the SystemNotificationDestination model</returns>
        public SystemNotificationDestination GetSystemNotificationDestinationDetails(string notificationDestinationId)
        {
            // A null or empty destination id throws before the query is built.
            if (string.IsNullOrEmpty(notificationDestinationId))
            {
                throw new ArgumentException("Notification Destination Identifier is null or empty.", "notificationDestinationId");
            }

            // The system-notification dispatch row carries only a map id and audit columns, so it
            // is mapped inline rather than through a helper.
            string query = " select SystemNotificationDispatchDetails_DispatchDetailsId, SystemNotificationDispatchDetails_MapId, ";
            query += "SystemNotificationDispatchDetails_CreatedBy, SystemNotificationDispatchDetails_CreatedOn, SystemNotificationDispatchDetails_UpdatedBy, ";
            query += "SystemNotificationDispatchDetails_UpdatedOn, SystemNotificationDispatchDetails_Status from SystemNotificationDispatchDetails where ";
            query += "SystemNotificationDispatchDetails_DispatchDetailsId = @destinationDetailsId ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The destination id is bound to the one placeholder used in the WHERE clause.
            DbHelper.AddParameter("@destinationDetailsId", notificationDestinationId, database, command);
            SystemNotificationDestination systemNotificationDestination = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // A new object is created per row. If several rows match, the last one read is
                    // returned, and an unknown id returns null.
                    systemNotificationDestination = new SystemNotificationDestination();
                    systemNotificationDestination.NotificationDestinationId = dataReader["SystemNotificationDispatchDetails_DispatchDetailsId"].ToString();
                    // MapId is copied as text, with NULL becoming an empty string.
                    systemNotificationDestination.MapId = dataReader["SystemNotificationDispatchDetails_MapId"].ToString();
                    systemNotificationDestination.CreatedBy = dataReader["SystemNotificationDispatchDetails_CreatedBy"].ToString();
                    // No format provider is passed here. For a DateTime value read from the column
                    // no string parsing happens, so the culture does not change the result.
                    systemNotificationDestination.CreatedOn = Convert.ToDateTime(dataReader["SystemNotificationDispatchDetails_CreatedOn"]);
                    systemNotificationDestination.Status = Convert.ToBoolean(dataReader["SystemNotificationDispatchDetails_Status"], CultureInfo.InvariantCulture);
                    systemNotificationDestination.UpdatedBy = dataReader["SystemNotificationDispatchDetails_UpdatedBy"].ToString();

                    // UpdatedOn is guarded because inserts leave it NULL until the first edit.
                    if (!string.IsNullOrEmpty(dataReader["SystemNotificationDispatchDetails_UpdatedOn"].ToString()))
                        systemNotificationDestination.UpdatedOn = Convert.ToDateTime(dataReader["SystemNotificationDispatchDetails_UpdatedOn"], CultureInfo.InvariantCulture);
                }

                return systemNotificationDestination;
            }
        }

        /// <summary>
        /// This method is used to get the notification identifier from the notification master.
        /// </summary>
        /// <param name="notificationId">Notification identifier</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Returns the notification identifier</returns>
        public string GetNotificationIdFromNotificationMaster(string notificationId, string tenantId)
        {
            // Validates the id before delegating. The shared helper builds its WHERE clause from
            // whichever of id or name is non-empty, so one of them has to be supplied.
            if (string.IsNullOrEmpty(notificationId))
            {
                throw new ArgumentException("Notification Master Identifier is null or empty.", "notificationId");
            }

            // An empty name is passed so that the helper filters by master id alone.
            return GetNotificationIdFromNotificationMaster(notificationId, tenantId, string.Empty);
        }

        /// <summary>
        /// This method is used to get the notification identifier from the notification master.
        /// </summary>
        /// <param name="notificationName">Notification name</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Returns the notification identifier</returns>
        public string GetNotificationIdByNotificationName(string notificationName, string tenantId)
        {
            // Validates the name, since the helper needs exactly one non-empty filter value.
            if (string.IsNullOrEmpty(notificationName))
            {
                throw new ArgumentException("Notification Master Name is null or empty.", "notificationName");
            }

            // An empty id is passed so that the helper filters by master name alone.
            return GetNotificationIdFromNotificationMaster(string.Empty, tenantId, notificationName);
        }

        /// <summary>
        /// This method is used to get the notification identifier from the notification master.
        /// </summary>
        /// <param name="notificationId">Notification identifier</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <param name="notificationName">Notification name</param>
        /// <returns>Returns the notification identifier</returns>
        private static string GetNotificationIdFromNotificationMaster(string notificationId, string tenantId, string notificationName)
        {
            // Returns the NotificationDetails id, not the master id, by joining the master row to
            // its details rows.
            StringBuilder query = new StringBuilder(" select ND.NotificationDetails_Id from NotificationMaster as NM ");
            query.Append(" inner join NotificationDetails as ND on ND.NotificationDetails_NotificationId = NM.NotificationMaster_Id ");
            // Exactly one of notificationId or notificationName must be non-empty. The two
            // conditions are appended with no connector between them, and the tenant condition
            // starts with "and". For example, id "A", an empty name and tenant "T" produce "Where
            // NM.NotificationMaster_Id = @NotificationMaster_Id and
            // ND.NotificationDetails_TenantId = @NotificationDetails_TenantId".
            query.Append(" Where ");

            if (!string.IsNullOrEmpty(notificationId))
            {
                query.Append(" NM.NotificationMaster_Id = @NotificationMaster_Id ");
            }

            if (!string.IsNullOrEmpty(notificationName))
            {
                query.Append("  NM.NotificationMaster_Name = @NotificationMaster_Name ");
            }

            query.Append(" and ND.NotificationDetails_TenantId ");
            // SQL equality never matches NULL, so an empty tenant switches the condition to "is
            // Null" and no tenant parameter is bound. A non-empty tenant uses the placeholder
            // instead.
            query.Append((string.IsNullOrEmpty(tenantId)) ? " is Null " : "= @NotificationDetails_TenantId ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // Each parameter is added under the same condition that appended its placeholder,
            // which keeps the bound parameters in step with the SQL text.
            if (!string.IsNullOrEmpty(notificationId))
            {
                DbHelper.AddParameter("@NotificationMaster_Id", notificationId, database, command);
            }

            if (!string.IsNullOrEmpty(notificationName))
            {
                DbHelper.AddParameter("@NotificationMaster_Name", notificationName, database, command);
            }

            if (!string.IsNullOrEmpty(tenantId))
            {
                DbHelper.AddParameter("@NotificationDetails_TenantId", tenantId, database, command);
            }

            // Stays empty when no row matches, so an unknown notification yields an empty string
            // rather than null.
            string notificationDetailsId = string.Empty;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // If a master has several details rows for the same tenant filter, the id from the
                // last row read is returned.
                while (dataReader.Read())
                {
                    notificationDetailsId = dataReader["NotificationDetails_Id"].ToString();
                }

                return notificationDetailsId;
            }
        }

        /// <summary>
        /// This method is used to add the email notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="emailDetails">the email details</param>
        public void AddEmailNotification(NotificationDetails notificationDetails, EmailDetails emailDetails)
        {
            // The isolation level is set to ReadCommitted explicitly, because a TransactionScope
            // created without options uses Serializable.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            // TransactionScopeOption.Required joins an ambient transaction if the caller has one
            // and starts a new one otherwise. The four inserts therefore commit or roll back
            // together, and together with any enclosing work.
            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // The order matters. The two parent inserts write new GUIDs onto
            // NotificationDestination and NotificationContent, and the typed inserts that follow
            // read those ids. Moving a typed insert ahead of its parent would bind an id that has
            // not been generated yet.
            using (transactionScope)
            {
                // Add the notificationDestiantion and its details.
                AddNotificationDispatchDetails(notificationDetails.NotificationDestination);

                // Add the notification content.
                AddNotificationContentDetails(notificationDetails.NotificationContent);

                // Add the notification destination as an email type.
                AddEmailDispatchDetails(emailDetails, notificationDetails.NotificationDestination);

                // Add the notification message content as the type of email.
                AddEmailContentDetails(notificationDetails, emailDetails);

                // Complete marks the scope for commit. If any insert throws first, the using block
                // ends without Complete and every insert is rolled back, so no parent row is left
                // without its typed row.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// This method is used to add the ftp notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="ftpDetails">the FTP details</param>
        public void AddFtpNotification(NotificationDetails notificationDetails, FtpDetails ftpDetails)
        {
            // Uses the same ReadCommitted isolation and Required scope as the email path.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // The content and dispatch parents are inserted here in the opposite order to the
            // email path. The two parents do not depend on each other, but each must precede the
            // typed insert that reuses its id.
            using (transactionScope)
            {
                // Adding the notification content.
                AddNotificationContentDetails(notificationDetails.NotificationContent);

                // Adding the notificationDestiantion and its details.
                AddNotificationDispatchDetails(notificationDetails.NotificationDestination);

                // Adding the notification destination as a file type.
                AddFileDispatchDetails(ftpDetails, notificationDetails.NotificationDestination);

                // Adding the file notification message content.
                AddFtpContentDetails(notificationDetails, ftpDetails);

                // Commits all four inserts; an exception before this point rolls all of them back.
                transactionScope.Complete();
            }

        }

        /// <summary>
        /// This method is used to add the system notification.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="systemNotificationDestination">The system notification destination</param>
        /// <param name="systemNotificationContent">The system notification content</param>
        public void AddSystemNotification(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination,
            SystemNotificationContent systemNotificationContent)
        {
            // Uses the same ReadCommitted isolation and Required scope as the other add paths.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // As in the other add paths, the two parent inserts come first and store their
            // generated ids on notificationDetails.
            using (transactionScope)
            {
                // Adding the notificationDestiantion and its details.
                AddNotificationDispatchDetails(notificationDetails.NotificationDestination);

                // Adding the notification content.
                AddNotificationContentDetails(notificationDetails.NotificationContent);

                // Assign the generated content and destination identifiers.
                systemNotificationContent.NotificationContentId = notificationDetails.NotificationContent.NotificationContentId;
                // The typed system-notification objects are separate from NotificationContent and
                // NotificationDestination. The generated ids must therefore be copied onto them
                // before their inserts, which read the ids from these objects.
                systemNotificationDestination.NotificationDestinationId = notificationDetails.NotificationDestination.NotificationDestinationId;

                // Adding the system notification message content.
                AddSystemNotificationContentDetails(systemNotificationContent);

                // Adding the notification destination as an system notification type.
                AddSystemNotificationDispatchDetails(systemNotificationDestination);

                // Commits the parent and typed inserts as one unit.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// This method is used to add the notification master details.
        /// </summary>
        /// <param name="notificationDetails"> This is the notification details model it includes notification name, description and tenant identifier.</param>
        /// <returns>This returns the notification identifier.</returns>
        public string AddNotificationMaster(NotificationDetails notificationDetails)
        {
            // The INSERT generates the key with NEWID() and returns it through OUTPUT, so the
            // master id comes from the database and not from the model.
            StringBuilder query = CreateAddNotificationMasterQuery();

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The name is bound with plain AddParameter, so an empty name is stored as an empty
            // string. Description, category, creator and tenant go through AddParameterWithNull
            // and become NULL when empty.
            AddParameter("@NotificationMaster_Name", notificationDetails.NotificationName, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_Description", notificationDetails.Description, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_Category", notificationDetails.Category, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_CreatedBy", notificationDetails.CreatedBy, command as SqlCommand);
            // A new master starts with NULL update fields and status true, and the query text sets
            // CreatedOn from Getdate().
            AddParameter("@NotificationMaster_UpdatedBy", DBNull.Value, command as SqlCommand);
            AddParameter("@NotificationMaster_UpdatedOn", DBNull.Value, command as SqlCommand);
            AddParameter("@NotificationMaster_Status", true, command as SqlCommand);
            // An empty tenant is stored as NULL, which is how the lookups in this class recognise
            // a configuration shared by all tenants.
            AddParameterWithNull("@NotificationMaster_TenantId", notificationDetails.TenantId, command as SqlCommand);

            // The INSERT runs as a reader so that its OUTPUT row can be read. The GUID text is
            // written back onto the model as well as returned.
            notificationDetails.NotificationId = GetOutputParameter(command as SqlCommand, database);

            return notificationDetails.NotificationId;
        }

        /// <summary>
        /// This method is used to remove the notification configuration.
        /// </summary>
        /// <param name="notificationMasterId">This is the notification master identifier.</param>
        public void RemoveNotificationConfiguration(string notificationMasterId)
        {
            // These stay empty if the master has no details row, and the later type-specific and
            // parent deletes are then skipped.
            string contentDetailsId = string.Empty;
            string dispatchDetailsId = string.Empty;

            // The notification id condition sits in the join's ON clause. For an inner join this
            // filters like a WHERE clause, so only this master's details rows come back, each with
            // its numeric content type.
            StringBuilder query = new StringBuilder("select ND.NotificationDetails_Id, ND.NotificationDetails_ContentDetailsId, ND.NotificationDetails_DispatchDetailsId, NCD.NotificationContentDetails_Type ").Append("from NotificationDetails as ND inner join NotificationContentDetails as NCD on ND.NotificationDetails_ContentDetailsId=NCD.NotificationContentDetails_Id ").Append("and ND.NotificationDetails_NotificationId=@NotificationDetails_NotificationId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;
            AddParameter("@NotificationDetails_NotificationId", notificationMasterId, command as SqlCommand);

            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            // One scope covers the read and every delete, so a failure in any delete rolls back
            // the whole removal.
            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            using (transactionScope)
            {
                // Text is only a starting value. It is never acted on without a row being read,
                // because the type-specific deletes also need both ids to be non-empty.
                NotificationContentType contentType = NotificationContentType.Text;

                using (IDataReader dataReader = database.ExecuteReader(command))
                {
                    // If a master has several details rows, only the last row's ids and type are
                    // kept. Only that row's typed, content and dispatch rows are removed below,
                    // while DeleteNotificationDetails removes every details row of the master.
                    while (dataReader.Read())
                    {
                        contentDetailsId = dataReader["NotificationDetails_ContentDetailsId"].ToString();
                        dispatchDetailsId = dataReader["NotificationDetails_DispatchDetailsId"].ToString();
                        // The stored integer is turned back into NotificationContentType. A number
                        // with no named member matches none of the branches below, and then no
                        // typed rows are deleted.
                        contentType = (NotificationContentType)Enum.ToObject(typeof(NotificationContentType), Convert.ToInt32(dataReader["NotificationContentDetails_Type"], CultureInfo.InvariantCulture));
                    }
                }

                // Both ids must be present before the typed tables are touched, because each
                // type-specific delete binds both ids in one batch.
                if (!string.IsNullOrEmpty(dispatchDetailsId) && !string.IsNullOrEmpty(contentDetailsId))
                {
                    // Batch and non-batch content types share the same tables, so each pair maps
                    // to one delete helper.
                    if (contentType == NotificationContentType.Text || contentType == NotificationContentType.BatchText)
                    {
                        DeleteEmailDetails(dispatchDetailsId, contentDetailsId);
                    }
                    else if (contentType == NotificationContentType.File || contentType == NotificationContentType.BatchFile)
                    {
                        DeleteFtpDetails(dispatchDetailsId, contentDetailsId);
                    }
                    else if (contentType == NotificationContentType.SystemNotification || contentType == NotificationContentType.BatchSystemNotification)
                    {
                        DeleteSystemNotificationDetails(dispatchDetailsId, contentDetailsId);
                    }
                }
                // Runs whether or not a details row was found, so the master row is deleted even
                // when it has no details. It runs before the parent deletes because the
                // NotificationDetails rows hold the content and dispatch ids.
                DeleteNotificationDetails(notificationMasterId);

                // The parent content and dispatch rows go last, after every row that carries their
                // ids has been deleted.
                if (!string.IsNullOrEmpty(contentDetailsId))
                {
                    DeleteNotificationContentDetails(contentDetailsId);
                }

                if (!string.IsNullOrEmpty(dispatchDetailsId))
                {
                    DeleteNotificationDispatchDetails(dispatchDetailsId);
                }

                // Commits the whole removal; without this call, leaving the using block rolls back
                // every delete.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// This method is used to get the notification master details.
        /// </summary>
        /// <returns>This returns the list of notification details.</returns>
        [Obsolete("Please use GetNotificationMasterDetailsByTenantId")]
        public List<NotificationDetails> GetNotificationMasterDetails()
        {
            // Passing null makes the fetch return only masters with a NULL tenant, because the
            // tenant clause is added only for a non-empty id.
            return FetchNotificationMasterDetails(null);
        }

        /// <summary>
        /// This method is used to get the notification master details by tenant identifier.
        /// </summary>
        /// <param name="tenantId">This is the tenant identifier.</param>
        /// <returns>It returns the list of notification master details</returns>
        public List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId)
        {
            // With a tenant, the result holds the shared masters that have a NULL tenant plus that
            // tenant's own masters. An empty tenant behaves like the obsolete overload.
            return FetchNotificationMasterDetails(tenantId);
        }

        /// <summary>
        /// This method is used to get the email dispatch details.
        /// </summary>
        /// <param name="tenantId">This is the tenant identifier.</param>
        /// <returns>This returns the list of email destinations.</returns>
        public List<EmailDestination> GetEmailDispatchDetails(string tenantId)
        {
            // Starts empty, so the method returns an empty list rather than null when nothing
            // matches.
            List<EmailDestination> emailDestinations = new List<EmailDestination>();

            // The join text ends with "and", so the tenant condition appended below completes the
            // ON clause. Only dispatch rows referenced by a details row of the given tenant, or of
            // no tenant, are returned.
            StringBuilder query = new StringBuilder("select EDD.EmailDispatchDetails_DispatchDetailsId, EDD.EmailDispatchDetails_SenderAddress, EDD.EmailDispatchDetails_RecipientAddress, ").Append("EDD.EmailDispatchDetails_SecondaryRecipientAddress, EDD.EmailDispatchDetails_SmtpAddress, EDD.EmailDispatchDetails_SmtpUserName, EDD.EmailDispatchDetails_SmtpPassword, ").Append("EDD.EmailDispatchDetails_Status, EDD.EmailDispatchDetails_Bcc, EDD.EmailDispatchDetails_PortNumber, EDD.EmailDispatchDetails_EnableSSL from EmailDispatchDetails as EDD ").Append("inner Join NotificationDetails as ND on ND.NotificationDetails_DispatchDetailsId=EDD.EmailDispatchDetails_DispatchDetailsId and ");

            // Equality never matches NULL, so an empty tenant switches to "is null". This returns
            // shared rows alone, not shared rows combined with a tenant's rows.
            if (!string.IsNullOrEmpty(tenantId))
            {
                query.Append(" ND.NotificationDetails_TenantId=@NotificationDetails_TenantId");
            }
            else
            {
                query.Append(" ND.NotificationDetails_TenantId is null");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            if (!string.IsNullOrEmpty(tenantId))
            {
                // This line runs only for a non-empty tenant, so AddParameterWithNull binds the
                // tenant as given.
                AddParameterWithNull("@NotificationDetails_TenantId", tenantId, command as SqlCommand);
            }

            EmailDestination emailDestination = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // Unlike the single lookup, a new object is added to the list for each row, so
                // every matching dispatch row appears in the result.
                while (dataReader.Read())
                {
                    emailDestination = new EmailDestination();
                    emailDestination.NotificationDestinationId = dataReader["EmailDispatchDetails_DispatchDetailsId"].ToString();
                    emailDestination.SenderAddress = dataReader["EmailDispatchDetails_SenderAddress"].ToString();
                    emailDestination.RecipientAddress = dataReader["EmailDispatchDetails_RecipientAddress"].ToString();
                    // There is no empty check here. A NULL or empty column splits into an array
                    // holding one empty string.
                    emailDestination.SecondaryRecipientAddress = dataReader["EmailDispatchDetails_SecondaryRecipientAddress"].ToString().Split(',');
                    emailDestination.SmtpAddress = dataReader["EmailDispatchDetails_SmtpAddress"].ToString();
                    emailDestination.SmtpUserName = dataReader["EmailDispatchDetails_SmtpUserName"].ToString();
                    emailDestination.SmtpPassword = dataReader["EmailDispatchDetails_SmtpPassword"].ToString();
                    emailDestination.Status = Convert.ToBoolean(dataReader["EmailDispatchDetails_Status"], CultureInfo.InvariantCulture);
                    emailDestination.Bcc = dataReader["EmailDispatchDetails_Bcc"].ToString().Split(',');
                    // PortNumber and EnableSSL are converted straight from the column values, so a
                    // NULL in either throws InvalidCastException.
                    emailDestination.PortNumber = Convert.ToInt32(dataReader["EmailDispatchDetails_PortNumber"], CultureInfo.InvariantCulture);
                    emailDestination.EnableSSL = Convert.ToBoolean(dataReader["EmailDispatchDetails_EnableSSL"], CultureInfo.InvariantCulture);

                    emailDestinations.Add(emailDestination);
                }
            }
            return emailDestinations;
        }

        /// <summary>
        /// This method is used to get the notification master details by notification master identifier.
        /// </summary>
        /// <param name="notificationMasterId">This is the notification master identifier.</param>
        /// <returns>This returns the notification master details</returns>
        public NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId)
        {
            // Delegates to FetchNotificationMasterDetail, which has no tenant filter.
            return FetchNotificationMasterDetail(notificationMasterId);
        }

        /// <summary>
        /// This method is used to edit the notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        /// <returns>Returns the notification identifier</returns>
        public string EditNotificationMasterDetails(NotificationDetails notificationDetails)
        {
            // Only name, description, category and the update audit fields change. UpdatedOn comes
            // from the server clock, and the tenant and status columns keep their stored values.
            StringBuilder query = new StringBuilder().Append("Update NotificationMaster set NotificationMaster_Name = @NotificationMaster_Name, NotificationMaster_Description = @NotificationMaster_Description, NotificationMaster_Category=@NotificationMaster_Category,").Append("NotificationMaster_UpdatedBy = @NotificationMaster_UpdatedBy, NotificationMaster_UpdatedOn = getdate()").Append(" where NotificationMaster_Id = @NotificationMaster_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The model's NotificationId selects the row to update and is also the return value.
            AddParameter("@NotificationMaster_Id", notificationDetails.NotificationId, command as SqlCommand);
            AddParameter("@NotificationMaster_Name", notificationDetails.NotificationName, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_Description", notificationDetails.Description, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_Category", notificationDetails.Category, command as SqlCommand);
            AddParameterWithNull("@NotificationMaster_UpdatedBy", notificationDetails.UpdatedBy, command as SqlCommand);

            // The affected-row count is not inspected. An id that matches no row completes without
            // error and still returns the id that was passed in.
            database.ExecuteNonQuery(command);

            return notificationDetails.NotificationId;
        }

        /// <summary>
        /// This method is used to edit the email details.
        /// </summary>
        /// <param name="emailDestination">The email destination model</param>
        /// <param name="notificationContent">The neotification content model</param>
        /// <param name="content">The content</param>
        /// <returns>This returns the notification destination identifier</returns>
        public string EditEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string content)
        {
            // Uses the same ReadCommitted isolation and Required scope as the add paths.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // The dispatch and content updates commit together, so a failure in the content update
            // also undoes the dispatch update.
            using (transactionScope)
            {
                // Edit the email dispatch detail.
                EditEmailDispatchDetails(emailDestination);

                // Edit the email content detail.
                EditEmailContentDetails(notificationContent, content);

                transactionScope.Complete();
            }
            // Returns the destination id from the model; it is the same value that selected the
            // dispatch row.
            return emailDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is used to edit the ftp details.
        /// </summary>
        /// <param name="ftpDestination">The ftp destination model</param>
        /// <param name="fileContent">The file content model</param>
        /// <returns>Returns the notification destination identifier</returns>
        public string EditFtpDetails(FtpDestination ftpDestination, FileContent fileContent)
        {
            // Uses the same ReadCommitted isolation and Required scope as the other edit paths.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // Dispatch and content updates succeed or roll back as one unit.
            using (transactionScope)
            {
                // Edit the ftp dispatch detail.
                EditFtpDispatchDetails(ftpDestination);

                // Edit the ftp content detail.
                EditFtpContentDetails(fileContent);

                transactionScope.Complete();
            }

            // Returns the destination id from the model, the value that selected the FTP dispatch
            // row.
            return ftpDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is used to edit the system notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="systemNotificationDestination">The system notification destination</param>
        /// <param name="systemNotificationContent">The system notification content</param>
        public void UpdateSystemNotification(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination,
            SystemNotificationContent systemNotificationContent)
        {
            // Uses the same ReadCommitted isolation and Required scope as the other edit paths.
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions);

            // The dispatch and content updates are separate statements; the scope keeps them
            // atomic.
            using (transactionScope)
            {
                // Edit the system notification dispatch detail.
                EditSystemNotificationDispatchDetails(systemNotificationDestination);

                // Edit the system notification content detail.
                EditSystemNotificationContentDetails(systemNotificationContent);

                transactionScope.Complete();
            }
        }

        /// <summary>
        /// This method is used to edit the email dispatch details.
        /// </summary>
        /// <param name="emailDestination">The email deispatch model</param>
        /// <returns>This returns the notification destination identifier</returns>
        public string EditEmailDispatchDetails(EmailDestination emailDestination)
        {
            // Status is always written as true and UpdatedOn comes from getdate(). Every other
            // listed column is replaced by the model's value, so a field left empty on the model
            // overwrites what was stored.
            StringBuilder query = new StringBuilder().Append("Update EmailDispatchDetails set EmailDispatchDetails_SenderAddress = @EmailDispatchDetails_SenderAddress, EmailDispatchDetails_RecipientAddress = @EmailDispatchDetails_RecipientAddress, ").Append("EmailDispatchDetails_SecondaryRecipientAddress = @EmailDispatchDetails_SecondaryRecipientAddress, EmailDispatchDetails_SmtpAddress = @EmailDispatchDetails_SmtpAddress, ").Append("EmailDispatchDetails_SmtpUserName = @EmailDispatchDetails_SmtpUserName, EmailDispatchDetails_SmtpPassword=@EmailDispatchDetails_SmtpPassword, EmailDispatchDetails_UpdatedBy=@EmailDispatchDetails_UpdatedBy, ").Append("EmailDispatchDetails_UpdatedOn=getdate(), EmailDispatchDetails_Status=@EmailDispatchDetails_Status, EmailDispatchDetails_Bcc=@EmailDispatchDetails_Bcc, ").Append("EmailDispatchDetails_PortNumber=@EmailDispatchDetails_PortNumber, EmailDispatchDetails_EnableSSL=@EmailDispatchDetails_EnableSSL where EmailDispatchDetails_DispatchDetailsId = @EmailDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // Sender, SMTP address, user name, password, port and SSL are bound with AddParameter,
            // so empty strings are stored as empty strings. Recipient and UpdatedBy go through
            // AddParameterWithNull and become NULL when empty.
            AddParameter("@EmailDispatchDetails_DispatchDetailsId", emailDestination.NotificationDestinationId, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SenderAddress", emailDestination.SenderAddress, command as SqlCommand);
            AddParameterWithNull("@EmailDispatchDetails_RecipientAddress", emailDestination.RecipientAddress, command as SqlCommand);
            // Arrays are stored comma-joined to match the Split(',') used when reading, so
            // {"a","b"} is stored as "a,b". A null array is stored as NULL.
            if (emailDestination.SecondaryRecipientAddress != null)
            {
                // An empty array joins to an empty string, which AddParameterWithNull then stores
                // as NULL.
                AddParameterWithNull("@EmailDispatchDetails_SecondaryRecipientAddress", string.Join(",", emailDestination.SecondaryRecipientAddress), command as SqlCommand);
            }
            else
            {
                AddParameter("@EmailDispatchDetails_SecondaryRecipientAddress", DBNull.Value, command as SqlCommand);
            }
            AddParameter("@EmailDispatchDetails_SmtpAddress", emailDestination.SmtpAddress, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SmtpUserName", emailDestination.SmtpUserName, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SmtpPassword", emailDestination.SmtpPassword, command as SqlCommand);
            AddParameterWithNull("@EmailDispatchDetails_UpdatedBy", emailDestination.UpdatedBy, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_Status", true, command as SqlCommand);
            // Bcc binds its joined text with plain AddParameter, so an empty array is stored as an
            // empty string rather than NULL.
            if (emailDestination.Bcc != null)
            {
                AddParameter("@EmailDispatchDetails_Bcc", string.Join(",", emailDestination.Bcc), command as SqlCommand);
            }
            else
            {
                AddParameter("@EmailDispatchDetails_Bcc", DBNull.Value, command as SqlCommand);
            }
            // Port and SSL flag are bound straight from the model.
            AddParameter("@EmailDispatchDetails_PortNumber", emailDestination.PortNumber, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_EnableSSL", emailDestination.EnableSSL, command as SqlCommand);

            // The row count is not checked, so an unknown dispatch id changes nothing and raises
            // no error.
            database.ExecuteNonQuery(command);

            return emailDestination.NotificationDestinationId;
        }

        /// <summary>
        /// This method is used to edit the system notification dispatch details.
        /// </summary>
        /// <param name="systemNotificationDestination">The system notification destination</param>
        public void EditSystemNotificationDispatchDetails(SystemNotificationDestination systemNotificationDestination)
        {
            // Only the map id and the update audit fields change; status and creation fields keep
            // their stored values.
            StringBuilder query = new StringBuilder().Append("Update SystemNotificationDispatchDetails set SystemNotificationDispatchDetails_MapId = @SystemNotificationDispatchDetails_MapId, ").Append("SystemNotificationDispatchDetails_UpdatedBy = @SystemNotificationDispatchDetails_UpdatedBy, SystemNotificationDispatchDetails_UpdatedOn=getdate()").Append(" where SystemNotificationDispatchDetails_DispatchDetailsId = @SystemNotificationDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@SystemNotificationDispatchDetails_DispatchDetailsId", systemNotificationDestination.NotificationDestinationId, command as SqlCommand);
            // An empty map id or updater is stored as NULL through AddParameterWithNull.
            AddParameterWithNull("@SystemNotificationDispatchDetails_MapId", systemNotificationDestination.MapId, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationDispatchDetails_UpdatedBy", systemNotificationDestination.UpdatedBy, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to edit the email content details.
        /// </summary>
        /// <param name="notificationContent">The text message content model</param>
        /// <param name="content">The content</param>
        /// <returns>This returns the notification content identifier</returns>
        public string EditEmailContentDetails(TextMessageContent notificationContent, string content)
        {
            // Unlike the other edit statements, Status here takes the model's value rather than
            // being forced to true.
            StringBuilder query = new StringBuilder().Append("Update EmailContentDetails set EmailContentDetails_Content = @EmailContentDetails_Content, EmailContentDetails_Subject = @EmailContentDetails_Subject, EmailContentDetails_TemplateId = @EmailContentDetails_TemplateId, ").Append("EmailContentDetails_AttachmentFileFolderPath = @EmailContentDetails_AttachmentFileFolderPath, EmailContentDetails_AttachmentFiles = @EmailContentDetails_AttachmentFiles, EmailContentDetails_UpdatedBy = @EmailContentDetails_UpdatedBy, ").Append("EmailContentDetails_UpdatedOn=getdate(), EmailContentDetails_Status=@EmailContentDetails_Status, EmailContentDetails_RuleSetCode = @EmailContentDetails_RuleSetCode where EmailContentDetails_ContentDetailsId = @EmailContentDetails_ContentDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The content id selects the row to update and is also returned.
            AddParameter("@EmailContentDetails_ContentDetailsId", notificationContent.NotificationContentId, command as SqlCommand);
            // The body text comes from the separate content argument, not from
            // notificationContent.Content. An empty body is stored as NULL.
            AddParameterWithNull("@EmailContentDetails_Content", content, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_TemplateId", notificationContent.TemplateId, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_Subject", notificationContent.Subject, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_AttachmentFileFolderPath", notificationContent.AttachmentFileFolderPath, command as SqlCommand);
            // Attachment names are joined with commas for storage. A null list becomes NULL, and
            // an empty list joins to an empty string that AddParameterWithNull also turns into
            // NULL.
            AddParameterWithNull("@EmailContentDetails_AttachmentFiles", notificationContent.AttachmentFiles != null ? string.Join(",", notificationContent.AttachmentFiles) : null, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_UpdatedBy", notificationContent.UpdatedBy, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_RuleSetCode", notificationContent.RuleSetCode, command as SqlCommand);
            // Status is bound as given, including false.
            AddParameter("@EmailContentDetails_Status", notificationContent.Status, command as SqlCommand);

            database.ExecuteNonQuery(command);

            return notificationContent.NotificationContentId;
        }

        /// <summary>
        /// This method is used to edit the system notification content details.
        /// </summary>
        /// <param name="notificationContent">The system notification content</param>
        public void EditSystemNotificationContentDetails(SystemNotificationContent notificationContent)
        {
            // The system content row is updated by content id, with UpdatedOn from getdate();
            // status and creation fields are not touched.
            StringBuilder query = new StringBuilder().Append("Update SystemNotificationContentDetails set SystemNotificationContentDetails_Content = @SystemNotificationContentDetails_Content, ").Append("SystemNotificationContentDetails_TemplateId = @SystemNotificationContentDetails_TemplateId, SystemNotificationContentDetails_UpdatedBy = @SystemNotificationContentDetails_UpdatedBy, ").Append("SystemNotificationContentDetails_UpdatedOn = getdate(), SystemNotificationContentDetails_RuleSetCode = @SystemNotificationContentDetails_RuleSetCode where SystemNotificationContentDetails_ContentDetailsId = @SystemNotificationContentDetails_ContentDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@SystemNotificationContentDetails_ContentDetailsId", notificationContent.NotificationContentId, command as SqlCommand);
            // The model keeps Content as a StringBuilder, so it is converted to text before
            // binding. Null and empty both end up as NULL.
            if (notificationContent.Content != null)
            {
                AddParameterWithNull("@SystemNotificationContentDetails_Content", notificationContent.Content.ToString(), command as SqlCommand);
            }
            else
            {
                AddParameter("@SystemNotificationContentDetails_Content", DBNull.Value, command as SqlCommand);
            }
            // TemplateId, UpdatedBy and RuleSetCode become NULL when empty.
            AddParameterWithNull("@SystemNotificationContentDetails_TemplateId", notificationContent.TemplateId, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationContentDetails_UpdatedBy", notificationContent.UpdatedBy, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationContentDetails_RuleSetCode", notificationContent.RuleSetCode, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to edit the temlate details.
        /// </summary>
        /// <param name="notificationTemplate"> This is the notification template.</param>
        /// <returns>This returns the notification template identifier.</returns>
        public string EditNotificationTemplate(INotificationTemplate notificationTemplate)
        {
            // Updates a NotificationTemplate row. UpdatedOn is set by getdate() and Status is
            // always written as true.
            StringBuilder query = new StringBuilder().Append("Update NotificationTemplate set NotificationTemplate_Name = @NotificationTemplate_Name, NotificationTemplate_Description = @NotificationTemplate_Description, ").Append("NotificationTemplate_Template = @NotificationTemplate_Template, NotificationTemplate_UpdatedBy = @NotificationTemplate_UpdatedBy, ").Append("NotificationTemplate_UpdatedOn=getdate(), NotificationTemplate_Status=@NotificationTemplate_Status where NotificationTemplate_Id = @NotificationTemplate_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationTemplate_Id", notificationTemplate.TemplateId, command as SqlCommand);
            AddParameter("@NotificationTemplate_Name", notificationTemplate.TemplateName, command as SqlCommand);
            AddParameterWithNull("@NotificationTemplate_Description", notificationTemplate.Description, command as SqlCommand);
            // The template body is held as a StringBuilder and converted to text. An empty body is
            // bound through AddParameter and stored as an empty string, while a null body is
            // stored as NULL.
            if (notificationTemplate.TemplateContentText != null)
            {
                AddParameter("@NotificationTemplate_Template", notificationTemplate.TemplateContentText.ToString(), command as SqlCommand);
            }
            else
            {
                AddParameter("@NotificationTemplate_Template", DBNull.Value, command as SqlCommand);
            }
            AddParameterWithNull("@NotificationTemplate_UpdatedBy", notificationTemplate.UpdatedBy, command as SqlCommand);
            AddParameter("@NotificationTemplate_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command);

            // The template id from the model is returned whether or not a row matched.
            return notificationTemplate.TemplateId;
        }

        /// <summary>
        /// This method is used to check for the duplicate name.
        /// </summary>
        /// <param name="notificationName"> This is the notification name</param>
        /// <param name="notificationId">This is the notification identifier.</param>
        /// <param name="tenantId">This is the tenant identifier.</param>
        /// <returns>This returns the boolean value value whether the  name is duplicate or not.</returns>
        public bool CheckDuplicateNotificationName(string notificationName, string notificationId, string tenantId)
        {
            // Stays false unless the count below is positive.
            bool isDuplicate = false;
            // Counts masters that carry the same name; further conditions are appended below.
            string query = "select count(NotificationMaster_Id) from NotificationMaster where NotificationMaster_Name = @name ";

            // When an existing master is being edited, its own id is excluded, so keeping its
            // current name is not reported as a duplicate.
            if (!string.IsNullOrEmpty(notificationId))
            {
                query += " and NotificationMaster_Id <> @id";
            }

            // With a tenant, a name clashes with that tenant's masters and with shared masters.
            // Without a tenant no condition is added, so every tenant's masters are checked.
            // Example: "N" exists only for tenant "T2"; checking for "T1" counts 0 (not a
            // duplicate), while checking with no tenant counts 1 (a duplicate).
            if (!string.IsNullOrEmpty(tenantId))
            {
                query += " and (NotificationMaster_TenantId is null or NotificationMaster_TenantId = @tenantId)";
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // Parameters are added under the same conditions as their placeholders, so the bound
            // set always matches the SQL text.
            AddParameter("@name", notificationName, command as SqlCommand);
            if (!string.IsNullOrEmpty(notificationId))
            {
                AddParameter("@id", notificationId, command as SqlCommand);
            }

            if (!string.IsNullOrEmpty(tenantId))
            {
                AddParameter("@tenantId", tenantId, command as SqlCommand);
            }

            // A SQL Server count is returned as an int, so the scalar unboxes directly. Any
            // positive count, such as 1 or 2, marks the name as a duplicate.
            if (((int)database.ExecuteScalar(command)) > 0)
            {
                isDuplicate = true;
            }

            return isDuplicate;
        }

        /// <summary>
        /// This method is used to check for the tenant identifier.
        /// </summary>
        /// <param name="notificationId">This is the notification identifier.</param>
        /// <param name="tenantId">This is the tenant identifier.</param>
        /// <returns> This returns the boolean value whether the tenant identifier is valid.</returns>
        public bool CheckTenantId(string notificationId, string tenantId)
        {
            bool isValid = false;
            // A notification is valid for a tenant when at least one details row links it to that
            // tenant.
            string query = "select count(NotificationDetails_Id) from NotificationDetails where NotificationDetails_NotificationId = @notificationId";

            // An empty tenant checks for rows with a NULL tenant, that is, shared configurations.
            // A non-empty tenant needs an exact match, with no fallback to shared rows.
            if (string.IsNullOrEmpty(tenantId))
            {
                query += " and NotificationDetails_TenantId is null";
            }
            else
            {
                query += " and NotificationDetails_TenantId = @tenantId";
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@notificationId", notificationId, command as SqlCommand);
            if (!string.IsNullOrEmpty(tenantId))
            {
                AddParameter("@tenantId", tenantId, command as SqlCommand);
            }

            // Any positive count, such as 1 or 2, makes the pair valid; 0 leaves it invalid.
            if (((int)database.ExecuteScalar(command)) > 0)
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// This method is used to fetch the notification master details.
        /// </summary>
        /// <param name="tenantId">This is the tenant identifier.</param>
        /// <returns>This returns the list of notifications.</returns>
        private static List<NotificationDetails> FetchNotificationMasterDetails(string tenantId)
        {
            List<NotificationDetails> notifications = new List<NotificationDetails>();

            // The base query already includes every master with a NULL tenant, and the optional
            // clause widens it with "or" to the given tenant's masters. Example: tenant "T"
            // returns the shared masters plus those of "T"; null or empty returns the shared
            // masters alone.
            StringBuilder query = new StringBuilder("select NotificationMaster_Id, NotificationMaster_Name, NotificationMaster_Description,NotificationMaster_Category, NotificationMaster_Status, NotificationMaster_TenantId  from NotificationMaster where NotificationMaster_TenantId is null ");

            if (!string.IsNullOrEmpty(tenantId))
            {
                query.Append(" or NotificationMaster_TenantId = @tenantId");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The tenant parameter is bound only when its placeholder was appended.
            if (!string.IsNullOrEmpty(tenantId))
            {
                AddParameter("@tenantId", tenantId, command as SqlCommand);
            }

            NotificationDetails notificationDetails = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // A new object per row is added to the list, so every matching master is
                    // returned. With no rows the list is empty, not null.
                    notificationDetails = new NotificationDetails();
                    notificationDetails.NotificationId = dataReader["NotificationMaster_Id"].ToString();
                    // A NULL tenant column reads as an empty string, so shared masters carry an
                    // empty TenantId on the model.
                    notificationDetails.TenantId = dataReader["NotificationMaster_TenantId"].ToString();
                    notificationDetails.NotificationName = dataReader["NotificationMaster_Name"].ToString();
                    notificationDetails.Description = DbHelper.ToNullableString(dataReader, "NotificationMaster_Description");
                    notificationDetails.Category = DbHelper.ToNullableString(dataReader, "NotificationMaster_Category");
                    notificationDetails.Status = DbHelper.ToBool(dataReader, "NotificationMaster_Status");
                    notifications.Add(notificationDetails);
                }
                return notifications;
            }
        }

        /// <summary>
        /// This method is used to fetch the notification master details.
        /// </summary>
        /// <param name="notificationMasterId">This is the notification master identifier.</param>
        /// <returns>This returns the notification details</returns>
        private static NotificationDetails FetchNotificationMasterDetail(string notificationMasterId)
        {
            // Looks up one master by id with no tenant filter, so any tenant's master can be
            // returned.
            StringBuilder query = new StringBuilder("select NotificationMaster_Id, NotificationMaster_Name, NotificationMaster_Description, NotificationMaster_Category, NotificationMaster_Status, NotificationMaster_TenantId  from NotificationMaster where NotificationMaster_Id = @NotificationMaster_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationMaster_Id", notificationMasterId, command as SqlCommand);
            NotificationDetails notificationDetails = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // If several rows match, the last one read wins; an unknown id returns null.
                while (dataReader.Read())
                {
                    notificationDetails = new NotificationDetails();
                    notificationDetails.NotificationId = dataReader["NotificationMaster_Id"].ToString();
                    notificationDetails.TenantId = dataReader["NotificationMaster_TenantId"].ToString();
                    notificationDetails.NotificationName = dataReader["NotificationMaster_Name"].ToString();
                    notificationDetails.Description = DbHelper.ToNullableString(dataReader, "NotificationMaster_Description");
                    notificationDetails.Category = DbHelper.ToNullableString(dataReader, "NotificationMaster_Category");
                    notificationDetails.Status = DbHelper.ToBool(dataReader, "NotificationMaster_Status");
                }

                return notificationDetails;
            }
        }

        private static string GetConnectionString()
        {
            // Reads the "NorbeVexConnectionString" entry from application configuration, and
            // ConnectionStringSettings.ToString returns its connection string. A missing entry
            // makes the indexer return null, and the call then throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }

        /// <summary>
        /// This method is used to fetch the notification details.
        /// </summary>
        /// <param name="notificationId">Notification identifier</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Returns the Notification details model</returns>
        private static NotificationDetails FetchNotificationDetails(string notificationId, string tenantId)
        {
            // Both public overloads reach this check, so an empty notification id throws before
            // the query is built.
            if (string.IsNullOrEmpty(notificationId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Notification Id is null or empty."), "notificationId");
            }

            StringBuilder query = new StringBuilder();
            // ND.* brings every NotificationDetails column. The joins add the master's name,
            // description and category, plus the numeric content and dispatch types used to pick
            // the concrete model classes.
            query.Append(" select ND.*, NM.NotificationMaster_Name, NM.NotificationMaster_Description, NM.NotificationMaster_Category, NCD.NotificationContentDetails_Type, ");
            query.Append(" ND.NotificationDetails_DispatchDetailsId,NDD.NotificationDispatchDetails_Type from NotificationMaster NM ");
            // Because these are inner joins, a details row that lacks its master, content or
            // dispatch row is not returned at all, and the method then yields null.
            query.Append(" inner join NotificationDetails as ND on ND.NotificationDetails_NotificationId = NM.NotificationMaster_Id ");
            query.Append(" inner join NotificationContentDetails as NCD on NCD.NotificationContentDetails_Id = ND.NotificationDetails_ContentDetailsId ");
            query.Append(" inner join NotificationDispatchDetails as NDD on NDD.NotificationDispatchDetails_Id = ND.NotificationDetails_DispatchDetailsId where NotificationDetails_Id = @notificationDetailsId ");

            // Equality cannot match NULL, so an empty tenant uses "is null". The tenant parameter
            // is bound only in the other case, to match its placeholder.
            if (string.IsNullOrEmpty(tenantId))
            {
                query.Append(" and ND.NotificationDetails_TenantId is null ");
            }
            else
            {
                query.Append(" and ND.NotificationDetails_TenantId = @tenantId ");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The notification id argument is compared with NotificationDetails_Id, the details
            // row's own id, not the master id.
            DbHelper.AddParameter("@notificationDetailsId", notificationId, database, command);
            if (!string.IsNullOrEmpty(tenantId))
            {
                DbHelper.AddParameter("@tenantId", tenantId, database, command);
            }

            NotificationDetails notificationDetails = null;

            using (IDataReader dataReader = database.ExecuteReader(command))
            {
                // Each row builds a new NotificationDetails, so the last matching row is returned
                // and no row gives null.
                while (dataReader.Read())
                {
                    notificationDetails = new NotificationDetails();
                    notificationDetails.Id = dataReader["NotificationDetails_Id"].ToString();
                    notificationDetails.NotificationId = dataReader["NotificationDetails_NotificationId"].ToString();
                    notificationDetails.NotificationName = dataReader["NotificationMaster_Name"].ToString();
                    notificationDetails.Description = DbHelper.ToNullableString(dataReader, "NotificationMaster_Description");
                    notificationDetails.Category = DbHelper.ToNullableString(dataReader, "NotificationMaster_Category");
                    // A NULL tenant reads as an empty string on the model.
                    notificationDetails.TenantId = dataReader["NotificationDetails_TenantId"].ToString();
                    notificationDetails.CreatedBy = dataReader["NotificationDetails_CreatedBy"].ToString();
                    notificationDetails.CreatedOn = Convert.ToDateTime(dataReader["NotificationDetails_CreatedOn"], CultureInfo.InvariantCulture);
                    notificationDetails.UpdatedBy = dataReader["NotificationDetails_UpdatedBy"].ToString();

                    // UpdatedOn stays at its default when NULL, because converting DBNull would
                    // throw.
                    if (!string.IsNullOrEmpty(dataReader["NotificationDetails_UpdatedOn"].ToString()))
                        notificationDetails.UpdatedOn = Convert.ToDateTime(dataReader["NotificationDetails_UpdatedOn"], CultureInfo.InvariantCulture);

                    // Status and CreatedOn have no NULL guard, so those columns must hold values.
                    notificationDetails.Status = Convert.ToBoolean(dataReader["NotificationDetails_Status"], CultureInfo.InvariantCulture);

                    // Content and destination are created as typed shells that carry only their
                    // ids. The detail lookups in this class, such as GetTextContentDetails or
                    // GetEmailDestinationDetails, take those ids to load the stored fields.
                    FillNotificationContentDetailsFromReader(dataReader as SqlDataReader, notificationDetails);
                    FillNotificationDestinationDetailsFromReader(dataReader as SqlDataReader, notificationDetails);
                }

                return notificationDetails;
            }
        }

        /// <summary>
        /// This method is used to add the notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        public void AddNotificationDetails(NotificationDetails notificationDetails)
        {
            // Inserts the details row that links master, content and dispatch. Its key is
            // generated by NewID() and returned through OUTPUT.
            StringBuilder query = CreateAddNotificationDetailsQuery();

            // This method takes its connection string from DbMetaData.GetNorbeVexConnectionString
            // rather than the local GetConnectionString. It also leaves CommandType at its
            // default, which for SqlCommand is Text.
            Database database = CelloDbFactory.CreateDataBase(DbMetaData.GetNorbeVexConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();

            // The command is passed as DbCommand here, without the SqlCommand cast used elsewhere,
            // which AddParameter accepts.
            AddParameter("@NotificationDetails_NotificationId", notificationDetails.NotificationId, command);
            // A missing content binds NULL. Otherwise the content's id is bound as given, so
            // AddNotificationContentDetails must already have generated it.
            if (notificationDetails.NotificationContent == null)
                AddParameter("@NotificationDetails_ContentDetailsId", DBNull.Value, command);
            else
                AddParameter("@NotificationDetails_ContentDetailsId", notificationDetails.NotificationContent.NotificationContentId, command);

            // The dispatch id goes through AddParameterWithNull, so an empty destination id is
            // stored as NULL too.
            if (notificationDetails.NotificationDestination == null)
                AddParameterWithNull("@NotificationDetails_DispatchDetailsId", DBNull.Value, command);
            else
                AddParameterWithNull("@NotificationDetails_DispatchDetailsId", notificationDetails.NotificationDestination.NotificationDestinationId, command);

            AddParameterWithNull("@NotificationDetails_TenantId", notificationDetails.TenantId, command);
            AddParameterWithNull("@NotificationDetails_CreatedBy", notificationDetails.CreatedBy, command);
            // New details rows start with NULL update fields and status true; CreatedOn comes from
            // Getdate() in the query text.
            AddParameter("@NotificationDetails_UpdatedBy", System.DBNull.Value, command);
            AddParameter("@NotificationDetails_UpdatedOn", System.DBNull.Value, command);
            AddParameter("@NotificationDetails_Status", true, command);

            // The generated details id is written onto the model's Id, while NotificationId keeps
            // the master id.
            notificationDetails.Id = GetOutputParameter(command, database);
        }

        /// <summary>
        /// This method is used to add the notification content details.
        /// </summary>
        /// <param name="Content">notification content</param>
        private static void AddNotificationContentDetails(INotificationContent Content)
        {
            // Inserts the parent content row with a server-generated GUID and returns it through
            // OUTPUT, so the typed content row can reuse it as its key.
            StringBuilder query = new StringBuilder().Append("Insert into NotificationContentDetails (NotificationContentDetails_Id, NotificationContentDetails_Type) ").Append("OUTPUT Inserted.NotificationContentDetails_Id values (NewID(), @NotificationContentDetails_Type)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The content type enum is bound directly. The readers in this class convert the
            // stored column back with Convert.ToInt32 and Enum.ToObject.
            AddParameter("@NotificationContentDetails_Type", Content.ContentType, command as SqlCommand);

            // The generated id is stored on the caller's content object, and the add paths depend
            // on this for the typed insert that follows.
            Content.NotificationContentId = GetOutputParameter(command, database);
        }

        /// <summary>
        /// This method is used to add the notification dispatch details.
        /// </summary>
        /// <param name="notificationDestination"> notification destination</param>
        private static void AddNotificationDispatchDetails(INotificationDestination notificationDestination)
        {
            // Same pattern for the parent dispatch row: NewID() generates the key and OUTPUT
            // returns it.
            StringBuilder query = new StringBuilder()
                .Append("Insert into NotificationDispatchDetails (NotificationDispatchDetails_Id, NotificationDispatchDetails_Type) ")
                .Append("OUTPUT Inserted.NotificationDispatchDetails_Id values (NewID(), @NotificationDispatchDetails_Type)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The destination type is stored so that FillNotificationDestinationDetailsFromReader
            // can later choose the concrete destination class.
            AddParameter("@NotificationDispatchDetails_Type", notificationDestination.NotificationDestinationType, command as SqlCommand);

            // The caller's destination object receives the new id. AddEmailDispatchDetails,
            // AddFileDispatchDetails and AddSystemNotification read it afterwards.
            notificationDestination.NotificationDestinationId = GetOutputParameter(command, database);
        }

        /// <summary>
        /// This method is used to add the Email content details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="emailDetails">the email details</param>
        private static void AddEmailContentDetails(NotificationDetails notificationDetails, EmailDetails emailDetails)
        {
            // The typed email content row uses the parent content id as its key. CreatedOn comes
            // from Getdate() and the update fields start as NULL.
            StringBuilder query = new StringBuilder().Append("Insert into EmailContentDetails (EmailContentDetails_ContentDetailsId, EmailContentDetails_Content, EmailContentDetails_Subject, EmailContentDetails_AttachmentFileFolderPath, ")
                .Append("EmailContentDetails_AttachmentFiles, EmailContentDetails_TemplateId, EmailContentDetails_CreatedBy, EmailContentDetails_CreatedOn, EmailContentDetails_UpdatedBy, ")
                .Append("EmailContentDetails_UpdatedOn, EmailContentDetails_Status, EmailContentDetails_RuleSetCode) values (@EmailContentDetails_ContentDetailsId, @EmailContentDetails_Content, @EmailContentDetails_Subject, ")
                .Append("@EmailContentDetails_AttachmentFileFolderPath, @EmailContentDetails_AttachmentFiles, @EmailContentDetails_TemplateId, @EmailContentDetails_CreatedBy, ")
                .Append("Getdate(), @EmailContentDetails_UpdatedBy, @EmailContentDetails_UpdatedOn, @EmailContentDetails_Status, @EmailContentDetails_RuleSetCode)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // This id exists only after AddNotificationContentDetails has run, so this method must
            // be called after it.
            AddParameter("@EmailContentDetails_ContentDetailsId", notificationDetails.NotificationContent.NotificationContentId, command as SqlCommand);
            // Content, subject and folder path become NULL when empty.
            AddParameterWithNull("@EmailContentDetails_Content", emailDetails.Content, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_Subject", emailDetails.Subject, command as SqlCommand);
            AddParameterWithNull("@EmailContentDetails_AttachmentFileFolderPath", emailDetails.AttachmentFileFolderPath, command as SqlCommand);

            // Attachment names are stored comma-joined, and a null list stores NULL. An empty
            // non-null list joins to an empty string and, bound with AddParameter, is stored as an
            // empty string.
            if (emailDetails.AttachmentFiles != null)
                AddParameter("@EmailContentDetails_AttachmentFiles", string.Join(",", emailDetails.AttachmentFiles), command as SqlCommand);
            else
                AddParameterWithNull("@EmailContentDetails_AttachmentFiles", null, command as SqlCommand);

            // Only the template's id is stored; with no template the column is NULL.
            if (notificationDetails.NotificationContent.Template != null)
                AddParameterWithNull("@EmailContentDetails_TemplateId", notificationDetails.NotificationContent.Template.TemplateId, command as SqlCommand);
            else
                AddParameter("@EmailContentDetails_TemplateId", DBNull.Value, command as SqlCommand);

            AddParameterWithNull("@EmailContentDetails_CreatedBy", notificationDetails.NotificationContent.CreatedBy, command as SqlCommand);
            AddParameter("@EmailContentDetails_UpdatedBy", System.DBNull.Value, command as SqlCommand);
            AddParameter("@EmailContentDetails_UpdatedOn", System.DBNull.Value, command as SqlCommand);
            AddParameter("@EmailContentDetails_Status", true, command as SqlCommand);
            // An empty rule set code is stored as NULL.
            AddParameterWithNull("@EmailContentDetails_RuleSetCode", notificationDetails.NotificationContent.RuleSetCode, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to add the email dispatch details.
        /// </summary>
        /// <param name="emailDetails">the emaildetails</param>
        /// <param name="notificationDestination">The notification destination</param>
        private static void AddEmailDispatchDetails(EmailDetails emailDetails, INotificationDestination notificationDestination)
        {
            // The SQL comes from CreateAddEmailDispatchDetailsQuery, and its placeholders must
            // match the parameter names bound below.
            StringBuilder query = CreateAddEmailDispatchDetailsQuery();

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The key is the dispatch id generated by AddNotificationDispatchDetails, which must
            // run first.
            AddParameter("@EmailDispatchDetails_DispatchDetailsId", notificationDestination.NotificationDestinationId, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SenderAddress", emailDetails.Sender, command as SqlCommand);
            AddParameterWithNull("@EmailDispatchDetails_RecipientAddress", emailDetails.Recipient, command as SqlCommand);
            // Secondary recipients are stored comma-joined, so {"a","b"} becomes "a,b" and is
            // split again when read. A null list stores NULL.
            if (emailDetails.SecondaryRecipient != null)
                AddParameter("@EmailDispatchDetails_SecondaryRecipientAddress", string.Join(",", emailDetails.SecondaryRecipient), command as SqlCommand);
            else
                AddParameterWithNull("@EmailDispatchDetails_SecondaryRecipientAddress", null, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SmtpAddress", emailDetails.SmtpAddress, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SmtpUserName", emailDetails.SmtpUserName, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_SmtpPassword", emailDetails.SmtpPassword, command as SqlCommand);
            AddParameterWithNull("@EmailDispatchDetails_CreatedBy", emailDetails.CreatedBy, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_UpdatedBy", System.DBNull.Value, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_UpdatedOn", System.DBNull.Value, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_Status", true, command as SqlCommand);
            // Bcc follows the same comma-joined storage, with NULL for a null list.
            if (emailDetails.Bcc != null)
                AddParameter("@EmailDispatchDetails_Bcc", string.Join(",", emailDetails.Bcc), command as SqlCommand);
            else
                AddParameterWithNull("@EmailDispatchDetails_Bcc", null, command as SqlCommand);
            // Port and SSL flag are bound straight from the email details.
            AddParameter("@EmailDispatchDetails_PortNumber", emailDetails.PortNumber, command as SqlCommand);
            AddParameter("@EmailDispatchDetails_EnableSSL", emailDetails.EnableSSL, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to add the system notification content details.
        /// </summary>
        /// <param name="systemNotificationContent">The system notification content</param>
        private static void AddSystemNotificationContentDetails(SystemNotificationContent systemNotificationContent)
        {
            // The typed system-notification content row is keyed by the parent content id. This
            // insert sets no update columns.
            StringBuilder query = new StringBuilder().Append("Insert into SystemNotificationContentDetails (SystemNotificationContentDetails_ContentDetailsId, SystemNotificationContentDetails_Content, ")
                .Append("SystemNotificationContentDetails_TemplateId, SystemNotificationContentDetails_CreatedBy, SystemNotificationContentDetails_CreatedOn, ")
                .Append("SystemNotificationContentDetails_Status, SystemNotificationContentDetails_RuleSetCode) values (@SystemNotificationContentDetails_ContentDetailsId, @SystemNotificationContentDetails_Content, ")
                .Append("@SystemNotificationContentDetails_TemplateId, @SystemNotificationContentDetails_CreatedBy, ")
                .Append("Getdate(), @SystemNotificationContentDetails_Status, @SystemNotificationContentDetails_RuleSetCode)");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // AddSystemNotification copies this id onto the object before calling here.
            AddParameter("@SystemNotificationContentDetails_ContentDetailsId", systemNotificationContent.NotificationContentId, command as SqlCommand);
            // The StringBuilder body is converted to text; null and empty both become NULL.
            if (systemNotificationContent.Content != null)
            {
                AddParameterWithNull("@SystemNotificationContentDetails_Content", systemNotificationContent.Content.ToString(), command as SqlCommand);
            }
            else
            {
                AddParameter("@SystemNotificationContentDetails_Content", System.DBNull.Value, command as SqlCommand);
            }

            // Only the template's id is stored, with NULL when there is no template.
            if (systemNotificationContent.Template != null)
            {
                AddParameterWithNull("@SystemNotificationContentDetails_TemplateId", systemNotificationContent.Template.TemplateId, command as SqlCommand);
            }
            else
            {
                AddParameter("@SystemNotificationContentDetails_TemplateId", DBNull.Value, command as SqlCommand);
            }

            AddParameterWithNull("@SystemNotificationContentDetails_CreatedBy", systemNotificationContent.CreatedBy, command as SqlCommand);
            AddParameter("@SystemNotificationContentDetails_Status", true, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationContentDetails_RuleSetCode", systemNotificationContent.RuleSetCode, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to add the system notification dispatch details.
        /// </summary>
        /// <param name="systemNotificationDestination">The system notification destination</param>
        private static void AddSystemNotificationDispatchDetails(SystemNotificationDestination systemNotificationDestination)
        {
            // Inserts the typed system-notification dispatch row keyed by the parent dispatch id,
            // with CreatedOn from Getdate().
            StringBuilder query = new StringBuilder("Insert into SystemNotificationDispatchDetails (SystemNotificationDispatchDetails_DispatchDetailsId, ")
                .Append("SystemNotificationDispatchDetails_MapId, SystemNotificationDispatchDetails_CreatedBy, SystemNotificationDispatchDetails_CreatedOn, ")
                .Append("SystemNotificationDispatchDetails_Status) values (@SystemNotificationDispatchDetails_DispatchDetailsId, @SystemNotificationDispatchDetails_MapId, ")
                .Append("@SystemNotificationDispatchDetails_CreatedBy, Getdate(), @SystemNotificationDispatchDetails_Status)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // AddSystemNotification copies this id from the generated parent dispatch row before
            // calling here.
            AddParameter("@SystemNotificationDispatchDetails_DispatchDetailsId", systemNotificationDestination.NotificationDestinationId, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationDispatchDetails_MapId", systemNotificationDestination.MapId, command as SqlCommand);
            AddParameterWithNull("@SystemNotificationDispatchDetails_CreatedBy", systemNotificationDestination.CreatedBy, command as SqlCommand);
            AddParameter("@SystemNotificationDispatchDetails_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to add the ftp content details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        /// <param name="ftpDetails">The ftp details</param>
        private static void AddFtpContentDetails(NotificationDetails notificationDetails, FtpDetails ftpDetails)
        {
            // Inserts the typed file content row, keyed by the parent content id.
            StringBuilder query = new StringBuilder().Append("Insert into FileContentDetails (FileContentDetails_ContentDetailsId, FileContentDetails_FileTemplateId, FileContentDetails_FilePath, ")
                .Append("FileContentDetails_FileName, FileContentDetails_CreatedBy, FileContentDetails_CreatedOn, FileContentDetails_UpdatedBy, ")
                .Append("FileContentDetails_UpdatedOn, FileContentDetails_Status) values (@FileContentDetails_ContentDetailsId, ")
                .Append("@FileContentDetails_FileTemplateId, @FileContentDetails_FilePath, @FileContentDetails_FileName, @FileContentDetails_CreatedBy, ")
           .Append("GetDate(), @FileContentDetails_UpdatedBy, @FileContentDetails_UpdatedOn, @FileContentDetails_Status)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@FileContentDetails_ContentDetailsId", notificationDetails.NotificationContent.NotificationContentId, command as SqlCommand);
            // The file template id is always bound as NULL here, so rows created by this method
            // read back with no Template in GetFileContentDetails.
            AddParameter("@FileContentDetails_FileTemplateId", DBNull.Value, command as SqlCommand);
            // File path, file name and creator become NULL when empty.
            AddParameterWithNull("@FileContentDetails_FilePath", ftpDetails.FilePath, command as SqlCommand);
            AddParameterWithNull("@FileContentDetails_FileName", ftpDetails.FileName, command as SqlCommand);
            AddParameterWithNull("@FileContentDetails_CreatedBy", ftpDetails.CreatedBy, command as SqlCommand);
            AddParameter("@FileContentDetails_UpdatedBy", System.DBNull.Value, command as SqlCommand);
            AddParameter("@FileContentDetails_UpdatedOn", System.DBNull.Value, command as SqlCommand);
            AddParameter("@FileContentDetails_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to add the file dispatch details.
        /// </summary>
        /// <param name="ftpDetails">The ftp details</param>
        /// <param name="notificationDestination">The notification destination</param>
        private static void AddFileDispatchDetails(FtpDetails ftpDetails, INotificationDestination notificationDestination)
        {
            // The SQL comes from CreateAddFileDispatchDetailsQuery, and its placeholders must
            // match the names bound below.
            StringBuilder query = CreateAddFileDispatchDetailsQuery();

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The key is the id generated by AddNotificationDispatchDetails, which must run first.
            AddParameter("@FtpDispatchDetails_DispatchDetailsId", notificationDestination.NotificationDestinationId, command as SqlCommand);
            // FTP address, user name, password and IsSecured use plain AddParameter, so empty
            // strings are stored as given.
            AddParameter("@FtpDispatchDetails_FtpAddress", ftpDetails.FtpAddress, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_UserName", ftpDetails.FtpUserName, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_Password", ftpDetails.FtpPassword, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_IsSecured", ftpDetails.IsSecured, command as SqlCommand);
            AddParameterWithNull("@FtpDispatchDetails_CreatedBy", ftpDetails.CreatedBy, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_UpdatedBy", System.DBNull.Value, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_UpdatedOn", System.DBNull.Value, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to update the notification details.
        /// </summary>
        /// <param name="notificationDetails">The notification details</param>
        public void UpdateNotificationDetails(NotificationDetails notificationDetails)
        {
            // The update matches every details row of the master that passes the tenant filter
            // added below, not a single details id.
            StringBuilder query = CreateEditNotificationDetailsQuery();

            // A non-empty tenant must match exactly. An empty tenant matches rows whose tenant is
            // NULL, and then no tenant parameter is bound.
            if (!string.IsNullOrEmpty(notificationDetails.TenantId))
                query.Append(" and NotificationDetails_TenantId=@NotificationDetails_TenantId");
            else
                query.Append(" and NotificationDetails_TenantId is null");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationDetails_NotificationId", notificationDetails.NotificationId, command as SqlCommand);
            // Content and destination must be non-null on the model, because their ids are rebound
            // as the details row's links.
            AddParameter("@NotificationDetails_ContentDetailsId", notificationDetails.NotificationContent.NotificationContentId, command as SqlCommand);
            AddParameterWithNull("@NotificationDetails_DispatchDetailsId", notificationDetails.NotificationDestination.NotificationDestinationId, command as SqlCommand);
            if (!string.IsNullOrEmpty(notificationDetails.TenantId))
                AddParameterWithNull("@NotificationDetails_TenantId", notificationDetails.TenantId, command as SqlCommand);
            // The update audit column is filled from the model's CreatedBy value, and the query
            // text sets UpdatedOn with Getdate().
            AddParameter("@NotificationDetails_UpdatedBy", notificationDetails.CreatedBy, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to delete the notification details.
        /// </summary>
        /// <param name="notificationDetailsNotificationId">The notification details.</param>
        private static void DeleteNotificationDetails(string notificationDetailsNotificationId)
        {
            // Two statements in one batch share one parameter. The master's details rows go first,
            // then the master row itself, since the details rows hold the master id.
            StringBuilder query = new StringBuilder("Delete from NotificationDetails where NotificationDetails_NotificationId=@NotificationDetails_NotificationId;")
                .Append("Delete from  NotificationMaster where NotificationMaster_Id=@NotificationDetails_NotificationId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationDetails_NotificationId", notificationDetailsNotificationId, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to delete the email details.
        /// </summary>
        /// <param name="notificationDetailsDispatchDetailsId">The notification details dispatch identifier.</param>
        /// <param name="notificationDetailsContentDetailsId">The notification details content identifier.</param>
        private static void DeleteEmailDetails(string notificationDetailsDispatchDetailsId, string notificationDetailsContentDetailsId)
        {
            // The OUTPUT clause returns the template id of the deleted email content row, which is
            // used below to delete that template. The second statement in the batch removes the
            // email dispatch row.
            StringBuilder query = new StringBuilder("delete from EmailContentDetails output deleted.EmailContentDetails_TemplateId where EmailContentDetails_ContentDetailsId=@EmailContentDetails_ContentDetailsId; ")
                .Append("delete from EmailDispatchDetails where EmailDispatchDetails_DispatchDetailsId=@EmailDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The parameters are bound on the DbCommand directly, without the SqlCommand cast.
            AddParameter("@EmailContentDetails_ContentDetailsId", notificationDetailsContentDetailsId, command);
            AddParameter("@EmailDispatchDetails_DispatchDetailsId", notificationDetailsDispatchDetailsId, command);

            // The batch runs through GetOutputParameter so the OUTPUT row can be read. It yields
            // the first deleted row's template id, or an empty string when no content row was
            // deleted or its template id was NULL.
            string templateId = GetOutputParameter(command as SqlCommand, database);

            // An empty id means there is no template to remove.
            if (!string.IsNullOrEmpty(templateId))
            {
                DeleteTemplateDetails(templateId);
            }
        }

        /// <summary>
        /// This method is used to delete the system notification details.
        /// </summary>
        /// <param name="notificationDetailsDispatchDetailsId">The notification details dispatch identifier</param>
        /// <param name="notificationDetailsContentDetailsId">The notification details content identifier</param>
        private static void DeleteSystemNotificationDetails(string notificationDetailsDispatchDetailsId, string notificationDetailsContentDetailsId)
        {
            // Same shape as the email delete, but the template id it outputs is not used to delete
            // a template.
            StringBuilder query = new StringBuilder("delete from SystemNotificationContentDetails output deleted.SystemNotificationContentDetails_TemplateId where SystemNotificationContentDetails_ContentDetailsId=@SystemNotificationContentDetails_ContentDetailsId; ")
                .Append("delete from SystemNotificationDispatchDetails where SystemNotificationDispatchDetails_DispatchDetailsId=@SystemNotificationDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@SystemNotificationContentDetails_ContentDetailsId", notificationDetailsContentDetailsId, command);
            AddParameter("@SystemNotificationDispatchDetails_DispatchDetailsId", notificationDetailsDispatchDetailsId, command);

            // Executed as a reader to run the batch; the returned id is discarded.
            GetOutputParameter(command, database);
        }

        /// <summary>
        /// This method is used to delete the ftp details.
        /// </summary>
        /// <param name="NotificationDetailsDispatchDetailsId">The notification details dispatch identifier.</param>
        /// <param name="notificationDetailsContentDetailsId">The notification details content identifier.</param>
        private static void DeleteFtpDetails(string NotificationDetailsDispatchDetailsId, string notificationDetailsContentDetailsId)
        {
            // The file variant outputs the deleted row's file template id, which is then removed
            // from NotificationTemplate.
            StringBuilder query = new StringBuilder("delete from FileContentDetails output deleted.FileContentDetails_FileTemplateId where FileContentDetails_ContentDetailsId=@FileContentDetails_ContentDetailsId; ")
                .Append("delete from FtpDispatchDetails where FtpDispatchDetails_DispatchDetailsId=@FtpDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@FileContentDetails_ContentDetailsId", notificationDetailsContentDetailsId, command);
            AddParameter("@FtpDispatchDetails_DispatchDetailsId", NotificationDetailsDispatchDetailsId, command);

            // Empty when no file content row was deleted or its template id was NULL.
            string templateId = GetOutputParameter(command, database);

            if (!string.IsNullOrEmpty(templateId))
            {
                DeleteTemplateDetails(templateId);
            }
        }

        /// <summary>
        /// This method is used to delete the template details.
        /// </summary>
        /// <param name="notificationTemplateId">The notification templdate identifier</param>
        private static void DeleteTemplateDetails(string notificationTemplateId)
        {
            // Deletes one NotificationTemplate row by id; an id that matches no row affects
            // nothing.
            StringBuilder query = new StringBuilder("delete from NotificationTemplate where NotificationTemplate_Id=@NotificationTemplate_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationTemplate_Id", notificationTemplateId, command);
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to delete the notification content details.
        /// </summary>
        /// <param name="notificationContentDetailsId">The notification content details identifier.</param>
        private static void DeleteNotificationContentDetails(string notificationContentDetailsId)
        {
            // Removes the parent content row. RemoveNotificationConfiguration calls this only
            // after the rows that reference it are gone.
            StringBuilder query = new StringBuilder("Delete from NotificationContentDetails where NotificationContentDetails_Id=@NotificationContentDetails_Id;");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationContentDetails_Id", notificationContentDetailsId, command);
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to delete the notification dispatch details.
        /// </summary>
        /// <param name="notificationDetailsDispatchDetailsId">The notification details dispatch identifier.</param>
        private static void DeleteNotificationDispatchDetails(string notificationDetailsDispatchDetailsId)
        {
            // Removes the parent dispatch row, which is likewise called last in the removal
            // sequence.
            StringBuilder query = new StringBuilder("delete from NotificationDispatchDetails where NotificationDispatchDetails_Id=@NotificationDispatchDetails_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@NotificationDispatchDetails_Id", notificationDetailsDispatchDetailsId, command);
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to get the output parameter.
        /// </summary>
        /// <param name="sqlCommand">The SQL command.</param>
        /// <param name="db">Instance of the database object.</param>
        /// <returns>Returns the identifier read from the first column, or an empty string</returns>
        private static string GetOutputParameter(DbCommand sqlCommand, Database db = null)
        {
            // The command is executed as a reader so that an INSERT or DELETE with an OUTPUT
            // clause can hand back its generated or deleted value.
            using (IDataReader dataReader = db.ExecuteReader(sqlCommand))
            {
                // Only the first row is used: the method returns from inside the loop, so any
                // later OUTPUT rows are not read.
                while (dataReader.Read())
                {
                    // Column 0 must be a uniqueidentifier, since GetGuid is used, and a NULL gives
                    // an empty string. Example: an OUTPUT row holding a new GUID returns its
                    // 36-character hyphenated text form.
                    return dataReader.IsDBNull(0) ? string.Empty : dataReader.GetGuid(0).ToString();
                }
                // No row at all, such as from a delete that matched nothing, also yields an empty
                // string.
                return string.Empty;
            }
        }

        /// <summary>
        /// This method is used to fill the notification destination details from data reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="notificationDetails">The notification details</param>
        private static void FillNotificationDestinationDetailsFromReader(SqlDataReader dataReader,
            NotificationDetails notificationDetails)
        {
            // The stored dispatch type number is converted back into NotificationDestinationType.
            // It must hold a value written from that enum by AddNotificationDispatchDetails.
            NotificationDestinationType destinationType =
                (NotificationDestinationType)Enum.ToObject(typeof(NotificationDestinationType),
                Convert.ToInt32(dataReader["NotificationDispatchDetails_Type"], CultureInfo.InvariantCulture));

            // Each type gets its concrete destination class. Ftp and Sftp share FtpDestination,
            // and their batch forms share BatchFtpDestination.
            if (destinationType.Equals(NotificationDestinationType.Email))
            {
                notificationDetails.NotificationDestination = new EmailDestination();
            }
            else if (destinationType.Equals(NotificationDestinationType.BatchEmail))
            {
                notificationDetails.NotificationDestination = new BatchEmailDestination();
            }
            else if (destinationType.Equals(NotificationDestinationType.Ftp) || destinationType.Equals(NotificationDestinationType.Sftp))
            {
                notificationDetails.NotificationDestination = new FtpDestination();
            }
            else if (destinationType.Equals(NotificationDestinationType.BatchFtp) || destinationType.Equals(NotificationDestinationType.BatchSftp))
            {
                notificationDetails.NotificationDestination = new BatchFtpDestination();
            }
            else if (destinationType.Equals(NotificationDestinationType.SystemNotification))
            {
                notificationDetails.NotificationDestination = new SystemNotificationDestination();
            }
            else if (destinationType.Equals(NotificationDestinationType.BatchSystemNotification))
            {
                notificationDetails.NotificationDestination = new BatchSystemNotificationDestination();
            }

            // An unrecognised type number matches no branch and leaves NotificationDestination as
            // it was, so the id is assigned only when an object exists.
            if (notificationDetails.NotificationDestination != null)
            {
                // Only the id is filled; the type-specific lookups such as
                // GetEmailDestinationDetails load the rest.
                notificationDetails.NotificationDestination.NotificationDestinationId = dataReader["NotificationDetails_DispatchDetailsId"].ToString();
            }
        }

        /// <summary>
        /// This method is used to fill the notification details from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="notificationDetails">The notification details.</param>
        private static void FillNotificationContentDetailsFromReader(SqlDataReader dataReader,
            NotificationDetails notificationDetails)
        {
            // Same pattern for content: the stored type number selects the concrete content class.
            NotificationContentType contentType =
                (NotificationContentType)Enum.ToObject(typeof(NotificationContentType),
                Convert.ToInt32(dataReader["NotificationContentDetails_Type"], CultureInfo.InvariantCulture));

            // Batch and non-batch text share TextMessageContent, file and batch file share
            // FileContent, and the two system notification types share SystemNotificationContent.
            if (contentType.Equals(NotificationContentType.Text) || contentType.Equals(NotificationContentType.BatchText))
            {
                notificationDetails.NotificationContent = new TextMessageContent();
            }
            else if (contentType.Equals(NotificationContentType.File) || contentType.Equals(NotificationContentType.BatchFile))
            {
                notificationDetails.NotificationContent = new FileContent();
            }
            else if (contentType.Equals(NotificationContentType.SystemNotification) || contentType.Equals(NotificationContentType.BatchSystemNotification))
            {
                notificationDetails.NotificationContent = new SystemNotificationContent();
            }

            // An unrecognised type leaves NotificationContent unset, so no id is assigned.
            if (notificationDetails.NotificationContent != null)
            {
                notificationDetails.NotificationContent.NotificationContentId = dataReader["NotificationDetails_ContentDetailsId"].ToString();
            }
        }

        /// <summary>
        /// This method is used get the text message content details from data reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="textMeassageContent">The text message content.</param>
        /// <returns>Returns the text message content</returns>
        private static TextMessageContent GetTextMessageContentDetailsFromReader(SqlDataReader dataReader,
            TextMessageContent textMeassageContent)
        {
            // A new object is created on every call and the argument passed in is replaced.
            textMeassageContent = new TextMessageContent();
            textMeassageContent.NotificationContentId = dataReader["EmailContentDetails_ContentDetailsId"].ToString();
            // A NULL template id or rule set code reads as an empty string.
            textMeassageContent.TemplateId = dataReader["EmailContentDetails_TemplateId"].ToString();
            textMeassageContent.RuleSetCode = dataReader["EmailContentDetails_RuleSetCode"].ToString();

            // Content is left unset when the column is NULL or empty, rather than holding an empty
            // builder.
            if (!string.IsNullOrEmpty(dataReader["EmailContentDetails_Content"].ToString()))
                textMeassageContent.Content = new StringBuilder(dataReader["EmailContentDetails_Content"].ToString());

            textMeassageContent.Subject = dataReader["EmailContentDetails_Subject"].ToString();

            // Attachment names come back from the comma-joined column, so "a.pdf,b.txt" gives two
            // names. An empty column leaves the property unset.
            if (!string.IsNullOrEmpty(dataReader["EmailContentDetails_AttachmentFiles"].ToString()))
                textMeassageContent.AttachmentFiles =
                    dataReader["EmailContentDetails_AttachmentFiles"].ToString().Split(',');

            textMeassageContent.AttachmentFileFolderPath = dataReader["EmailContentDetails_AttachmentFileFolderPath"].ToString();
            textMeassageContent.CreatedBy = dataReader["EmailContentDetails_CreatedBy"].ToString();
            // CreatedOn and Status have no NULL guard, so those columns must hold values.
            textMeassageContent.CreatedOn = Convert.ToDateTime(dataReader["EmailContentDetails_CreatedOn"], CultureInfo.InvariantCulture);
            textMeassageContent.UpdatedBy = dataReader["EmailContentDetails_UpdatedBy"].ToString();

            // UpdatedOn is converted only when present, since rows start with it NULL.
            if (!string.IsNullOrEmpty(dataReader["EmailContentDetails_UpdatedOn"].ToString()))
                textMeassageContent.UpdatedOn = Convert.ToDateTime(dataReader["EmailContentDetails_UpdatedOn"], CultureInfo.InvariantCulture);

            textMeassageContent.Status = Convert.ToBoolean(dataReader["EmailContentDetails_Status"], CultureInfo.InvariantCulture);
            return textMeassageContent;
        }

        /// <summary>
        /// This is the method to get the notification details from reader.
        /// </summary>
        /// <param name="dataReader">This is the data reader.</param>
        /// <param name="systemNotificationContent">This is the notification content.</param>
        /// <returns>This returns the notification details</returns>
        private static SystemNotificationContent GetSystemNotificationContentDetailsFromReader(IDataReader dataReader,
            SystemNotificationContent systemNotificationContent)
        {
            // A new object is created on every call and the argument passed in is replaced.
            systemNotificationContent = new SystemNotificationContent();
            systemNotificationContent.NotificationContentId = dataReader["SystemNotificationContentDetails_ContentDetailsId"].ToString();
            systemNotificationContent.TemplateId = dataReader["SystemNotificationContentDetails_TemplateId"].ToString();
            systemNotificationContent.RuleSetCode = dataReader["SystemNotificationContentDetails_RuleSetCode"].ToString();

            // Content stays unset for a NULL or empty column.
            if (!string.IsNullOrEmpty(dataReader["SystemNotificationContentDetails_Content"].ToString()))
                systemNotificationContent.Content = new StringBuilder(dataReader["SystemNotificationContentDetails_Content"].ToString());

            systemNotificationContent.CreatedBy = dataReader["SystemNotificationContentDetails_CreatedBy"].ToString();
            systemNotificationContent.CreatedOn = Convert.ToDateTime(dataReader["SystemNotificationContentDetails_CreatedOn"], CultureInfo.InvariantCulture);
            systemNotificationContent.UpdatedBy = dataReader["SystemNotificationContentDetails_UpdatedBy"].ToString();

            // UpdatedOn is guarded against NULL. A DateTime value is not parsed, so the missing
            // format provider has no effect.
            if (!string.IsNullOrEmpty(dataReader["SystemNotificationContentDetails_UpdatedOn"].ToString()))
                systemNotificationContent.UpdatedOn = Convert.ToDateTime(dataReader["SystemNotificationContentDetails_UpdatedOn"]);

            systemNotificationContent.Status = Convert.ToBoolean(dataReader["SystemNotificationContentDetails_Status"], CultureInfo.InvariantCulture);

            return systemNotificationContent;
        }

        /// <summary>
        /// This methos is used to fill the file content details from reader.
        /// </summary>
        /// <param name="dataReader">Data reader.</param>
        /// <param name="fileContent">file content.</param>
        /// <returns> Returns file content</returns>
        private static FileContent GetFileContentDetailsFromReader(SqlDataReader dataReader, FileContent fileContent)
        {
            // A new object is created on every call and the argument passed in is discarded.
            fileContent = new FileContent();
            fileContent.NotificationContentId = dataReader["FileContentDetails_ContentDetailsId"].ToString();
            fileContent.FileName = dataReader["FileContentDetails_FileName"].ToString();
            fileContent.FilePath = dataReader["FileContentDetails_FilePath"].ToString();
            fileContent.CreatedBy = dataReader["FileContentDetails_CreatedBy"].ToString();
            fileContent.CreatedOn = Convert.ToDateTime(dataReader["FileContentDetails_CreatedOn"], CultureInfo.InvariantCulture);
            fileContent.Status = Convert.ToBoolean(dataReader["FileContentDetails_Status"], CultureInfo.InvariantCulture);
            fileContent.UpdatedBy = dataReader["FileContentDetails_UpdatedBy"].ToString();

            if (!string.IsNullOrEmpty(dataReader["FileContentDetails_UpdatedOn"].ToString()))
                fileContent.UpdatedOn = Convert.ToDateTime(dataReader["FileContentDetails_UpdatedOn"], CultureInfo.InvariantCulture);

            // The indexer returns DBNull, not null, for a SQL NULL, so the string check is what
            // decides. Rows with no template id, which includes every row inserted by
            // AddFtpContentDetails, leave Template unset.
            if (dataReader["FileContentDetails_FileTemplateId"] != null && !string.IsNullOrEmpty(dataReader["FileContentDetails_FileTemplateId"].ToString()))
            {
                // The template is rebuilt from the joined Template columns. Its id comes from the
                // content row's file template id column rather than from Template_Id.
                FileNotificationTemplate fileNotificationTemplate = new FileNotificationTemplate();
                fileNotificationTemplate.TemplateId = dataReader["FileContentDetails_FileTemplateId"].ToString();
                fileNotificationTemplate.TemplateName = dataReader["Template_Name"].ToString();
                fileNotificationTemplate.Description = dataReader["Template_Description"].ToString();
                // The template text is wrapped in a new StringBuilder even when it is empty.
                fileNotificationTemplate.TemplateContentText = new StringBuilder(dataReader["Template_Content"].ToString());
                fileNotificationTemplate.CreatedBy = dataReader["Template_CreatedBy"].ToString();

                // The template's dates and status are each guarded, because the left join yields
                // NULL Template columns when the referenced template row does not exist.
                if (!string.IsNullOrEmpty(dataReader["Template_CreatedOn"].ToString()))
                    fileNotificationTemplate.CreatedOn = Convert.ToDateTime(dataReader["Template_CreatedOn"].ToString(), CultureInfo.InvariantCulture);

                fileNotificationTemplate.UpdatedBy = dataReader["Template_UpdatedBy"].ToString();

                if (!string.IsNullOrEmpty(dataReader["Template_UpdatedOn"].ToString()))
                    fileNotificationTemplate.UpdatedOn = Convert.ToDateTime(dataReader["Template_UpdatedOn"], CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(dataReader["Template_Status"].ToString()))
                    fileNotificationTemplate.Status = Convert.ToBoolean(dataReader["Template_Status"], CultureInfo.InvariantCulture);
                fileContent.Template = fileNotificationTemplate;
            }
            return fileContent;
        }

        /// <summary>
        /// This method is used to create the notification master query.
        /// </summary>
        /// <returns> This returns the string builder used to store the query</returns>
        private static StringBuilder CreateAddNotificationMasterQuery()
        {
            // Builds the master INSERT. NEWID() generates the key and OUTPUT
            // Inserted.NotificationMaster_Id returns it, which AddNotificationMaster reads through
            // GetOutputParameter.
            StringBuilder query = new StringBuilder();

            query.Append("Insert into NotificationMaster(NotificationMaster_Id, NotificationMaster_Name, NotificationMaster_Description,NotificationMaster_Category, NotificationMaster_CreatedBy, ")
            .Append("NotificationMaster_CreatedOn, NotificationMaster_UpdatedBy, NotificationMaster_UpdatedOn, NotificationMaster_Status, NotificationMaster_TenantId) ")
            .Append("OUTPUT Inserted.NotificationMaster_Id values (NEWID(), @NotificationMaster_Name, @NotificationMaster_Description, @NotificationMaster_Category, @NotificationMaster_CreatedBy, ")
            .Append("Getdate(), @NotificationMaster_UpdatedBy, @NotificationMaster_UpdatedOn, @NotificationMaster_Status, @NotificationMaster_TenantId)");

            return query;
        }

        /// <summary>
        /// This method is used to create the add notification query.
        /// </summary>
        /// <returns>This returns the string builder containing the query.</returns>
        private static StringBuilder CreateAddNotificationDetailsQuery()
        {
            // Builds the details INSERT with a NewID() key returned by OUTPUT. Its placeholders
            // match the parameters bound in AddNotificationDetails.
            StringBuilder query = new StringBuilder();
            query.Append("Insert into NotificationDetails(NotificationDetails_Id, NotificationDetails_NotificationId, NotificationDetails_ContentDetailsId, NotificationDetails_DispatchDetailsId, ")
            .Append("NotificationDetails_TenantId, NotificationDetails_CreatedBy, NotificationDetails_CreatedOn, NotificationDetails_UpdatedBy, NotificationDetails_UpdatedOn, NotificationDetails_Status) ")
            .Append("OUTPUT Inserted.NotificationDetails_Id values (NewID(), @NotificationDetails_NotificationId, @NotificationDetails_ContentDetailsId, @NotificationDetails_DispatchDetailsId, ")
            .Append("@NotificationDetails_TenantId, @NotificationDetails_CreatedBy, Getdate(), @NotificationDetails_UpdatedBy, @NotificationDetails_UpdatedOn, @NotificationDetails_Status)");

            return query;
        }

        /// <summary>
        /// This method is used to create the edit notification details query.
        /// </summary>
        /// <returns>This returns the string builder containing the query.</returns>
        private static StringBuilder CreateEditNotificationDetailsQuery()
        {
            // The WHERE clause stops without a tenant condition so that UpdateNotificationDetails
            // can append one beginning with "and".
            StringBuilder query = new StringBuilder();

            query.Append("Update NotificationDetails set NotificationDetails_ContentDetailsId=@NotificationDetails_ContentDetailsId, NotificationDetails_DispatchDetailsId=@NotificationDetails_DispatchDetailsId, ")
            .Append("NotificationDetails_UpdatedBy=@NotificationDetails_UpdatedBy, NotificationDetails_UpdatedOn=Getdate()")
            .Append(" where NotificationDetails_NotificationId=@NotificationDetails_NotificationId");

            return query;
        }

        /// <summary>
        /// This method is used to create the add email details query.
        /// </summary>
        /// <returns>This returns the string builder containing the query.</returns>
        private static StringBuilder CreateAddEmailDispatchDetailsQuery()
        {
            // Each placeholder corresponds to a parameter bound in AddEmailDispatchDetails;
            // CreatedOn alone is set by Getdate().
            StringBuilder query = new StringBuilder().Append("Insert into EmailDispatchDetails (EmailDispatchDetails_DispatchDetailsId, EmailDispatchDetails_SenderAddress, EmailDispatchDetails_RecipientAddress, ")
                .Append("EmailDispatchDetails_SecondaryRecipientAddress, EmailDispatchDetails_SmtpAddress, EmailDispatchDetails_SmtpUserName, ")
                .Append("EmailDispatchDetails_SmtpPassword, EmailDispatchDetails_CreatedBy, EmailDispatchDetails_CreatedOn, EmailDispatchDetails_UpdatedBy, EmailDispatchDetails_UpdatedOn, ")
                .Append("EmailDispatchDetails_Status, EmailDispatchDetails_Bcc, EmailDispatchDetails_PortNumber,EmailDispatchDetails_EnableSSL) values (@EmailDispatchDetails_DispatchDetailsId, @EmailDispatchDetails_SenderAddress, ")
                .Append("@EmailDispatchDetails_RecipientAddress, @EmailDispatchDetails_SecondaryRecipientAddress, @EmailDispatchDetails_SmtpAddress, ")
                .Append("@EmailDispatchDetails_SmtpUserName, @EmailDispatchDetails_SmtpPassword, @EmailDispatchDetails_CreatedBy, Getdate(), @EmailDispatchDetails_UpdatedBy, ")
                .Append("@EmailDispatchDetails_UpdatedOn, @EmailDispatchDetails_Status, @EmailDispatchDetails_Bcc, @EmailDispatchDetails_PortNumber, @EmailDispatchDetails_EnableSSL)");
            return query;
        }

        /// <summary>
        /// This method is used to create the add file dispatch details query.
        /// </summary>
        /// <returns>This returns the string builder containing the query.</returns>
        private static StringBuilder CreateAddFileDispatchDetailsQuery()
        {
            // Builds the FTP dispatch INSERT. It has no OUTPUT clause because the key is supplied
            // by the caller from the parent dispatch row.
            StringBuilder query = new StringBuilder().Append("Insert into FtpDispatchDetails (FtpDispatchDetails_DispatchDetailsId, FtpDispatchDetails_FtpAddress, FtpDispatchDetails_UserName, ")
                .Append("FtpDispatchDetails_Password, FtpDispatchDetails_IsSecured, FtpDispatchDetails_CreatedBy, FtpDispatchDetails_CreatedOn, ")
                .Append("FtpDispatchDetails_UpdatedBy, FtpDispatchDetails_UpdatedOn, FtpDispatchDetails_Status) ")
                .Append("values (@FtpDispatchDetails_DispatchDetailsId, @FtpDispatchDetails_FtpAddress, @FtpDispatchDetails_UserName, ")
                .Append("@FtpDispatchDetails_Password, @FtpDispatchDetails_IsSecured, @FtpDispatchDetails_CreatedBy, Getdate(), ")
                .Append("@FtpDispatchDetails_UpdatedBy, @FtpDispatchDetails_UpdatedOn, @FtpDispatchDetails_Status)");
            return query;
        }

        /// <summary>
        /// This method is used to add the value of the given parameter to its value.
        /// </summary>
        /// <param name="parameterName">This is the name of the parameter.</param>
        /// <param name="paramterValue">This is the value of the parameter.</param>
        /// <param name="sqlCommand">The sql command.</param>
        private static void AddParameter(string parameterName, object paramterValue, DbCommand sqlCommand)
        {
            // The parameter is created through the command so it belongs to the command's
            // provider. The value is bound exactly as given, including DBNull.Value, empty strings
            // and numbers.
            DbParameter parameter = sqlCommand.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = paramterValue;
            sqlCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// This method is used to add the value of the given parameter to its value with blank or null values.
        /// </summary>
        /// <param name="parameterName">This is the name of the parameter.</param>
        /// <param name="paramterValue"> This is the value of the parameter.</param>
        /// <param name="sqlCommand"> This is the sql command.</param>
        private static void AddParameterWithNull(string parameterName, object paramterValue, DbCommand sqlCommand)
        {
            DbParameter parameter = sqlCommand.CreateParameter();
            parameter.ParameterName = parameterName;
            // A null value, or one whose text is empty, becomes DBNull.Value, and anything else is
            // kept. Example: "" and null become NULL, while 0 ("0") and false ("False") are kept
            // because their text is not empty.
            if (paramterValue != null && !string.IsNullOrEmpty(paramterValue.ToString()))
            {
                parameter.Value = paramterValue;
            }
            else
            {
                parameter.Value = DBNull.Value;
            }

            sqlCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// This method is used to edit the ftp dispatch details.
        /// </summary>
        /// <param name="ftpDestination">The ftp deispatch details</param>
        private static void EditFtpDispatchDetails(FtpDestination ftpDestination)
        {
            // Status is forced to true and UpdatedOn comes from Getdate(). Address, user name,
            // password and IsSecured overwrite the stored values.
            StringBuilder query = new StringBuilder().Append("Update FtpDispatchDetails set FtpDispatchDetails_FtpAddress = @FtpDispatchDetails_FtpAddress, FtpDispatchDetails_UserName = @FtpDispatchDetails_UserName, ")
                    .Append("FtpDispatchDetails_Password = @FtpDispatchDetails_Password, FtpDispatchDetails_IsSecured = @FtpDispatchDetails_IsSecured, FtpDispatchDetails_UpdatedBy = @FtpDispatchDetails_UpdatedBy, ")
                    .Append("FtpDispatchDetails_UpdatedOn = Getdate(), FtpDispatchDetails_Status = @FtpDispatchDetails_Status where FtpDispatchDetails_DispatchDetailsId = @FtpDispatchDetails_DispatchDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            // The destination id selects the row; a non-matching id updates nothing and raises no
            // error.
            AddParameter("@FtpDispatchDetails_DispatchDetailsId", ftpDestination.NotificationDestinationId, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_FtpAddress", ftpDestination.FtpAddress, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_UserName", ftpDestination.UserName, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_Password", ftpDestination.Password, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_IsSecured", ftpDestination.IsSecured, command as SqlCommand);
            // UpdatedBy goes through AddParameterWithNull, so a null or empty value in the model is
            // stored as NULL.
            AddParameterWithNull("@FtpDispatchDetails_UpdatedBy", ftpDestination.UpdatedBy, command as SqlCommand);
            AddParameter("@FtpDispatchDetails_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// This method is used to edit the ftp content details.
        /// </summary>
        /// <param name="fileContent">The file content model</param>
        private static void EditFtpContentDetails(FileContent fileContent)
        {
            // Updates path, file name and audit fields of the file content row; the file template
            // id is not changed here.
            StringBuilder query = new StringBuilder().Append("Update FileContentDetails set FileContentDetails_FilePath = @FileContentDetails_FilePath, FileContentDetails_FileName = @FileContentDetails_FileName, ")
                .Append("FileContentDetails_UpdatedBy = @FileContentDetails_UpdatedBy, FileContentDetails_UpdatedOn = Getdate(), FileContentDetails_Status = @FileContentDetails_Status where FileContentDetails_ContentDetailsId = @FileContentDetails_ContentDetailsId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;

            AddParameter("@FileContentDetails_ContentDetailsId", fileContent.NotificationContentId, command as SqlCommand);
            AddParameter("@FileContentDetails_FilePath", fileContent.FilePath, command as SqlCommand);
            AddParameter("@FileContentDetails_FileName", fileContent.FileName, command as SqlCommand);
            AddParameterWithNull("@FileContentDetails_UpdatedBy", fileContent.UpdatedBy, command as SqlCommand);
            // Status is always written as true on edit.
            AddParameter("@FileContentDetails_Status", true, command as SqlCommand);

            database.ExecuteNonQuery(command as SqlCommand);
        }
    }
}

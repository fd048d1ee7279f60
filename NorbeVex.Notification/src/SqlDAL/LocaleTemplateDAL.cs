/*
 * Reads, inserts, updates and deletes rows of the LocaleTemplate table, and finds the template id
 * that a notification's content points to. Each method builds parameterized SQL text, creates a
 * database object from the configured connection string, and runs the command, so no state is kept
 * between calls. GetLocaleTemplateByLocaleId and GetLocaleTemplates both go through
 * FetchLocaleTemplates, which filters by locale only when a locale id is given.
 * GetNotificationTemplateId first reads the notification's content details row and then, based on
 * its content type, calls GetEmailTemplateId or GetFtpTemplateId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Text;
using System.Data.Common;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.DAL;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using System.Globalization;

namespace NorbeVex.Notification.SqlDAL
{
    /// <summary>
    /// Has no fields, and each method creates its own database object and command through
    /// GetConnectionString.
    /// </summary>
    internal class LocaleTemplateDAL : ILocaleTemplateDAL
    {
        /// <summary>
        /// Gets the Locale by Locale Id for the given template
        /// </summary>
        public LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            // FetchLocaleTemplates returns every matching row, and only the first in reader order
            // is used. If localeId is null or empty, no locale filter is applied, so this returns
            // whichever locale of the template comes first. It returns null when nothing matches.
            List<LocaleTemplate> localeTemplates = FetchLocaleTemplates(templateId, localeId);
            if (localeTemplates != null && localeTemplates.Count > 0)
                return localeTemplates[0];
            return null;
        }

        /// <summary>
        /// Gets all the Locales for the given template
        /// </summary>
        public List<LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            // Passing null skips the locale filter, so every locale row of the template is
            // returned, or an empty list when there is none.
            return FetchLocaleTemplates(templateId, null);
        }

        /// <summary>
        /// Gets the Locale/All Locales for the given template
        /// </summary>
        static List<LocaleTemplate> FetchLocaleTemplates(string templateId, string localeId)
        {
            StringBuilder builder = new StringBuilder("select LocaleTemplate_Content, LocaleTemplate_LocaleName, LocaleTemplate_LocaleId from LocaleTemplate where LocaleTemplate_TemplateId = @LocaleTemplate_TemplateId");
            // A null or empty locale id leaves the query filtered by template only. The same test
            // guards the second parameter below, which keeps the SQL text and the parameter list
            // in step.
            if (!string.IsNullOrEmpty(localeId))
            {
                builder.Append(" and LocaleTemplate_LocaleId = @LocaleTemplate_LocaleId ");
            }

            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = builder.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", templateId, db, dbCommand);

            if (!string.IsNullOrEmpty(localeId))
            {
                DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeId, db, dbCommand);
            }

            // The list stays empty when no row matches, so callers get an empty list, not null.
            LocaleTemplate localeTemplate = null;
            List<LocaleTemplate> localeTemplates = new List<LocaleTemplate>();
            using (IDataReader localTemplateReader = db.ExecuteReader(dbCommand))
            {
                while (localTemplateReader.Read())
                {
                    localeTemplate = new LocaleTemplate();
                    // The content is wrapped in a new StringBuilder. A DBNull column turns into an
                    // empty string through ToString, and so do the id and name below.
                    localeTemplate.ContentText = new StringBuilder(localTemplateReader["LocaleTemplate_Content"].ToString());
                    localeTemplate.LocaleId = localTemplateReader["LocaleTemplate_LocaleId"].ToString();
                    // The query does not select the template id, so it is copied from the
                    // argument.
                    localeTemplate.TemplateId = templateId;
                    localeTemplate.LocaleName = localTemplateReader["LocaleTemplate_LocaleName"].ToString();
                    localeTemplates.Add(localeTemplate);
                }
                // Returning inside the using block still disposes the reader before the caller
                // gets the list.
                return localeTemplates;
            }

        }

        /// <summary>
        /// Saving Locale Template
        /// </summary>
        public void AddLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // CreatedOn is filled in by the server through Getdate(), so it takes no parameter
            // below.
            StringBuilder insertCommnad = new StringBuilder("Insert into LocaleTemplate (LocaleTemplate_TemplateId, LocaleTemplate_LocaleName, LocaleTemplate_Content, ");
            insertCommnad.Append("LocaleTemplate_LocaleId, LocaleTemplate_CreatedBy, LocaleTemplate_CreatedOn, LocaleTemplate_Status) ");
            insertCommnad.Append(" values (@LocaleTemplate_TemplateId, @LocaleTemplate_LocaleName, @LocaleTemplate_Content, @LocaleTemplate_LocaleId, ");
            insertCommnad.Append(" @LocaleTemplate_CreatedBy, Getdate(), @LocaleTemplate_Status)");
            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = insertCommnad.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", localeTemplate.TemplateId, db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeTemplate.LocaleId, db, dbCommand);
            // ContentText must not be null, or ToString throws before the command runs.
            DbHelper.AddParameter("@LocaleTemplate_Content", localeTemplate.ContentText.ToString(), db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleName", localeTemplate.LocaleName, db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_CreatedBy", localeTemplate.CreatedBy, db, dbCommand);
            // New rows are always stored with Status set to true.
            DbHelper.AddParameter("@LocaleTemplate_Status", true, db, dbCommand);

            // The number of affected rows is not checked, and database errors pass to the caller.
            db.ExecuteNonQuery(dbCommand);

        }

        /// <summary>
        /// Gets the Notification Template Id by Notification Id
        /// </summary>
        public string GetNotificationTemplateId(string notificationMasterId)
        {

            // Joins NotificationDetails to NotificationContentDetails on the content details id,
            // limited to the given notification. More than one row can come back.
            StringBuilder cmdString = new StringBuilder(" select NCD.NotificationContentDetails_Id, NCD.NotificationContentDetails_Type ").
            Append("from NotificationDetails as ND  inner join NotificationContentDetails as NCD on ND.NotificationDetails_ContentDetailsId=NCD.NotificationContentDetails_Id ").
            Append("and ND.NotificationDetails_NotificationId=@NotificationDetails_NotificationId ");

            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = cmdString.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@NotificationDetails_NotificationId", notificationMasterId, db, dbCommand);

            // These defaults mean that a notification with no content details row skips the
            // lookups below and returns an empty string.
            NotificationContentType contentType = NotificationContentType.Text;
            string notificationContentDetailsId = string.Empty;
            string templateId = string.Empty;
            using (IDataReader contentDetailsReader = db.ExecuteReader(dbCommand))
            {
                // Each row overwrites the previous values, so with several rows the last row read
                // decides the id and the content type.
                while (contentDetailsReader.Read())
                {
                    notificationContentDetailsId = contentDetailsReader["NotificationContentDetails_Id"].ToString();
                    // The type column is read as an int using the invariant culture and cast to
                    // the enum. Enum.ToObject does not reject undefined values, and any value
                    // other than Text falls to the file branch below.
                    contentType = (NotificationContentType)Enum.ToObject(typeof(NotificationContentType), Convert.ToInt32(contentDetailsReader["NotificationContentDetails_Type"], CultureInfo.InvariantCulture));
                }
            }

            // An empty content details id means no row was found, so neither template table is
            // queried.
            if (!string.IsNullOrEmpty(notificationContentDetailsId))
            {
                // Text content resolves through EmailContentDetails; every other content type
                // resolves through FileContentDetails.
                if (contentType == NotificationContentType.Text)
                {
                    templateId = GetEmailTemplateId(notificationContentDetailsId);
                }
                else
                {
                    templateId = GetFtpTemplateId(notificationContentDetailsId);
                }
            }

            return templateId;
        }

        /// <summary>
        /// Gets the Email Template id from the Notification Content Details Id
        /// </summary>
        public string GetEmailTemplateId(string notificationContentDetailsId)
        {
            // Looks up the email template linked to a content details row.
            string query = " select EmailContentDetails_TemplateId from EmailContentDetails where EmailContentDetails_ContentDetailsId = @EmailContentDetails_ContentDetailsId ";

            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@EmailContentDetails_ContentDetailsId", notificationContentDetailsId, db, dbCommand);
            // Stays empty when no row matches. With several rows, the last one read wins.
            string emailTemplateId = string.Empty;
            using (IDataReader contentDetailsReader = db.ExecuteReader(dbCommand))
            {
                while (contentDetailsReader.Read())
                {
                    emailTemplateId = contentDetailsReader["EmailContentDetails_TemplateId"].ToString();
                }
                return emailTemplateId;
            }

        }

        /// <summary>
        /// Gets the Ftp Template id from the Notification Content Details Id
        /// </summary>
        public string GetFtpTemplateId(string notificationContentDetailsId)
        {
            // Looks up the file template linked to a content details row.
            string query = " select FileContentDetails_FileTemplateId from FileContentDetails where FileContentDetails_ContentDetailsId = @FileContentDetails_ContentDetailsId ";

            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@FileContentDetails_ContentDetailsId", notificationContentDetailsId, db, dbCommand);

            // Stays empty when no row matches. With several rows, the last one read wins.
            string ftpTemplateId = string.Empty;
            using (IDataReader contentDetailsReader = db.ExecuteReader(dbCommand))
            {
                while (contentDetailsReader.Read())
                {
                    ftpTemplateId = contentDetailsReader["FileContentDetails_FileTemplateId"].ToString();
                }
                return ftpTemplateId;
            }

        }

        /// <summary>
        /// Updating Locale Content for the given Template
        /// </summary>
        public string UpdateLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // Only the content changes. The template id and locale id together pick the row, and
            // the name, status and creator are left as they are.
            StringBuilder updateCommand = new StringBuilder("Update LocaleTemplate set LocaleTemplate_Content=@LocaleTemplate_Content where LocaleTemplate_TemplateId=@LocaleTemplate_TemplateId and LocaleTemplate_LocaleId=@LocaleTemplate_LocaleId");
            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = updateCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", localeTemplate.TemplateId, db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeTemplate.LocaleId, db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_Content", localeTemplate.ContentText.ToString(), db, dbCommand);
            // If no row matches, nothing is updated and no error is raised.
            db.ExecuteNonQuery(dbCommand);
            // The template id is returned whether or not a row was updated.
            return localeTemplate.TemplateId;
        }

        /// <summary>
        /// Deletes the Locale Content Asset from the Locale Template
        /// </summary>
        public string DeleteLocaleTemplate(string localeId, string templateId)
        {
            // The parameters come in the order locale id, then template id, which is the reverse
            // of the SQL's filter order. Both must match for a row to be deleted.
            StringBuilder deleteCommand = new StringBuilder("Delete from LocaleTemplate where LocaleTemplate_TemplateId=@LocaleTemplate_TemplateId and LocaleTemplate_LocaleId=@LocaleTemplate_LocaleId");
            var db = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = deleteCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", templateId, db, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeId, db, dbCommand);

            db.ExecuteNonQuery(dbCommand);
            // The locale id is returned whether or not a row was deleted.
            return localeId;
        }

        /// <summary>
        /// Every query in this class reads its connection string from this one configuration entry.
        /// </summary>
        static string GetConnectionString()
        {
            // If the named entry is missing, the indexer returns null and ToString throws.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }
    }
}

namespace NorbeVex.Notification.SqlDAL
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Text;

    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Notification.DAL;
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;

    /// <summary>
    /// Notification Template DAL
    /// </summary>    
    public class NotificationTemplateDAL : INotificationTemplateDAL
    {
        /// <summary>
        /// Gets the template details.
        /// </summary>
        /// <param name="templateId">The user notification template id.</param>
        /// <param name="contentType">System Notification or Normal Notification.</param>
        /// <returns></returns>
        public INotificationTemplate GetTemplateDetails(string templateId, NotificationContentType contentType)
        {
            // Passing an empty locale makes the fetch use the default locale.
            return FetchTemplateDetails(templateId, string.Empty, contentType);
        }

        /// <summary>
        /// Gets the template details.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns></returns>
        public INotificationTemplate GetTemplateDetails(string templateId, string localeId, NotificationContentType contentType)
        {
            return FetchTemplateDetails(templateId, localeId, contentType);
        }

        /// <summary>
        /// Gets the template by template name.
        /// </summary>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns></returns>
        public INotificationTemplate GetTemplateByTemplateName(string templateName, string localeId, string tenantId, NotificationContentType contentType)
        {
            return FetchTemplateByTemplateName(templateName, localeId, tenantId, contentType);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionString()
        {
            // Throws if the named connection string is absent from the configuration file.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ToString();
        }

        /// <summary>
        /// Fetches the normal notification details by notification id.
        /// </summary>
        /// <param name="templateId">The user notification template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns>User Notification Object</returns>
        /// <exception cref="System.ArgumentException">Thrown when templateId is null or empty.
        /// </exception>
        private static INotificationTemplate FetchTemplateDetails(string templateId, string localeId, NotificationContentType contentType)
        {
            // A missing id is rejected before any connection is opened.
            if (string.IsNullOrEmpty(templateId))
            {
                throw new ArgumentException("Template Id is null or empty.", "templateId");
            }

            // An empty or null locale is replaced by the default locale id, so the join always
            // filters on a concrete locale value.
            if (string.IsNullOrEmpty(localeId))
            {
                //// If no locale information available - use locale id = 'a1d85bdf-986a-427d-961f-6ff7df839c53'
                localeId = NotificationDalConstants.DefaultLocaleId;
            }

            string fetchTemplateQuery = " select T.Template_Id, T.Template_TenantId, T.Template_Name, T.Template_Description, ";
            fetchTemplateQuery += "T.Template_Category, T.Template_Content, T.Template_CreatedBy, T.Template_CreatedOn, T.Template_UpdatedBy, ";
            fetchTemplateQuery += "T.Template_UpdatedOn, T.Template_Status, LT.LocaleTemplate_TemplateId, LT.LocaleTemplate_LocaleId, ";
            fetchTemplateQuery += "LT.LocaleTemplate_Content, LT.LocaleTemplate_Id, LT.LocaleTemplate_LocaleName, LT.LocaleTemplate_CreatedBy, ";
            fetchTemplateQuery += "LT.LocaleTemplate_CreatedOn, LT.LocaleTemplate_UpdatedBy, LT.LocaleTemplate_UpdatedOn, LT.LocaleTemplate_Status ";
            // The locale filter sits in the join condition, not the where clause, so a template
            // with no content for the requested locale still returns one row with null
            // LocaleTemplate columns instead of no row.
            fetchTemplateQuery += "from Template as T left outer join LocaleTemplate as LT on T.Template_Id = LT.LocaleTemplate_TemplateId and ";
            fetchTemplateQuery += "LT.LocaleTemplate_LocaleId = @LocaleTemplate_LocaleId  where  T.Template_Id = @templateId ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = fetchTemplateQuery.ToString();
            dbCmd.CommandType = CommandType.Text;

            DbHelper.AddParameter("@templateId", templateId, db, dbCmd);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeId, db, dbCmd);

            // Disposing the reader at the end of the using block releases it even when mapping
            // throws; the template is fully copied out before that.
            using (IDataReader dataReader = db.ExecuteReader(dbCmd))
            {
                // The reader is cast with "as"; a provider whose reader is not a SqlDataReader
                // passes null and fails on the first Read call.
                return GetTemplateFromReader(dataReader as SqlDataReader, contentType);
            }
        }

        /// <summary>
        /// Gets the template by template name.
        /// </summary>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns></returns>
        private static INotificationTemplate FetchTemplateByTemplateName(string templateName, string localeId, string tenantId, NotificationContentType contentType)
        {
            // A missing name is rejected before any connection is opened; a null tenant id is not
            // checked and yields no match.
            if (string.IsNullOrEmpty(templateName))
            {
                throw new ArgumentException("Template Name is null or empty.", "templateName");
            }
            if (string.IsNullOrEmpty(localeId))
            {
                //// If no locale information available - use locale id = 'a1d85bdf-986a-427d-961f-6ff7df839c53'
                localeId = NotificationDalConstants.DefaultLocaleId;
            }

            string fetchTemplateQuery = " select T.Template_Id, T.Template_TenantId, T.Template_Name, T.Template_Description, ";
            fetchTemplateQuery += "T.Template_Category, T.Template_Content, T.Template_CreatedBy, T.Template_CreatedOn, T.Template_UpdatedBy, ";
            fetchTemplateQuery += "T.Template_UpdatedOn, T.Template_Status, LT.LocaleTemplate_TemplateId, LT.LocaleTemplate_LocaleId, ";
            fetchTemplateQuery += "LT.LocaleTemplate_Content, LT.LocaleTemplate_Id, LT.LocaleTemplate_LocaleName, LT.LocaleTemplate_CreatedBy, ";
            fetchTemplateQuery += "LT.LocaleTemplate_CreatedOn, LT.LocaleTemplate_UpdatedBy, LT.LocaleTemplate_UpdatedOn, LT.LocaleTemplate_Status ";
            fetchTemplateQuery += "from Template as T left outer join LocaleTemplate as LT on T.Template_Id = LT.LocaleTemplate_TemplateId and ";
            // Names are only unique within a tenant, so both the name and the tenant id are
            // required to pick one template.
            fetchTemplateQuery += "LT.LocaleTemplate_LocaleId = @LocaleTemplate_LocaleId  where  T.Template_Name = @templateName and T.Template_TenantId = @tenantId ";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionString());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = fetchTemplateQuery.ToString();
            dbCmd.CommandType = CommandType.Text;

            // These SqlParameter objects carry no explicit type, so the provider infers it from
            // the string value; the command is assumed to be a SQL Server command since the reader
            // is cast to SqlDataReader.
            SqlParameter param = new SqlParameter();
            param.ParameterName = "@templateName";
            param.Value = templateName;
            dbCmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@LocaleTemplate_LocaleId";
            param.Value = localeId;
            dbCmd.Parameters.Add(param);

            param = new SqlParameter();
            param.ParameterName = "@tenantId";
            param.Value = tenantId;
            dbCmd.Parameters.Add(param);

            using (IDataReader dataReader = db.ExecuteReader(dbCmd))
            {
                return GetTemplateFromReader(dataReader as SqlDataReader, contentType);
            }
        }

        /// <summary>
        /// Create User Notification Template Object from data reader
        /// </summary>
        /// <param name="dataReader">Data Reader</param>
        /// <param name="contentType">Type of the content.</param>
        /// <returns>User Notification</returns>
        private static INotificationTemplate GetTemplateFromReader(SqlDataReader dataReader, NotificationContentType contentType)
        {
            INotificationTemplate userTemplate = null;
            // Only the first row is read; with the locale in the join and one template per id, at
            // most one row is expected. No row means a null result.
            if (dataReader.Read())
            {
                // The content type alone decides the concrete template class; the row itself
                // carries no type information.
                if (contentType.Equals(NotificationContentType.Text)
                    || contentType.Equals(NotificationContentType.BatchText)
                    || contentType.Equals(NotificationContentType.SystemNotification)
                    || contentType.Equals(NotificationContentType.BatchSystemNotification))
                {
                    userTemplate = new TextMessageNotificationTemplate();
                }
                else if (contentType.Equals(NotificationContentType.File)
                    || contentType.Equals(NotificationContentType.BatchFile))
                {
                    userTemplate = new FileNotificationTemplate();
                }

                // This dereference assumes the content type matched one of the two groups above;
                // any other value leaves userTemplate null here.
                userTemplate.TemplateId = dataReader["Template_Id"].ToString();
                userTemplate.TemplateName = dataReader["Template_Name"].ToString();
                userTemplate.Description = dataReader["Template_Description"].ToString();
                // The left outer join keeps the template row even when no localized row matches,
                // so LocaleTemplate_Content can be DBNull; in that case the base Template_Content
                // is used instead.
                userTemplate.TemplateContentText = new StringBuilder((dataReader["LocaleTemplate_Content"] is DBNull ? dataReader["Template_Content"] : dataReader["LocaleTemplate_Content"]).ToString());
                userTemplate.CreatedBy = dataReader["Template_CreatedBy"].ToString();
                // Invariant culture keeps the conversion independent of the server's regional
                // settings.
                userTemplate.CreatedOn = Convert.ToDateTime(dataReader["Template_CreatedOn"], CultureInfo.InvariantCulture);
                userTemplate.Status = Convert.ToBoolean(dataReader["Template_Status"], CultureInfo.InvariantCulture);
                userTemplate.UpdatedBy = dataReader["Template_UpdatedBy"].ToString();

                // Template_UpdatedOn is nullable; DBNull converts to an empty string, so UpdatedOn
                // is only set for rows that were updated, leaving its default otherwise.
                if (!string.IsNullOrEmpty(dataReader["Template_UpdatedOn"].ToString()))
                {
                    userTemplate.UpdatedOn = Convert.ToDateTime(dataReader["Template_UpdatedOn"], CultureInfo.InvariantCulture);
                }
            }
            return userTemplate;
        }
    }
}

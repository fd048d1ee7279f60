/*
 * Reads and maintains rows of the Template table, each tied to a tenant. The queries map each row
 * into a TemplateDetail through GetTemplateFromReader, and every select, update and count also
 * filters on the tenant id passed in. The insert lets the server generate the id and creation
 * time. Each method builds its own parameterised command against a Database created from the
 * shared connection string name, and using blocks dispose the readers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Template.DAL;
using NorbeVex.Template.Model;

namespace NorbeVex.Template.SqlDAL
{
    /// <summary>
    /// SQL provider calls related to TemplateDetail.
    /// </summary>
    public class TemplateDAL : ITemplateDAL
    {
        #region Methods - TemplateDAL

        #region Template methods

        /// <summary>
        /// Get Template Details for the tenant
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="category">Template Category</param>
        /// <returns>Dictionary key as templateId and value as TemplateDetail</returns>
        public Dictionary<string, TemplateDetail> GetAllTemplateDetails(string tenantId, string category)
        {
            string query = @" select Template_Id, Template_Name, Template_TenantId, Template_Description, Template_Category, Template_CreatedBy, Template_CreatedOn, Template_Status, Template_UpdatedBy, Template_UpdatedOn from Template where Template_TenantId = @tenantId ";

            // With a category given, templates whose category is null still match, so
            // uncategorised templates appear in every category's list. Without a category, all of
            // the tenant's templates are returned.
            if (!string.IsNullOrEmpty(category))
                query += " and (Template_Category is Null or Template_Category = @category) ";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            // The @category parameter is added under the same condition as its clause, so the
            // query text and the parameter list stay consistent.
            if (!string.IsNullOrEmpty(category))
                DbHelper.AddParameter("@category", category, database, dbCommand);

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                Dictionary<string, TemplateDetail> templateCollection = new Dictionary<string, TemplateDetail>();

                while (dataReader.Read())
                {
                    TemplateDetail template = GetTemplateFromReader(dataReader);
                    // Template_Id is expected to be unique here, because a repeated id would make
                    // Add throw. GetTemplateDetails, by contrast, skips repeats.
                    templateCollection.Add(template.TemplateId, template);
                }

                return templateCollection;
            }
        }

        /// <summary>
        /// Get Template Details by Template Id
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="templateId">Template Id</param>
        /// <returns>Template Details</returns>
        public TemplateDetail GetTemplateDetail(string tenantId, string templateId)
        {
            string query = @" select Template_Id, Template_Name, Template_TenantId, Template_Description, Template_Category, Template_CreatedBy, Template_CreatedOn, Template_Status, Template_UpdatedBy, Template_UpdatedOn from Template where Template_TenantId = @tenantId and Template_Id = @templateId";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@templateId", templateId, database, dbCommand);

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                TemplateDetail template = null;

                // Only the first row is read, and when no template matches the tenant and id the
                // method returns null.
                if (dataReader.Read())
                {
                    template = GetTemplateFromReader(dataReader);
                }

                return template;
            }
        }

        /// <summary>
        /// Gets the template details by Template Id
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="templateIds">Template Ids</param>
        /// <returns>Dictionary key as templateid and value as TemplateDetail</returns>
        public Dictionary<string, TemplateDetail> GetTemplateDetails(string tenantId, string[] templateIds)
        {
            // Builds one numbered parameter per id, formatted with the invariant culture; two ids,
            // for example, give @templateId0 and @templateId1.
            string[] templateIdParameters = new string[templateIds.Length];
            for (int i = 0; i < templateIds.Length; i++)
                templateIdParameters[i] = "@templateId" + i.ToString(CultureInfo.InvariantCulture);

            // When the array is empty the IN list holds '', so the statement is never built with
            // an empty IN list.
            string templateQuery = "select Template_Id, Template_Name, Template_TenantId, Template_Description, Template_Category, " +
                "Template_CreatedBy, Template_CreatedOn, Template_Status, Template_UpdatedBy, Template_UpdatedOn from Template where Template_TenantId = @tenantId " +
                "and Template_Id IN (" + (templateIdParameters.Length > 0 ? string.Join(",", templateIdParameters) : "''") + ")";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = templateQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            for (int i = 0; i < templateIds.Length; i++)
                DbHelper.AddParameter(templateIdParameters[i], templateIds[i] ?? string.Empty, database, dbCommand);

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                Dictionary<string, TemplateDetail> templateCollection = new Dictionary<string, TemplateDetail>();

                while (dataReader.Read())
                {
                    TemplateDetail template = GetTemplateFromReader(dataReader);

                    // Repeated ids are skipped rather than added, so the first row read for an id
                    // is the one kept.
                    if (!templateCollection.ContainsKey(template.TemplateId))
                        templateCollection.Add(template.TemplateId, template);
                }

                return templateCollection;
            }
        }

        /// <summary>
        /// Adds the template.
        /// </summary>
        /// <param name="template">Template Detail</param>
        /// <returns>Added Template Id</returns>
        public string AddTemplate(TemplateDetail template)
        {            
            // NewID() makes the server generate the template id, and OUTPUT Inserted.Template_Id
            // returns it as the scalar result. CreatedOn uses the server's Getdate().
            StringBuilder query = new StringBuilder("Insert into Template (Template_Id, Template_TenantId, Template_Name, Template_Description, Template_Content, ")
                .Append("Template_CreatedBy, Template_CreatedOn, Template_UpdatedBy, Template_UpdatedOn, Template_Status, Template_Category) ")
                .Append("OUTPUT Inserted.Template_Id values (NewID(), @Template_TenantId, @Template_Name, @Template_Description, @Template_Content, @Template_CreatedBy, ")
                .Append("Getdate(), @Template_UpdatedBy, @Template_UpdatedOn, @Template_Status, @Template_Category)");
                
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Template_Name", template.TemplateName, database, dbCommand);
            DbHelper.AddNullableParameter("@Template_TenantId", template.TenantId, database, dbCommand);
            DbHelper.AddNullableParameter("@Template_Description", template.Description, database, dbCommand);
            DbHelper.AddNullableParameter("@Template_Category", template.Category, database, dbCommand);

            // Content is sent as its string form, or as a database null when the model has none.
            if (template.TemplateContentText != null)
                DbHelper.AddParameter("@Template_Content", template.TemplateContentText.ToString(), database, dbCommand);
            else
                DbHelper.AddParameter("@Template_Content", DBNull.Value, database, dbCommand);

            DbHelper.AddParameter("@Template_CreatedBy", template.CreatedBy, database, dbCommand);

            // A new template has not been updated yet, so both update columns start as null.
            DbHelper.AddParameter("@Template_UpdatedBy", DBNull.Value, database, dbCommand);
            DbHelper.AddParameter("@Template_UpdatedOn", DBNull.Value, database, dbCommand);

            // Templates are always inserted with status true.
            DbHelper.AddParameter("@Template_Status", true, database, dbCommand);

            Object ret = database.ExecuteScalar(dbCommand);
            // The generated id is written back onto the passed model as well as returned. A
            // missing result leaves it as an empty string.
            template.TemplateId = (ret != null && !String.IsNullOrEmpty(ret.ToString())) ? ret.ToString() : string.Empty;

            return template.TemplateId;
        }

        /// <summary>
        /// Updates the template.
        /// </summary>
        /// <param name="template">Template Detail</param>
        public void UpdateTemplate(TemplateDetail template)
        {
            // Overwrites name, description, category and content, and stamps UpdatedOn with the
            // server time. CreatedBy, CreatedOn and Status are left alone. Because of the tenant
            // condition, a template id that belongs to another tenant updates nothing.
            StringBuilder query = new StringBuilder().Append("Update Template set Template_Name = @Template_Name, Template_Description = @Template_Description, ")
                .Append("Template_Category = @Template_Category, Template_Content = @Template_Content, Template_UpdatedBy = @Template_UpdatedBy, ")
                .Append("Template_UpdatedOn=getdate() where Template_Id = @Template_Id and Template_TenantId = @Template_TenantId");
                
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Template_Id", template.TemplateId, database, dbCommand);
            DbHelper.AddParameter("@Template_Name", template.TemplateName, database, dbCommand);
            DbHelper.AddParameter("@Template_TenantId", template.TenantId, database, dbCommand);

            DbHelper.AddNullableParameter("@Template_Category", template.Category, database, dbCommand);
            DbHelper.AddNullableParameter("@Template_Description", template.Description, database, dbCommand);

            if (template.TemplateContentText != null)
                DbHelper.AddParameter("@Template_Content", template.TemplateContentText.ToString(), database, dbCommand);
            else
                DbHelper.AddParameter("@Template_Content", DBNull.Value, database, dbCommand);

            DbHelper.AddParameter("@Template_UpdatedBy", template.UpdatedBy, database, dbCommand);

            // No row count is checked, so an update that matches nothing returns without error.
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Updates the template status.
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="status">Status</param>
        public void UpdateTemplateStatus(string templateId, string tenantId, bool status)
        {
            // Of the update methods, only this one changes Template_Status.
            string updateCommand = "Update Template " +
                                "set Template_Status = @Template_Status " +
                                "where Template_Id = @Template_Id and Template_TenantId = @Template_TenantId";


            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = updateCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@Template_Id", templateId, database, dbCommand);
            DbHelper.AddParameter("@Template_TenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@Template_Status", status, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Checks the duplicate template name.
        /// </summary>
        /// <param name="templateName">Template Name</param>
        /// <param name="templateId">Template Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>flag</returns>
        public bool CheckDuplicateTemplateName(string templateName, string templateId, string tenantId)
        {
            // Counts the tenant's templates with this name. When a templateId is given, that
            // template is left out of the count, so saving an existing template under its
            // unchanged name is not reported as a duplicate.
            string query = "select count(Template_Id) from Template where Template_Name = @name and Template_TenantId = @Template_TenantId";

            if (!string.IsNullOrEmpty(templateId))
                query += " and Template_Id <> @id";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@name", templateName, database, dbCommand);
            DbHelper.AddParameter("@Template_TenantId", tenantId, database, dbCommand);

            if (!string.IsNullOrEmpty(templateId))
                DbHelper.AddParameter("@id", templateId, database, dbCommand);

            // The count is unboxed directly as int. If template A is renamed to a name that
            // template B in the same tenant already uses, the count is 1 and the result is true.
            // If A keeps its own name, the count is 0 and the result is false.
            if ((int)database.ExecuteScalar(dbCommand) <= 0)
                return false;

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the template from reader.
        /// </summary>
        /// <param name="dataReader">DataReader</param>
        /// <returns>A template object contains data from database</returns>
        private static TemplateDetail GetTemplateFromReader(IDataReader dataReader)
        {
            TemplateDetail template = new TemplateDetail();
            // ToString turns database nulls into empty strings, so Description, Category and
            // UpdatedBy read as empty rather than null when unset.
            template.TemplateId = dataReader["Template_Id"].ToString();
            template.TemplateName = dataReader["Template_Name"].ToString();
            template.TenantId = dataReader["Template_TenantId"].ToString();
            template.Description = dataReader["Template_Description"].ToString();
            template.Category = dataReader["Template_Category"].ToString();
            template.CreatedBy = dataReader["Template_CreatedBy"].ToString();
            // CreatedOn and Status are converted without a null check, so these columns are
            // expected to hold values.
            template.CreatedOn = Convert.ToDateTime(dataReader["Template_CreatedOn"]);
            template.Status = Convert.ToBoolean(dataReader["Template_Status"], CultureInfo.InvariantCulture);
            template.UpdatedBy = dataReader["Template_UpdatedBy"].ToString();

            // UpdatedOn is null until the first update. A null converts to an empty string here,
            // and the property is then left at its default.
            if (!string.IsNullOrEmpty(dataReader["Template_UpdatedOn"].ToString()))
                template.UpdatedOn = Convert.ToDateTime(dataReader["Template_UpdatedOn"]);

            return template;
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns>Connection string name.</returns>
        private static string GetConnectionStringName()
        {
            // Both DAL classes resolve their Database through this same name, so templates and
            // their locale rows live in the same store.
            return "NorbeVexConnectionString";
        }

        #endregion

        #endregion
    }
}

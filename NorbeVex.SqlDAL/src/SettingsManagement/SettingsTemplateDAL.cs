/*
 * Stores and loads settings templates, their per-attribute values and their assignments to tenants
 * in SQL Server, using parameterized text commands. Each public method opens its own database
 * object from CelloDbFactory under the key from GetConnectionStringName. The exception is
 * AddSettingsTemplateValue, which writes with SqlBulkCopy using the connection string read
 * directly from configuration under the same key. Value rows carry the template's id, so the
 * template id must be known before values are written, such as the id AddSettingsTemplate returns.
 * The read methods join templates with their values, receive one row per value, and fold those
 * rows into objects keyed by template id. They use shared private helpers to map reader columns
 * and to build IN lists of numbered parameters.
 */
namespace NorbeVex.SqlDAL.SettingsManagement
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using NorbeVex.DAL.SettingsManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.SettingsManagement;

    /// <summary>
    /// Defines the MSSQL method implementation of Tenant Settings Template
    /// </summary>
    public class SettingsTemplateDAL : ISettingsTemplateDAL
    {
        /// <summary>
        /// Adds the settings template.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        /// <returns> A <see cref="string"/> that represents New Row Id. </returns>
        public string AddSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            // Inserts one template row and returns the id the database produced for it. The column
            // list leaves out SettingTemplate_Id, so the table supplies it and the OUTPUT clause
            // sends it back. That is why ExecuteScalar is used rather than ExecuteNonQuery: its
            // single value is the new id.
            var database = CelloDbFactory.CreateDataBase(
                GetConnectionStringName());
            // The creation time comes from the server clock through GETDATE(), so no created-on
            // parameter is bound and the object's CreatedOn is not written.
            const string SettingsTemplateCommand =
                @"INSERT INTO SettingTemplate (SettingTemplate_Name,SettingTemplate_Type,SettingTemplate_TenantId,SettingTemplate_CreatedOn,SettingTemplate_CreatedBy,SettingTemplate_Status) 
OUTPUT INSERTED.SettingTemplate_Id 
VALUES(@SettingTemplate_Name,@SettingTemplate_Type,@SettingTemplate_TenantId,GETDATE(),@SettingTemplate_CreatedBy,@SettingTemplate_Status)";

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = SettingsTemplateCommand.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_TenantId";
            // A global template is stored with a NULL tenant id. The read queries match NULL
            // tenant ids for every tenant, and FillSettingsTemplateDetailsFromReader turns NULL
            // back into IsGlobal, so this branch decides who sees the template.
            if (settingsTemplate.IsGlobal)
            {
                parm.Value = DBNull.Value;
            }
            else
            {
                parm.Value = settingsTemplate.TenantId;
            }

            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Name";
            parm.Value = settingsTemplate.Name.ToString();
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Type";
            // The enum is stored by its member name, which FillSettingsTemplateDetailsFromReader
            // parses back with Enum.Parse; renaming a member leaves stored rows with a name that
            // no longer parses.
            parm.Value = settingsTemplate.TemplateType.ToString();
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_CreatedBy";
            parm.Value = settingsTemplate.CreatedBy.ToString();
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            // New templates are always written as active; the read queries filter on an active
            // status, so a row written otherwise would not be returned by them.
            parm.ParameterName = "@SettingTemplate_Status";
            parm.Value = true;
            cmd.Parameters.Add(parm);

            // The returned text is the id that other calls take as templateId, for example
            // AddTenantTemplate and GetSettingsTemplateDetails.
            return database.ExecuteScalar(cmd).ToString();
        }

        /// <summary>
        /// Checks the duplicate template name.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        /// <returns>
        /// A <see cref="bool"/> that represents Duplicate Found Status.
        /// </returns>
        public bool CheckDuplicateTemplateName(SettingsTemplate settingsTemplate)
        {
            // Counts the templates that already use the name and returns true when the count is
            // above zero; for example a count of 1 gives true and 0 gives false. Optional clauses
            // are appended here in the same order as their parameters are bound below.
            var command = @"select count(SettingTemplate_Id) 
from SettingTemplate where  SettingTemplate_Name = @SettingTemplate_Name ";

            // With a non-empty id, the template's own row is excluded, so checking a template
            // against the name it already has returns false.
            if (settingsTemplate.Id != null && settingsTemplate.Id != Guid.Empty)
            {
                command += " AND SettingTemplate_Id != @SettingTemplate_Id ";
            }

            // With a tenant id, a name clashes only with global templates and with that tenant's
            // own templates, so other tenants may reuse it. Without a tenant id no tenant clause
            // is added, and the name is checked against every template.
            if (!string.IsNullOrEmpty(settingsTemplate.TenantId))
            {
                command += @" AND (SettingTemplate_TenantId is null 
OR SettingTemplate_TenantId=@settingTemplate_TenantId) ";
            }

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = command.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@SettingTemplate_Name";
            para.Value = settingsTemplate.Name;
            cmd.Parameters.Add(para);

            // Parameters are added only under the same conditions that put their placeholders into
            // the SQL text, keeping placeholders and bound parameters in step.
            if (settingsTemplate.Id != null && settingsTemplate.Id != Guid.Empty)
            {
                para = database.DbProviderFactory.CreateParameter();
                para.ParameterName = "@SettingTemplate_Id";
                para.Value = settingsTemplate.Id;
                cmd.Parameters.Add(para);
            }

            if (!string.IsNullOrEmpty(settingsTemplate.TenantId))
            {
                para = database.DbProviderFactory.CreateParameter();
                para.ParameterName = "@settingTemplate_TenantId";                
                para.Value = settingsTemplate.TenantId;
                cmd.Parameters.Add(para);
            }

            // The count arrives as an object; converting it with the invariant culture keeps the
            // result independent of the thread's culture settings.
            return Convert.ToInt32(database.ExecuteScalar(cmd), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// Adds the settings template value.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        public void AddSettingsTemplateValue(SettingsTemplate settingsTemplate)
        {
            // Writes one SettingTemplateValue row per attribute in a single bulk operation instead
            // of one insert per attribute. settingsTemplate.Id must already hold the template's
            // id, because every value row is stamped with it.
            DataTable infoDataTable = GetSettingsTemplateValueDataTable();
            FillSettingsTemplateValueDataTable(
                infoDataTable, settingsTemplate);

            // SqlBulkCopy does not go through CelloDbFactory, so it takes the raw connection
            // string from configuration. Each mapping pairs a DataTable column from
            // GetSettingsTemplateValueDataTable with the table column of the same name, so a new
            // column there also needs a mapping here. BatchSize equal to the row count sends all
            // rows as one batch. With no attributes the count is 0, which SqlBulkCopy also treats
            // as one batch.
            var objSqlBulkCopy = new SqlBulkCopy(GetConnectionString())
            {
                ColumnMappings =
                {
                    {"SettingTemplateValue_Id", "SettingTemplateValue_Id"},
                    {"SettingTemplateValue_SettingTemplateId", "SettingTemplateValue_SettingTemplateId"},
                    {"SettingTemplateValue_AttributeId", "SettingTemplateValue_AttributeId"},
                    {"SettingTemplateValue_AttributeValue", "SettingTemplateValue_AttributeValue"},
                    {"SettingTemplateValue_CreatedOn", "SettingTemplateValue_CreatedOn"},
                    {"SettingTemplateValue_CreatedBy", "SettingTemplateValue_CreatedBy"},
                    {"SettingTemplateValue_UpdatedOn", "SettingTemplateValue_UpdatedOn"},
                    {"SettingTemplateValue_UpdatedBy", "SettingTemplateValue_UpdatedBy"},
                    {"SettingTemplateValue_Status", "SettingTemplateValue_Status"}
                },
                DestinationTableName = "SettingTemplateValue",
                BatchSize = infoDataTable.Rows.Count
            };

            // WriteToServer opens a connection from the configured string and sends the rows;
            // Close then releases the bulk copy and its connection.
            objSqlBulkCopy.WriteToServer(infoDataTable);
            objSqlBulkCopy.Close();
        }

        /// <summary>
        /// Adds the tenant template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns>
        /// A <see cref="string"/> that represents New Row Id. 
        /// </returns>
        public string AddTenantTemplate(string tenantId, string templateId)
        {
            // Assigns a template to a tenant by inserting a TenantSettingTemplate row. Unlike
            // AddSettingsTemplate, the row id is generated here and sent as a parameter, so the
            // method can return it without reading anything back.
            const string AddTenantTemplateCommand = @"INSERT INTO TenantSettingTemplate (TenantSettingTemplate_Id,TenantSettingTemplate_SettingTemplateId,TenantSettingTemplate_TenantId 
,TenantSettingTemplate_CreatedOn,TenantSettingTemplate_CreatedBy,TenantSettingTemplate_Status) 
VALUES(@TenantSettingTemplate_Id,@TenantSettingTemplate_SettingTemplateId,@TenantSettingTemplate_TenantId 
,GETDATE(),@TenantSettingTemplate_CreatedBy,@TenantSettingTemplate_Status)";

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = AddTenantTemplateCommand.ToString();
            cmd.CommandType = CommandType.Text;

            // The id is created in the application before the insert, so the returned text is
            // known even though the statement has no OUTPUT clause.
            var newId = Guid.NewGuid();

            DbParameter para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_Id";
            para.Value = newId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_SettingTemplateId";
            para.Value = templateId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_TenantId";
            para.Value = tenantId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_CreatedBy";
            // CreatedBy is taken from UserIdentity.TenantID rather than from an argument. The
            // overload that takes a TenantSettingsTemplate uses the object's CreatedBy instead.
            para.Value = UserIdentity.TenantID;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_Status";
            para.Value = true;
            cmd.Parameters.Add(para);

            // When no row is inserted, the method returns an empty string instead of the generated
            // id, so callers test the result against string.Empty. An insert that throws still
            // propagates as an exception.
            if (database.ExecuteNonQuery(cmd) <= 0)
            {
                return string.Empty;
            }

            return newId.ToString();
        }

        /// <summary>
        /// Adds the tenant template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        /// <returns>
        /// A <see cref="string"/> that represents New Row Id. 
        /// </returns>
        public string AddTenantTemplate(TenantSettingsTemplate tenantSettingsTemplate)
        {
            // Performs the same insert as the string overload, but takes the template id, tenant
            // id and creator from the given object. Everything else matches it: the id is
            // generated in the application, and the result is an empty string when no row is
            // written.
            const string AddTenantTemplateCommand = @"INSERT INTO TenantSettingTemplate (TenantSettingTemplate_Id,TenantSettingTemplate_SettingTemplateId,TenantSettingTemplate_TenantId 
,TenantSettingTemplate_CreatedOn,TenantSettingTemplate_CreatedBy,TenantSettingTemplate_Status) 
VALUES(@TenantSettingTemplate_Id,@TenantSettingTemplate_SettingTemplateId,@TenantSettingTemplate_TenantId 
,GETDATE(),@TenantSettingTemplate_CreatedBy,@TenantSettingTemplate_Status)";

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = AddTenantTemplateCommand.ToString();
            cmd.CommandType = CommandType.Text;

            // As in the other overload, the id is produced here so it can be returned after
            // ExecuteNonQuery, which reports only the affected row count.
            var newId = Guid.NewGuid();

            DbParameter para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_Id";
            para.Value = newId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_SettingTemplateId";
            para.Value = tenantSettingsTemplate.TemplateId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_TenantId";
            para.Value = tenantSettingsTemplate.TenantId;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_CreatedBy";
            para.Value = tenantSettingsTemplate.CreatedBy;
            cmd.Parameters.Add(para);

            para = database.DbProviderFactory.CreateParameter();
            para.ParameterName = "@TenantSettingTemplate_Status";
            para.Value = true;
            cmd.Parameters.Add(para);

            if (database.ExecuteNonQuery(cmd) <= 0)
            {
                return string.Empty;
            }

            return newId.ToString();
        }

        /// <summary>
        /// Updates the settings template.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        public void UpdateSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            // Rewrites the name, tenant, type, updater and status of the row with the given id,
            // and takes the update time from the server clock; the creation columns are not
            // touched. Every call sets the status back to active, so an updated template is again
            // visible to the status-filtered reads. An id with no matching row changes nothing and
            // raises no error.
            const string SettingsTemplateUpdateCommand =
                @"UPDATE SettingTemplate 
SET SettingTemplate_Name=@SettingTemplate_Name, 
SettingTemplate_TenantId = @SettingTemplate_TenantId, 
SettingTemplate_Type=@SettingTemplate_Type, 
SettingTemplate_UpdatedOn=GETDATE(), 
SettingTemplate_UpdatedBy=@SettingTemplate_UpdatedBy, 
SettingTemplate_Status=@SettingTemplate_Status 
WHERE SettingTemplate_Id=@SettingTemplate_Id";
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = SettingsTemplateUpdateCommand.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Id";
            // The id is bound in its Guid text form rather than as a Guid value.
            parm.Value = settingsTemplate.Id.ToString();
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_TenantId";
            // Setting IsGlobal writes NULL and makes the template global; clearing it writes the
            // object's TenantId. A template moves between global and tenant-owned through this
            // column alone.
            if (settingsTemplate.IsGlobal)
            {
                parm.Value = DBNull.Value;
            }
            else
            {
                parm.Value = settingsTemplate.TenantId;
            }

            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Name";
            parm.Value = settingsTemplate.Name;
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Type";
            parm.Value = settingsTemplate.TemplateType.ToString();
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_UpdatedBy";
            parm.Value = settingsTemplate.UpdatedBy;
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplate_Status";
            parm.Value = true;
            cmd.Parameters.Add(parm);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Updates the settings template.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        public void UpdateSettingsTemplateValue(SettingsTemplate settingsTemplate)
        {
            // Updates the stored value of each attribute of the template, running one statement
            // per attribute over a single command object. Only rows that already exist for this
            // template and attribute are changed. An attribute with no row for the template
            // matches nothing and is not inserted, so new attributes need
            // AddSettingsTemplateValue.
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            const string SettingsTemplateValueUpdateCommand =
                @"UPDATE SettingTemplateValue 
SET SettingTemplateValue_AttributeId=@SettingTemplateValue_AttributeId, 
SettingTemplateValue_AttributeValue=@SettingTemplateValue_AttributeValue, 
SettingTemplateValue_UpdatedOn=GETDATE(), 
SettingTemplateValue_UpdatedBy=@SettingTemplateValue_UpdatedBy 
WHERE SettingTemplateValue_SettingTemplateId=@SettingTemplateValue_SettingTemplateId and SettingTemplateValue_AttributeId = @SettingTemplateValue_AttributeId";

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = SettingsTemplateValueUpdateCommand.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter parm = null;
            // Attributes must not be null, because foreach over a null collection throws
            // NullReferenceException; an empty list runs no statement at all.
            foreach (var attribute in settingsTemplate.Attributes)
            {
                // Clearing the parameters at the start of each pass is what lets one command be
                // reused. Without it, the second attribute would add a second set of parameters
                // carrying the same names as the first.
                cmd.Parameters.Clear();
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplateValue_SettingTemplateId";
                parm.Value = settingsTemplate.Id.ToString();
                cmd.Parameters.Add(parm);

                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplateValue_AttributeId";
                // The attribute id both selects the row and is written back into it, so the SET
                // assignment leaves that column unchanged.
                parm.Value = attribute.AttributeId;
                cmd.Parameters.Add(parm);

                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplateValue_AttributeValue";
                // A null or empty value is stored as NULL rather than as an empty string. The
                // reads turn NULL back into an empty string through ToString, so both cases read
                // back as empty.
                if (!string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    parm.Value = attribute.AttributeValue;
                }
                else
                {
                    parm.Value = DBNull.Value;
                }

                cmd.Parameters.Add(parm);

                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplateValue_UpdatedBy";
                parm.Value = settingsTemplate.UpdatedBy;
                cmd.Parameters.Add(parm);

                // Each attribute costs one round trip to the database; the affected row count is
                // not examined, so unmatched attributes pass silently.
                database.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Deletes the tenant template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        public void DeleteTenantTemplate(string tenantId, string templateId)
        {
            // Removes only the assignment of a template to a tenant; the template and its value
            // rows are left in place. Both conditions must match, so a pair that was never
            // assigned deletes nothing.
            const string DeleteTenantTemplateCommand =
                @"DELETE FROM TenantSettingTemplate 
WHERE TenantSettingTemplate_TenantId=@TenantSettingTemplate_TenantId 
AND TenantSettingTemplate_SettingTemplateId = @TenantSettingTemplate_SettingTemplateId";

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = DeleteTenantTemplateCommand.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@TenantSettingTemplate_TenantId";
            parm.Value = tenantId;
            cmd.Parameters.Add(parm);

            parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@TenantSettingTemplate_SettingTemplateId";
            parm.Value = templateId;
            cmd.Parameters.Add(parm);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Deletes the settings template value.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        public void DeleteSettingsTemplateValue(SettingsTemplate settingsTemplate)
        {
            // Deletes value rows of one template. With a null or empty Attributes list, every
            // value row of the template is removed. Otherwise only rows whose attribute id is in
            // the list are removed; for example, attributes A and B append "AND
            // SettingTemplateValue_AttributeId in (@attributeId0,@attributeId1)".
            const string SettingsTemplateValueDeleteCommand =
                @"DELETE FROM SettingTemplateValue 
WHERE SettingTemplateValue_SettingTemplateId=@SettingTemplateValue_SettingTemplateId ";

            string command = SettingsTemplateValueDeleteCommand;
            string[] attributeIds = null;

            if (settingsTemplate.Attributes != null && settingsTemplate.Attributes.Count > 0)
            {
                attributeIds = settingsTemplate.Attributes.Select(attribute => attribute.AttributeId).ToArray();
                command += " AND SettingTemplateValue_AttributeId in (" + GetInClauseParameterNames("attributeId", attributeIds.Length) + ")";
            }

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = command.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter parm = database.DbProviderFactory.CreateParameter();
            parm.ParameterName = "@SettingTemplateValue_SettingTemplateId";
            parm.Value = settingsTemplate.Id.ToString();
            cmd.Parameters.Add(parm);

            // attributeIds stays null when no IN clause was appended, so these parameters are
            // bound only when the SQL text names them.
            if (attributeIds != null)
            {
                AddInClauseParameters(database, cmd, "attributeId", attributeIds);
            }

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the settings templates for tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// A Dictionary of List that represents Settings Template Collection for Tenant
        /// </returns>
        public Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenant(string tenantId)
        {
            // Returns the active templates visible to a tenant, keyed by template id as text, each
            // with the list of its active attribute values. The inner join gives one row per
            // template value, so a template without any active value row is not returned.
            IDataReader reader = null;
            try
            {
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                var command = new StringBuilder("SELECT st.*,stv.* FROM SettingTemplate as st INNER JOIN SettingTemplateValue stv ON st.SettingTemplate_Id = stv.SettingTemplateValue_SettingTemplateId ");
                // The status conditions sit in the ON clause; with an inner join they filter rows
                // exactly as a WHERE clause would. One @Status parameter serves both comparisons,
                // and the parenthesis opened here is closed after the optional tenant condition.
                command.Append(" AND SettingTemplate_Status=@Status AND SettingTemplateValue_Status=@Status AND (SettingTemplate_TenantId is null ");
                // With a null or empty tenantId only global templates, those with a NULL tenant
                // id, are returned. Otherwise the tenant's own templates are returned alongside
                // them.
                if (!string.IsNullOrEmpty(tenantId))
                {
                    command.Append(" or SettingTemplate_TenantId = @tenantId");
                }

                command.Append(" )");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@Status";
                parm.Value = true;
                cmd.Parameters.Add(parm);
                if (!string.IsNullOrEmpty(tenantId))
                {
                    parm = database.DbProviderFactory.CreateParameter();
                    parm.ParameterName = "@tenantId";
                    parm.Value = tenantId;
                    cmd.Parameters.Add(parm);
                }

                reader = database.ExecuteReader(cmd);
                var result = new Dictionary<string, SettingsTemplate>();
                SettingsTemplate template;
                while (reader.Read())
                {
                    // A template arrives as several rows, one per value. The first row for a
                    // template id creates the entry, and every row adds its attribute. For
                    // example, template T with values for attributes a1 and a2 gives two rows and
                    // one entry holding both attributes. Lookup is by key, so the rows need not be
                    // adjacent.
                    string templateId = reader["SettingTemplate_Id"].ToString();
                    if (!result.ContainsKey(templateId))
                    {
                        template = FillSettingsTemplateDetailsFromReader(reader);
                        template.Attributes = new List<SettingsAttribute>();
                        result.Add(template.Id.ToString(), template);
                    }
                    // A NULL attribute value becomes an empty string here, because DBNull.ToString
                    // returns an empty string.
                    result[templateId].Attributes.Add(new SettingsAttribute
                    {
                        AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(),
                        AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString()
                    });
                }

                return result;
            }
            finally
            {
                // The reader is closed whether reading finishes or throws. It stays null if
                // ExecuteReader itself fails, which the null check covers.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the settings templates for multiple tenants.
        /// </summary>
        /// <param name="tenantIds">The tenant id array.</param>
        /// <returns>
        /// A Dictionary of List that represents Settings Template Collection for Tenant
        /// </returns>
        public Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenants(string[] tenantIds)
        {
            // Works like GetSettingsTemplatesForTenant but for several tenants at once: it returns
            // global templates plus those owned by any listed tenant, matched through a numbered
            // IN list. A null or empty array is replaced by GetInClauseValues with a single
            // empty-string value, so the IN list still has one parameter.
            IDataReader reader = null;
            try
            {
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                var tenantIdValues = GetInClauseValues(tenantIds);
                var command = new StringBuilder("SELECT st.*,stv.* FROM SettingTemplate as st ");
                command.Append(@" INNER JOIN SettingTemplateValue stv ON st.SettingTemplate_Id = stv.SettingTemplateValue_SettingTemplateId");

                command.Append(" AND SettingTemplate_Status=@Status AND SettingTemplateValue_Status=@Status AND ");
                
                // For three tenant ids this becomes "(SettingTemplate_TenantId is null or
                // SettingTemplate_TenantId in (@tenantId0,@tenantId1,@tenantId2) )", and
                // AddInClauseParameters below binds exactly those names.
                command.Append(@"  (SettingTemplate_TenantId is null or SettingTemplate_TenantId in (" + GetInClauseParameterNames("tenantId", tenantIdValues.Length) + ") )");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter para = database.DbProviderFactory.CreateParameter();
                para.ParameterName = "@Status";
                para.Value = true;
                cmd.Parameters.Add(para);
                AddInClauseParameters(database, cmd, "tenantId", tenantIdValues);

                reader = database.ExecuteReader(cmd);
                var result = new Dictionary<string, SettingsTemplate>();
                SettingsTemplate template;
                while (reader.Read())
                {
                    // Rows are grouped by template id just as in the single-tenant read; a
                    // template owned by one tenant and a global one both land in the same
                    // dictionary, one entry each.
                    string templateId = reader["SettingTemplate_Id"].ToString();
                    if (!result.ContainsKey(templateId))
                    {
                        template = FillSettingsTemplateDetailsFromReader(reader);
                        template.Attributes = new List<SettingsAttribute>();
                        result.Add(template.Id.ToString(), template);
                    }

                    result[templateId].Attributes.Add(new SettingsAttribute
                    {
                        AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(),
                        AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString()
                    });
                }

                return result;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Tenant Settings Template details.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns>
        /// A <see cref="SettingsTemplate"/> that represents Tenant Settings Template
        /// </returns>
        public SettingsTemplate GetSettingsTemplateDetails(string templateId)
        {
            // Loads one active template with its active values. Returns null when no row comes
            // back, which happens for an unknown id or an inactive template. Because of the inner
            // join, it also happens for a template whose value rows are all missing or inactive.
            IDataReader reader = null;
            SettingsTemplate result = null;
            try
            {
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                var command = new StringBuilder();
                command.Append(@"SELECT st.*,stv.* FROM SettingTemplate as 
st INNER JOIN SettingTemplateValue stv ON st.SettingTemplate_Id = stv.SettingTemplateValue_SettingTemplateId ");
                command.Append(@"WHERE SettingTemplate_Id=@SettingTemplate_Id AND SettingTemplate_Status=@SettingTemplate_Status 
AND SettingTemplateValue_Status=@SettingTemplateValue_Status ");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplate_Id";
                parm.Value = templateId;
                cmd.Parameters.Add(parm);
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplate_Status";
                parm.Value = true;
                cmd.Parameters.Add(parm);
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@SettingTemplateValue_Status";
                parm.Value = true;
                cmd.Parameters.Add(parm);

                reader = database.ExecuteReader(cmd);
                while (reader.Read())
                {
                    // The template columns repeat on every row, so the template is built from the
                    // first row only, and each row contributes one attribute.
                    if (result == null)
                    {
                        result = FillSettingsTemplateDetailsFromReader(reader);
                        result.Attributes = new List<SettingsAttribute>();
                    }

                    result.Attributes.Add(new SettingsAttribute
                    {
                        AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(),
                        AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString()
                    });
                }

                return result;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Tenant Templates Details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// A Dictionary that represents  Tenant Templates Details
        /// </returns>
        public Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetails(string tenantId)
        {
            // Returns the active templates assigned to a tenant, each wrapped in a
            // TenantSettingsTemplate that carries the assignment row. The left join brings in the
            // tenant's own TenantSetting row for each template attribute when one exists; when
            // none exists, those columns are NULL.
            IDataReader reader = null;
            try
            {
                string command = @" Select ST.*,STV.*,TS.*,TST.* 
from SettingTemplate as ST 
inner join TenantSettingTemplate as TST on TST.TenantSettingTemplate_SettingTemplateId = 
ST.SettingTemplate_Id 
inner join SettingTemplateValue as STV on STV.SettingTemplateValue_SettingTemplateId = 
ST.SettingTemplate_Id 
left outer join TenantSetting as TS on TS.TenantSetting_AttributeID = 
STV.SettingTemplateValue_AttributeId 
and TS.TenantSetting_TenantID = TST.TenantSettingTemplate_TenantId 
where TenantSettingTemplate_TenantId = @tenantId and ST.SettingTemplate_Status=@Status AND 
STV.SettingTemplateValue_Status=@Status";
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@tenantId";
                parm.Value = tenantId;
                cmd.Parameters.Add(parm);
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@Status";
                parm.Value = true;
                cmd.Parameters.Add(parm);

                reader = database.ExecuteReader(cmd);
                var templatesList = new Dictionary<string, TenantSettingsTemplate>();

                while (reader.Read())
                {
                    // Each row holds one template value. The first row for a template builds the
                    // wrapper, which holds the assignment and template details with empty
                    // attribute lists, and every row then adds to both lists.
                    string templateId = reader["SettingTemplate_Id"].ToString();                     
                    if (!templatesList.ContainsKey(templateId))
                    {
                        TenantSettingsTemplate tenantTemplate = GetTenantSettingsTemplateFromReader(reader);
                        templatesList.Add(tenantTemplate.SettingsTemplate.Id.ToString(), tenantTemplate);
                    }

                    var attribute = new SettingsAttribute { AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(), AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString() };
                    // SettingsTemplate.Attributes always receives the template's own value,
                    // keeping the template values next to the ones chosen for the tenant in the
                    // wrapper's Attributes.
                    templatesList[templateId].SettingsTemplate.Attributes.Add(attribute);
                    // A NULL tenant-setting id from the left join reads as an empty string, which
                    // marks a row where the tenant has no setting for this attribute.
                    var tenant_attributeValue = reader["TenantSetting_AttributeID"].ToString();

                    // For a Site template with a matching tenant setting, the tenant's value goes
                    // into the wrapper's Attributes. For example, template value "blue" and tenant
                    // value "red" for one attribute give "blue" in SettingsTemplate.Attributes and
                    // "red" in Attributes. For other types, or without a tenant setting, the
                    // template value is used, and the same SettingsAttribute instance is then held
                    // by both lists.
                    if (templatesList[templateId].SettingsTemplate.TemplateType.Equals(SettingTemplateType.Site) && !string.IsNullOrEmpty(tenant_attributeValue))
                    {
                        var attribute1 = new SettingsAttribute { AttributeId = tenant_attributeValue, AttributeValue = reader["TenantSetting_AttributeValue"].ToString() };
                        templatesList[templateId].Attributes.Add(attribute1);
                    }
                    else
                    {
                        templatesList[templateId].Attributes.Add(attribute);
                    }
                }

                return templatesList;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Tenant Templates Details By Attribute Id.
        /// </summary>
        /// <param name="attributeId">attribute Id.</param>
        /// <returns>
        /// A Dictionary that represents  Tenant Templates Details.
        /// </returns>
        public Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetailsByAttributeId(string attributeId)
        {
            // Finds active templates that hold a value for the given attribute and are assigned to
            // at least one tenant. The WHERE clause keeps only value rows of that attribute, so
            // each returned template lists just that one attribute, not its full set.
            IDataReader reader = null;
            try
            {
                string command = @" SELECT ST.*, STV.*, TST.* FROM SettingTemplate AS ST 	
INNER JOIN TenantSettingTemplate AS TST ON TST.TenantSettingTemplate_SettingTemplateId = 
ST.SettingTemplate_Id 
INNER JOIN SettingTemplateValue AS STV ON STV.SettingTemplateValue_SettingTemplateId = 
ST.SettingTemplate_Id 
WHERE STV.SettingTemplateValue_AttributeId = @attributeId AND ST.SettingTemplate_Status = 1
AND STV.SettingTemplateValue_Status = 1 ";

                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@attributeId";
                parm.Value = attributeId;
                cmd.Parameters.Add(parm);
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@Status";
                parm.Value = true;
                cmd.Parameters.Add(parm);

                reader = database.ExecuteReader(cmd);
                var templatesList = new Dictionary<string, TenantSettingsTemplate>();

                while (reader.Read())
                {
                    // The join gives one row per tenant assignment of a template. The entry for a
                    // template keeps the assignment details of the first row read for it, and each
                    // row adds an attribute.
                    string templateId = reader["SettingTemplate_Id"].ToString();
                    if (!templatesList.ContainsKey(templateId))
                    {
                        TenantSettingsTemplate tenantTemplate = GetTenantSettingsTemplateFromReader(reader);
                        templatesList.Add(tenantTemplate.SettingsTemplate.Id.ToString(), tenantTemplate);
                    }

                    var attribute = new SettingsAttribute { AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(), AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString() };
                    templatesList[templateId].SettingsTemplate.Attributes.Add(attribute);
                    // attributeId is reassigned from the current row; because the query filters on
                    // the requested id, it holds that same value on every row.
                    attributeId = reader["SettingTemplateValue_AttributeId"].ToString();

                    // For Site templates the wrapper gets a separate SettingsAttribute with the
                    // same id and value; for other types it shares the instance already added to
                    // SettingsTemplate.Attributes. No tenant settings are joined here, so both
                    // branches carry the template's own value.
                    if (templatesList[templateId].SettingsTemplate.TemplateType.Equals(SettingTemplateType.Site) && !string.IsNullOrEmpty(attributeId))
                    {
                        var attribute1 = new SettingsAttribute { AttributeId = attributeId, AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString() };
                        templatesList[templateId].Attributes.Add(attribute1);
                    }
                    else
                    {
                        templatesList[templateId].Attributes.Add(attribute);
                    }
                }

                return templatesList;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Tenant Templates Details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns>
        /// A <see cref="TenantSettingsTemplate"/> that represents  Tenant Template Details.
        /// </returns>
        public TenantSettingsTemplate GetTenantTemplateDetails(string tenantId, string templateId)
        {
            // Loads one template as assigned to one tenant, using the same Site-template rule for
            // tenant settings as GetTenantTemplatesDetails. This query has no status conditions,
            // so inactive templates and values are included. Returns null when the tenant has no
            // assignment of that template or the template has no value rows.
            IDataReader reader = null;
            try
            {
                string command = @" Select ST.*,STV.*,TS.*,TST.* from SettingTemplate as ST 
inner join TenantSettingTemplate as TST on TST.TenantSettingTemplate_SettingTemplateId = 
ST.SettingTemplate_Id 
inner join SettingTemplateValue as STV on STV.SettingTemplateValue_SettingTemplateId = 
ST.SettingTemplate_Id 
left outer join TenantSetting as TS on TS.TenantSetting_AttributeID = 
STV.SettingTemplateValue_AttributeId 
and TS.TenantSetting_TenantID = TST.TenantSettingTemplate_TenantId 
where TenantSettingTemplate_TenantId = @tenantId 
and STV.SettingTemplateValue_SettingTemplateId = @templateId ";

                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@tenantId";
                parm.Value = tenantId;
                cmd.Parameters.Add(parm);
                parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@templateId";
                parm.Value = templateId;
                cmd.Parameters.Add(parm);

                reader = database.ExecuteReader(cmd);

                TenantSettingsTemplate tenantTemplate = null;

                while (reader.Read())
                {
                    // The wrapper is built from the first row, and it creates the empty attribute
                    // lists that every later row appends to.
                    if (tenantTemplate == null)
                    {
                        tenantTemplate = GetTenantSettingsTemplateFromReader(reader);
                    }

                    var attribute = new SettingsAttribute { AttributeId = reader["SettingTemplateValue_AttributeId"].ToString(), AttributeValue = reader["SettingTemplateValue_AttributeValue"].ToString() };
                    tenantTemplate.SettingsTemplate.Attributes.Add(attribute);
                    var tenant_attributeValue = reader["TenantSetting_AttributeID"].ToString();
                    // A Site template takes the tenant's value when the left join found a tenant
                    // setting for the attribute. Otherwise the template value is added, as the
                    // same instance already in SettingsTemplate.Attributes.
                    if (tenantTemplate.SettingsTemplate.TemplateType.Equals(SettingTemplateType.Site) && !string.IsNullOrEmpty(tenant_attributeValue))
                    {
                        var tAttribute = new SettingsAttribute { AttributeId = tenant_attributeValue, AttributeValue = reader["TenantSetting_AttributeValue"].ToString() };
                        tenantTemplate.Attributes.Add(tAttribute); 
                    }
                    else
                    {
                        tenantTemplate.Attributes.Add(attribute);
                    }
                }

                return tenantTemplate;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the attribute ids for templates.
        /// </summary>
        /// <param name="templateIds">The template id.</param>
        /// <returns>
        /// A List of string that represents Attributee Ids
        /// </returns>
        public Dictionary<string, List<string>> GetAttributeIdsForTemplates(string[] templateIds)
        {
            // Maps each template id to the attribute ids of its value rows, without any status
            // filter. A requested template with no value rows gets no key in the result. A null or
            // empty array leaves the IN list with one empty-string parameter.
            IDataReader reader = null;
            try
            {
                var templateIdValues = GetInClauseValues(templateIds);
                var command = new StringBuilder();
                command.Append(@"SELECT SettingTemplateValue_SettingTemplateId, SettingTemplateValue_AttributeId from SettingTemplateValue ");
                command.Append(@" where SettingTemplateValue_SettingTemplateId in (" + GetInClauseParameterNames("templateId", templateIdValues.Length) + ") ");
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                AddInClauseParameters(database, cmd, "templateId", templateIdValues);

                reader = database.ExecuteReader(cmd);

                var outDictionary = new Dictionary<string, List<string>>();
                while (reader.Read())
                {
                    // Rows are grouped by template id in reading order; for example, rows (T1,a1),
                    // (T1,a2) and (T2,a1) give T1 with a1 and a2, and T2 with a1.
                    var templateId = reader["SettingTemplateValue_SettingTemplateId"].ToString();
                    if (!outDictionary.ContainsKey(templateId))
                    {
                        outDictionary.Add(templateId, new List<string>());
                    }
                    outDictionary[templateId].Add(reader["SettingTemplateValue_AttributeId"].ToString());
                }
                return outDictionary;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the template ids for attributes.
        /// </summary>
        /// <param name="attributeIds">The attribute id array.</param>
        /// <returns>
        /// A List of string that represents Template Ids
        /// </returns>
        public Dictionary<string, List<string>> GetTemplateIdsForAttributes(string[] attributeIds)
        {
            // The inverse of GetAttributeIdsForTemplates: it maps each attribute id to the ids of
            // the templates holding a value row for it. It also has no status filter and gives no
            // key for attributes found in no row.
            IDataReader reader = null;
            try
            {
                var attributeIdValues = GetInClauseValues(attributeIds);
                var command = new StringBuilder();
                command.Append(@"SELECT SettingTemplateValue_SettingTemplateId, SettingTemplateValue_AttributeId from SettingTemplateValue ");
                command.Append(@" where SettingTemplateValue_AttributeId in (" + GetInClauseParameterNames("attributeId", attributeIdValues.Length) + ") ");
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                AddInClauseParameters(database, cmd, "attributeId", attributeIdValues);

                reader = database.ExecuteReader(cmd);

                var outDictionary = new Dictionary<string, List<string>>();
                while (reader.Read())
                {
                    // The same rows (T1,a1), (T1,a2) and (T2,a1) would give a1 with T1 and T2, and
                    // a2 with T1 alone.
                    var attributeId = reader["SettingTemplateValue_AttributeId"].ToString();
                    if (!outDictionary.ContainsKey(attributeId))
                    {
                        outDictionary.Add(attributeId, new List<string>());
                    }
                    outDictionary[attributeId].Add(reader["SettingTemplateValue_SettingTemplateId"].ToString());
                }
                return outDictionary;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the mapped tenant ids for templates.
        /// </summary>
        /// <param name="templateIds">The template id.</param>
        /// <returns>A List of string that represents Tenant Ids</returns>
        public Dictionary<string, List<string>> GetTenantIdsForTemplates(string[] templateIds)
        {
            // Maps each template id to the tenants it is assigned to, reading
            // TenantSettingTemplate only. A global template with no assignment row, like any
            // requested id without assignments, produces no key.
            IDataReader reader = null;
            try
            {
                var templateIdValues = GetInClauseValues(templateIds);
                var command = new StringBuilder();
                command.Append(@"SELECT TenantSettingTemplate_SettingTemplateId, TenantSettingTemplate_TenantId from TenantSettingTemplate ");
                command.Append(@" where TenantSettingTemplate_SettingTemplateId in (" + GetInClauseParameterNames("templateId", templateIdValues.Length) + ") ");
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = command.ToString();
                cmd.CommandType = CommandType.Text;
                AddInClauseParameters(database, cmd, "templateId", templateIdValues);

                reader = database.ExecuteReader(cmd);

                var outDictionary = new Dictionary<string, List<string>>();
                while (reader.Read())
                {
                    var templateId = reader["TenantSettingTemplate_SettingTemplateId"].ToString();
                    if (!outDictionary.ContainsKey(templateId))
                    {
                        outDictionary.Add(templateId, new List<string>());
                    }
                    outDictionary[templateId].Add(reader["TenantSettingTemplate_TenantId"].ToString());
                }
                return outDictionary;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the values for an IN clause, using a single empty value when none are given.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A string array of the values to bind</returns>
        private static string[] GetInClauseValues(string[] values)
        {
            // SQL Server rejects an empty IN list, so a null or empty array is replaced by one
            // empty string. Callers size their IN text by the length of the returned array, which
            // is therefore at least 1. A non-empty array is returned as the same instance.
            return values == null || values.Length == 0 ? new[] { string.Empty } : values;
        }

        /// <summary>
        /// Gets the comma separated parameter names for an IN clause.
        /// </summary>
        /// <param name="prefix">The parameter name prefix.</param>
        /// <param name="count">The number of parameters.</param>
        /// <returns>A <see cref="string"/> that represents the parameter names</returns>
        private static string GetInClauseParameterNames(string prefix, int count)
        {
            // Builds the placeholder list for an IN clause; for example, prefix "templateId" and
            // count 3 give "@templateId0,@templateId1,@templateId2", and a count of 0 gives an
            // empty string.
            return string.Join(",", Enumerable.Range(0, count).Select(index => "@" + prefix + index.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Adds the parameters of an IN clause to the command.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="cmd">The command.</param>
        /// <param name="prefix">The parameter name prefix.</param>
        /// <param name="values">The values.</param>
        private static void AddInClauseParameters(Database database, DbCommand cmd, string prefix, string[] values)
        {
            // Binds the values to the names GetInClauseParameterNames produced, using the same
            // prefix and index order, so both must be called with the same prefix and array
            // length. A null element is bound as an empty string.
            for (int index = 0; index < values.Length; index++)
            {
                DbParameter parm = database.DbProviderFactory.CreateParameter();
                parm.ParameterName = "@" + prefix + index.ToString(CultureInfo.InvariantCulture);
                parm.Value = values[index] ?? string.Empty;
                cmd.Parameters.Add(parm);
            }
        }

        /// <summary>
        /// Gets the settings template value data table.
        /// </summary>
        /// <returns>
        /// A <see cref="DataTable"/> that represents Settings Template Data Columns to insert
        /// </returns>
        private static DataTable GetSettingsTemplateValueDataTable()
        {
            // These column names and types define the shape of the bulk insert. The names must
            // match both the ColumnMappings in AddSettingsTemplateValue and the fields
            // FillSettingsTemplateValueDataTable sets, and every value put into a row must convert
            // to its column's type. The invariant locale keeps conversions inside the table
            // independent of the thread culture.
            return new DataTable
            {
                Locale = CultureInfo.InvariantCulture, 
                Columns =
                {
                    new DataColumn("SettingTemplateValue_Id", typeof (Guid)), 
                    new DataColumn("SettingTemplateValue_SettingTemplateId", typeof (Guid)), 
                    new DataColumn("SettingTemplateValue_AttributeId", typeof (string)), 
                    new DataColumn("SettingTemplateValue_AttributeValue", typeof (string)), 
                    new DataColumn("SettingTemplateValue_CreatedOn", typeof (DateTime)), 
                    new DataColumn("SettingTemplateValue_CreatedBy", typeof (Guid)), 
                    new DataColumn("SettingTemplateValue_UpdatedOn", typeof (DateTime)), 
                    new DataColumn("SettingTemplateValue_UpdatedBy", typeof (Guid)), 
                    new DataColumn("SettingTemplateValue_Status", typeof (bool))
                }
            };
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents Connection String key name
        /// </returns>
        private static string GetConnectionStringName()
        {
            // Only the configuration key is returned and CelloDbFactory resolves it;
            // GetConnectionString reads the same key directly for SqlBulkCopy, so the two must
            // name the same entry.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents Connection String
        /// </returns>
        private static string GetConnectionString()
        {
            // When the key is absent from configuration the indexer returns null and reading
            // ConnectionString throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ConnectionString;
        }

        /// <summary>
        /// Fills the settings template details from give reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns>
        /// A <see cref="SettingsTemplate"/> that represents Settings Template
        /// </returns>
        private static SettingsTemplate FillSettingsTemplateDetailsFromReader(IDataReader dataReader)
        {
            // Builds a template from the current row of a reader that has already been advanced
            // with Read. It needs every SettingTemplate column, which the st.* and ST.* selections
            // supply, and it leaves Attributes for the caller to set. A null reader gives null.
            if (dataReader == null)
            {
                return null;
            }

            var template = new SettingsTemplate();
            // Guid.Parse throws on an empty or malformed id, so the id column must hold a value on
            // every row passed in.
            template.Id = Guid.Parse(dataReader["SettingTemplate_Id"].ToString());
            template.Name = dataReader["SettingTemplate_Name"].ToString();
            template.TenantId = dataReader["SettingTemplate_TenantId"].ToString();
            // The type name stored by AddSettingsTemplate and UpdateSettingsTemplate is parsed
            // back into the enum; a name that matches no member makes Enum.Parse throw.
            template.TemplateType = (SettingTemplateType)Enum.Parse(typeof(SettingTemplateType), dataReader["SettingTemplate_Type"].ToString());
            // A NULL tenant id reads as an empty string and marks the template global, mirroring
            // the NULL written for IsGlobal on insert and update.
            template.IsGlobal = string.IsNullOrEmpty(dataReader["SettingTemplate_TenantId"].ToString()) ? true : false;
            // Date columns are converted only when not NULL, because DBNull.ToString returns an
            // empty string; otherwise the property keeps its default.
            if (!string.IsNullOrEmpty(dataReader["SettingTemplate_CreatedOn"].ToString()))
            {
                template.CreatedOn = Convert.ToDateTime(dataReader["SettingTemplate_CreatedOn"]);
            }

            template.CreatedBy = dataReader["SettingTemplate_CreatedBy"].ToString();
            if (!string.IsNullOrEmpty(dataReader["SettingTemplate_UpdatedOn"].ToString()))
            {
                template.UpdatedOn = Convert.ToDateTime(dataReader["SettingTemplate_UpdatedOn"]);
            }

            template.UpdatedBy = dataReader["SettingTemplate_UpdatedBy"].ToString();
            return template;
        }

        /// <summary>
        /// Fills the settings template value data table.
        /// </summary>
        /// <param name="settingsTemplateValueDataTable">The settings template value data table.</param>
        /// <param name="settingsTemplate">The settings template.</param>
        private static void FillSettingsTemplateValueDataTable(DataTable settingsTemplateValueDataTable, SettingsTemplate settingsTemplate)
        {
            // Adds one row per attribute. Each row gets a fresh id, the template's id and creator,
            // the application's local time as its creation time, no update data, and an active
            // status. Attributes must not be null, and an empty list leaves the table empty.
            foreach (var templateAttributes in settingsTemplate.Attributes)
            {
                DataRow row = settingsTemplateValueDataTable.NewRow();

                row["SettingTemplateValue_Id"] = Guid.NewGuid();
                row["SettingTemplateValue_SettingTemplateId"] = settingsTemplate.Id;
                row["SettingTemplateValue_AttributeId"] = templateAttributes.AttributeId;
                row["SettingTemplateValue_AttributeValue"] = templateAttributes.AttributeValue;
                row["SettingTemplateValue_CreatedOn"] = DateTime.Now;
                row["SettingTemplateValue_CreatedBy"] = settingsTemplate.CreatedBy;
                row["SettingTemplateValue_UpdatedOn"] = DBNull.Value;
                row["SettingTemplateValue_UpdatedBy"] = DBNull.Value;
                row["SettingTemplateValue_Status"] = true;
                settingsTemplateValueDataTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Gets the tenant settings template from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns>
        /// A <see cref="TenantSettingsTemplate"/> that represents Tenant Settings Template
        /// </returns>
        private static TenantSettingsTemplate GetTenantSettingsTemplateFromReader(IDataReader dataReader)
        {
            // Builds the assignment wrapper from a row that carries both TenantSettingTemplate and
            // SettingTemplate columns, so it works only with queries that join those two tables.
            // CreatedOn is converted without a NULL check, unlike UpdatedOn.
            var tenantSettingsTemplate = new TenantSettingsTemplate();
            tenantSettingsTemplate.Id = dataReader["TenantSettingTemplate_Id"].ToString();
            tenantSettingsTemplate.TenantId = dataReader["TenantSettingTemplate_TenantId"].ToString();
            tenantSettingsTemplate.TemplateId = dataReader["TenantSettingTemplate_SettingTemplateId"].ToString();
            tenantSettingsTemplate.CreatedOn = Convert.ToDateTime(dataReader["TenantSettingTemplate_CreatedOn"]);
            tenantSettingsTemplate.CreatedBy = dataReader["TenantSettingTemplate_CreatedBy"].ToString();
            tenantSettingsTemplate.UpdatedBy = dataReader["TenantSettingTemplate_UpdatedBy"].ToString();
            tenantSettingsTemplate.Status = Convert.ToBoolean(dataReader["TenantSettingTemplate_Status"], CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(dataReader["TenantSettingTemplate_UpdatedOn"].ToString()))
            {
                tenantSettingsTemplate.UpdatedOn = Convert.ToDateTime(dataReader["TenantSettingTemplate_UpdatedOn"]);
            }

            // The nested template and both attribute lists start empty; the calling loops append
            // one attribute per row to SettingsTemplate.Attributes and one to Attributes.
            tenantSettingsTemplate.SettingsTemplate = FillSettingsTemplateDetailsFromReader(dataReader);
            tenantSettingsTemplate.SettingsTemplate.Attributes = new List<SettingsAttribute>();
            tenantSettingsTemplate.Attributes = new List<SettingsAttribute>();
            return tenantSettingsTemplate;
        }
    }
}

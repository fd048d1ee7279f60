/*
 * Reads and writes the metadata that lets an entity carry extra, tenant-defined fields, and also
 * the rows that hold the values of those fields. Entity, field, data-type and feature metadata are
 * read through the connection from GetCelloConnectionStringName. Value rows sit in a per-entity
 * extension table reached through GetApplicationConnectionStringName. Row-level methods first call
 * SetSchemaTableName, which fills the instance fields (table name, column prefix, connection
 * name); the SQL built later in the same call depends on them, so IsValueUnique and
 * CheckExtendedEntityRow assume that call has already run. GetExtendedFields maps each field
 * identifier to a physical column, and the save, bulk and read methods use that map to build
 * column lists, check values by type, length and uniqueness, and then insert or update.
 */
namespace NorbeVex.SqlDAL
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
    using System.Transactions;
    using NorbeVex.Configuration;
    using NorbeVex.DAL;
    using NorbeVex.DAL.EntityExtnManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.DataManagement;
    using NorbeVex.Model.EntityExtnManagement;
    using NorbeVex.Productivity.Tools.Util;
    using Util = NorbeVex.Productivity.Tools.Util.Util;

    /// <summary>
    /// Database operations for Schema
    /// </summary>
    public class EntityExtnSchemaDAL : IExtendedSchemaDAL
    {
        #region Members

        /// <summary>
        /// Extension table for the current entity, possibly schema-qualified such as
        /// "dbo.CustomerExtn"; only SetSchemaTableName sets it, and an empty value is how the
        /// public row methods detect that the entity has no extension table, returning null or
        /// false.
        /// </summary>
        private string extendedSchemaTableName = string.Empty;

        /// <summary>
        /// Set by SetSchemaTableName to the extension table name with the constant suffix appended,
        /// e.g. "dbo.CustomerExtn" becomes "dbo.CustomerExtnValues"; it is empty whenever the
        /// entity has no metadata.
        /// </summary>
        private string extendedFieldSchemaTableName = string.Empty;

        /// <summary>
        /// Connection string name for the extension table, taken from the entity metadata;
        /// GetApplicationConnectionStringName falls back to the default application connection
        /// while this is empty.
        /// </summary>
        private string extnSchemaTableConnectionName = string.Empty;

        /// <summary>
        /// Prefix put in front of the fixed extension columns (_Id, _EntityId, _ReferenceId,
        /// _TenantId, audit columns); it is the table name without its schema part, so
        /// "dbo.CustomerExtn" gives columns such as "CustomerExtn_TenantId".
        /// </summary>
        private string extnColumnPrefix = string.Empty;

        #region Constants

        /// <summary>
        /// Appended to, not prepended to, the extension table name to form
        /// extendedFieldSchemaTableName.
        /// </summary>
        private const string PrefixExtendedFieldSchemaTableaName = "Values";

        #endregion
        #endregion

        #region Private Method

        #region GetCelloConnectionStringName

        /// <summary>
        /// Get Cello Connection string
        /// </summary>
        /// <returns> connectionstringname</returns>
        private static string GetCelloConnectionStringName()
        {
            // Every query against the Entity, EntityFields, DataFieldType, EntityFeaturePrivilege,
            // DataView and TenantDetails tables uses this connection name, while value rows in
            // extension tables go through GetApplicationConnectionStringName instead.
            return DbMetaData.GetNorbeVexConnectionString().Name;
        }

        #endregion

        #region GetApplicationConnectionStringName

        /// <summary>
        /// Get Application Connection string
        /// </summary>
        /// <returns> connectionstringname</returns>
        private string GetApplicationConnectionStringName()
        {
            // Only SetSchemaTableName fills this field, so calling this before it, or after it
            // found no metadata, resolves to the default application connection; metadata read by
            // GetEntityMetaDataFromReader already defaults a missing name to
            // "ApplicationConnectionString".
            if (!string.IsNullOrEmpty(this.extnSchemaTableConnectionName))
            {
                return this.extnSchemaTableConnectionName;
            }

            return DbMetaData.GetApplicationConnectionString().Name;
        }

        #endregion

        #region Parameter Helpers

        /// <summary>
        /// Adds a text parameter to the command, using an empty string for null values.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="dbCommand">The command.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        private static void AddTextParameter(Database db, DbCommand dbCommand, string parameterName, string value)
        {
            // A null value becomes an empty string, so the parameter always carries a value; in
            // comparisons a null argument then matches stored empty strings rather than NULL
            // columns.
            DbHelper.AddParameter(parameterName, value ?? string.Empty, db, dbCommand);
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value</returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal built by
            // the caller, e.g. O'Neil becomes O''Neil and is later wrapped as 'O''Neil'; null
            // becomes an empty string.
            return (value ?? string.Empty).Replace("'", "''");
        }

        #endregion

        #region SetSchemaTableName

        /// <summary>
        /// Sets the schema table name.
        /// </summary>
        /// <param name="entityName">Name of the entity. </param>
        /// <param name="tenantId">Id of the tenant.</param>
        private void SetSchemaTableName(string entityName, string tenantId)
        {
            // Configuration is asked first; the database is only queried when the configuration
            // has no entry for this entity.
            var configMgr = new CelloConfigurationManager();
            EntityMetaData entityMetaData = null;
            entityMetaData = configMgr.GetEntityMetadata(entityName);
            // The factory implementation is created on every call, even when the configuration
            // lookup succeeds and it is not used.
            var dalImplementation = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            if (entityMetaData == null)
            {
                // The fallback reads the active Entity row for this tenant and may itself return
                // null, which leads to the reset branch below.
                entityMetaData = dalImplementation.GetEntityMetaData(entityName, tenantId);
            }

            if (entityMetaData != null)
            {
                this.extendedSchemaTableName = entityMetaData.ExtendedSchemaTableName;
                // Example: ExtendedSchemaTableName "dbo.CustomerExtn" gives
                // "dbo.CustomerExtnValues".
                this.extendedFieldSchemaTableName = this.extendedSchemaTableName + PrefixExtendedFieldSchemaTableaName;
                this.extnSchemaTableConnectionName = entityMetaData.ExtnSchemaTableConnectionName;
                // The prefix is the second dot-separated part when the name contains a dot, else
                // the whole name: "dbo.CustomerExtn" gives "CustomerExtn", "CustomerExtn" stays
                // "CustomerExtn"; a null table name leaves the prefix null, and callers stop on
                // the empty check anyway.
                this.extnColumnPrefix = this.extendedSchemaTableName != null && this.extendedSchemaTableName.Contains('.') 
                    ? this.extendedSchemaTableName.Split('.')[1] : this.extendedSchemaTableName;
            }
            else
            {
                // All four fields are reset so that values from an earlier entity on the same
                // instance are never reused; callers test extendedSchemaTableName for empty to
                // detect this case.
                this.extendedSchemaTableName = string.Empty;
                this.extendedFieldSchemaTableName = string.Empty;
                this.extnSchemaTableConnectionName = string.Empty;
                this.extnColumnPrefix = string.Empty;
            }
        }

        #endregion

        #region ValidateFieldValue

        /// <summary>
        /// Validate the Field value based on its Datatype
        /// </summary>
        /// <param name="fieldValue">Field Value</param>
        /// <param name="type">Field Datatype Id</param>
        /// <param name="maxLength">field length</param>
        /// <returns></returns>
        private static bool ValidateFieldValue(string fieldValue, string type, int maxLength)
        {
            // Null or empty values always pass, so this check never enforces that a field is
            // filled in; such values are later written as NULL by the save methods.
            if (string.IsNullOrEmpty(fieldValue))
            {
                return true;
            }

            switch (type)
            {
                // Text only has a limit when the field length is positive; with maxLength 5,
                // "abcde" passes and "abcdef" (length 6) fails, while a length of 0 falls through
                // to break and accepts any text.
                case "0886b5c3-ac29-495b-891f-a3518080f119":    //Text
                    if (maxLength > 0)
                    {
                        return fieldValue.Length <= maxLength;
                    }

                    break;

                // int.TryParse uses the current culture and Int32 range, so "12.5" and
                // "3000000000" both fail.
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":    //Integer
                    int val;
                    return int.TryParse(fieldValue, out val);

                // double.TryParse uses the current culture, so whether "1,5" or "1.5" is accepted
                // depends on the thread culture.
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":    //Decimal
                    double dbl;
                    return double.TryParse(fieldValue, out dbl);
                // bool.TryParse accepts "true" and "false" in any letter case, but rejects "1",
                // "0" or "yes".
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":    // Boolean
                    bool output;
                    return bool.TryParse(fieldValue, out output);

                // Dates are accepted in the general culture format or in DateTimeHelper's date
                // format; see ValidateDate.
                case "904da674-2436-43c3-be5e-422b46d73c84":  // Date

                    DateTime date;
                    return ValidateDate(fieldValue, out date);
            }
            // Unknown type ids, and Text fields without a positive length, are treated as valid.
            return true;
        }

        #endregion

        #region IsValueUnique

        /// <summary>
        /// Check the field value is unique
        /// </summary>
        /// <param name="columnName">Column Name which need to be checked</param>
        /// <param name="columnValue">Col Value</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="referenceId">Ref ID</param>
        /// <returns></returns>
        private bool IsValueUnique(string columnName, string columnValue, string tenantId, string referenceId)
        {
            // Without a column name or a value there is nothing to compare, so the value counts as
            // unique; many rows may therefore hold an empty value in a unique field.
            if (string.IsNullOrEmpty(columnName))
            {
                return true;
            }

            if (string.IsNullOrEmpty(columnValue))
            {
                return true;
            }

            // Runs against the extension table's connection and reads extnColumnPrefix and
            // extendedSchemaTableName, so SetSchemaTableName for the same entity must have run
            // first.
            var db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());
            var queryString = new StringBuilder();

            // With prefix "CustomerExtn" and column "Col3" this gives SELECT
            // COUNT(CustomerExtn_TenantId) FROM dbo.CustomerExtn where Col3=@ColumnValue and
            // CustomerExtn_TenantId=@TenantId and CustomerExtn_ReferenceId<>@ReferenceId;
            // excluding the record's own reference id lets a record be saved again with its
            // unchanged value.
            queryString.Append(
                "SELECT COUNT(" + this.extnColumnPrefix + "_TenantId) FROM " + this.extendedSchemaTableName + " where " +
                columnName + "=@ColumnValue and " + this.extnColumnPrefix + "_TenantId=@TenantId and " + this.extnColumnPrefix + "_ReferenceId<>@ReferenceId");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            AddTextParameter(db, dbCommand, "@ColumnValue", columnValue);
            AddTextParameter(db, dbCommand, "@TenantId", tenantId);
            AddTextParameter(db, dbCommand, "@ReferenceId", referenceId);

            // Unique means no other row of this tenant holds the value; a count of 0 returns true.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) <= 0;
        }

        #endregion

        #region IsEntityNameUnique

        /// <summary>
        /// Determines whether the specified entity name is unique or not
        /// </summary>
        /// <param name="entityName">Name of the entity</param>
        /// <returns>Returns true if Entity Name is unique, else false</returns>
        private static bool IsEntityNameUnique(string entityName)
        {
            Guard.NullOrEmpty("entityName", entityName);

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            // Entity ids are checked across all tenants and all statuses; SaveEntityMetaData uses
            // the result to choose between insert and update.
            string queryString = "SELECT COUNT(Entity_Id) FROM Entity where Entity_Id = @entityName";

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@entityName";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            // True when no Entity row has this id.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) <= 0;
        }

        #endregion

        #region CheckFieldIdentifierDependency

        /// <summary>
        /// Determines whether the specified field identifier has dependency.
        /// </summary>
        /// <param name="fieldIdentifier">The field identifier.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="entityName"> </param>
        /// <returns>
        /// Returns true if the FieldIdentifier get used in Dataview else return false
        /// </returns>
        public bool CheckFieldIdentifierDependency(string fieldIdentifier, string tenantId, string entityName)
        {
            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();

            // The join limits the count to data views whose main entity is the given entity, so a
            // field used by views of other entities is not counted.
            queryString.Append(
                "SELECT count(DVF.DataViewField_FieldID) FROM DataViewFields DVF inner join DataView DV on DV.DataView_ID = DVF.DataViewField_DataViewID  ");

            queryString.Append("WHERE DataViewField_ExtendedTenantCode =@tenantId ");
            queryString.Append("and DataViewField_FieldID=@FieldId ");
            queryString.Append("and DV.DataView_MainEntity=@entityName");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FieldId";
            dbParameter.Value = fieldIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            // A null tenant id is sent as an empty string and so only matches rows whose tenant
            // code is empty.
            dbParameter.Value = tenantId ?? string.Empty;
            dbCommand.Parameters.Add(dbParameter);

            AddTextParameter(db, dbCommand, "@entityName", entityName);

            // Any referencing data view field, even one, means the field identifier is in use.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;
        }

        #endregion

        #region GetEntityMetaDataResults

        /// <summary>
        /// Get Entity Metadata from Sql reader
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="schemaTableName">Schema Table Name</param>
        /// <param name="query">Sql Query</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>EntityMetaData</returns>
        private EntityMetaData GetEntityMetaDataResults(string entityName, string schemaTableName, StringBuilder query, string tenantId)
        {
            // Shared by GetEntityMetaData and GetEntityMetaDataForSchemaTable: runs their query,
            // maps the row, then attaches feature codes and field metadata; the result variable is
            // assigned inside the lambda and returned after it.
            EntityMetaData entityMetaData = null;
            // All reads of this method, including the nested GetFeatureList and GetFields calls,
            // run inside DbHelper.SuppressTransaction.
            DbHelper.SuppressTransaction(() =>
            {                
                var database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                var dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = query.ToString();
                dbCommand.CommandType = CommandType.Text;

                var dbParameter = database.DbProviderFactory.CreateParameter();

                // The key parameter must match the placeholder in the caller's query: an empty
                // entity name with a schema table name binds @schemaTableName, anything else binds
                // @EntityName, even when entityName is empty.
                if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTableName))
                {
                    dbParameter.ParameterName = "@schemaTableName";
                    dbParameter.Value = schemaTableName;
                }
                else
                {
                    dbParameter.ParameterName = "@EntityName";
                    dbParameter.Value = entityName;
                }

                dbCommand.Parameters.Add(dbParameter);

                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId ";
                dbParameter.Value = tenantId;

                dbCommand.Parameters.Add(dbParameter);

                // Status true restricts the query to active entities, as both callers filter on
                // Entity_Status = @Status.
                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                dbParameter.Value = true;
                dbCommand.Parameters.Add(dbParameter);

                using (IDataReader dbDataReader = database.ExecuteReader(dbCommand))
                {
                    // If several rows match, each one is mapped and gets its feature list, and the
                    // last row read is the one returned.
                    while (dbDataReader.Read())
                    {
                        // Columns are read by name, which is why the callers can use SELECT *.
                        entityMetaData = GetEntityMetaDataFromReader(dbDataReader);

                        entityMetaData.EntityFeatures = GetFeatureList(entityMetaData.EntityIdentifier, tenantId);
                    }
                }

                // Field metadata is only loaded when a tenant id is given; GetFields and
                // GetFieldsForSchemaTable both return the tenant's fields together with the base
                // fields that have no tenant.
                if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier)
                    && !string.IsNullOrEmpty(tenantId))
                {
                    // The same parameter choice as above decides which field lookup is used, so a
                    // schema-table lookup also loads fields by schema table.
                    if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTableName))
                    {
                        entityMetaData.FieldsMetaData = GetFieldsForSchemaTable(schemaTableName, tenantId);
                    }
                    else
                    {
                        entityMetaData.FieldsMetaData = GetFields(entityName, tenantId);
                    }
                }
            });

            // Null when no active Entity row matched.
            return entityMetaData;

        }

        #endregion

        #region CheckExtendedEntityRow

        /// <summary>
        /// Checks the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="referenceId">Id of the primary field.</param>
        /// <returns>Returns true if the row is exists in extended schema table else return false</returns>
        private bool CheckExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            // With prefix "CustomerExtn" this counts CustomerExtn_EntityId values in
            // dbo.CustomerExtn for one tenant, entity and reference id, i.e. whether the extension
            // row for one record exists.
            var queryString = "SELECT COUNT(" + this.extnColumnPrefix + "_EntityId) FROM " + this.extendedSchemaTableName +
                              " WHERE " + this.extnColumnPrefix + "_TenantId =@TenantId and " + this.extnColumnPrefix + "_EntityId =@EntityId and " + this.extnColumnPrefix + "_ReferenceId =@ReferenceId";

            // Uses the extension table connection and fields, so SetSchemaTableName must have run
            // for this entity.
            var db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            AddTextParameter(db, dbCommand, "@TenantId", tenantId);
            AddTextParameter(db, dbCommand, "@EntityId", entityName);
            AddTextParameter(db, dbCommand, "@ReferenceId", referenceId);

            // True as soon as at least one matching row exists; SaveExtendedEntityRow uses this to
            // choose between INSERT and UPDATE, and BulkUpdateExtendedEntityRow requires it for
            // each row.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;

        }

        #endregion

        /// <summary>
        /// Determines whether the specified field identifier is unique in a tenant
        /// </summary>
        /// <param name="entityName">Entity name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="fieldName">Field  name</param>
        /// <param name="fieldId">Field Identifier</param>
        /// <returns>
        /// Returns true if Field identifier is unique, otherwise false
        /// </returns>
        public bool IsFieldNameUnique(string entityName, string tenantId, string fieldName, string fieldId)
        {
            var queryString = new StringBuilder();

            // Counts other fields of this entity and tenant with the same name; base fields have a
            // NULL tenant and never equal @TenantId, and excluding fieldId lets a field keep its
            // own name when it is saved again.
            queryString.Append("SELECT COUNT(EntityFields_TenantId) FROM EntityFields where EntityFields_TenantId = @TenantId and EntityFields_EntityId = @EntityName and EntityFields_Name = @FieldName and EntityFields_Id <> @FieldId");

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FieldName";
            dbParameter.Value = fieldName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FieldId";
            dbParameter.Value = fieldId;
            dbCommand.Parameters.Add(dbParameter);

            // True when no other field of the tenant and entity uses the name.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) <= 0;
        }

        /// <summary>
        /// Determines whether the specified field identifier is unique.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <returns>
        /// Returns true if the specified extended fieldid is unique, otherwise false.
        /// </returns>
        public bool IsFieldIdentifierUnique(string fieldId)
        {
            Guard.NullOrEmpty("fieldId", fieldId);

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            // The id is checked across every tenant, entity and status, so an inactive field still
            // keeps its identifier taken.
            queryString.Append("SELECT COUNT(EntityFields_Id) FROM EntityFields where EntityFields_Id = @FieldId");

            var dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FieldId";
            dbParameter.Value = fieldId;
            dbCommand.Parameters.Add(dbParameter);

            // True when no EntityFields row has this id.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) <= 0;
        }

        /// <summary>
        /// Determines whether the specified Pickup List identifier has dependency in Entity Fields.
        /// </summary>
        /// <param name="pickupListId">The pickup list identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified pickup list identifier has dependency; otherwise, <c>false</c>.
        /// </returns>
        public bool CheckPickupListDependency(string pickupListId)
        {
            Guard.NullOrEmpty("pickupListId", pickupListId);

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            // Only active fields count, so a pick-up list used only by deactivated fields has no
            // dependency.
            queryString.Append("SELECT COUNT(EntityFields_PickUpListId) FROM EntityFields where EntityFields_PickUpListId = @PickupListId and EntityFields_Status = @Status");

            var dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@PickupListId";
            dbParameter.Value = pickupListId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            // True when at least one active field refers to the list.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;
        }

        #region GetFields
        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns>
        /// Returns the collection of EntityFieldMetaData
        /// </returns>
        public Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId)
        {
            Guard.NullOrEmpty("entityName", entityName);

            Guard.NullOrEmpty("tenantId", tenantId);

            var queryString = new StringBuilder();
            queryString.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId");

            // The tenant's own fields and the base fields (NULL tenant) are both returned, active
            // ones only.
            queryString.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and (EntityFields_TenantId = @TenantId or EntityFields_TenantId is null) and EntityFields_Status=@Status");

            // Passing an empty schema table makes GetFieldsResults bind @EntityName, which this
            // query uses.
            return GetFieldsResults(entityName, string.Empty, queryString, tenantId);
        }

        #endregion


        #region GetFieldsResults

        /// <summary>
        /// Gets the fields for a given schema table name.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="schemaTable">The schema table.</param>
        /// <param name="query">The query.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns></returns>
        private static Dictionary<string, EntityFieldMetaData> GetFieldsResults(string entityName, string schemaTable, StringBuilder query, string tenantId)
        {
            // Shared reader for GetFields and GetFieldsForSchemaTable, keyed by field identifier.
            var result = new Dictionary<string, EntityFieldMetaData>();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();

            // Same rule as in GetEntityMetaDataResults: @schemaTableName only when the entity name
            // is empty and a schema table is given, else @EntityName.
            if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTable))
            {
                dbParameter.ParameterName = "@schemaTableName";
                dbParameter.Value = schemaTable;
            }
            else
            {
                dbParameter.ParameterName = "@EntityName";
                dbParameter.Value = entityName;
            }

            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Columns are read by position, so both callers' SELECT lists must keep this
                    // order: id, name, type, regex, unique, main-schema flag, pick-up list,
                    // length, tenant, mapped column, reference entity; NULLs become empty strings,
                    // false or 0.
                    var fieldMetaData = new EntityFieldMetaData
                        {
                            EntityFieldIdentifier =
                                dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            Name =
                                dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                            TypeID =
                                dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            ValidationRegEx =
                                dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            IsUnique =
                                !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                            AvailableInMainSchema =
                                !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                            PickupListId =
                                dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                            Length =
                                dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                            TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                            MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString(),
                            ReferenceEntityId = dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString()
                        };

                    // When a tenant field and a base field share an identifier, the row read first
                    // is kept; the query has no ORDER BY, so which one comes first is up to the
                    // database.
                    if (!result.ContainsKey(fieldMetaData.EntityFieldIdentifier))
                    {
                        result.Add(fieldMetaData.EntityFieldIdentifier, fieldMetaData);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Gets the fields for a given schema table name.
        /// </summary>
        /// <param name="schemaTable">The schema table.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns></returns>
        public Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTable, string tenantId)
        {
            Guard.NullOrEmpty("schemaTable", schemaTable);

            Guard.NullOrEmpty("tenantId", tenantId);

            var queryString = new StringBuilder();
            queryString.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId");

            // The comma join ties each field to its entity, so the filter is on the entity's
            // schema table name rather than its id.
            queryString.Append(" FROM Entity,EntityFields WHERE Entity.Entity_SchemaTableName = @schemaTableName and Entity.Entity_ID = EntityFields.EntityFields_EntityId and (EntityFields_TenantId = @TenantId or EntityFields_TenantId is null) and EntityFields_Status=@Status");

            // The empty entity name makes GetFieldsResults bind @schemaTableName.
            return GetFieldsResults(String.Empty, schemaTable, queryString, tenantId);
        }

        #endregion

        /// <summary>
        /// Get Extended Fields based on entity name
        /// </summary>
        /// <param name="entityName">Entity name.</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>
        /// Colleciton of Extended Field Meta Data.
        /// </returns>
        public Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId)
        {
            // Returns only the tenant's own active fields that are placed in an extension column;
            // this map supplies the physical column names used by every row read and write method.
            var result = new Dictionary<string, EntityFieldMetaData>();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            queryString.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ExtnColumnDetailsId,EntityExtnColumnDetails_ColumnName,EntityFields_ReferenceEntityId ");
            // The inner join drops fields that have no extension column, and the tenant equality
            // below drops base fields, whose tenant is NULL.
            queryString.Append(" FROM EntityFields inner join EntityExtnColumnDetails on EntityFields_ExtnColumnDetailsId = EntityExtnColumnDetails_Id");
            queryString.Append(" WHERE EntityFields_EntityId = @EntityName and EntityFields_Status=1");
            queryString.Append(" AND EntityFields_TenantId=@TenantId ");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@EntityName", entityName, db, dbCommand);
            DbHelper.AddParameter("@TenantId", tenantId, db, dbCommand);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Ordinal layout here differs from GetEntityFieldMetaData: 10 is the extension
                    // column details id (read twice, for ExtnColumnDetailsId and the nested Id),
                    // 11 the physical column name, 12 the reference entity.
                    var fieldMetaData = new EntityFieldMetaData
                    {
                        EntityFieldIdentifier =
                            dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                        Name =
                            dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                        TypeID =
                            dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                        ValidationRegEx =
                            dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                        IsUnique =
                            !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                        AvailableInMainSchema =
                            !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                        PickupListId =
                            dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                        Length =
                            dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                        TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                        MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString(),
                        ExtnColumnDetailsId = dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString(),
                        ReferenceEntityId = dataReader.IsDBNull(12) ? string.Empty : dataReader[12].ToString(),
                        
                        entityExtnColumnDetails = new EntityExtendedColumnDetails
                        {
                            Id = dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString(),
                            ColumnName = dataReader.IsDBNull(11) ? string.Empty : dataReader[11].ToString()
                        }
                    };

                    // Repeated field identifiers keep the first row read.
                    if (!result.ContainsKey(fieldMetaData.EntityFieldIdentifier))
                    {
                        result.Add(fieldMetaData.EntityFieldIdentifier, fieldMetaData);
                    }
                }
            }

            // Empty when the tenant has no placed fields; row methods check Count before building
            // SQL.
            return result;
        }

        /// <summary>
        /// Get Base Fields based on entity name
        /// </summary>
        /// <param name="entityName">Entity name.</param>
        /// <returns>
        /// Colleciton of Base Field Meta Data.
        /// </returns>
        public Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName)
        {
            var result = new Dictionary<string, EntityFieldMetaData>();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            queryString.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId");

            // Only base fields, those with a NULL tenant, are returned.
            queryString.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId is null and EntityFields_Status=@Status");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    var fieldMetaData = new EntityFieldMetaData
                    {
                        EntityFieldIdentifier =
                            dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                        Name =
                            dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                        TypeID =
                            dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                        ValidationRegEx =
                            dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                        IsUnique =
                            !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                        AvailableInMainSchema =
                            !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                        PickupListId =
                            dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                        Length =
                            dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                        TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                        MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString(),
                        ReferenceEntityId = dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString()                        
                    };

                    // Dictionary.Add throws ArgumentException if the query returns one identifier
                    // twice; the other field readers skip repeats instead.
                    result.Add(fieldMetaData.EntityFieldIdentifier, fieldMetaData);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all entity field type.
        /// </summary>
        /// <returns>
        /// Gets the complete collection of field datatype
        /// </returns>
        public Dictionary<string, FieldDataType> GetAllEntityFieldType()
        {
            var result = new Dictionary<string, FieldDataType>();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            // Only active data types are returned.
            var queryString = "SELECT DataFieldType_Id , DataFieldType_Name FROM DataFieldType WHERE DataFieldType_Status = 1";

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString;
            dbCommand.CommandType = CommandType.Text;

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Columns are read by position; a NULL turns into an empty string through
                    // DBNull's ToString.
                    var fieldDataType = new FieldDataType
                    {
                        TypeIdentifier =
                            dataReader[0].ToString(),
                        TypeName =
                            dataReader[1].ToString()
                    };

                    // Dictionary.Add throws ArgumentException on a repeated type id.
                    result.Add(fieldDataType.TypeIdentifier, fieldDataType);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all entity metadata based on featureid.
        /// </summary>
        /// <param name="featureIds">List of Feature Id.</param>
        /// <param name="tenantId">The Tenant Identifier</param>
        /// <returns>Collection</returns>
        /// <returns></returns>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds, string tenantId)
        {
            // Builds the inside of a quoted IN list: {"A", "B'C"} becomes A','B''C and, once
            // wrapped below, in ('A','B''C'); an empty array gives in (''), which only matches
            // empty codes.
            string inClause = string.Join("','", featureIds.Select(featureId => EscapeSqlValue(featureId)));

            var result = new Dictionary<string, EntityMetaData>();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var queryString = new StringBuilder();
            // SELECT * returns both Entity and EntityFeaturePrivilege columns;
            // GetEntityMetaDataFromReader picks the Entity ones by name.
            queryString.Append("SELECT * from Entity ");
            // @Status appears twice but is bound once, which SQL Server accepts for named
            // parameters; both the entity and the privilege must be active.
            queryString.Append("Inner Join EntityFeaturePrivilege on EntityFeaturePrivilege_EntityId = Entity_ID where Entity_Status = @Status and EntityFeaturePrivilege_Status=@Status and Entity_TenantId=@TenantId " +
                                    " and EntityFeaturePrivilege_FeatureCode in ('" + inClause + "')");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            // Tenant Id
            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // One joined row is produced per matching feature privilege.
                    EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                    if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier))
                    {
                        // A second query per entity reads all of the entity's active feature codes
                        // for the tenant, not only the requested ones.
                        entityMetaData.EntityFeatures = GetFeatureList(entityMetaData.EntityIdentifier, tenantId);
                    }

                    // Dictionary.Add throws ArgumentException if an entity id comes back twice,
                    // for example when the entity has more than one of the requested feature
                    // codes.
                    result.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }

                // Returning inside the using block still disposes the reader.
                return result;
            }
        }

        /// <summary>
        /// Gets the feature list.
        /// </summary>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        private static List<string> GetFeatureList(string entityId, string tenantId)
        {
            var features = new List<string>();
            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            // Only active privileges of this tenant are read.
            queryString.Append("SELECT EntityFeaturePrivilege_FeatureCode from EntityFeaturePrivilege where EntityFeaturePrivilege_EntityId = @EntityID and EntityFeaturePrivilege_Status = @Status and EntityFeaturePrivilege_TenantId=@TenantId");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityID";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Codes are added in reader order; the list is empty, not null, when none
                    // exist.
                    features.Add(dataReader[0].ToString());
                }
                // The reader is disposed as the method returns from inside the using block.
                return features;
            }
        }
        /// <summary>
        /// Gets the entity meta data from reader.
        /// </summary>
        /// <param name="dbDataReader">The db data reader.</param>
        /// <returns></returns>
        private static EntityMetaData GetEntityMetaDataFromReader(IDataReader dbDataReader)
        {
            // Columns are read by name, so any query returning the Entity columns works, including
            // SELECT * with joined tables; both connection names default to
            // "ApplicationConnectionString" when the column is NULL.
            return new EntityMetaData
            {
                EntityIdentifier = dbDataReader["Entity_ID"].ToString(),
                SchemaTableName = DbHelper.ToNullableString(dbDataReader, "Entity_SchemaTableName"),
                ExtendedSchemaTableName = DbHelper.ToNullableString(dbDataReader, "Entity_ExtendedSchemaTableName"),
                PrimaryKeyName = DbHelper.ToNullableString(dbDataReader, "Entity_PrimaryKeyName"),
                TypeName = DbHelper.ToNullableString(dbDataReader, "Entity_TypeName"),
                AssemblyName = DbHelper.ToNullableString(dbDataReader, "Entity_AssemblyName"),
                ExtnSchemaTableConnectionName = DbHelper.ToNullableString(dbDataReader, "Entity_ExtnSchemaTableConnectionName") ?? "ApplicationConnectionString",
                EntitySchemaTableConnectionStringName = DbHelper.ToNullableString(dbDataReader, "Entity_SchemaTableConnectionStringName") ?? "ApplicationConnectionString",
                IsTenantBasedExtension = DbHelper.ToBool(dbDataReader, "Entity_IsTenantBasedExtn"),
                IsExtensible = DbHelper.ToBool(dbDataReader, "Entity_IsExtendable"),
                TenantId = DbHelper.ToNullableString(dbDataReader, "Entity_TenantId"),
                EntityName = DbHelper.ToNullableString(dbDataReader, "Entity_Name"),
                DisplayColumnName = DbHelper.ToNullableString(dbDataReader, "Entity_DisplayColumnName"),
                Status = DbHelper.ToBool(dbDataReader, "Entity_Status"),
                TenantIdColumnName = DbHelper.ToNullableString(dbDataReader, "Entity_TenantIdColumnName"),
                CreatedBy = DbHelper.ToNullableString(dbDataReader, "Entity_CreatedBy"),
                UpdatedBy = DbHelper.ToNullableString(dbDataReader, "Entity_UpdatedBy"),
                CreatedOn = DbHelper.ToDateTime(dbDataReader, "Entity_CreatedOn"),
                UpdatedOn = DbHelper.ToDateTime(dbDataReader, "Entity_UpdatedOn"),
            };
        }

        /// <summary>
        /// Gets all entity metadata based on featureid.
        /// </summary>
        /// <param name="featureIds">The feature ids.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds, string tenantId)
        {
            var result = new Dictionary<string, EntityMetaData>();
            // Uses the same escaped IN list as GetAllEntityMetaData; an empty array gives in ('').
            string inClause = string.Join("','", featureIds.Select(featureId => EscapeSqlValue(featureId)));

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var queryString = new StringBuilder();
            queryString.Append("SELECT * from Entity ");
            // Adds Entity_IsExtendable=@IsExtendable to the filters of GetAllEntityMetaData, so
            // only extensible entities come back.
            queryString.Append("Inner Join EntityFeaturePrivilege on EntityFeaturePrivilege_EntityId = Entity_ID where Entity_Status = @Status and EntityFeaturePrivilege_Status=@Status and EntityFeaturePrivilege_FeatureCode in ('" + inClause + "') and Entity_TenantId=@TenantId and Entity_IsExtendable=@IsExtendable");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            // Status
            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);


            // Tenant Id
            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            // IsExtendable
            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@IsExtendable";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                    if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier))
                    {
                        // Feature codes are read again per entity, covering all of its active
                        // codes for the tenant.
                        entityMetaData.EntityFeatures = GetFeatureList(entityMetaData.EntityIdentifier, tenantId);
                    }

                    // Dictionary.Add throws ArgumentException when the join returns one entity for
                    // several requested codes.
                    result.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }
            }

            return result;
        }

        /// <summary>
        /// Get Extended Field Metadata
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>label of the extended field</returns>
        public EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            // Starts as an empty object, so a lookup with no match returns an object with empty
            // fields rather than null; callers can test EntityFieldIdentifier for empty.
            var result = new EntityFieldMetaData();

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var queryString = new StringBuilder();
            // Note the order: reference entity is ordinal 10, extension column details id 11 and
            // column name 12, unlike GetExtendedFields.
            queryString.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId,EntityFields_ExtnColumnDetailsId,EntityExtnColumnDetails_ColumnName");

            // The inner join means only fields placed in an extension column of this tenant can be
            // found.
            queryString.Append(" FROM EntityFields inner join EntityExtnColumnDetails on EntityFields_ExtnColumnDetailsId = EntityExtnColumnDetails_Id WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId and EntityFields_Id = @FieldIdentifier and EntityFields_Status = @Status");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FieldIdentifier";
            dbParameter.Value = fieldIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                // If several rows match, each overwrites the same object and the last one read
                // remains.
                while (dataReader.Read())
                {
                    result.EntityFieldIdentifier =
                        dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();
                    result.Name =
                        dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString();
                    result.TypeID =
                        dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString();
                    result.ValidationRegEx =
                        dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString();
                    result.IsUnique =
                        !dataReader.IsDBNull(4) && dataReader.GetBoolean(4);
                    result.AvailableInMainSchema =
                        !dataReader.IsDBNull(5) && dataReader.GetBoolean(5);
                    result.PickupListId =
                        dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString();
                    result.Length =
                        dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7);
                    result.TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString();
                    result.MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString();
                    result.ReferenceEntityId = dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString();
                    // A fresh details object is built from ordinals 11 and 12 for the row being
                    // read.
                    result.entityExtnColumnDetails = new EntityExtendedColumnDetails
                    {
                        Id = dataReader.IsDBNull(11) ? string.Empty : dataReader[11].ToString(),
                        ColumnName = dataReader.IsDBNull(12) ? string.Empty : dataReader[12].ToString()
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the entity meta data.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns>
        /// Returns entity meta data (schema table, extended table, primary key name etc) for the given entity identifier
        /// </returns>
        public EntityMetaData GetEntityMetaData(string entityName, string tenantId)
        {
            var queryString = new StringBuilder();
            queryString.Append("SELECT * from Entity");
            // Matches one active entity of the tenant by id; the @EntityName placeholder fits the
            // parameter chosen by GetEntityMetaDataResults when a non-empty entity name is passed.
            queryString.Append(" WHERE Entity_ID = @EntityName and Entity_Status = @Status and Entity_TenantId=@TenantId");

            // The empty schema table name keeps GetEntityMetaDataResults on the entity-name path,
            // so fields are loaded with GetFields.
            return GetEntityMetaDataResults(entityName, string.Empty, queryString, tenantId);
        }

        /// <summary>
        /// Gets the entity meta data.
        /// </summary>
        /// <param name="entityNames">EntityNames.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns>
        /// Returns entity meta data (schema table, extended table, primary key name etc) for the given entity identifier
        /// </returns>
        public Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityNames, string tenantId)
        {
            var queryString = new StringBuilder();
            queryString.Append("SELECT * from Entity");
            // Entity ids are escaped and inlined: {"Customer", "Order"} gives Entity_id in
            // ('Customer','Order'); an empty array gives in ('').
            queryString.Append(" WHERE Entity_id in ('" + String.Join("','", entityNames.Select(name => EscapeSqlValue(name))) + "') and Entity_Status = @Status and Entity_TenantId=@TenantId");

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            // Unlike the single-entity overload, these results get feature codes but no field
            // metadata.
            var result = new Dictionary<string, EntityMetaData>();
            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                    if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier))
                    {
                        // One extra query per entity reads its feature codes.
                        entityMetaData.EntityFeatures = GetFeatureList(entityMetaData.EntityIdentifier, tenantId);
                    }

                    // Dictionary.Add throws ArgumentException on a repeated entity id.
                    result.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }

                return result;
            }
        }


        /// <summary>
        /// Gets the entity meta data for a given schema table name.
        /// </summary>
        /// <param name="schemaTableName">schemaTableName</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <returns></returns>
        public EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantId)
        {
            var queryString = new StringBuilder();
            queryString.Append("SELECT * from Entity");
            // The @schemaTableName placeholder fits the parameter GetEntityMetaDataResults binds
            // when the entity name is empty.
            queryString.Append(" WHERE Entity_SchemaTableName = @schemaTableName and Entity_Status = @Status and Entity_TenantId=@TenantId");

            // The empty entity name makes GetEntityMetaDataResults bind the schema table and load
            // fields with GetFieldsForSchemaTable.
            return GetEntityMetaDataResults(string.Empty, schemaTableName, queryString, tenantId);
        }

        /// <summary>
        /// Gets the extended entity rows.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="referenceIds">List of Primary Field Ids.</param>
        /// <returns></returns>
        public Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds)
        {
            var result = new Dictionary<string, ExtendedEntityRow>();

            // Must run before anything else here: it sets the table, prefix and connection name
            // used below.
            SetSchemaTableName(entityName, tenantId);
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                // Null means the entity has no extension table; an empty dictionary, below, means
                // it has one but no placed fields or no matching rows.
                return null;
            }

            Database db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());

            // Field metadata comes from the metadata connection and covers only the tenant's
            // placed fields; their column names form the SELECT list.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, tenantId);

            // With no placed fields no query is run and an empty dictionary is returned.
            if (fieldsMetaData.Count > 0)
            {
                string columnPrefix = this.extnColumnPrefix;

                var queryString = new StringBuilder();
                // The four fixed columns take ordinals 0 to 3; e.g. prefix "CustomerExtn" with
                // field columns Col1 and Col2 gives SELECT
                // CustomerExtn_Id,CustomerExtn_EntityId,CustomerExtn_ReferenceId,CustomerExtn_TenantId,Col1,Col2.
                queryString.Append("SELECT " +columnPrefix+ "_Id," + columnPrefix + "_EntityId," + columnPrefix + "_ReferenceId," + columnPrefix + "_TenantId");

                foreach (EntityFieldMetaData fieldMetadata in fieldsMetaData.Values)
                {
                    queryString.Append("," + fieldMetadata.entityExtnColumnDetails.ColumnName);
                }

                queryString.Append(" FROM " + this.extendedSchemaTableName);
                // Reference ids are escaped and inlined as an IN list; an empty array gives in
                // (''), and entity and tenant stay parameters.
                queryString.Append(" WHERE "+ columnPrefix + "_EntityId = @EntityName and " + columnPrefix + "_TenantId = @TenantId and " + columnPrefix + "_ReferenceId in ('" + string.Join("','", referenceIds.Select(referenceId => EscapeSqlValue(referenceId))) + "')");

                var dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = queryString.ToString();
                dbCommand.CommandType = CommandType.Text;

                var dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@EntityName";
                dbParameter.Value = entityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);

                using (IDataReader dataReader = db.ExecuteReader(dbCommand))
                {
                    while (dataReader.Read())
                    {
                        // The entity identifier is taken from the argument, so ordinal 1 is never
                        // read.
                        var extendedEntityRow = new ExtendedEntityRow
                                                    {
                                                        Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                                                        EntityIdentifier = entityName,
                                                        ReferenceId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                                                        TenantId = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                                                        ExtendedEntityColumnValues = new Dictionary<string, ExtendedEntityColumn>()
                                                    };

                        foreach (EntityFieldMetaData fieldMetadata in fieldsMetaData.Values)
                        {
                            var extendedEntityColumn = new ExtendedEntityColumn();
                            extendedEntityColumn.EntityFieldIdentifier = fieldMetadata.EntityFieldIdentifier.ToString();
                            // Each value is read by column name; a NULL column yields an empty
                            // string, so NULL and empty cannot be told apart.
                            extendedEntityColumn.Value = dataReader[fieldMetadata.entityExtnColumnDetails.ColumnName.ToString()].ToString();
                            // Every column copies the row's Id from ordinal 0.
                            extendedEntityColumn.Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();

                            if (!extendedEntityRow.ExtendedEntityColumnValues.ContainsKey(fieldMetadata.EntityFieldIdentifier))
                            {
                                extendedEntityRow.ExtendedEntityColumnValues.Add(fieldMetadata.EntityFieldIdentifier, extendedEntityColumn);
                            }
                        }

                        // Rows are keyed by reference id; if two rows share one, the first read is
                        // kept.
                        if (!result.ContainsKey(extendedEntityRow.ReferenceId))
                        {
                            result.Add(extendedEntityRow.ReferenceId, extendedEntityRow);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Gets the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="referenceId">Id of the primary field.</param>
        /// <returns></returns>
        public ExtendedEntityRow GetExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            ExtendedEntityRow result = null;
            // Sets the table, prefix and connection name used by the query below.
            SetSchemaTableName(entityName, tenantId);
            
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                // Null here means no extension table, the same result as when no row exists.
                return null;
            }

            Database db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());

            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, tenantId);

            if (fieldsMetaData.Count > 0)
            {
                string columnPrefix = this.extnColumnPrefix;

                var queryString = new StringBuilder();
                // Same SELECT list as GetExtendedEntityRows: four fixed columns at ordinals 0 to
                // 3, then one column per placed field.
                queryString.Append("SELECT " + columnPrefix + "_Id," + columnPrefix + "_EntityId," + columnPrefix + "_ReferenceId," + columnPrefix + "_TenantId ");

                foreach (EntityFieldMetaData fieldMetadata in fieldsMetaData.Values)
                {
                    queryString.Append("," + fieldMetadata.entityExtnColumnDetails.ColumnName);
                }

                queryString.Append(" FROM " + this.extendedSchemaTableName);
                // Unlike the list version, the reference id is a parameter, so one record's row is
                // selected.
                queryString.Append(" WHERE " + columnPrefix + "_EntityId = @EntityName and " + columnPrefix + "_TenantId = @TenantId and " + columnPrefix + "_ReferenceId = @ReferenceId");

                var dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = queryString.ToString();
                dbCommand.CommandType = CommandType.Text;

                var dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@EntityName";
                dbParameter.Value = entityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@ReferenceId";
                dbParameter.Value = referenceId;
                dbCommand.Parameters.Add(dbParameter);

                using (IDataReader dataReader = db.ExecuteReader(dbCommand))
                {
                    // Only the first row is read, even if several rows share the reference id.
                    if (dataReader.Read())
                    {
                        result = new ExtendedEntityRow
                        {
                            Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            EntityIdentifier = entityName,
                            ReferenceId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            TenantId = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            ExtendedEntityColumnValues = new Dictionary<string, ExtendedEntityColumn>()
                        };

                        foreach (EntityFieldMetaData fieldMetadata in fieldsMetaData.Values)
                        {
                            var extendedEntityColumn = new ExtendedEntityColumn();
                            extendedEntityColumn.EntityFieldIdentifier = fieldMetadata.EntityFieldIdentifier.ToString();
                            // NULL values become empty strings here too.
                            extendedEntityColumn.Value = dataReader[fieldMetadata.entityExtnColumnDetails.ColumnName.ToString()].ToString();
                            extendedEntityColumn.Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();

                            if (!result.ExtendedEntityColumnValues.ContainsKey(fieldMetadata.EntityFieldIdentifier))
                            {
                                result.ExtendedEntityColumnValues.Add(fieldMetadata.EntityFieldIdentifier, extendedEntityColumn);
                            }
                        }
                    }
                }
            }

            // Null when the entity has no extension table, no placed fields, or no row for this
            // reference id.
            return result;
        }

        /// <summary>
        /// Validate Date from the given stirng
        /// </summary>
        /// <param name="extendedFieldValue">Field Value</param>
        /// <param name="outputDate">Returns output Datetime</param>
        /// <returns>Returns true if the string is valid date else return false</returns>
        private static bool ValidateDate(string extendedFieldValue, out DateTime outputDate)
        {
            // DateTime.TryParse tries the current culture's general formats first.
            if (DateTime.TryParse(extendedFieldValue, out outputDate))
            {
                return true;
            }

            // Falls back to DateTimeHelper's exact format, e.g. a day-first string that the
            // culture's general parse rejects because its first number is above 12 can still pass
            // when the format puts the day first.
            string dateFormat = DateTimeHelper.GetDateFormat();

            if (!DateTime.TryParseExact(extendedFieldValue,
                                        dateFormat,
                                        CultureInfo.CurrentCulture, DateTimeStyles.None,
                                        out outputDate))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="extendedEntityRow">Object of extended entity row.</param>
        /// <param name="referenceId">Id of the primary field.</param>
        /// <returns></returns>
        public bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow, string referenceId)
        {
            // Fetching Extended Field for the entity name
            string tenantAccessIdentifier = tenantId;
            // For the Tenant entity, fields are looked up under the parent of the record being
            // saved, so referenceId is treated as a tenant code.
            if (entityName == "Tenant")
            {
                // See GetParentTenantId: it throws when the tenant code has no row.
                tenantAccessIdentifier = GetParentTenantId(referenceId);
            }

            // Field metadata is read before the table is resolved, and for the parent tenant when
            // saving a Tenant; the table and all SQL below still use tenantId.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, tenantAccessIdentifier);
            SetSchemaTableName(entityName, tenantId);

            // False also means nothing was validated or written.
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                return false;
            }

            // Iterate the ExtendedEntityColumnValue for validate the fieldvalue
            foreach (KeyValuePair<string, ExtendedEntityColumn> extendedValue in extendedEntityRow.ExtendedEntityColumnValues)
            {
                // Columns whose field identifier is not a placed field of this tenant are skipped
                // here and in the SQL below.
                if (fieldsMetaData.ContainsKey(extendedValue.Value.EntityFieldIdentifier))
                {
                    EntityFieldMetaData metadata = fieldsMetaData[extendedValue.Value.EntityFieldIdentifier];
                    string type = metadata.TypeID;
                    bool IsUnique = metadata.IsUnique;
                    int maxLength = metadata.Length;
                    // Base check by type and length; for dates it is repeated below to get the
                    // parsed value.
                    bool val = ValidateFieldValue(extendedValue.Value.Value, type, maxLength);

                    // Non-empty dates of the type that ValidateFieldValue treats as Date are
                    // parsed and rewritten in DateTimeHelper's format, changing the caller's
                    // ExtendedEntityColumn in place, so that format is what gets checked for
                    // uniqueness and stored.
                    if (type.Equals("904da674-2436-43c3-be5e-422b46d73c84") && !string.IsNullOrEmpty(extendedValue.Value.Value))
                    {
                        DateTime newValue;
                        val = ValidateDate(extendedValue.Value.Value, out newValue);
                        if (val)
                        {
                            extendedValue.Value.Value = newValue.ToString(DateTimeHelper.GetDateFormat());
                        }
                    }

                    // The first invalid value throws DataException; since every check runs before
                    // any write, nothing has been written at that point.
                    if (!val)
                    {
                        throw new DataException(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "{0} value is not valid [Check data type or range or regex]!",
                                fieldsMetaData[extendedValue.Value.EntityFieldIdentifier].Name));
                    }

                    // Uniqueness is checked within the tenant against other records, excluding
                    // this reference id's own row.
                    if (IsUnique)
                    {
                        val = IsValueUnique(fieldsMetaData[extendedValue.Value.EntityFieldIdentifier].entityExtnColumnDetails.ColumnName.ToString(), extendedValue.Value.Value, tenantId, referenceId);

                        if (!val)
                        {
                            throw new DataException(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0} should be Unique!",
                                    fieldsMetaData[extendedValue.Value.EntityFieldIdentifier].Name));
                        }
                    }
                }
            }

            // Save procedure
            Database db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());
            // An existing row for entity, tenant and reference id is updated; otherwise a new one
            // is inserted.
            if (!CheckExtendedEntityRow(entityName, tenantId, referenceId))
            {
                // Insert entity row
                var sbInsert = new StringBuilder();
                var sbColumns = new StringBuilder();
                var sbValues = new StringBuilder();
                var columnValues = new List<string>();
                // Fixed columns first; their values follow as @EntityId, @ReferenceId and
                // @TenantId in the VALUES part.
                sbInsert.Append("INSERT INTO " + this.extendedSchemaTableName + " (" + this.extnColumnPrefix + "_EntityId," + this.extnColumnPrefix + "_ReferenceId," + this.extnColumnPrefix + "_TenantId");
                // The SQL looks fields up by the dictionary key, while validation above used each
                // column's EntityFieldIdentifier, so callers must key each column by its own
                // identifier.
                foreach (var keyValuePair in extendedEntityRow.ExtendedEntityColumnValues)
                {
                    if (fieldsMetaData.ContainsKey(keyValuePair.Key.ToString()))
                    {
                        // An empty value is written as a literal NULL and gets no parameter.
                        if (string.IsNullOrEmpty(keyValuePair.Value.Value))
                        {
                            sbColumns.Append("," + fieldsMetaData[keyValuePair.Key.ToString()].entityExtnColumnDetails.ColumnName.ToString());
                            sbValues.Append(",NULL");
                        }
                        else
                        {
                            sbColumns.Append("," + fieldsMetaData[keyValuePair.Key.ToString()].entityExtnColumnDetails.ColumnName.ToString());
                            // The index is the count before Add, so numbering stays dense: values
                            // "a", "", "b" for columns C1, C2, C3 give columns ,C1,C2,C3 and
                            // values ,@ColumnValue0,NULL,@ColumnValue1.
                            sbValues.Append(",@ColumnValue" + columnValues.Count.ToString(CultureInfo.InvariantCulture));
                            columnValues.Add(keyValuePair.Value.Value);
                        }
                    }
                }

                sbInsert.Append(sbColumns);
                // Audit columns close the column list; created-on uses the server's GETDATE() and
                // status the literal 'true'.
                sbInsert.Append("," + this.extnColumnPrefix + "_CreatedOn," + this.extnColumnPrefix + "_CreatedBy," + this.extnColumnPrefix + "_Status) VALUES (@EntityId,@ReferenceId,@TenantId");
                sbInsert.Append(sbValues);
                sbInsert.Append(",GETDATE(),@CreatedBy,'true')");

                var dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sbInsert.ToString();
                dbCommand.CommandType = CommandType.Text;

                AddTextParameter(db, dbCommand, "@EntityId", entityName);
                AddTextParameter(db, dbCommand, "@ReferenceId", referenceId);
                AddTextParameter(db, dbCommand, "@TenantId", tenantId);
                AddTextParameter(db, dbCommand, "@CreatedBy", UserIdentity.UserId);
                // Binds @ColumnValue0 upward in the same order the placeholders were appended.
                for (int index = 0; index < columnValues.Count; index++)
                {
                    AddTextParameter(db, dbCommand, "@ColumnValue" + index.ToString(CultureInfo.InvariantCulture), columnValues[index]);
                }

                // False when the insert affects no row.
                if (db.ExecuteNonQuery(dbCommand) < 1)
                {
                    return false;
                }
            }
            else
            {
                // Update entity row
                var sbUpdate = new StringBuilder();
                var sbField = new StringBuilder();
                var columnValues = new List<string>();
                // Columns of unknown fields are left untouched by the update.
                sbUpdate.Append("UPDATE " + this.extendedSchemaTableName + " SET ");
                foreach (var keyValuePair in extendedEntityRow.ExtendedEntityColumnValues)
                {
                    if (fieldsMetaData.ContainsKey(keyValuePair.Key.ToString()))
                    {
                        if (string.IsNullOrEmpty(keyValuePair.Value.Value))
                        {
                            // Each assignment ends with a comma; the audit assignments appended
                            // after the loop close the list, so no trailing comma remains even
                            // when no field is set.
                            sbField.Append(fieldsMetaData[keyValuePair.Key.ToString()].entityExtnColumnDetails.ColumnName.ToString() + "=NULL,");
                        }
                        else
                        {
                            // Same dense numbering as the insert branch, e.g.
                            // ColA=@ColumnValue0,ColB=NULL,ColC=@ColumnValue1,.
                            sbField.Append(fieldsMetaData[keyValuePair.Key.ToString()].entityExtnColumnDetails.ColumnName.ToString() + "=@ColumnValue" + columnValues.Count.ToString(CultureInfo.InvariantCulture) + ",");
                            columnValues.Add(keyValuePair.Value.Value);
                        }
                    }
                }

                sbUpdate.Append(sbField);
                // Updated-on uses the server's GETDATE(), updated-by the current user id.
                sbUpdate.Append(this.extnColumnPrefix + "_UpdatedOn=GETDATE()," + this.extnColumnPrefix + "_UpdatedBy=@UpdatedBy");
                // The row is matched on entity, tenant and reference id, the same key that
                // CheckExtendedEntityRow tested.
                sbUpdate.Append(" WHERE " + this.extnColumnPrefix + "_EntityId=@EntityId and " + this.extnColumnPrefix + "_TenantId=@TenantId and " + this.extnColumnPrefix + "_ReferenceId=@ReferenceId");

                var dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sbUpdate.ToString();
                dbCommand.CommandType = CommandType.Text;

                AddTextParameter(db, dbCommand, "@UpdatedBy", UserIdentity.UserId);
                AddTextParameter(db, dbCommand, "@EntityId", entityName);
                AddTextParameter(db, dbCommand, "@TenantId", tenantId);
                AddTextParameter(db, dbCommand, "@ReferenceId", referenceId);
                for (int index = 0; index < columnValues.Count; index++)
                {
                    AddTextParameter(db, dbCommand, "@ColumnValue" + index.ToString(CultureInfo.InvariantCulture), columnValues[index]);
                }

                // False when no row was updated.
                if (db.ExecuteNonQuery(dbCommand) < 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the parent tenant id.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        private static string GetParentTenantId(string tenantId)
        {
            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            // The tenant code column is matched against the passed value; SaveExtendedEntityRow
            // passes a record's reference id here.
            dbCommand.CommandText = "SELECT Tenant_ParentTenantId FROM TenantDetails WHERE Tenant_Code=@TenantId";

            DbHelper.AddParameter("@TenantId", tenantId, db, dbCommand);

            // ExecuteScalar returns null when no row matches, and ToString then throws
            // NullReferenceException; a NULL parent gives an empty string.
            return db.ExecuteScalar(dbCommand).ToString();
        }

        /// <summary>
        /// Bulk Inserts the extended entity rows.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="extendedEntityRows">The extended entity rows.</param>
        /// <returns></returns>
        public bool BulkInsertExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            // Sets the table, prefix and connection name for the copy.
            SetSchemaTableName(entityName, tenantId);
            
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                return false;
            }

            // The connection name is looked up in the configuration file's connectionStrings
            // section, so it must exist there, not only in the metadata.
            var dbBulkCopy = new SqlBulkCopy(ConfigurationManager.ConnectionStrings[this.GetApplicationConnectionStringName()].ConnectionString)
            {
                DestinationTableName = this.extendedSchemaTableName
            };

            // Field metadata is read for the tenant of the current user, not for the tenantId
            // argument.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, UserIdentity.TenantID);

            // When there are no rows the table stays without columns and mappings, and the copy
            // below sends no rows.
            var dt = new DataTable();

            if (extendedEntityRows.Count > 0)
            {
                // Fixed source columns; Id, TenantId and CreatedBy are Guid typed, so their values
                // must be GUIDs.
                dt.Columns.Add("Id", typeof(Guid));
                dt.Columns.Add("ReferenceId", typeof(Guid));
                dt.Columns.Add("TenantId", typeof(Guid));
                dt.Columns.Add("Status", typeof(bool));
                dt.Columns.Add("EntityId", typeof(String));
                dt.Columns.Add("CreatedOn", typeof(DateTime));
                dt.Columns.Add("CreatedBy", typeof(Guid));
               

                // Each fixed source column maps to the extension table column with the same
                // suffix, e.g. ReferenceId to CustomerExtn_ReferenceId.
                dbBulkCopy.ColumnMappings.Add(   new SqlBulkCopyColumnMapping { SourceColumn = "Id",DestinationColumn = this.extnColumnPrefix + "_Id"});
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "Status", DestinationColumn = this.extnColumnPrefix + "_Status" });
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "ReferenceId", DestinationColumn = this.extnColumnPrefix + "_ReferenceId" });
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "TenantId", DestinationColumn = this.extnColumnPrefix + "_TenantId" });
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "EntityId", DestinationColumn = this.extnColumnPrefix + "_EntityId" });
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "CreatedOn", DestinationColumn = this.extnColumnPrefix + "_CreatedOn" });
                dbBulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping { SourceColumn = "CreatedBy", DestinationColumn = this.extnColumnPrefix + "_CreatedBy" });
                

                // The first row's columns define the table for all rows, so every row must carry
                // the same field identifiers.
                foreach (var field in extendedEntityRows.FirstOrDefault().Value.ExtendedEntityColumnValues.Values)
                {
                    string colname = field.EntityFieldIdentifier;
                    // The indexer throws KeyNotFoundException if the first row holds an identifier
                    // that is not a placed field, although the row loop below skips such
                    // identifiers.
                    var fieldmetadata = fieldsMetaData[colname];
                    // The source column is named by the field identifier and typed from the
                    // field's data type id through Util.GetSystemDataType.
                    dt.Columns.Add(colname, Util.GetSystemDataType(fieldsMetaData[colname].TypeID));

                    // Maps the identifier-named source column to the physical extension column,
                    // e.g. a field identifier to Col3.
                    var columnMapping = new SqlBulkCopyColumnMapping();
                    columnMapping.SourceColumn = colname;
                    columnMapping.DestinationColumn = fieldmetadata.entityExtnColumnDetails.ColumnName;

                    dbBulkCopy.ColumnMappings.Add(columnMapping);
                }
            }

            // All problems of all rows are gathered here and thrown together below.
            var sbMsg = new StringBuilder();

            foreach (ExtendedEntityRow extendedEntityRow in extendedEntityRows.Values)
            {
                DataRow dataRow = dt.NewRow();
                // A new Guid is made for each row; CreatedOn is the client's local time, unlike
                // SaveExtendedEntityRow, which uses the server's GETDATE().
                dataRow["Id"] = Guid.NewGuid();
                dataRow["Status"] = true;
                dataRow["EntityId"] = entityName;
                dataRow["CreatedOn"] = DateTime.Now;
                // Guid.Parse throws FormatException if the current user id is not a GUID.
                dataRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                dataRow["ReferenceId"] = extendedEntityRow.ReferenceId;
                // The tenant column is filled from the tenantId argument, the same tenant that
                // reads and updates filter on.
                dataRow["TenantId"] = Guid.Parse(tenantId);
               

                // Unknown field identifiers are skipped for this row.
                foreach (ExtendedEntityColumn extendedColumn in extendedEntityRow.ExtendedEntityColumnValues.Values)
                {
                    if (fieldsMetaData.ContainsKey(extendedColumn.EntityFieldIdentifier))
                    {
                        EntityFieldMetaData metadata = fieldsMetaData[extendedColumn.EntityFieldIdentifier];
                        string type = metadata.TypeID;
                        bool IsUnique = metadata.IsUnique;
                        int maxLength = metadata.Length;
                        bool val = ValidateFieldValue(extendedColumn.Value, type, maxLength);

                        // Non-empty dates are rewritten in DateTimeHelper's format in the caller's
                        // object before the uniqueness check and the copy.
                        if (type.Equals("904da674-2436-43c3-be5e-422b46d73c84") && !string.IsNullOrEmpty(extendedColumn.Value))
                        {
                            DateTime newValue;
                            val = ValidateDate(extendedColumn.Value, out newValue);
                            if (val)
                            {
                                extendedColumn.Value = newValue.ToString(DateTimeHelper.GetDateFormat());
                            }
                        }

                        // Errors are collected instead of thrown, and the value is still put into
                        // the row.
                        if (!val)
                        {
                            sbMsg.AppendLine(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0} value is not valid [Check data type or range or regex]!",
                                    fieldsMetaData[extendedColumn.EntityFieldIdentifier].Name));
                        }
                        
                        // IsValueUnique only queries stored rows, so two rows within this batch
                        // with the same value are not compared with each other.
                        if (IsUnique)
                        {
                            val = IsValueUnique(fieldsMetaData[extendedColumn.EntityFieldIdentifier].entityExtnColumnDetails.ColumnName.ToString(), extendedColumn.Value, tenantId, extendedEntityRow.ReferenceId);
                            if (!val)
                            {
                                sbMsg.AppendLine(
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "{0} should be Unique!",
                                        fieldsMetaData[extendedColumn.EntityFieldIdentifier].Name));
                            }
                        }

                        // The DataRow column is named by the field identifier; an identifier
                        // missing from the first row has no column here and the indexer throws
                        // ArgumentException.
                        dataRow["" + extendedColumn.EntityFieldIdentifier + ""] = extendedColumn.Value;
                    }
                }

                dt.Rows.Add(dataRow);
            }

            // Throws with every collected message, one per line, before anything is written.
            if (!string.IsNullOrEmpty(sbMsg.ToString()))
            {
                throw new DataException(sbMsg.ToString());
            }

            // Save procedure

            using (var transactionScope = new TransactionScope())
            {
                // The copy runs inside a TransactionScope, and the scope is completed only after
                // WriteToServer returns.
                dbBulkCopy.WriteToServer(dt);
                transactionScope.Complete();
            }

            // True once the copy has run, including when there were no rows.
            return true;
        }

        /// <summary>
        /// Deletes the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="referenceId">Id of the primary field.</param>
        /// <returns></returns>
        public bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            // Sets the table, prefix and connection name for the delete.
            SetSchemaTableName(entityName, tenantId);
            
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                return false;
            }

            Database db = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());

            var queryString = new StringBuilder();
            // Removes the row for one entity, tenant and reference id; no extension field values
            // survive it.
            queryString.Append("DELETE FROM " + this.extendedSchemaTableName + " WHERE " + this.extnColumnPrefix + "_EntityId = @EntityId and " + this.extnColumnPrefix + "_TenantId = @TenantId and " + this.extnColumnPrefix + "_ReferenceId = @ReferenceId");

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            var dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityId";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@ReferenceId";
            dbParameter.Value = referenceId;
            dbCommand.Parameters.Add(dbParameter);

            // False when no row matched.
            if (db.ExecuteNonQuery(dbCommand) < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityMetaData">tbe EntityMetaData.</param>    
        /// <returns>
        /// Returns true if the entityname is successfully saved, otherwise false.
        /// </returns>
        public bool SaveEntityMetaData(string entityName, EntityMetaData entityMetaData)
        {
            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            DbCommand dbCommand;
            DbParameter dbParameter;
            StringBuilder sbQueryString;

            // Insert when no Entity row has this id in any tenant; otherwise update the row
            // matching both id and tenant.
            if (IsEntityNameUnique(entityName))
            {
                // Insert Entity field
                sbQueryString = new StringBuilder();
                // The entity id is stored in Entity_Id, the display name separately in
                // Entity_Name.
                sbQueryString.Append("INSERT INTO Entity (Entity_Id,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_CreatedOn,Entity_CreatedBy,Entity_Status,Entity_IsTenantBasedExtn,Entity_IsExtendable,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_DisplayColumnName,Entity_TenantId,Entity_Name,Entity_TenantIdColumnName)");

                sbQueryString.Append(" Values(@Id,@SchemaTableName,@ExtendedSchemaTableName,@PrimaryKeyName,@CreatedOn,@CreatedBy,@Status,@isTenantBased,@isExtendible,@extnConnName,@entityConnName,@displayColumnName,@tenantId,@entityName,@TenantIdColumnName)");

                dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sbQueryString.ToString();
                dbCommand.CommandType = CommandType.Text;

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Id";
                dbParameter.Value = entityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@SchemaTableName";
                dbParameter.Value = entityMetaData.SchemaTableName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@ExtendedSchemaTableName";
                dbParameter.Value = entityMetaData.ExtendedSchemaTableName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PrimaryKeyName";
                dbParameter.Value = entityMetaData.PrimaryKeyName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@CreatedOn";
                // CreatedOn is the client's local time.
                dbParameter.Value = DateTime.Now;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@CreatedBy";
                dbParameter.Value = UserIdentity.UserId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                // A new entity is always stored as active, whatever entityMetaData.Status holds.
                dbParameter.Value = true;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@isTenantBased";
                dbParameter.Value = entityMetaData.IsTenantBasedExtension;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@isExtendible";
                dbParameter.Value = entityMetaData.IsExtensible;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@extnConnName";
                dbParameter.Value = entityMetaData.ExtnSchemaTableConnectionName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@entityConnName";
                // A null connection string name is stored as NULL, which
                // GetEntityMetaDataFromReader later reads back as "ApplicationConnectionString".
                if (entityMetaData.EntitySchemaTableConnectionStringName == null)
                {
                    dbParameter.Value = DBNull.Value;
                }
                else
                {
                    dbParameter.Value = entityMetaData.EntitySchemaTableConnectionStringName;
                }
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@displayColumnName";
                dbParameter.Value = entityMetaData.DisplayColumnName;
                dbCommand.Parameters.Add(dbParameter);


                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = entityMetaData.TenantId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@entityName";
                dbParameter.Value = entityMetaData.EntityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantIdColumnName";
                dbParameter.Value = entityMetaData.TenantIdColumnName;
                dbCommand.Parameters.Add(dbParameter);

                // False when the insert affects no row.
                if (db.ExecuteNonQuery(dbCommand) < 1)
                {
                    return false;
                }
            }
            else
            {
                // Update Entity field
                sbQueryString = new StringBuilder();
                // The update leaves Entity_ExtnSchemaTableConnectionName,
                // Entity_TenantIdColumnName and the created columns unchanged.
                sbQueryString.Append("UPDATE Entity Set Entity_SchemaTableName = @SchemaTableName,Entity_ExtendedSchemaTableName = @ExtendedSchemaTableName, Entity_IsTenantBasedExtn=@isTenantBased,Entity_IsExtendable=@isExtendible,");

                // Matches on both id and tenant, so an id that exists only under another tenant
                // updates nothing and the method returns false.
                sbQueryString.Append(" Entity_PrimaryKeyName =@PrimaryKeyName,Entity_UpdatedOn=@UpdatedOn,Entity_UpdatedBy=@UpdatedBy,Entity_Status=@Status,Entity_SchemaTableConnectionStringName=@entityConnName,Entity_DisplayColumnName=@displayColumnName,Entity_Name=@entityName WHERE Entity_Id=@Id and Entity_TenantId=@tenantId");

                dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sbQueryString.ToString();
                dbCommand.CommandType = CommandType.Text;

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Id";
                dbParameter.Value = entityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@SchemaTableName";
                dbParameter.Value = entityMetaData.SchemaTableName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@ExtendedSchemaTableName";
                dbParameter.Value = entityMetaData.ExtendedSchemaTableName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@entityConnName";
                if (entityMetaData.EntitySchemaTableConnectionStringName == null)
                {
                    dbParameter.Value = DBNull.Value;
                }
                else
                {
                    dbParameter.Value = entityMetaData.EntitySchemaTableConnectionStringName;
                }
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@isExtendible";
                dbParameter.Value = entityMetaData.IsExtensible;
                dbCommand.Parameters.Add(dbParameter);

                // Extension table in tenant database
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@isTenantBased";
                dbParameter.Value = entityMetaData.IsTenantBasedExtension;
                dbCommand.Parameters.Add(dbParameter);


                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PrimaryKeyName";
                dbParameter.Value = entityMetaData.PrimaryKeyName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@UpdatedOn";
                dbParameter.Value = DateTime.Now;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@UpdatedBy";
                dbParameter.Value = UserIdentity.UserId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                // The update takes the status from the metadata, so it can deactivate an entity.
                dbParameter.Value = entityMetaData.Status;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@displayColumnName";
                dbParameter.Value = entityMetaData.DisplayColumnName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@entityName";
                dbParameter.Value = entityMetaData.EntityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = entityMetaData.TenantId;
                dbCommand.Parameters.Add(dbParameter);

                // False when no row of this id and tenant was updated.
                if (db.ExecuteNonQuery(dbCommand) < 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether there is any extended fields for a tenant
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="entityName">Entity Name</param>
        /// <returns>
        /// Gets the value indicating whether the any extended fields for a tenant.
        /// </returns>
        public bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName)
        {
            // Counts only active tenant fields placed in an extension column; base fields and
            // unplaced fields are ignored.
            var queryString = "SELECT count (EntityFields_ExtnColumnDetailsId) FROM EntityFields  WHERE EntityFields_TenantId=@TenantId and EntityFields_EntityId=@EntityId and EntityFields_ExtnColumnDetailsId is not null and EntityFields_Status='true'";

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            AddTextParameter(db, dbCommand, "@TenantId", tenantId);
            AddTextParameter(db, dbCommand, "@EntityId", entityName);

            // True when the tenant has at least one such field for the entity.
            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;

        }

        /// <summary>
        /// Gets the extended fields by tenant id.
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>
        /// Collection of Extended Fields.
        /// </returns>
        public Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId)
        {
            var queryString = new StringBuilder();

            // The tenant and status filters sit in the ON clause of the right join, so every
            // entity with column details appears and COUNT(EntityFields_Id) counts only the
            // matched fields: an entity with 10 detail rows of which the tenant uses 3 gives 3,
            // and an unused one gives 0.
            queryString.Append("select COUNT(EntityFields_Id) as NoOfColumn,EntityExtnColumnDetails_EntityId from EntityFields RIGHT outer join EntityExtnColumnDetails on EntityExtnColumnDetails_EntityId = EntityFields_EntityId and ");

            queryString.Append("EntityFields_ExtnColumnDetailsId=EntityExtnColumnDetails_Id AND ");

            queryString.Append("EntityFields_TenantId=@TenantId and EntityFields_Status='true' " +
                                "AND EntityExtnColumnDetails_EntityId is not null group by EntityExtnColumnDetails_EntityId order by EntityExtnColumnDetails_EntityId");

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = queryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            AddTextParameter(db, dbCommand, "@TenantId", tenantId);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                var result = new Dictionary<string, int>();

                while (dataReader.Read())
                {
                    if (!result.ContainsKey(result.Keys.ToString()))
                    {
                        // Entity id maps to the number of its columns used; the count is converted
                        // with ToInt16 and stored as int.
                        result.Add(Convert.ToString(dataReader["EntityExtnColumnDetails_EntityId"], CultureInfo.InvariantCulture),
                                   Convert.ToInt16(dataReader["NoOfColumn"], CultureInfo.InvariantCulture));
                    }
                }

                // Empty when no entity has column details.
                return result;
            }

        }

        /// <summary>
        /// Save the Field meta data.
        /// </summary>
        /// <param name="entityName">the entityName.</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="currFieldIdentifier">Current Field Identifier</param>
        /// <param name="entityFieldMetaData">EntityFieldMetaData object.</param>    
        /// <returns>
        /// Returns true if the field is successfully save, otherwise false.
        /// </returns>
        public bool SaveFieldMetaData(string entityName, string tenantId, string currFieldIdentifier, EntityFieldMetaData entityFieldMetaData)
        {
            var sbQueryString = new StringBuilder();
            // Finds whether this field already exists for the tenant and entity, which decides
            // between insert and update below.
            sbQueryString.Append("SELECT count (EntityFields_EntityId) FROM EntityFields WHERE EntityFields_TenantId=@TenantId ");
            sbQueryString.Append("and EntityFields_EntityId=@EntityId ");
            sbQueryString.Append("and EntityFields_Id=@Id");

            var db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            var dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQueryString.ToString();
            dbCommand.CommandType = CommandType.Text;

            AddTextParameter(db, dbCommand, "@TenantId", tenantId);
            AddTextParameter(db, dbCommand, "@EntityId", entityName);
            AddTextParameter(db, dbCommand, "@Id", entityFieldMetaData.EntityFieldIdentifier);

            // The count of existing rows with this tenant, entity and field id.
            int recordCnt = Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture);

            Dictionary<string, EntityExtnAvailableColumnDetails> entityExtnAvailableColumnDetails = null;
            var entityExtension = (IEntityExtnDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityExtnDAL));
            // Asks IEntityExtnDAL for the extension columns of this entity and tenant that match
            // the field's data type; the insert branch takes one of them.
            entityExtnAvailableColumnDetails = entityExtension.GetEntityExtnColumnDeatailsByDataType(entityName, tenantId, entityFieldMetaData.TypeID);

            // New fields need a column: with at least one available column the first is used,
            // otherwise the method returns false without writing.
            if (recordCnt <= 0)
            {
                // Insert Field Meta
                if (entityExtnAvailableColumnDetails.Count > 0)
                {
                    sbQueryString = new StringBuilder();
                    sbQueryString.Append("INSERT INTO EntityFields (EntityFields_Id,EntityFields_TenantId,EntityFields_EntityId,EntityFields_DataFieldTypeId,EntityFields_Name,EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_validationRegEx,EntityFields_CreatedOn,EntityFields_CreatedBy,EntityFields_Status,EntityFields_MappedColumnName,EntityFields_ExtnColumnDetailsId,EntityFields_ActivatedDate,EntityFields_DeactivatedDate,EntityFields_ReferenceEntityId)");
                    sbQueryString.Append(" Values(@Id,@TenantId,@EntityId,@DataFieldTypeId,@Name,@IsUnique,@AvailableInMainSchema,@PickUpListId,@Length,@ValidationRegEx,@CreatedOn,@CreatedBy,@Status,@mappedColumnName,@entityFields_ExtnColumnDetailsId,@entityFields_ActivatedDate,@entityFields_DeactivatedDate,@ReferenceEntityId)");

                    dbCommand = db.DbProviderFactory.CreateCommand();
                    dbCommand.CommandText = sbQueryString.ToString();
                    dbCommand.CommandType = CommandType.Text;

                    var dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@Id";
                    dbParameter.Value = entityFieldMetaData.EntityFieldIdentifier;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@TenantId";
                    dbParameter.Value = tenantId;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@EntityId";
                    dbParameter.Value = entityName;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@DataFieldTypeId";
                    dbParameter.Value = entityFieldMetaData.TypeID;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@Name";
                    dbParameter.Value = entityFieldMetaData.Name;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@IsUnique";
                    dbParameter.Value = entityFieldMetaData.IsUnique;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@AvailableInMainSchema";
                    dbParameter.Value = entityFieldMetaData.AvailableInMainSchema;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@PickUpListId";
                    // An empty pick-up list id is stored as NULL; the regex, mapped column and
                    // reference entity below follow the same rule.
                    dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.PickupListId) ? entityFieldMetaData.PickupListId : (object)DBNull.Value;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@Length";
                    // Both branches yield the field's Length, so 0 stays 0.
                    dbParameter.Value = Convert.ToInt32(entityFieldMetaData.Length) == 0 ? 0 : entityFieldMetaData.Length;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@ValidationRegEx";
                    dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.ValidationRegEx) ? entityFieldMetaData.ValidationRegEx : (object)DBNull.Value;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@CreatedOn";
                    dbParameter.Value = DateTime.Now;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@CreatedBy";
                    dbParameter.Value = UserIdentity.UserId;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@Status";
                    dbParameter.Value = true;
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@mappedColumnName";
                    dbParameter.Value = DBNull.Value;
                    if (!string.IsNullOrEmpty(entityFieldMetaData.MappedColumnName))
                    {
                        dbParameter.Value = entityFieldMetaData.MappedColumnName;
                    }
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityFields_ExtnColumnDetailsId";
                    // ElementAt(0) takes the first entry in the dictionary's enumeration order.
                    dbParameter.Value = entityExtnAvailableColumnDetails.ElementAt(0).Key.ToString();
                    dbCommand.Parameters.Add(dbParameter);

                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityFields_ActivatedDate";
                    dbParameter.Value = DateTime.Now;
                    dbCommand.Parameters.Add(dbParameter);


                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@entityFields_DeactivatedDate";
                    // New fields start with an activation time and no deactivation time.
                    dbParameter.Value = DBNull.Value;
                    dbCommand.Parameters.Add(dbParameter);


                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@ReferenceEntityId";
                    dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.ReferenceEntityId) ? entityFieldMetaData.ReferenceEntityId : (object)DBNull.Value;
                    dbCommand.Parameters.Add(dbParameter);

                    // False when the insert affects no row; the column is then not recorded below.
                    if (db.ExecuteNonQuery(dbCommand) < 1)
                    {
                        return false;
                    }

                    // The passed object is updated in place with the tenant and the chosen column
                    // id.
                    entityFieldMetaData.TenantId = tenantId;
                    entityFieldMetaData.ExtnColumnDetailsId = entityExtnAvailableColumnDetails.ElementAt(0).Key.ToString();

                    // The chosen column id is passed to SaveEntityFieldColumnDetails together with
                    // the entity and the current user, after the field row was written.
                    entityExtension.SaveEntityFieldColumnDetails(entityFieldMetaData.ExtnColumnDetailsId, entityName, UserIdentity.UserId);
                }
                else
                {
                    // No free extension column of this data type: nothing is written.
                    return false;
                }
            }
            else
            {
                // Update Field Meta
                sbQueryString = new StringBuilder();
                // The update does not touch EntityFields_ExtnColumnDetailsId, so an existing field
                // keeps its column even when its data type changes.
                sbQueryString.Append("UPDATE EntityFields SET EntityFields_TenantId=@TenantId,EntityFields_EntityId=@EntityId,EntityFields_DataFieldTypeId=@DataFieldTypeId,EntityFields_Name=@Name,EntityFields_IsUnique=@IsUnique,EntityFields_AvailableInMainSchema=@AvailableInMainSchema,EntityFields_PickUpListId=@PickUpListId,EntityFields_Length = @Length,EntityFields_validationRegEx=@ValidationRegEx,EntityFields_UpdatedOn=@UpdatedOn,EntityFields_UpdatedBy=@UpdatedBy,EntityFields_Status=@Status,EntityFields_MappedColumnName = @mappedColumnName,EntityFields_ReferenceEntityId=@ReferenceEntityId");

                // The row is matched by id and tenant; the entity id is overwritten from the
                // argument.
                sbQueryString.Append(" WHERE EntityFields_Id = @Id and EntityFields_TenantId=@TenantId");

                dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sbQueryString.ToString();
                dbCommand.CommandType = CommandType.Text;

                var dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Id";
                dbParameter.Value = entityFieldMetaData.EntityFieldIdentifier;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId";
                dbParameter.Value = tenantId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@EntityId";
                dbParameter.Value = entityName;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@DataFieldTypeId";
                dbParameter.Value = entityFieldMetaData.TypeID;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Name";
                dbParameter.Value = entityFieldMetaData.Name;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@IsUnique";
                dbParameter.Value = entityFieldMetaData.IsUnique;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@AvailableInMainSchema";
                dbParameter.Value = entityFieldMetaData.AvailableInMainSchema;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PickUpListId";
                dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.PickupListId) ? entityFieldMetaData.PickupListId : (object)DBNull.Value;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Length";
                dbParameter.Value = Convert.ToInt32(entityFieldMetaData.Length) == 0 ? 0 : entityFieldMetaData.Length;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@ValidationRegEx";
                dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.ValidationRegEx) ? entityFieldMetaData.ValidationRegEx : (object)DBNull.Value;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@UpdatedOn";
                dbParameter.Value = DateTime.Now;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@UpdatedBy";
                dbParameter.Value = UserIdentity.UserId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                // Saving an existing field always sets it active again.
                dbParameter.Value = true;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@mappedColumnName";
                dbParameter.Value = DBNull.Value;
                if (!string.IsNullOrEmpty(entityFieldMetaData.MappedColumnName))
                {
                    dbParameter.Value = entityFieldMetaData.MappedColumnName;
                }
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@ReferenceEntityId";
                dbParameter.Value = !string.IsNullOrEmpty(entityFieldMetaData.ReferenceEntityId) ? entityFieldMetaData.ReferenceEntityId : (object)DBNull.Value;
                dbCommand.Parameters.Add(dbParameter);

                // False when no row of this id and tenant was updated.
                if (db.ExecuteNonQuery(dbCommand) < 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Delete the Extended Field
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>
        /// Return true if successfully delete the extened Field, else return false.
        /// </returns>
        public bool DeleteFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            bool returnVal = false;
            // Only the tenant's placed fields can be deleted here; base fields and unplaced ones
            // make the method return false without any change.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, tenantId);
            if (fieldsMetaData.ContainsKey(fieldIdentifier))
            {
                EntityFieldMetaData metaData = fieldsMetaData[fieldIdentifier];
                // True only while the extension-table update is running; the finally block uses it
                // to put the field back if that step throws.
                bool Update = false;

                try
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                    // Removes the field's metadata row for this entity and tenant.
                    string queryString = "Delete from  EntityFields where EntityFields_EntityId = @entityId and EntityFields_TenantId = @tenantId and EntityFields_Id = @fieldIdentifier";

                    var dbCommand = db.DbProviderFactory.CreateCommand();
                    dbCommand.CommandText = queryString.ToString();
                    dbCommand.CommandType = CommandType.Text;

                    DbHelper.AddParameter("@entityId", entityName, db, dbCommand);
                    DbHelper.AddParameter("@tenantId", tenantId, db, dbCommand);
                    DbHelper.AddParameter("@fieldIdentifier", fieldIdentifier, db, dbCommand);

                    int result = db.ExecuteNonQuery(dbCommand);

                    // The extension table is only touched after the metadata row was actually
                    // deleted.
                    if (result >= 1)
                    {
                        var queryUpdate = new StringBuilder();
                        // Resolves the extension table after the delete; if there is none, the
                        // method returns false although the metadata row is already gone.
                        this.SetSchemaTableName(entityName, tenantId);
                        if (!string.IsNullOrEmpty(this.extendedSchemaTableName))
                        {
                            Update = true;
                            // Sets the field's column to NULL in every row of this entity and
                            // tenant, e.g. UPDATE dbo.CustomerExtn SET Col3=NULL WHERE
                            // CustomerExtn_EntityId = @entityId AND CustomerExtn_TenantId =
                            // @tenantId; the prefix is derived the same way as extnColumnPrefix.
                            queryUpdate.AppendFormat("UPDATE {0} SET {1}=NULL WHERE {2}_EntityId = @entityId AND {2}_TenantId = @tenantId;",
                                                        this.extendedSchemaTableName,
                                                        fieldsMetaData[fieldIdentifier].entityExtnColumnDetails.ColumnName.ToString(),
                                                        this.extendedSchemaTableName.Contains(".") ? this.extendedSchemaTableName.Split('.')[1] : this.extendedSchemaTableName);

                            // The update runs on the extension table's connection, separate from
                            // the metadata delete, so the two steps are not in one transaction.
                            Database extnDatabase = CelloDbFactory.CreateDataBase(this.GetApplicationConnectionStringName());
                            dbCommand = extnDatabase.DbProviderFactory.CreateCommand();
                            dbCommand.CommandText = queryUpdate.ToString();

                            DbHelper.AddParameter("@entityId", entityName, extnDatabase, dbCommand);
                            DbHelper.AddParameter("@tenantId", tenantId, extnDatabase, dbCommand);

                            // The number of cleared rows is not checked, so an entity with no rows
                            // still counts as a success.
                            extnDatabase.ExecuteNonQuery(dbCommand);
                            Update = false;
                            returnVal = true;
                        }
                    }
                }
                finally
                {
                    // If the column update threw, the field is saved again with its old metadata;
                    // SaveFieldMetaData finds no row and inserts it, and the exception still
                    // propagates since there is no catch.
                    if (Update)
                    {
                        this.SaveFieldMetaData(entityName, tenantId, string.Empty, metaData);
                    }
                }
            }
            // True only when both the metadata delete and the column clearing ran.
            return returnVal;
        }

        /// <summary>
        /// Bulk Updates the extended entity row.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="tenantId">Id of the tenant.</param>
        /// <param name="extendedEntityRows">The extended entity rows.</param>
        /// <returns></returns>
        public bool BulkUpdateExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            // Sets the table, prefix and connection name for the update statement.
            SetSchemaTableName(entityName, tenantId);
            
            if (string.IsNullOrEmpty(this.extendedSchemaTableName))
            {
                return false;
            }

            // Create adapter and insert command.
            var da = new SqlDataAdapter();
            // The connection string is read from the configuration file by name; the adapter opens
            // and closes this connection itself during Update.
            var conn = new SqlConnection(ConfigurationManager.ConnectionStrings[this.GetApplicationConnectionStringName()].ConnectionString);
           
            // Rows added to a new DataTable have RowState Added, so SqlDataAdapter.Update runs
            // InsertCommand for each of them; that command therefore holds the UPDATE statement.
            da.InsertCommand = new SqlCommand();

            // Create the update SQL.
            var psSQL = new StringBuilder();
            var psSQLValue = new StringBuilder();
            psSQL.Append("UPDATE " + this.extendedSchemaTableName + " SET ");
            // Field metadata is read for the current user's tenant, while the WHERE clause and
            // checks use the tenantId argument.
            Dictionary<string, EntityFieldMetaData> fieldsMetaData = GetExtendedFields(entityName, UserIdentity.TenantID);
            var dt = new DataTable();
            // With no rows the command gets no text and the table no columns, and Update below has
            // nothing to send.
            if (extendedEntityRows.Count > 0)
            {
                // Reference ids are bound as strings from this column for each row.
                dt.Columns.Add("referenceId", typeof(String));
                // The first row's columns define the SET list and parameters, so every row must
                // carry the same field identifiers; an unknown one in the first row throws
                // KeyNotFoundException.
                foreach (var field in extendedEntityRows.FirstOrDefault().Value.ExtendedEntityColumnValues.Values)
                {
                    string colname = field.EntityFieldIdentifier;
                    var fieldmetadata = fieldsMetaData[colname];
                    dt.Columns.Add(colname, typeof(String));

                    // Builds e.g. Col3=@fieldId, per field, with the parameter named after the
                    // field identifier.
                    psSQLValue.Append(fieldmetadata.entityExtnColumnDetails.ColumnName + "=@" + colname + ",");
                    // Each parameter is bound by SourceColumn to the identifier-named DataTable
                    // column, and all values are sent as VarChar.
                    da.InsertCommand.Parameters.Add("@" + colname, SqlDbType.VarChar).SourceColumn = colname;
                }

                da.InsertCommand.Parameters.Add("@referenceId", SqlDbType.VarChar).SourceColumn = "referenceId";
                // These three values are fixed for every row; null arguments become empty strings.
                da.InsertCommand.Parameters.Add("@ExtnUpdatedBy", SqlDbType.VarChar).Value = UserIdentity.UserId ?? string.Empty;
                da.InsertCommand.Parameters.Add("@ExtnEntityId", SqlDbType.VarChar).Value = entityName ?? string.Empty;
                da.InsertCommand.Parameters.Add("@ExtnTenantId", SqlDbType.VarChar).Value = tenantId ?? string.Empty;

                psSQL.Append(psSQLValue);
                // UpdatedOn is a quoted literal from DateTime.Now formatted by its default
                // ToString under the current culture, not a server-side GETDATE().
                psSQL.Append(this.extnColumnPrefix + "_UpdatedOn='" + DateTime.Now + "'," + this.extnColumnPrefix + "_UpdatedBy=@ExtnUpdatedBy");
                // Each row is matched on entity, tenant and its own reference id.
                psSQL.Append(" WHERE " + this.extnColumnPrefix + "_EntityId=@ExtnEntityId and " + this.extnColumnPrefix + "_TenantId=@ExtnTenantId and " + this.extnColumnPrefix + "_ReferenceId=@referenceId");

                da.InsertCommand.CommandText = psSQL.ToString();
                da.InsertCommand.Connection = conn;
                // None stops the adapter from mapping any output back into the DataTable rows.
                da.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            }

            // All problems of all rows are gathered here and thrown together below.
            var sbMsg = new StringBuilder();
            foreach (ExtendedEntityRow extendedEntityRow in extendedEntityRows.Values)
            {
                DataRow dataRow = dt.NewRow();
                dataRow["referenceId"] = extendedEntityRow.ReferenceId;

                foreach (ExtendedEntityColumn extendedColumn in extendedEntityRow.ExtendedEntityColumnValues.Values)
                {
                    if (fieldsMetaData.ContainsKey(extendedColumn.EntityFieldIdentifier))
                    {
                        EntityFieldMetaData metadata = fieldsMetaData[extendedColumn.EntityFieldIdentifier];
                        string type = metadata.TypeID;
                        bool IsUnique = metadata.IsUnique;
                        int maxLength = metadata.Length;
                        // Same checks as BulkInsertExtendedEntityRow: type and length, date
                        // normalization, uniqueness against stored rows.
                        bool val = ValidateFieldValue(extendedColumn.Value, type, maxLength);

                        if (type.Equals("904da674-2436-43c3-be5e-422b46d73c84") && !string.IsNullOrEmpty(extendedColumn.Value))
                        {
                            DateTime newValue;
                            val = ValidateDate(extendedColumn.Value, out newValue);
                            if (val)
                            {
                                // The normalized date is written back into the caller's object and
                                // then into the row.
                                extendedColumn.Value = newValue.ToString(DateTimeHelper.GetDateFormat());
                            }
                        }

                        if (!val)
                        {
                            sbMsg.AppendLine(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "{0} value is not valid [Check data type or range or regex]!",
                                    fieldsMetaData[extendedColumn.EntityFieldIdentifier].Name));
                        }
                        
                        if (IsUnique)
                        {
                            val = IsValueUnique(fieldsMetaData[extendedColumn.EntityFieldIdentifier].entityExtnColumnDetails.ColumnName.ToString(), extendedColumn.Value, tenantId, extendedEntityRow.ReferenceId);
                            if (!val)
                            {
                                sbMsg.AppendLine(
                                    string.Format(
                                        CultureInfo.InvariantCulture,
                                        "{0} should be Unique!",
                                        fieldsMetaData[extendedColumn.EntityFieldIdentifier].Name));
                            }
                        }

                        // A field identifier missing from the first row has no DataTable column,
                        // and this indexer throws ArgumentException.
                        dataRow["" + extendedColumn.EntityFieldIdentifier + ""] = extendedColumn.Value;
                    }
                }

                // Each row must already exist; a missing one adds a message, so this method never
                // creates rows.
                if (!this.CheckExtendedEntityRow(entityName, tenantId, extendedEntityRow.ReferenceId)) 
                {
                    sbMsg.AppendLine(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "Extended Entity Row not exist for Refid:{0}",
                                    extendedEntityRow.ReferenceId));
                }
                dt.Rows.Add(dataRow);
            }

            // Throws with every collected message before any statement runs.
            if (!string.IsNullOrEmpty(sbMsg.ToString()))
            {
                throw new DataException(sbMsg.ToString());
            }

            // The per-row UPDATE statements run inside a TransactionScope, which is completed only
            // after Update returns for every row.
            using (var transactionScope = new TransactionScope())
            {
                // Update the dataset changes in the data source. 
                da.Update(dt);
                transactionScope.Complete();
            }

            // True once Update has run for all rows.
            return true;
        }
        #endregion
    }
}

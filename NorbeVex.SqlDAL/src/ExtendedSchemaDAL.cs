using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Configuration;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.DataManagement;
using System.Transactions;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Extended SchemaDAL using sql server query
    /// </summary>
    [Obsolete]
    public class ExtendedSchemaDAL : IExtendedSchemaDAL
    {
        /// <summary>
        /// Suffix for Extended Field Schema Table name
        /// </summary>
        const string PrefixExtendedFieldSchemaTableaName = "Values";
        /// <summary>
        /// Extended Schema table name
        /// </summary>
        string extendedSchemaTableName = string.Empty;
        /// <summary>
        /// Extended field schema table name
        /// </summary>
        string extendedFieldSchemaTableName = string.Empty;
        /// <summary>
        /// Connection string name of ext schema table
        /// </summary>
        string extnSchemaTableConnectionName = string.Empty;

        /// <summary>
        /// Get the connection string name for NorbeVex web.config file
        /// </summary>
        /// <returns>Returns the web.config value for NorbeVex database</returns>
        private static string GetCelloConnectionStringName()
        {
            // Only the Name of the platform connection string is returned, because
            // CelloDbFactory.CreateDataBase takes a connection name; every Entity, EntityFields
            // and DataView query in this class opens its Database through this name.
            return DbMetaData.GetNorbeVexConnectionString().Name;
        }


        /// <summary>
        /// Get the Connection String name for the passed Application Identifier.
        /// </summary>
        /// <returns>name of the connection string</returns>
        private string GetApplicationConnectionStringName()
        {
            // extnSchemaTableConnectionName is set by SetSchemaTableName, so once that has run for
            // an entity with its own extension connection, extension queries go there; before it
            // runs, or when the entity leaves that name empty, the field is empty and the
            // application connection from DbMetaData is used instead.
            if (!string.IsNullOrEmpty(extnSchemaTableConnectionName))
                return extnSchemaTableConnectionName;

            // Fallback taken whenever no entity-specific extension connection is known, for
            // example on an instance where SetSchemaTableName has not yet run or found no
            // metadata.
            return DbMetaData.GetApplicationConnectionString().Name;
        }


        /// <summary>
        /// Set the extended Schema Table Name from config/db
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="tenantId">Tenant Id</param>
        private void SetSchemaTableName(string entityName, string tenantId)
        {
            // Entity metadata is taken from configuration first; the database lookup below is used
            // only when configuration returns null for this entity name.
            EntityMetaData entityMetaData = new CelloConfigurationManager().GetEntityMetadata(entityName);

            // The fallback lookup goes through whatever implementation DALImplementationFactory
            // returns for IExtendedSchemaDAL rather than calling this object's own
            // GetEntityMetaData directly; it is resolved on every call, even when configuration
            // already supplied the metadata and it is never used.
            IExtendedSchemaDAL extendedSchemaDAL = (IExtendedSchemaDAL)DALImplementationFactory.GetDALImplementation(typeof(IExtendedSchemaDAL));

            if (entityMetaData == null)
            {
                // If the factory returns this class, the lookup finds the entity by identifier and
                // active status and returns null when no such Entity row exists, which leads to
                // the else branch below.
                entityMetaData = extendedSchemaDAL.GetEntityMetaData(entityName, tenantId);
            }

            if (entityMetaData != null)
            {
                extendedSchemaTableName = entityMetaData.ExtendedSchemaTableName;
                // The values table name is the parent table name with "Values" appended; for a
                // parent table CustomerExtn this gives CustomerExtnValues, and every column in the
                // extension queries is one of these two names plus a suffix such as _Id, _Value,
                // _ExtnId or _ReferenceId.
                extendedFieldSchemaTableName = extendedSchemaTableName + PrefixExtendedFieldSchemaTableaName;
                // Stored for GetApplicationConnectionStringName, so later queries on this instance
                // use the entity's own extension connection when one is configured.
                extnSchemaTableConnectionName = entityMetaData.ExtnSchemaTableConnectionName;
            }
            else
            {
                // All three fields are cleared because the instance keeps them between calls;
                // without this an unknown entity would reuse the tables and connection of the
                // entity handled before, while callers test extendedSchemaTableName for emptiness
                // to stop early.
                extendedSchemaTableName = string.Empty;
                extendedFieldSchemaTableName = string.Empty;
                extnSchemaTableConnectionName = string.Empty;
            }
        }

        /// <summary>
        /// Builds the comma separated parameter names of an IN clause
        /// </summary>
        /// <param name="prefix">Parameter name prefix</param>
        /// <param name="values">Values of the IN clause</param>
        /// <returns>Comma separated parameter names</returns>
        private static string GetInClauseParameterNames(string prefix, string[] values)
        {
            // An empty array still yields one placeholder, so the SQL never contains an empty IN
            // list; AddInClauseParameters computes the count the same way so the names written
            // here and the parameters added there always match. Example: prefix @FeatureCode with
            // three values gives @FeatureCode0,@FeatureCode1,@FeatureCode2, and with no values
            // just @FeatureCode0.
            int count = values.Length == 0 ? 1 : values.Length;
            StringBuilder namesBuilder = new StringBuilder();

            for (int index = 0; index < count; index++)
            {
                if (index > 0)
                    namesBuilder.Append(",");

                // Invariant culture keeps the index as plain digits, so the names match those
                // added in AddInClauseParameters character for character.
                namesBuilder.Append(prefix + index.ToString(CultureInfo.InvariantCulture));
            }

            return namesBuilder.ToString();
        }

        /// <summary>
        /// Adds the parameters of an IN clause to the command
        /// </summary>
        /// <param name="db">Database</param>
        /// <param name="dbCmd">Command</param>
        /// <param name="prefix">Parameter name prefix</param>
        /// <param name="values">Values of the IN clause</param>
        private static void AddInClauseParameters(Database db, DbCommand dbCmd, string prefix, string[] values)
        {
            // The count rule must stay identical to GetInClauseParameterNames; if they differed,
            // the command text would name parameters that were never added, or carry parameters it
            // never uses.
            int count = values.Length == 0 ? 1 : values.Length;

            for (int index = 0; index < count; index++)
            {
                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = prefix + index.ToString(CultureInfo.InvariantCulture);
                // With no values the single placeholder is bound to an empty string, so the IN
                // clause matches only rows whose column equals an empty string; a null entry is
                // likewise sent as an empty string rather than as DBNull.
                dbparam.Value = values.Length == 0 ? string.Empty : (values[index] ?? string.Empty);
                dbCmd.Parameters.Add(dbparam);
            }
        }

        /// <summary>
        /// Gets Extended Column Values
        /// </summary>
        /// <param name="extendedEntityRowId">Record Identifiers separated by ,</param>
        /// <returns>Extended Column Values</returns>
        private Dictionary<string, ExtendedEntityColumn> GetExtendedEntityColumns(string extendedEntityRowId)
        {
            // Reads every value row belonging to one parent extension row and returns them keyed
            // by entity field identifier; SaveExtendedEntityRow uses the keys to choose INSERT or
            // UPDATE per column, and GetExtendedEntityRow attaches the dictionary to the row it
            // returns.
            Guard.NullOrEmpty("extendedEntityRowId", extendedEntityRowId, false);

            IDataReader dataReader = null;

            try
            {
                Dictionary<string, ExtendedEntityColumn> dicExtnCols = new Dictionary<string, ExtendedEntityColumn>();
                // Uses the extension connection and extendedFieldSchemaTableName, so
                // SetSchemaTableName must already have run for the same entity on this instance.
                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                // The select order fixes the reader indexes used below: 0 is the value row id, 1
                // the stored value and 2 the entity field identifier.
                queryBuilder.Append("SELECT " + extendedFieldSchemaTableName + "_Id," + extendedFieldSchemaTableName + "_Value, " + extendedFieldSchemaTableName + "_EntityFieldId from " + extendedFieldSchemaTableName ?? "");
                queryBuilder.Append(" WHERE " + extendedFieldSchemaTableName + "_ExtnId = @ExtnId");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ExtnId";
                // The parent row id is bound as a parameter; only table and column names are
                // concatenated into the text.
                dbparam.Value = extendedEntityRowId;
                dbCmd.Parameters.Add(dbparam);

                dataReader = db.ExecuteReader(dbCmd);

                while (dataReader.Read())
                {
                    // The field identifier in column 2 is used three times, as the constructor
                    // argument, as EntityFieldIdentifier and as the dictionary key; NULL columns
                    // become empty strings throughout.
                    ExtendedEntityColumn exclm = new ExtendedEntityColumn(dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString())
                    {
                        Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                        Value = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                        EntityFieldIdentifier = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString()
                    };

                    // Dictionary.Add throws ArgumentException if two value rows of the same parent
                    // carry the same field identifier, so the data must hold at most one value row
                    // per field per parent.
                    dicExtnCols.Add(dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(), exclm);
                }

                // An empty dictionary, not null, is returned when the parent has no value rows,
                // which is always the case right after SaveExtendedEntityRow inserts a new parent.
                return dicExtnCols;
            }
            finally
            {
                // The reader is closed on both the normal and the exception path; the returned
                // objects hold strings only and keep no reference to it.
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Fill the Extended Row Values to the Referenced Extended Rows. Applies a single query to fetch all the fields present in ref ids.
        /// </summary>
        /// <param name="extendedEntityRowIds">Extended Entity Row Ids</param>
        /// <param name="dicExtendedEntityRows">Dictionary: Key -> Extended Entity Row Identifier; Value -> Extended Entity Row metadata</param>
        private void SetExtendedEntityColumns(string extendedEntityRowIds, Dictionary<string, ExtendedEntityRow> dicExtendedEntityRows)
        {
            // Loads the value rows of several parent rows in one query and distributes them into
            // the ExtendedEntityRow objects built by GetExtendedEntityRows, matching each value
            // row to its row object through the parent's reference id.
            Guard.NullOrEmpty("extendedEntityRowIds", extendedEntityRowIds, false);
            Guard.Null("dicExtendedEntityRows", dicExtendedEntityRows, false);

            IDataReader dataReader = null;

            try
            {
                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                // Joining to the parent table brings its _ReferenceId in as column 4; that
                // reference id, not the parent _Id, is the key of dicExtendedEntityRows and so is
                // what links each value row back to its ExtendedEntityRow.
                queryBuilder.Append("SELECT " + extendedFieldSchemaTableName + "_Id," + extendedFieldSchemaTableName + "_Value, " + extendedFieldSchemaTableName + "_EntityFieldId," + extendedFieldSchemaTableName + "_ExtnId, " + extendedSchemaTableName + "_ReferenceId from " + extendedFieldSchemaTableName ?? "");
                // extendedEntityRowIds is placed in the IN list verbatim, so it must already be a
                // comma separated list of quoted ids, such as 'A','B' as built by
                // GetExtendedEntityRows.
                queryBuilder.Append(" INNER JOIN " + extendedSchemaTableName + " ON " + extendedSchemaTableName + "_Id = " + extendedFieldSchemaTableName + "_ExtnId WHERE " + extendedFieldSchemaTableName + "_ExtnId in (" + extendedEntityRowIds + ")");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dataReader = db.ExecuteReader(dbCmd);

                while (dataReader.Read())
                {
                    ExtendedEntityRow extndRow = null;

                    // Column 2 is the entity field identifier, used both for the new column object
                    // and as its key in the row's dictionary.
                    string entityFldId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString();

                    // Column 4 is the parent's reference id from the join, the lookup key into
                    // dicExtendedEntityRows.
                    string extndRowIdentififer = dataReader.IsDBNull(4) ? string.Empty : dataReader[4].ToString();

                    ExtendedEntityColumn exclm = new ExtendedEntityColumn(entityFldId);

                    // A value row whose reference id is not a key of the dictionary is read but
                    // dropped, since extndRow stays null and the Add below is skipped.
                    if (dicExtendedEntityRows != null && dicExtendedEntityRows.ContainsKey(extndRowIdentififer))
                    {
                        extndRow = dicExtendedEntityRows[extndRowIdentififer];
                        if (extndRow != null && extndRow.ExtendedEntityColumnValues == null)
                        {
                            // The column dictionary is created on the first value seen for a row,
                            // so rows with no value rows keep whatever ExtendedEntityColumnValues
                            // they already had, possibly null.
                            extndRow.ExtendedEntityColumnValues = new Dictionary<string, ExtendedEntityColumn>();
                        }
                    }

                    exclm.Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();
                    exclm.Value = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString();
                    exclm.EntityFieldIdentifier = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString();

                    if (extndRow != null)
                    {
                        // Keyed by field identifier; two value rows for the same field under the
                        // same reference id, for example from two parent rows sharing that
                        // reference id, make Add throw ArgumentException.
                        extndRow.ExtendedEntityColumnValues.Add(dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(), exclm);
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Returns the Extended Record Id
        /// </summary>
        /// <param name="entityName">Identifier of the entity</param>
        /// <param name="tenantId">Id of the tenant object</param>
        /// <param name="referenceId">Non-Extended entity record id</param>
        /// <returns>Record identifer of the Extended Entity</returns>
        private string GetExtendedEntityRowId(string entityName, string tenantId, string referenceId)
        {
            // Finds the parent extension row for one reference id and returns its _Id as a string,
            // or an empty string when the entity has no extension table or no parent row exists;
            // empty tells SaveExtendedEntityRow to insert a parent and DeleteExtendedEntityRow to
            // return false.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("referenceId", referenceId, false);

            IDataReader dataReader = null;

            try
            {
                // Besides enabling the query below, this call leaves the instance table and
                // connection fields set for the caller; DeleteExtendedEntityRow relies on that and
                // does not call SetSchemaTableName itself.
                SetSchemaTableName(entityName, tenantId);

                if (string.IsNullOrEmpty(extendedSchemaTableName))
                    return string.Empty;

                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT " + extendedSchemaTableName + "_Id," + extendedSchemaTableName + "_EntityId," + extendedSchemaTableName + "_ReferenceId," + extendedSchemaTableName + "_TenantId FROM " + extendedSchemaTableName ?? "");
                // Entity, tenant and reference id are all bound as parameters; only table and
                // column names come from the instance fields.
                queryBuilder.Append(" WHERE " + extendedSchemaTableName + "_EntityId = @EntityName and " + extendedSchemaTableName + "_TenantId = @TenantId and " + extendedSchemaTableName + "_ReferenceId = @ReferenceId");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityName";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ReferenceId";
                dbparam.Value = referenceId;
                dbCmd.Parameters.Add(dbparam);

                dataReader = db.ExecuteReader(dbCmd);
                // Returning inside the loop takes the first matching row only; further parent rows
                // for the same entity, tenant and reference id are ignored, and a NULL _Id yields
                // an empty string that callers treat as no row.
                while (dataReader.Read())
                {
                    return dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();
                }

                // Reached when the query returns no rows, meaning no parent exists yet for this
                // reference id.
                return string.Empty;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }
        /// <summary>
        /// Method to verify EntityFields field type
        /// </summary>
        /// <param name="fieldValue">string fieldValue</param>
        /// <param name="type">EntityFields type</param>
        /// <param name="maxLength">length of the field</param>
        /// <returns> field type is valid or not</returns>
        private static bool ValidateFieldValue(string fieldValue, string type, int maxLength)
        {

            // Null and empty values pass for every type, so a blank field is never rejected here;
            // non-empty values are checked only according to the field type identifier.
            if (string.IsNullOrEmpty(fieldValue)) { return true; }

            // Types are matched by the identifier strings labelled in the case comments; the type
            // passed in is TypeID, loaded from EntityFields_DataFieldTypeId, and any identifier
            // not listed reaches default and passes.
            switch (type)
            {
                case /*FieldType: Input/Text Box*/ "0886b5c3-ac29-495b-891f-a3518080f119":
                    // Text is checked for length only, and only when a positive length is
                    // configured; for example maxLength 5 accepts abcde and rejects abcdef, while
                    // maxLength 0 breaks out of the switch and passes.
                    if (maxLength > 0) { return fieldValue.Length <= maxLength; }
                    break;
                case /*FieldType: Number*/       "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    int num;
                    // int.TryParse without a culture argument uses the current culture; 12.5
                    // fails, and so does 3000000000 because it exceeds the Int32 range.
                    return int.TryParse(fieldValue, out num);
                case /*FieldType: Decimal*/      "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    double number;
                    // Whatever double.TryParse accepts in the current culture passes, so 12.5
                    // passes here, but which decimal separator is accepted depends on the thread
                    // culture.
                    return double.TryParse(fieldValue, out number);
                case /*FieldType: Boolean*/      "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    bool flag;
                    // bool.TryParse accepts only the words true and false, in any letter case, so
                    // values such as 1, 0, yes or no are rejected.
                    return bool.TryParse(fieldValue, out flag);
                case  /*FieldType type: DateTime*/ "904da674-2436-43c3-be5e-422b46d73c84":
                    DateTime date;
                    // Parsing follows the current culture, so the same text can be accepted under
                    // one server culture and rejected, or read differently, under another.
                    return DateTime.TryParse(fieldValue, out date);
                default:
                    return true;
            }

            // Reached only from the text case when maxLength is zero or negative.
            return true;


        }

        /// <summary>
        /// Check if the field is unique or not.
        /// </summary>
        /// <param name="fieldId">Field Identifier</param>
        /// <param name="fieldValue">Field Value</param>
        /// <param name="extendedEntityRowId">Row Identifier of the Extended Entity Row being Edited</param>
        /// <returns>True any value found else false</returns>
        private bool IsValueUnique(string fieldId, string fieldValue, string extendedEntityRowId)
        {
            // Counts other value rows of the same field holding exactly this value, excluding rows
            // of the parent being saved, and reports unique when the count is 0; empty values are
            // unique without a query, so many rows may leave a unique field blank.
            if (string.IsNullOrEmpty(fieldValue)) { return true; }

            // There is no SuppressTransaction wrapper here, unlike the metadata reads, so the
            // count runs within whatever ambient transaction the caller holds, such as the
            // TransactionScope of SaveExtendedEntityRow.
            Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

            StringBuilder queryBuilder = new StringBuilder();
            // Excluding the current _ExtnId lets a row be re-saved with its unchanged value
            // without counting itself as a duplicate; the value comparison follows the database's
            // rules for that column.
            queryBuilder.Append("SELECT COUNT(" + extendedFieldSchemaTableName + "_EntityFieldID) FROM " + extendedFieldSchemaTableName + " where " + extendedFieldSchemaTableName + "_EntityFieldID = @fieldId and " + extendedFieldSchemaTableName + "_Value= @fieldValue and " + extendedFieldSchemaTableName + "_ExtnId <> @extnId");

            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = queryBuilder.ToString();
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@fieldId";
            dbparam.Value = fieldId;
            dbCmd.Parameters.Add(dbparam);

            dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@fieldValue";
            dbparam.Value = fieldValue;
            dbCmd.Parameters.Add(dbparam);

            dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@extnId";
            dbparam.Value = extendedEntityRowId;
            dbCmd.Parameters.Add(dbparam);

            // Any count of 1 or more means another row already holds the value, so false is
            // returned.
            return Convert.ToInt32(db.ExecuteScalar(dbCmd), CultureInfo.InvariantCulture) <= 0;
        }

        /// <summary>
        /// Checks if entity name is unique
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <returns> if entity name is unique then true else false </returns>
        private static bool IsEntityNameUnique(string entityName)
        {
            // Returns true when no Entity row, active or not, has this identifier;
            // SaveEntityMetaData inserts on true and updates on false.
            Guard.NullOrEmpty("entityName", entityName, false);

            object ret = null;
            // The query runs in a delegate handed to DbHelper.SuppressTransaction, so its result
            // leaves through the captured local ret; the same pattern is used by the other
            // metadata reads wrapped this way.
            DbHelper.SuppressTransaction(() =>
            {
                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT COUNT(Entity_Id) FROM Entity where Entity_Id = @entityName");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@entityName";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                ret = db.ExecuteScalar(dbCmd);
            });

            // Convert.ToInt32 turns a null scalar into 0, which would also count as unique.
            return Convert.ToInt32(ret, CultureInfo.InvariantCulture) <= 0;
        }


        /// <summary>
        /// Checks if the field identifier is used or not in the data views
        /// </summary>
        /// <param name="fieldIdentifier">field's unique id</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="entityName">Entity Identifier</param>
        /// <returns>True if any dependency found else false</returns>
        public bool CheckFieldIdentifierDependency(string fieldIdentifier, string tenantId, string entityName)
        {

            // Counts data view fields that reference this field for this tenant within data views
            // whose main entity is the given entity; DeleteFieldMetaData refuses to deactivate a
            // field while this returns true.
            object count = null;
            DbHelper.SuppressTransaction(() =>
            {
                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                // The join to DataView is needed only to filter on DataView_MainEntity; the tenant
                // code and field id filters apply to DataViewFields.
                queryBuilder.Append("SELECT count(*) FROM DataViewFields DVF inner join DataView DV on DV.DataView_ID = DVF.DataViewField_DataViewID  ");
                queryBuilder.Append("WHERE DataViewField_ExtendedTenantCode = @tenantId ");
                queryBuilder.Append("and DataViewField_FieldID = @FieldId ");
                queryBuilder.Append("and DV.DataView_MainEntity = @EntityName");


                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@FieldId";
                // Null arguments are bound as empty strings rather than DBNull, since this public
                // method has no Guard calls; they then match nothing unless rows actually store
                // empty strings.
                dbparam.Value = fieldIdentifier ?? string.Empty;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@tenantId";
                dbparam.Value = tenantId ?? string.Empty;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityName";
                dbparam.Value = entityName ?? string.Empty;
                dbCmd.Parameters.Add(dbparam);

                count = db.ExecuteScalar(dbCmd);
            });

            // The test is greater than zero, the reverse of the uniqueness checks, because a
            // positive count means a dependency exists.
            return Convert.ToInt32(count, CultureInfo.InvariantCulture) > 0;

        }

        /// <summary>
        /// Get the Entity MetaData
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="schemaTableName">Schema table name</param>
        /// <param name="query">StringBuilder query</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>EntityMetaData containing the Entity's MetaData</returns>
        private EntityMetaData GetEntityMetaDataResults(string entityName, string schemaTableName, StringBuilder query, string tenantId)
        {

            // Shared by GetEntityMetaData and GetEntityMetaDataForSchemaTable: the caller supplies
            // the query text, and this method binds either @EntityName or @schemaTableName, reads
            // the entity row and then loads its fields. Each caller passes exactly one of
            // entityName and schemaTableName non-empty.
            IDataReader dataReader = null;

            try
            {
                EntityMetaData entityMetaData = null;
                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = query.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();

                    // The schema table path is taken only when entityName is empty and
                    // schemaTableName is not; in every other case @EntityName is bound, even when
                    // entityName is empty.
                    if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTableName))
                    {
                        dbparam.ParameterName = "@schemaTableName";
                        dbparam.Value = schemaTableName;
                    }
                    else
                    {
                        dbparam.ParameterName = "@EntityName";
                        dbparam.Value = entityName;
                    }

                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId ";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    // Both callers' queries filter Entity_Status = @Status, so only active
                    // entities are read.
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    // If several rows match, each overwrites entityMetaData and the last one read
                    // is kept; with none it stays null and null is returned.
                    while (dataReader.Read())
                    {
                        entityMetaData = GetEntityMetaDataFromReader(dataReader);
                    }
                    // Closed here so the reader is not held open while GetFields or
                    // GetFieldsForSchemaTable open their own; the finally block closes it again on
                    // the exception path.
                    if (dataReader != null)
                        dataReader.Close();

                    // Fields are attached only when an entity was found with a non-empty
                    // identifier and a tenant is given; otherwise FieldsMetaData keeps whatever
                    // EntityMetaData sets by default.
                    if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.EntityIdentifier) && !string.IsNullOrEmpty(tenantId))
                    {
                        if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTableName))
                        {
                            // The schema table branch mirrors the binding choice above, so an
                            // entity found by its table name also has its fields found by table
                            // name.
                            entityMetaData.FieldsMetaData = GetFieldsForSchemaTable(schemaTableName, tenantId);
                        }
                        else
                        {
                            entityMetaData.FieldsMetaData = GetFields(entityName, tenantId);
                        }
                    }
                });

                return entityMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Check if the field name is unique or not.
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="fieldName">Name of the field to check in</param>
        /// <param name="fieldId">ID of the field being checked</param>
        /// <returns>True if there is no duplicate else False</returns>
        /// <remarks>FieldId is to identify the field being checked</remarks>
        public bool IsFieldNameUnique(string entityName, string tenantId, string fieldName, string fieldId)
        {
            // Reports whether no other field with this name exists for the same entity and tenant;
            // the row whose id is fieldId is excluded so a field passes when saved under its own
            // name.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("fieldName", fieldName, false);
            Guard.NullOrEmpty("fieldId", fieldId, false);

            object ret = null;

            DbHelper.SuppressTransaction(() =>
            {
                StringBuilder queryBuilder = new StringBuilder();
                // Status is not filtered, so the name of a deactivated field still counts as
                // taken, and shared fields with a NULL tenant never match the tenant equality.
                // Example: renaming field F1 to Size passes only if no row other than F1 for this
                // entity and tenant is named Size.
                queryBuilder.Append("SELECT COUNT(EntityFields_TenantId) FROM EntityFields where EntityFields_TenantId = @TenantId and EntityFields_EntityId = @EntityName and EntityFields_Name = @FieldName and EntityFields_Id <> @FieldId");

                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityName";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@FieldName";
                dbparam.Value = fieldName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@FieldId";
                dbparam.Value = fieldId;
                dbCmd.Parameters.Add(dbparam);

                ret = db.ExecuteScalar(dbCmd);
            });

            // A count of 0 means no clash, so true is returned.
            return Convert.ToInt32(ret, CultureInfo.InvariantCulture) <= 0;
        }

        /// <summary>
        /// Check if the field identifier is used or not
        /// </summary>
        /// <param name="fieldId">field's unique id</param>
        public bool IsFieldIdentifierUnique(string fieldId)
        {
            // Checks the identifier across all entities, tenants and statuses, so the id of a
            // deactivated field still reports as used.
            Guard.NullOrEmpty("fieldId", fieldId, false);

            object ret = null;

            DbHelper.SuppressTransaction(() =>
            {
                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT COUNT(EntityFields_Id) FROM EntityFields where EntityFields_Id = @FieldId");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@FieldId";
                dbparam.Value = fieldId;
                dbCmd.Parameters.Add(dbparam);

                ret = db.ExecuteScalar(dbCmd);
            });

            return Convert.ToInt32(ret, CultureInfo.InvariantCulture) <= 0;
        }

        /// <summary>
        /// Check if the picklist can be deleted or not
        /// </summary>
        /// <param name="pickupListId">Identifier of the pickup list</param>
        /// <returns>True if any dependency found else false</returns>
        public bool CheckPickupListDependency(string pickupListId)
        {
            // Only active fields count, so a pickup list referenced solely by fields that
            // DeleteFieldMetaData has deactivated reports no dependency.
            Guard.NullOrEmpty("pickupListId", pickupListId, false);

            object ret = null;

            DbHelper.SuppressTransaction(() =>
            {
                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT COUNT(EntityFields_PickUpListId) FROM EntityFields where EntityFields_PickUpListId = @PickupListId and EntityFields_Status = @Status");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@PickupListId";
                dbparam.Value = pickupListId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                ret = db.ExecuteScalar(dbCmd);
            });

            // True when at least one active field still points at the list.
            return Convert.ToInt32(ret, CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// Gets the Fields defined for an Entity
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary where Key -> Field Identifier and Value -> Field Metadata</returns>
        public Dictionary<string, EntityFieldMetaData> GetFields(string entityName, string tenantId)
        {
            // Returns the tenant's own fields together with shared fields whose tenant is NULL,
            // both limited to active rows.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName");
            queryBuilder.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and (EntityFields_TenantId = @TenantId or EntityFields_TenantId is null) and EntityFields_Status=@Status");

            // entityName non-empty with an empty schema table name makes GetFieldsResults bind
            // @EntityName; a field id returned twice is kept from whichever row comes first.
            return GetFieldsResults(entityName, string.Empty, queryBuilder, tenantId);
        }

        /// <summary>
        ///     Get Fields Results for a entity
        /// </summary>
        /// <param name="entityName">Entity Name (Case When SchemaTable is empty)</param>
        /// <param name="schemaTableName">Schema Table Name</param>
        /// <param name="query">SqlQuery</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary of EntityFieldMetaData</returns>
        private static Dictionary<string, EntityFieldMetaData> GetFieldsResults(string entityName, string schemaTableName, StringBuilder query, string tenantId)
        {
            // Binds one of @EntityName or @schemaTableName plus @TenantId and @Status = true to
            // the caller's query, then maps the ten selected columns, in their fixed order, into
            // EntityFieldMetaData; each caller's SELECT list must keep that column order.
            IDataReader dataReader = null;

            try
            {
                Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();

                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = query.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();

                    // Same selection rule as in GetEntityMetaDataResults: the schema table
                    // parameter only when entityName is empty and a table name is given.
                    if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(schemaTableName))
                    {
                        dbparam.ParameterName = "@schemaTableName";
                        dbparam.Value = schemaTableName;
                    }
                    else
                    {
                        dbparam.ParameterName = "@EntityName";
                        dbparam.Value = entityName;
                    }

                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        // NULL text columns become empty strings, NULL flags become false and a
                        // NULL length becomes 0; GetBoolean and GetInt32 expect bit and int
                        // columns and throw InvalidCastException otherwise.
                        EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData
                        {
                            EntityFieldIdentifier = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            Name = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                            TypeID = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            ValidationRegEx = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            IsUnique = !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                            AvailableInMainSchema = !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                            PickupListId = dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                            Length = dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                            TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                            MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString()
                        };

                        // The first row per identifier wins; without this check a field id
                        // returned twice would make Add throw.
                        if (!dicEntityFieldMetaData.ContainsKey(entityFieldMetaData.EntityFieldIdentifier))
                        {
                            dicEntityFieldMetaData.Add(entityFieldMetaData.EntityFieldIdentifier, entityFieldMetaData);
                        }
                    }
                });

                return dicEntityFieldMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the Fields for a given tableschema defined
        /// </summary>
        /// <param name="schemaTable">Schema table name</param>
        /// <param name="tenantId">TenantID</param>
        /// <returns>Dictionary of EntityFieldMetaData</returns>
        public Dictionary<string, EntityFieldMetaData> GetFieldsForSchemaTable(string schemaTable, string tenantId)
        {
            // Resolves the entity through Entity_SchemaTableName by joining Entity to
            // EntityFields, so a caller that knows only the main table name gets the same tenant
            // plus shared field set as GetFields; Entity's own status is not filtered in this
            // join.
            Guard.NullOrEmpty("schemaTable", schemaTable, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName");
            queryBuilder.Append(" FROM Entity,EntityFields WHERE Entity.Entity_SchemaTableName = @schemaTableName and Entity.Entity_ID = EntityFields.EntityFields_EntityId and (EntityFields_TenantId = @TenantId or EntityFields_TenantId is null) and EntityFields_Status=@Status");

            // An empty entityName with a non-empty table name makes GetFieldsResults bind
            // @schemaTableName.
            return GetFieldsResults(string.Empty, schemaTable, queryBuilder, tenantId);
        }


        /// <summary>
        /// Gets the Extended fields defined for an Entity
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary where Key -> Field Identifier and Value -> Field Metadata</returns>
        public Dictionary<string, EntityFieldMetaData> GetExtendedFields(string entityName, string tenantId)
        {
            // Unlike GetFields, only rows whose tenant equals tenantId are returned, leaving out
            // shared fields with a NULL tenant; SaveExtendedEntityRow uses this set as the list of
            // fields it stores, so values for other fields are skipped there.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IDataReader dataReader = null;

            try
            {
                Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();

                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName");
                    queryBuilder.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId and EntityFields_Status=@Status");

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@EntityName";
                    dbparam.Value = entityName;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData
                        {
                            EntityFieldIdentifier = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            Name = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                            TypeID = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            ValidationRegEx = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            IsUnique = !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                            AvailableInMainSchema = !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                            PickupListId = dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                            Length = dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                            TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                            MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString()
                        };

                        // First row per identifier wins, as in GetFieldsResults.
                        if (!dicEntityFieldMetaData.ContainsKey(entityFieldMetaData.EntityFieldIdentifier))
                        {
                            dicEntityFieldMetaData.Add(entityFieldMetaData.EntityFieldIdentifier, entityFieldMetaData);
                        }
                    }
                });

                return dicEntityFieldMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the Fields defined in the Main Entity i.e where TenantId is NULL
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <returns>Dictionary where Key -> Field Identifier and Value -> Field Metadata</returns>
        public Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName)
        {
            // Only fields with a NULL tenant, the ones shared by every tenant of the entity, and
            // only active ones.
            Guard.NullOrEmpty("entityName", entityName, false);

            IDataReader dataReader = null;

            try
            {
                Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();

                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName");
                    queryBuilder.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId is null and EntityFields_Status=@Status");

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@EntityName";
                    dbparam.Value = entityName;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData
                        {
                            EntityFieldIdentifier = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                            Name = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                            TypeID = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                            ValidationRegEx = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                            IsUnique = !dataReader.IsDBNull(4) && dataReader.GetBoolean(4),
                            AvailableInMainSchema = !dataReader.IsDBNull(5) && dataReader.GetBoolean(5),
                            PickupListId = dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                            Length = dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7),
                            TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString(),
                            MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString()
                        };

                        // Add is called without a ContainsKey check here, so a repeated identifier
                        // in the result throws ArgumentException, unlike the other field readers.
                        dicEntityFieldMetaData.Add(entityFieldMetaData.EntityFieldIdentifier, entityFieldMetaData);
                    }
                });

                return dicEntityFieldMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets all the Field type defined
        /// </summary>
        /// <returns>Dictionary where Key -> Field Type Identifier and Value -> Field Type Metadata</returns>
        public Dictionary<string, FieldDataType> GetAllEntityFieldType()
        {
            // Lists active field types keyed by their identifier; no IsDBNull checks are made, and
            // DBNull.ToString() returns an empty string, so a NULL column reads as empty instead
            // of throwing.
            IDataReader dataReader = null;

            try
            {
                Dictionary<string, FieldDataType> dicFieldDataType = new Dictionary<string, FieldDataType>();

                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("SELECT DataFieldType_Id , DataFieldType_Name");
                    queryBuilder.Append(" FROM DataFieldType WHERE DataFieldType_Status = @Status");

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        FieldDataType dataType = new FieldDataType
                        {
                            TypeIdentifier = dataReader[0].ToString(),
                            TypeName = dataReader[1].ToString()
                        };

                        // A repeated type identifier makes Add throw ArgumentException.
                        dicFieldDataType.Add(dataType.TypeIdentifier, dataType);
                    }
                });

                return dicFieldDataType;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the metadata of all the entities defined
        /// </summary>
        /// <param name="featureIds">List of application features to which the user is entitled to</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary where Key -> Entity Identifier and Value -> Entity Metadata</returns>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds, string tenantId)
        {
            // Returns active entities of one tenant that are linked through active
            // EntityFeaturePrivilege rows to any of the given feature codes; featureIds must not
            // be null, since both IN helpers read its Length, and this query runs without
            // SuppressTransaction.
            IDataReader dataReader = null;

            try
            {
                // The placeholder list is built first because it is part of the SQL text; the
                // matching parameter values are added later by AddInClauseParameters with the same
                // prefix.
                string features = GetInClauseParameterNames("@FeatureCode", featureIds);



                Dictionary<string, EntityMetaData> dicEntityMetaData = new Dictionary<string, EntityMetaData>();

                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT Entity_Id ,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_TypeName,Entity_AssemblyName,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_IsTenantBasedExtn,Entity_IsExtendable from Entity ");
                // The join returns one row per matching privilege, so an entity linked to two of
                // the requested features comes back twice.
                queryBuilder.Append("Inner Join EntityFeaturePrivilege on EntityFeaturePrivilege_EntityId = Entity_ID where Entity_Status = @Status and EntityFeaturePrivilege_Status=@Status and Entity_TenantId=@TenantId  and EntityFeaturePrivilege_FeatureCode in (" + features + ")");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                AddInClauseParameters(db, dbCmd, "@FeatureCode", featureIds);

                dataReader = db.ExecuteReader(dbCmd);
                while (dataReader.Read())
                {
                    EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                    // Add throws ArgumentException on a repeated entity identifier, so each entity
                    // must match at most one of the given feature codes.
                    dicEntityMetaData.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }

                return dicEntityMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the entitymetadata from a reader -- where entities exist in database
        /// </summary>
        /// <param name="dataReader">Data reader</param>
        /// <returns>Entity metadata</returns>
        private static EntityMetaData GetEntityMetaDataFromReader(IDataReader dataReader)
        {
            // Maps the column order shared by every Entity SELECT here: 0 id, 1 schema table, 2
            // extension table, 3 primary key, 4 type, 5 assembly, 6 extension connection, 7 entity
            // connection, 8 tenant-based flag, 9 extendable flag, optionally 10 tenant. A NULL
            // entity connection becomes NorbeVexConnectionString, the flags go through ToString
            // and Convert.ToBoolean so must read True or False, and column 10 is read only when
            // selected, which here only GetAllEntityMetaDataIsExtendable does.
            return new EntityMetaData
                   {
                       EntityIdentifier = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                       SchemaTableName = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                       ExtendedSchemaTableName = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                       PrimaryKeyName = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString(),
                       TypeName = dataReader.IsDBNull(4) ? string.Empty : dataReader[4].ToString(),
                       AssemblyName = dataReader.IsDBNull(5) ? string.Empty : dataReader[5].ToString(),
                       ExtnSchemaTableConnectionName = dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString(),
                       EntitySchemaTableConnectionStringName = dataReader.IsDBNull(7) ? "NorbeVexConnectionString" : dataReader[7].ToString(),
                       IsTenantBasedExtension = !dataReader.IsDBNull(8) && Convert.ToBoolean(dataReader[8].ToString(), CultureInfo.InvariantCulture),
                       IsExtensible = !dataReader.IsDBNull(9) && Convert.ToBoolean(dataReader[9].ToString(), CultureInfo.InvariantCulture),
                       TenantId = dataReader.FieldCount <= 10 || dataReader.IsDBNull(10) ? string.Empty : dataReader[10].ToString(),
                   };
        }

        /// <summary>
        /// Gets the metadata of all the extendable entities defined
        /// </summary>
        /// <param name="featureIds">List of application features to which the user is entitled to</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary where Key -> Entity Identifier and Value -> Entity Metadata</returns>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaDataIsExtendable(string[] featureIds, string tenantId)
        {
            // Same selection as GetAllEntityMetaData limited to extendable entities, run inside
            // SuppressTransaction, and it also selects Entity_TenantId, so the returned metadata
            // carries TenantId.
            IDataReader dataReader = null;

            // Declared outside try so it can be returned after finally; an empty dictionary
            // results when nothing matches.
            Dictionary<string, EntityMetaData> dicEntityMetaData = new Dictionary<string, EntityMetaData>();
            try
            {
                string features = GetInClauseParameterNames("@FeatureCode", featureIds);

                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("SELECT Entity_Id ,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_TypeName,Entity_AssemblyName,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_IsTenantBasedExtn,Entity_IsExtendable,Entity_TenantId from Entity ");
                    queryBuilder.Append("Inner Join EntityFeaturePrivilege on EntityFeaturePrivilege_EntityId = Entity_ID where Entity_Status = @Status and EntityFeaturePrivilege_Status=@Status and EntityFeaturePrivilege_FeatureCode in (" + features + ") and Entity_TenantId=@TenantId and Entity_IsExtendable=@IsExtendable");

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@IsExtendable";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    // Added after the fixed parameters; names, not positions, tie them to the
                    // placeholders built above.
                    AddInClauseParameters(db, dbCmd, "@FeatureCode", featureIds);

                    dataReader = db.ExecuteReader(dbCmd);
                    while (dataReader.Read())
                    {
                        EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                        // As in GetAllEntityMetaData, an entity matched through two of the given
                        // features makes Add throw ArgumentException.
                        dicEntityMetaData.Add(entityMetaData.EntityIdentifier, entityMetaData);
                    }
                });
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }

            return dicEntityMetaData;
        }

        /// <summary>
        /// Get Entity Field metadata
        /// </summary>
        /// <param name="entityName">Entity name</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <param name="fieldIdentifier">Field identitfier</param>
        /// <returns>Entityfield metadata</returns>
        public EntityFieldMetaData GetEntityFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            // Looks up one active field of this entity owned by this tenant; shared fields with a
            // NULL tenant are not matched.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier, false);

            IDataReader dataReader = null;

            try
            {
                // Created before the query, so when nothing matches a default EntityFieldMetaData
                // with empty fields is returned rather than null; callers should test its
                // identifier.
                EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData();
                DbHelper.SuppressTransaction(() =>
                {
                    Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length, EntityFields_TenantId,EntityFields_MappedColumnName");
                    queryBuilder.Append(" FROM EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId and EntityFields_Id = @FieldIdentifier and EntityFields_Status = @Status");

                    DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@EntityName";
                    dbparam.Value = entityName;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@FieldIdentifier";
                    dbparam.Value = fieldIdentifier;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    dataReader = db.ExecuteReader(dbCmd);
                    // Values are assigned into the same object, so if several rows matched, the
                    // last one read wins.
                    while (dataReader.Read())
                    {
                        entityFieldMetaData.EntityFieldIdentifier = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString();
                        entityFieldMetaData.Name = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString();
                        entityFieldMetaData.TypeID = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString();
                        entityFieldMetaData.ValidationRegEx = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString();
                        entityFieldMetaData.IsUnique = !dataReader.IsDBNull(4) && dataReader.GetBoolean(4);
                        entityFieldMetaData.AvailableInMainSchema = !dataReader.IsDBNull(5) && dataReader.GetBoolean(5);
                        entityFieldMetaData.PickupListId = dataReader.IsDBNull(6) ? string.Empty : dataReader[6].ToString();
                        entityFieldMetaData.Length = dataReader.IsDBNull(7) ? 0 : dataReader.GetInt32(7);
                        entityFieldMetaData.TenantId = dataReader.IsDBNull(8) ? string.Empty : dataReader[8].ToString();
                        entityFieldMetaData.MappedColumnName = dataReader.IsDBNull(9) ? string.Empty : dataReader[9].ToString();
                    }
                });

                return entityFieldMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the metadata of an entity
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Metadata of an entity</returns>
        public EntityMetaData GetEntityMetaData(string entityName, string tenantId)
        {
            // The entity is found by identifier and active status only; tenantId takes no part in
            // that query and is used when GetEntityMetaDataResults loads the fields. Ten columns
            // are selected, so TenantId stays empty in the result.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT Entity_Id ,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_TypeName,Entity_AssemblyName,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_IsTenantBasedExtn,Entity_IsExtendable from Entity");
            queryBuilder.Append(" WHERE Entity_id = @EntityName and Entity_Status = @Status");

            return GetEntityMetaDataResults(entityName, string.Empty, queryBuilder, tenantId);
        }

        /// <summary>
        /// Gets the metadata of multiple entities
        /// </summary>
        /// <param name="entityNames">List of Entity Identifiers</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary where Key -> Entity Identifier and Value -> Entity Metadata</returns>
        public Dictionary<string, EntityMetaData> GetEntityMetaData(string[] entityNames, string tenantId)
        {
            // Looks up several entities in one query through the IN placeholder helpers; tenantId
            // is not used, and missing or inactive entities are simply absent from the dictionary.
            Guard.NullOrEmptyEnumerable("entityNames", entityNames, false);

            IDataReader dataReader = null;

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT Entity_Id ,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_TypeName,Entity_AssemblyName,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_IsTenantBasedExtn,Entity_IsExtendable from Entity");
            // A name repeated in entityNames still matches its Entity row once, since IN does not
            // multiply rows, so Add sees each identifier once.
            queryBuilder.Append(" WHERE Entity_id in (" + GetInClauseParameterNames("@EntityName", entityNames) + ") and Entity_Status = @Status");

            try
            {
                Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                AddInClauseParameters(db, dbCmd, "@EntityName", entityNames);

                Dictionary<string, EntityMetaData> dicEntityMetaData = new Dictionary<string, EntityMetaData>();

                dataReader = db.ExecuteReader(dbCmd);
                while (dataReader.Read())
                {
                    EntityMetaData entityMetaData = GetEntityMetaDataFromReader(dataReader);

                    dicEntityMetaData.Add(entityMetaData.EntityIdentifier, entityMetaData);
                }

                return dicEntityMetaData;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the metadata of an entity
        /// </summary>
        /// <param name="schemaTableName">Schema Table Name</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Metadata of an entity</returns>
        public EntityMetaData GetEntityMetaDataForSchemaTable(string schemaTableName, string tenantId)
        {
            // Finds the active entity whose main table is schemaTableName; entityName is passed
            // empty so GetEntityMetaDataResults binds @schemaTableName and loads fields through
            // GetFieldsForSchemaTable.
            Guard.NullOrEmpty("schemaTableName", schemaTableName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT Entity_Id ,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_TypeName,Entity_AssemblyName,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_IsTenantBasedExtn,Entity_IsExtendable from Entity");
            queryBuilder.Append(" WHERE Entity_SchemaTableName = @schemaTableName and Entity_Status = @Status");

            return GetEntityMetaDataResults(string.Empty, schemaTableName, queryBuilder, tenantId);
        }

        /// <summary>
        /// Get Extended Entity Fields Values
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="referenceIds">Identifiers of the rows to get the values</param>
        /// <returns>Dictionary where Key -> Field Identifier and Value -> Field Values</returns>
        public Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId, string[] referenceIds)
        {
            // Works in two queries: first the parent rows for the requested reference ids, keyed
            // by reference id, then one joined query through SetExtendedEntityColumns that fills
            // each row's column values. Returns null when the entity has no extension table and an
            // empty dictionary when none of the ids has a parent row.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmptyEnumerable("referenceIds", referenceIds, false);

            IDataReader dataReader = null;

            try
            {
                Dictionary<string, ExtendedEntityRow> dicExendedEntityRows = new Dictionary<string, ExtendedEntityRow>();

                string referenceIdList = string.Join("','", referenceIds);

                // Sets the table and connection fields used by both queries below, including the
                // one inside SetExtendedEntityColumns.
                SetSchemaTableName(entityName, tenantId);

                if (string.IsNullOrEmpty(extendedSchemaTableName))
                    return null;

                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                // Column order is id, entity id, reference id, tenant id, matching the reader
                // indexes used when building each ExtendedEntityRow.
                queryBuilder.Append("SELECT " + extendedSchemaTableName + "_Id," + extendedSchemaTableName + "_EntityId," + extendedSchemaTableName + "_ReferenceId," + extendedSchemaTableName + "_TenantId FROM " + extendedSchemaTableName ?? "");
                // Reference ids are bound through the IN helpers; three ids give IN
                // (@RefId0,@RefId1,@RefId2), each bound to one value by AddInClauseParameters.
                queryBuilder.Append(" WHERE " + extendedSchemaTableName + "_EntityId = @EntityName and " + extendedSchemaTableName + "_TenantId = @TenantId and " + extendedSchemaTableName + "_ReferenceId in (" + GetInClauseParameterNames("@RefId", referenceIds) + ")");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityName";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ReferenceId";
                dbparam.Value = referenceIdList;
                dbCmd.Parameters.Add(dbparam);

                AddInClauseParameters(db, dbCmd, "@RefId", referenceIds);

                dataReader = db.ExecuteReader(dbCmd);

                StringBuilder idsBuilder = new StringBuilder();

                while (dataReader.Read())
                {
                    ExtendedEntityRow extndRow = new ExtendedEntityRow
                    {
                        Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                        EntityIdentifier = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                        ReferenceId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                        TenantId = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString()
                    };

                    // A reference id with several parent rows keeps only the first in the
                    // dictionary, yet every parent id still goes into idsBuilder, so values of the
                    // later parents are also routed to that first row.
                    if (!dicExendedEntityRows.ContainsKey(extndRow.ReferenceId))
                    {
                        dicExendedEntityRows.Add(extndRow.ReferenceId, extndRow);
                    }

                    // Builds the quoted id list for SetExtendedEntityColumns, one entry per parent
                    // read; two rows with ids A and B give 'A','B', with a trailing comma.
                    idsBuilder.Append("'" + extndRow.Id + "',");
                }

                string erIds = idsBuilder.ToString();

                // Closed here so the reader is released before SetExtendedEntityColumns runs its
                // own query; finally closes it again on the exception path.
                if (dataReader != null)
                    dataReader.Close();

                // Skipped when no parent was read, which avoids an empty IN list; the Substring
                // drops the trailing comma, turning 'A','B', into 'A','B'.
                if (!string.IsNullOrEmpty(erIds))
                {
                    erIds = erIds.Substring(0, erIds.Length - 1);

                    SetExtendedEntityColumns(erIds, dicExendedEntityRows);
                }

                return dicExendedEntityRows;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Get Extended Entity Fields Values
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="referenceId">Identifiers of the rows to get the values</param>
        /// <returns>Dictionary where Key -> Field Identifier and Value -> Field Values</returns>
        public ExtendedEntityRow GetExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            // Single-reference version of GetExtendedEntityRows: reads the parent row, then its
            // values through GetExtendedEntityColumns, and returns null when the entity has no
            // extension table or no parent row exists.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("referenceId", referenceId, false);

            IDataReader dataReader = null;

            try
            {
                ExtendedEntityRow extndRow = null;

                SetSchemaTableName(entityName, tenantId);

                if (string.IsNullOrEmpty(extendedSchemaTableName))
                    return null;

                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

                StringBuilder queryBuilder = new StringBuilder();
                // Same column order as in GetExtendedEntityRows, matching the indexes read below.
                queryBuilder.Append("SELECT " + extendedSchemaTableName + "_Id," + extendedSchemaTableName + "_EntityId," + extendedSchemaTableName + "_ReferenceId," + extendedSchemaTableName + "_TenantId FROM " + extendedSchemaTableName ?? "");
                queryBuilder.Append(" WHERE " + extendedSchemaTableName + "_EntityId = @EntityName and " + extendedSchemaTableName + "_TenantId = @TenantId and " + extendedSchemaTableName + "_ReferenceId = @ReferenceId");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityName";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ReferenceId";
                dbparam.Value = referenceId;
                dbCmd.Parameters.Add(dbparam);

                dataReader = db.ExecuteReader(dbCmd);

                // If several parents match, the last one read is kept, whereas
                // GetExtendedEntityRowId takes the first.
                while (dataReader.Read())
                {
                    extndRow = new ExtendedEntityRow
                    {
                        Id = dataReader.IsDBNull(0) ? string.Empty : dataReader[0].ToString(),
                        EntityIdentifier = dataReader.IsDBNull(1) ? string.Empty : dataReader[1].ToString(),
                        ReferenceId = dataReader.IsDBNull(2) ? string.Empty : dataReader[2].ToString(),
                        TenantId = dataReader.IsDBNull(3) ? string.Empty : dataReader[3].ToString()
                    };
                }

                // Closed before GetExtendedEntityColumns opens a reader of its own.
                if (dataReader != null)
                    dataReader.Close();

                // Values are loaded only for a row with a non-empty id, because
                // GetExtendedEntityColumns guards its id against empty input; a row found with a
                // NULL id is returned without values.
                if (extndRow != null && !string.IsNullOrEmpty(extndRow.Id))
                {
                    extndRow.ExtendedEntityColumnValues = GetExtendedEntityColumns(extndRow.Id);
                }

                return extndRow;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Saves the Extended Entity Row Data
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="extendedEntityRow">Extended Entity Row</param>
        /// <param name="referenceId">Table Row in which the extended row need to be saved</param>
        /// <returns>True if save/update is succeeded else False</returns>
        public bool SaveExtendedEntityRow(string entityName, string tenantId, ExtendedEntityRow extendedEntityRow, string referenceId)
        {
            // Upserts one row's extension values: finds or inserts the parent row, then inserts or
            // updates one value row per incoming column, all within one ReadCommitted
            // TransactionScope so either every change is kept or none.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.Null("extendedEntityRow", extendedEntityRow, false);
            Guard.NullOrEmpty("referenceId", referenceId, false);

            // Runs before the scope exists; it also sets the instance table fields, and an empty
            // result means a parent row must be inserted below.
            string extendedEntityRowId = GetExtendedEntityRowId(entityName, tenantId, referenceId);

            // Only tenant-owned fields are loaded, and this dictionary serves as the list of
            // storable fields in the loop below: columns whose field id is not in it are neither
            // validated nor written.
            Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = GetExtendedFields(entityName, tenantId);

            // Sets the same fields GetExtendedEntityRowId already set; when the entity has no
            // extension table the method returns false before any statement is issued.
            SetSchemaTableName(entityName, tenantId);

            if (string.IsNullOrEmpty(extendedSchemaTableName))
                return false;

            // Create a TransactionScope only for save operation and not for read operations as
            // it may trigger a deadlock situation.
            TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            // Disposing the scope without Complete rolls back every statement issued inside it, so
            // each return false and each DataException thrown below undoes the parent insert and
            // any values already written.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());
                DbCommand dbCmd = null;
                DbParameter dbparam = null;
                StringBuilder queryBuilder = null;

                // A parent is inserted only when none exists; its new _Id comes back through the
                // OUTPUT clause as the first column of a one-row result.
                if (string.IsNullOrEmpty(extendedEntityRowId))
                {
                    queryBuilder = new StringBuilder();

                    // The parent row records entity, reference id, tenant, creation time, creator
                    // and an active status; these columns are the same ones the lookups filter on.
                    queryBuilder.Append("INSERT INTO " + extendedSchemaTableName + " (" + extendedSchemaTableName + "_EntityId," + extendedSchemaTableName + "_ReferenceId," + extendedSchemaTableName + "_TenantId," + extendedSchemaTableName + "_CreatedOn," + extendedSchemaTableName + "_CreatedBy," + extendedSchemaTableName + "_Status)");
                    queryBuilder.Append(" Output Inserted." + extendedSchemaTableName + "_Id Values(@EntityId,@ReferenceId,@TenantId,@CreatedOn,@CreatedBy,@Status)");

                    dbCmd = db.DbProviderFactory.CreateCommand();
                    dbCmd.CommandText = queryBuilder.ToString();
                    dbCmd.CommandType = CommandType.Text;

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = extendedSchemaTableName + "_Id";
                    dbparam.Direction = ParameterDirection.Output;
                    dbparam.DbType = DbType.Guid;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@EntityId";
                    dbparam.Value = entityName;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@ReferenceId";
                    dbparam.Value = referenceId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@TenantId";
                    dbparam.Value = tenantId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@CreatedOn";
                    // DateTime.Now stores the server's local time, not UTC.
                    dbparam.Value = DateTime.Now;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@CreatedBy";
                    dbparam.Value = UserIdentity.UserId;
                    dbCmd.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@Status";
                    dbparam.Value = true;
                    dbCmd.Parameters.Add(dbparam);

                    IDataReader dataReader = null;

                    try
                    {
                        dataReader = db.ExecuteReader(dbCmd);

                        // GetGuid expects the OUTPUT column to be a uniqueidentifier; if no row
                        // comes back, the id stays empty and is passed on as it is.
                        if (dataReader.Read())
                        {
                            extendedEntityRowId = dataReader.GetGuid(0).ToString();
                        }
                    }
                    finally
                    {
                        if (dataReader != null)
                            dataReader.Close();
                    }
                }

                // Existing value rows of the parent, keyed by field id; for a freshly inserted
                // parent this is empty, so every column takes the INSERT branch.
                Dictionary<string, ExtendedEntityColumn> dicExtnCols = GetExtendedEntityColumns(extendedEntityRowId);

                // ExtendedEntityColumnValues must be non-null; its key drives the existence test
                // and the inserted field id, while the value's EntityFieldIdentifier drives the
                // metadata lookup and the UPDATE, so key and EntityFieldIdentifier must be the
                // same field id.
                foreach (KeyValuePair<string, ExtendedEntityColumn> kvp in extendedEntityRow.ExtendedEntityColumnValues)
                {
                    if (dicEntityFieldMetaData.ContainsKey(kvp.Value.EntityFieldIdentifier))
                    {
                        EntityFieldMetaData entityField = dicEntityFieldMetaData[kvp.Value.EntityFieldIdentifier];

                        string fieldType = entityField.TypeID;
                        bool isUnique = entityField.IsUnique;
                        int length = entityField.Length;

                        // Validation happens per column inside the scope, so a bad value in a
                        // later column throws after earlier columns were written, and the throw
                        // rolls those writes back with the rest.
                        if (!ValidateFieldValue(kvp.Value.Value, fieldType, length))
                        {
                            throw new DataException(string.Format(CultureInfo.InvariantCulture, "{0} value is not valid [Check data type or range or regex]!", dicEntityFieldMetaData[kvp.Value.EntityFieldIdentifier].Name));
                        }

                        // Uniqueness is checked only for fields flagged IsUnique, and the current
                        // parent id is excluded so saving the same value again on this row passes.
                        if (isUnique && !IsValueUnique(kvp.Value.EntityFieldIdentifier, kvp.Value.Value, extendedEntityRowId))
                        {
                            throw new DataException(string.Format(CultureInfo.InvariantCulture, "{0} should be Unique!", dicEntityFieldMetaData[kvp.Value.EntityFieldIdentifier].Name));
                        }

                        // A field with no stored value row yet is inserted; one that already has a
                        // row is updated in place.
                        if (!dicExtnCols.ContainsKey(kvp.Key))
                        {
                            queryBuilder = new StringBuilder();
                            // Value rows are linked to the parent through _ExtnId and to the field
                            // through _EntityFieldId, the two columns the UPDATE below also uses
                            // to find the row.
                            queryBuilder.Append("INSERT INTO " + extendedFieldSchemaTableName + " (" + extendedFieldSchemaTableName + "_ExtnId," + extendedFieldSchemaTableName + "_EntityFieldId," + extendedFieldSchemaTableName + "_Value," + extendedFieldSchemaTableName + "_CreatedOn," + extendedFieldSchemaTableName + "_CreatedBy," + extendedFieldSchemaTableName + "_Status)");
                            queryBuilder.Append(" Output Inserted." + extendedFieldSchemaTableName + "_Id Values(@ExtnId,@EntityFieldId,@Value,@CreatedOn,@CreatedBy,@Status)");

                            dbCmd = db.DbProviderFactory.CreateCommand();
                            dbCmd.CommandText = queryBuilder.ToString();
                            dbCmd.CommandType = CommandType.Text;

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = extendedFieldSchemaTableName + "_Id";
                            dbparam.Direction = ParameterDirection.Output;
                            dbparam.DbType = DbType.Guid;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@ExtnId";
                            dbparam.Value = extendedEntityRowId;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@EntityFieldId";
                            dbparam.Value = kvp.Key;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@Value";
                            dbparam.Value = kvp.Value.Value;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@CreatedOn";
                            dbparam.Value = DateTime.Now;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@CreatedBy";
                            dbparam.Value = UserIdentity.UserId;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@Status";
                            dbparam.Value = true;
                            dbCmd.Parameters.Add(dbparam);

                            IDataReader dataReader = null;

                            try
                            {
                                dataReader = db.ExecuteReader(dbCmd);
                                // No OUTPUT row means the insert produced nothing; returning false
                                // here leaves the scope without Complete, so the whole save rolls
                                // back.
                                if (!dataReader.Read())
                                    return false;
                            }
                            finally
                            {
                                if (dataReader != null)
                                    dataReader.Close();
                            }
                        }
                        else
                        {
                            queryBuilder = new StringBuilder();
                            // Only the value and the update stamp change; _Status and the creation
                            // columns stay as they were.
                            queryBuilder.Append("UPDATE " + extendedFieldSchemaTableName + " SET " + extendedFieldSchemaTableName + "_Value = @Value, " + extendedFieldSchemaTableName + "_UpdatedOn = @UpdatedOn, " + extendedFieldSchemaTableName + "_UpdatedBy = @UpdatedBy");
                            queryBuilder.Append(" WHERE " + extendedFieldSchemaTableName + "_ExtnId = @ExtnId and " + extendedFieldSchemaTableName + "_EntityFieldId = @EntityFieldId");

                            dbCmd = db.DbProviderFactory.CreateCommand();
                            dbCmd.CommandText = queryBuilder.ToString();
                            dbCmd.CommandType = CommandType.Text;

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@Value";
                            dbparam.Value = kvp.Value.Value;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@ExtnId";
                            dbparam.Value = extendedEntityRowId;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@EntityFieldId";
                            dbparam.Value = kvp.Value.EntityFieldIdentifier;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@UpdatedOn";
                            dbparam.Value = DateTime.Now;
                            dbCmd.Parameters.Add(dbparam);

                            dbparam = db.DbProviderFactory.CreateParameter();
                            dbparam.ParameterName = "@UpdatedBy";
                            dbparam.Value = UserIdentity.UserId;
                            dbCmd.Parameters.Add(dbparam);

                            // Zero affected rows returns false without Complete, rolling back the
                            // parent insert and every earlier column.
                            if (db.ExecuteNonQuery(dbCmd) < 1)
                                return false;
                        }
                    }
                }

                // Reached only after every storable column was validated and written; columns
                // whose field is not a tenant-owned field were skipped without error.
                transactionScope.Complete();

                return true;
            }
        }

        /// <summary>
        /// Deletes the Extended Entity Row Data
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="referenceId">TableId</param>
        /// <returns>True if delete is succeeded else False</returns>
        public bool DeleteExtendedEntityRow(string entityName, string tenantId, string referenceId)
        {
            // Deletes all value rows of the parent found for the reference id, then the parent
            // row, within one ReadCommitted TransactionScope; returns false without issuing a
            // statement when the entity has no extension table or no parent exists.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("referenceId", referenceId, false);

            // Besides the parent id, this call sets extendedSchemaTableName and the connection
            // field that the check and the queries below rely on.
            string extendedEntityRowId = GetExtendedEntityRowId(entityName, tenantId, referenceId);

            if (string.IsNullOrEmpty(extendedSchemaTableName) || string.IsNullOrEmpty(extendedEntityRowId))
                return false;

            Database db = CelloDbFactory.CreateDataBase(GetApplicationConnectionStringName());

            TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                StringBuilder queryBuilder = new StringBuilder();
                // Value rows go first because they point at the parent through _ExtnId.
                queryBuilder.Append("DELETE FROM " + extendedFieldSchemaTableName + " WHERE " + extendedFieldSchemaTableName + "_ExtnId = @ExtnId");

                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                DbParameter dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ExtnId";
                dbparam.Value = extendedEntityRowId;
                dbCmd.Parameters.Add(dbparam);

                // A parent with no value rows deletes nothing here, and the parent row is still
                // removed below.
                db.ExecuteNonQuery(dbCmd);

                // The second statement reuses dbCmd, so @ExtnId from the first statement stays in
                // its parameter collection alongside the three added below.
                queryBuilder = new StringBuilder();
                // The parent is matched again by entity, tenant and reference id rather than by
                // its _Id, so every parent for that reference id is removed, while value rows were
                // removed above only for the first one found.
                queryBuilder.Append("DELETE FROM " + extendedSchemaTableName + " WHERE " + extendedSchemaTableName + "_EntityId = @EntityId and " + extendedSchemaTableName + "_TenantId = @TenantId and " + extendedSchemaTableName + "_ReferenceId = @ReferenceId");

                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityId";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ReferenceId";
                dbparam.Value = referenceId;
                dbCmd.Parameters.Add(dbparam);

                // When no parent row is deleted, Complete is still called, so the value-row
                // deletion above is kept and false is returned.
                if (db.ExecuteNonQuery(dbCmd) < 1)
                {
                    transactionScope.Complete();
                    return false;
                }

                transactionScope.Complete();
                return true;
            }
        }

        // Save methods only for admin purpose

        /// <summary>
        /// Add or Update a Entity
        /// </summary>
        /// <param name="entityName">Entity Name</param>
        /// <param name="entityMetaData">Defines Entity MetaData</param>
        /// <returns>Boolean value indicates Insert/Update status.</returns>
        public bool SaveEntityMetaData(string entityName, EntityMetaData entityMetaData)
        {
            // Inserts the Entity row when no row has entityName as its id, otherwise updates it;
            // no TransactionScope is used, and false means the statement affected no rows.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.Null("entityMetaData", entityMetaData, false);

            Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            DbCommand dbCmd;
            DbParameter dbparam;
            StringBuilder queryBuilder;

            // The existence check counts rows of any status, so an inactive entity takes the
            // UPDATE branch.
            if (IsEntityNameUnique(entityName))
            {
                queryBuilder = new StringBuilder();
                // The INSERT sets Entity_ExtnSchemaTableConnectionName, which the UPDATE below
                // never changes, and always creates the entity as active.
                queryBuilder.Append("INSERT INTO Entity (Entity_Id,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_CreatedOn,Entity_CreatedBy,Entity_Status,Entity_IsTenantBasedExtn,Entity_IsExtendable,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName)");
                queryBuilder.Append(" Values(@Id,@SchemaTableName,@ExtendedSchemaTableName,@PrimaryKeyName,@CreatedOn,@CreatedBy,@Status,@isTenantBased,@isExtendible,@extnConnName,@entityConnName)");

                dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Id";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@SchemaTableName";
                dbparam.Value = entityMetaData.SchemaTableName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ExtendedSchemaTableName";
                dbparam.Value = entityMetaData.ExtendedSchemaTableName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@PrimaryKeyName";
                dbparam.Value = entityMetaData.PrimaryKeyName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@CreatedOn";
                dbparam.Value = DateTime.Now;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@CreatedBy";
                dbparam.Value = UserIdentity.UserId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@isTenantBased";
                dbparam.Value = entityMetaData.IsTenantBasedExtension;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@isExtendible";
                dbparam.Value = entityMetaData.IsExtensible;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@extnConnName";
                dbparam.Value = entityMetaData.ExtnSchemaTableConnectionName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@entityConnName";

                // A null connection name is stored as NULL, which GetEntityMetaDataFromReader
                // reads back as NorbeVexConnectionString.
                if (entityMetaData.EntitySchemaTableConnectionStringName == null)
                    dbparam.Value = DBNull.Value;
                else
                    dbparam.Value = entityMetaData.EntitySchemaTableConnectionStringName;

                dbCmd.Parameters.Add(dbparam);

                if (db.ExecuteNonQuery(dbCmd) < 1)
                    return false;
            }
            else
            {
                queryBuilder = new StringBuilder();
                // The UPDATE takes Entity_Status from entityMetaData.Status, so it can deactivate
                // an entity; the Entity metadata reads in this class then skip it, since each
                // filters on active status.
                queryBuilder.Append("UPDATE Entity Set Entity_SchemaTableName = @SchemaTableName,Entity_ExtendedSchemaTableName = @ExtendedSchemaTableName, Entity_IsTenantBasedExtn=@isTenantBased,Entity_IsExtendable=@isExtendible,");
                queryBuilder.Append(" Entity_PrimaryKeyName =@PrimaryKeyName,Entity_UpdatedOn=@UpdatedOn,Entity_UpdatedBy=@UpdatedBy,Entity_Status=@Status,Entity_SchemaTableConnectionStringName=@entityConnName WHERE Entity_Id=@Id");

                dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Id";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@SchemaTableName";
                dbparam.Value = entityMetaData.SchemaTableName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ExtendedSchemaTableName";
                dbparam.Value = entityMetaData.ExtendedSchemaTableName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@entityConnName";
                if (entityMetaData.EntitySchemaTableConnectionStringName == null)
                    dbparam.Value = DBNull.Value;
                else
                    dbparam.Value = entityMetaData.EntitySchemaTableConnectionStringName;
                dbCmd.Parameters.Add(dbparam);
               
                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@isExtendible";
                dbparam.Value = entityMetaData.IsExtensible;
                dbCmd.Parameters.Add(dbparam);


                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@isTenantBased";
                dbparam.Value = entityMetaData.IsTenantBasedExtension;
                dbCmd.Parameters.Add(dbparam);


                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@PrimaryKeyName";
                dbparam.Value = entityMetaData.PrimaryKeyName;
                dbCmd.Parameters.Add(dbparam);


                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@UpdatedOn";
                dbparam.Value = DateTime.Now;
                dbCmd.Parameters.Add(dbparam);


                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@UpdatedBy";
                dbparam.Value = UserIdentity.UserId;
                dbCmd.Parameters.Add(dbparam);


                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = entityMetaData.Status;
                dbCmd.Parameters.Add(dbparam);

                // False when no Entity row had this id at update time.
                if (db.ExecuteNonQuery(dbCmd) < 1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks extended fields exists for tenant
        /// </summary>
        /// <param name="tenantId">Customer's tenant id</param>
        /// <param name="entityName">Entity Name</param>
        public bool CheckExtendedFieldsByTenantIdAndEntity(string tenantId, string entityName)
        {
            // True when the tenant has at least one active field of its own on this entity; shared
            // fields with a NULL tenant do not count, the status is written into the SQL as 1, and
            // neither argument is guarded.
            string query = "SELECT Count(EntityFields_Id) FROM EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId and EntityFields_Status=1";

            Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;

            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@EntityName";
            dbParam.Value = entityName;
            dbCmd.Parameters.Add(dbParam);


            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@TenantId";
            dbParam.Value = tenantId;
            dbCmd.Parameters.Add(dbParam);

            // Convert.ToInt32 turns a null scalar into 0, which reads as false.
            int tenantExtField = Convert.ToInt32(db.ExecuteScalar(dbCmd), CultureInfo.InvariantCulture);

            if (tenantExtField > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets Extended Fields count by Tenant Identifier
        /// </summary>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <returns>Dictionary of Entity identifier and no of columns</returns>
        public Dictionary<string, int> GetExtendedFieldsByTenantId(string tenantId)
        {
            // Groups the tenant's active fields by entity and counts, per group, the non-NULL
            // EntityFields_ExtnColumnDetailsId values, since COUNT of a column skips NULLs; the
            // result maps entity id to that count.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT EntityFields_EntityId,count(EntityFields_ExtnColumnDetailsId) as NoOfColumn");
            queryBuilder.Append(" FROM EntityFields WHERE EntityFields_TenantId = @TenantId and EntityFields_Status=1 group by EntityFields_EntityId");

            Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = queryBuilder.ToString();
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@TenantId";
            dbparam.Value = tenantId;
            dbCmd.Parameters.Add(dbparam);

            IDataReader dataReader = null;

            try
            {
                dataReader = db.ExecuteReader(dbCmd);
                Dictionary<string, int> noOfErrIds = new Dictionary<string, int>();
                while (dataReader.Read())
                {
                    if (!noOfErrIds.ContainsKey(noOfErrIds.Keys.ToString()))
                    {
                        // Convert.ToInt16 throws OverflowException for a count above 32767, and
                        // the short is widened to int for the dictionary; GROUP BY yields one row
                        // per entity, so each key arrives once.
                        noOfErrIds.Add(Convert.ToString(dataReader["EntityFields_EntityId"], CultureInfo.InvariantCulture), Convert.ToInt16(dataReader["NoOfColumn"], CultureInfo.InvariantCulture));
                    }
                }
                return noOfErrIds;
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Add or Update a Field
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="currFieldIdentifier">Identifier of the field that is being edited</param>
        /// <param name="entityFieldMetaData">Field MetaData</param>
        /// <returns>Boolean value indicates Insert/Update status.</returns>
        public bool SaveFieldMetaData(string entityName, string tenantId, string currFieldIdentifier, EntityFieldMetaData entityFieldMetaData)
        {
            // currFieldIdentifier only chooses the branch: empty inserts, non-empty updates, and
            // the UPDATE targets the row whose id is entityFieldMetaData.EntityFieldIdentifier,
            // not currFieldIdentifier; no TransactionScope is used.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.Null("entityFieldMetaData", entityFieldMetaData, false);

            Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            DbCommand dbCmd;
            DbParameter dbparam;
            StringBuilder queryBuilder;

            if (string.IsNullOrEmpty(currFieldIdentifier))
            {
                queryBuilder = new StringBuilder();
                queryBuilder.Append("INSERT INTO EntityFields (EntityFields_Id,EntityFields_TenantId,EntityFields_EntityId,EntityFields_DataFieldTypeId,EntityFields_Name,EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_validationRegEx,EntityFields_CreatedOn,EntityFields_CreatedBy,EntityFields_Status,EntityFields_MappedColumnName)");
                queryBuilder.Append(" Values(@Id,@TenantId,@EntityId,@DataFieldTypeId,@Name,@IsUnique,@AvailableInMainSchema,@PickUpListId,@Length,@ValidationRegEx,@CreatedOn,@CreatedBy,@Status,@mappedColumnName)");

                dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Id";
                // The new field's id is supplied by the caller rather than generated here.
                dbparam.Value = entityFieldMetaData.EntityFieldIdentifier;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityId";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@DataFieldTypeId";
                dbparam.Value = entityFieldMetaData.TypeID;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Name";
                dbparam.Value = entityFieldMetaData.Name;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@IsUnique";
                dbparam.Value = entityFieldMetaData.IsUnique;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@AvailableInMainSchema";
                dbparam.Value = entityFieldMetaData.AvailableInMainSchema;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@PickUpListId";
                // Empty pickup list ids, regexes and mapped column names are stored as NULL rather
                // than empty strings; the field readers turn NULL back into an empty string.
                dbparam.Value = !string.IsNullOrEmpty(entityFieldMetaData.PickupListId) ? entityFieldMetaData.PickupListId : (object)DBNull.Value;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Length";
                dbparam.Value = Convert.ToInt32(entityFieldMetaData.Length) == 0 ? 0 : entityFieldMetaData.Length;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ValidationRegEx";
                dbparam.Value = !string.IsNullOrEmpty(entityFieldMetaData.ValidationRegEx) ? entityFieldMetaData.ValidationRegEx : (object)DBNull.Value;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@CreatedOn";
                dbparam.Value = DateTime.Now;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@CreatedBy";
                dbparam.Value = UserIdentity.UserId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                // New fields always start active.
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@mappedColumnName";
                dbparam.Value = DBNull.Value;
                if (!string.IsNullOrEmpty(entityFieldMetaData.MappedColumnName))
                    dbparam.Value = entityFieldMetaData.MappedColumnName;

                dbCmd.Parameters.Add(dbparam);

                if (db.ExecuteNonQuery(dbCmd) < 1)
                    return false;
            }
            else
            {
                queryBuilder = new StringBuilder();
                // The UPDATE also rewrites tenant and entity and sets status back to true, so
                // saving a field that DeleteFieldMetaData deactivated makes it active again.
                queryBuilder.Append("UPDATE EntityFields SET EntityFields_TenantId=@TenantId,EntityFields_EntityId=@EntityId,EntityFields_DataFieldTypeId=@DataFieldTypeId,EntityFields_Name=@Name,EntityFields_IsUnique=@IsUnique,EntityFields_AvailableInMainSchema=@AvailableInMainSchema,EntityFields_PickUpListId=@PickUpListId,EntityFields_Length = @Length,EntityFields_validationRegEx=@ValidationRegEx,EntityFields_UpdatedOn=@UpdatedOn,EntityFields_UpdatedBy=@UpdatedBy,EntityFields_Status=@Status,EntityFields_MappedColumnName = @mappedColumnName");
                queryBuilder.Append(" WHERE EntityFields_Id = @Id");

                dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = queryBuilder.ToString();
                dbCmd.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Id";
                dbparam.Value = entityFieldMetaData.EntityFieldIdentifier;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@TenantId";
                dbparam.Value = tenantId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@EntityId";
                dbparam.Value = entityName;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@DataFieldTypeId";
                dbparam.Value = entityFieldMetaData.TypeID;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Name";
                dbparam.Value = entityFieldMetaData.Name;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@IsUnique";
                dbparam.Value = entityFieldMetaData.IsUnique;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@AvailableInMainSchema";
                dbparam.Value = entityFieldMetaData.AvailableInMainSchema;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@PickUpListId";
                dbparam.Value = !string.IsNullOrEmpty(entityFieldMetaData.PickupListId) ? entityFieldMetaData.PickupListId : (object)DBNull.Value;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Length";
                dbparam.Value = Convert.ToInt32(entityFieldMetaData.Length) == 0 ? 0 : entityFieldMetaData.Length;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@ValidationRegEx";
                dbparam.Value = !string.IsNullOrEmpty(entityFieldMetaData.ValidationRegEx) ? entityFieldMetaData.ValidationRegEx : (object)DBNull.Value;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@UpdatedOn";
                dbparam.Value = DateTime.Now;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@UpdatedBy";
                dbparam.Value = UserIdentity.UserId;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@Status";
                dbparam.Value = true;
                dbCmd.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@mappedColumnName";
                dbparam.Value = DBNull.Value;
                if (!string.IsNullOrEmpty(entityFieldMetaData.MappedColumnName))
                    dbparam.Value = entityFieldMetaData.MappedColumnName;
               
                dbCmd.Parameters.Add(dbparam);

                // False when no EntityFields row has the given identifier.
                if (db.ExecuteNonQuery(dbCmd) < 1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Delete a Field
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Identifier</param>
        /// <param name="fieldIdentifier">Field Identifier</param>
        /// <returns>Boolean value indicates Delete status.</returns>
        public bool DeleteFieldMetaData(string entityName, string tenantId, string fieldIdentifier)
        {
            // A soft delete: the row is kept and its status set to false, which hides it from
            // every reader filtering on active status; it first throws DataException if any data
            // view of this entity and tenant still lists the field.
            Guard.NullOrEmpty("entityName", entityName, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier, false);

            if (CheckFieldIdentifierDependency(fieldIdentifier, tenantId, entityName))
            {
                throw new DataException("Cannot delete extended fields if it is included in any data view.");
            }

            Database db = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());

            // Entity, tenant and field must all match, so a shared field with a NULL tenant is
            // never deactivated here.
            string queryBuilder = "UPDATE EntityFields SET EntityFields_Status = @Status WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId and EntityFields_Id = @FieldIdentifier";

            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = queryBuilder.ToString();
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@EntityName";
            dbparam.Value = entityName;
            dbCmd.Parameters.Add(dbparam);

            dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@TenantId";
            dbparam.Value = tenantId;
            dbCmd.Parameters.Add(dbparam);

            dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@FieldIdentifier";
            dbparam.Value = fieldIdentifier;
            dbCmd.Parameters.Add(dbparam);

            dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@Status";
            dbparam.Value = false;
            dbCmd.Parameters.Add(dbparam);

            // True when at least one row was updated; deactivating a field that is already
            // inactive still matches its row and returns true.
            return db.ExecuteNonQuery(dbCmd) >= 1;
        }

        /// <summary>
        /// Bulk insertion of multiple Records
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="extendedEntityRows">Dictionary of extended entity rows containing referenceid and extendedcolumns.</param>
        public bool BulkInsertExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            // Bulk insert is not supported by this implementation; every call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builk Updation of multiple records
        /// </summary>
        /// <param name="entityName">Entity Identifier</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="extendedEntityRows">Dictionary of extended entity rows containing referenceid and extendedcolumns.</param>
        public bool BulkUpdateExtendedEntityRow(string entityName, string tenantId, Dictionary<string, ExtendedEntityRow> extendedEntityRows)
        {
            // Bulk update is likewise not supported; every call throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}

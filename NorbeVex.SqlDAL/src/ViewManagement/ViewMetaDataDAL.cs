namespace NorbeVex.SqlDAL.ViewManagement
{
    using NorbeVex.DAL.ViewManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.ViewManagement;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Text;
    using System.Transactions;
    using DataView = NorbeVex.Model.ViewManagement.DataView;

    /// <summary>
    /// Reads and writes data views, their feature links and their fields, plus the per-tenant field
    /// properties stored in DataViewFieldProperties. Every method opens its own Database from the
    /// configured connection name, except the field updates that are handed a Database by the
    /// caller.
    /// </summary>
    public class ViewMetaDataDAL : IViewMetaDataDAL
    {
        /// <summary>
        /// Both connection-name helpers resolve the same configured connection string.
        /// </summary>
        private static string GetCelloConnectionStringName()
        {
            // Only the Name of the configured connection string is returned;
            // CelloDbFactory.CreateDataBase receives that name and builds the Database from it, so
            // every method that calls this helper ends up on the same configured store.
            return DbMetaData.GetNorbeVexConnectionString().Name;
        }

        /// <summary>
        /// Gets the featurecode.
        /// </summary>
        /// <param name="EntityId">Name of the entity.</param>
        /// <param name="TenantId">The tenant id.</param>
        /// <returns>featurecode</returns>
        public string GetFeatureCodeByTenantIdAndEntityId(string EntityId, string TenantId)
        {
            // Declared outside the try so the finally block can see it. It stays null when
            // anything before ExecuteReader throws, and the null check in finally covers that
            // case.
            IDataReader reader = null;
            try
            {
                // A new Database is built for this single query, so nothing is shared with any
                // other method or transaction.
                Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                // The parameter is named @EntityName, but the value bound to it is the EntityId
                // argument, and it is compared with EntityFeaturePrivilege_EntityId. The three
                // conditions are joined with AND, so a row must match the entity, the active
                // status and the tenant.
                queryBuilder.Append("SELECT EntityFeaturePrivilege_FeatureCode FROM EntityFeaturePrivilege"
                    + " WHERE EntityFeaturePrivilege_EntityId = @EntityName and EntityFeaturePrivilege_Status=@Status and EntityFeaturePrivilege_TenantId=@TenantId");

                // Commands and parameters are created through the Database's DbProviderFactory
                // rather than a concrete provider type, and every method in this class builds its
                // SQL this way.
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                // Each parameter is created new, named to match a placeholder in the SQL text
                // exactly, and then added; a placeholder without a matching parameter would fail
                // when the command runs.
                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@EntityName";
                param.Value = EntityId;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@Status";
                // Only links whose status is true are matched.
                param.Value = true;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TenantId";
                // TenantId is matched with plain equality, so a null tenant finds no rows and the
                // method returns an empty string.
                param.Value = TenantId;
                cmd.Parameters.Add(param);

                // The reader keeps its rows available until it is closed in the finally block;
                // every row is read by the loop below before the method returns.
                reader = database.ExecuteReader(cmd);
                string featureCode = string.Empty;
                // When several active links match, the code from the last row read wins. When none
                // match, the result is an empty string.
                while (reader.Read())
                {
                    // Column 0 is the only column selected. A NULL feature code is turned into an
                    // empty string, so the caller cannot tell a NULL code from no match at all.
                    featureCode = reader.IsDBNull(0) ? string.Empty : reader[0].ToString();
                }
                // Returning from inside the try still runs the finally block, so the reader is
                // closed before the caller receives the code.
                return featureCode;
            }
            finally
            {
                // The reader is closed even when the query throws.
                if (reader != null)
                    reader.Close();
            }
        }
        /// <summary>
        /// save data view
        /// </summary>
        /// <param name="metaData">metaData</param>
        public string SaveDataView(DataViewMetaData metaData)
        {
            // The new DataView_ID is the current maximum plus one. For example, a maximum of 41
            // gives 42.
            int dataViewMaxCount = GetDataViewMaxCount();
            // The OUTPUT clause makes the INSERT return a one-row result set with the new
            // DataView_ID, which is why the command is run with ExecuteReader below and not
            // ExecuteNonQuery.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("Insert into DataView(DataView_Id,DataView_DataViewID,DataView_Name,DataView_Application,DataView_Description,DataView_MainEntity,DataView_TenantId) OUTPUT Inserted.DataView_ID ");
            queryBuilder.Append(" Values(@maxCount,@Id,@Name,@Application,@Description,@MainEntity,@TenantId) ");

            // The Database is created after the maximum has been read, so the max query and this
            // insert run as two separate commands with nothing linking them.
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@maxCount";
            // For example, an empty table makes GetDataViewMaxCount return 0, so the first view
            // gets DataView_ID 1; a highest ID of 41 gives 42.
            param.Value = dataViewMaxCount + 1;
            cmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Id";
            // DataView_DataViewID is the key the lookup methods search with, while DataView_Id is
            // the numeric key taken from @maxCount; both are written in this one insert.
            param.Value = metaData.DataView.DataViewID;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Name";
            // The name comes from metaData.DataViewName, not from metaData.DataView.Name, and
            // UpdateDataView reads it from the same place.
            param.Value = metaData.DataViewName;
            cmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Application";
            // The application value is always written as 1.
            param.Value = 1;
            cmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Description";
            // Description and MainEntity come from metaData.DataView, so that object must not be
            // null; reading its properties would throw first.
            param.Value = metaData.DataView.Description;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@MainEntity";
            param.Value = metaData.DataView.MainEntity;
            cmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantId";
            // The tenant comes from metaData.TenantId, not from metaData.DataView.TenantId.
            // CheckDataViewExist, UpdateDataView and GetDataView all compare against the value
            // stored here.
            param.Value = metaData.TenantId;
            cmd.Parameters.Add(param);

            IDataReader reader = null;
            string dataviewId = string.Empty;

            try
            {
                reader = database.ExecuteReader(cmd);
                // Only the first row is read, and a single-row insert produces at most one OUTPUT
                // row.
                if (reader.Read())
                {
                    // Returns the DataView_ID of the inserted row, read through OUTPUT, as a
                    // string. The result is empty if no row comes back.
                    dataviewId = reader.GetInt32(0).ToString();
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // The returned string is the numeric DataView_ID in text form, for example "42".
            // SaveDataViewFeature takes exactly this value as its dataViewId.
            return dataviewId;
        }

        /// <summary>
        /// Gets the max data view count.
        /// </summary>
        /// <returns>max data view count</returns>
        private static int GetDataViewMaxCount()
        {
            // Reads the highest DataView_ID across all tenants, not only the caller's.
            object maxIdentifier = null;

            // Builds a separate Database for the max query; it shares no connection with the
            // insert that follows in SaveDataView.
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            // MAX over an empty table gives one row holding NULL, not zero rows, so the scalar
            // comes back as DBNull.Value in that case.
            string queryString = "select MAX(DataView_ID) from dataview";

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryString.ToString();
            cmd.CommandType = CommandType.Text;

            maxIdentifier = database.ExecuteScalar(cmd);
            // The DBNull case is the one that matters. Convert.ToInt32 throws InvalidCastException
            // on DBNull.Value, while it would return 0 for a plain null.
            if (maxIdentifier == null || maxIdentifier == DBNull.Value)
            {
                maxIdentifier = 0;
            }

            // Invariant culture only matters if the scalar arrives as text; a numeric MAX converts
            // directly. For example, a stored maximum of 41 returns 41.
            return Convert.ToInt32(maxIdentifier, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// save data view feature
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="featureCode">featureCode</param>
        public void SaveDataViewFeature(string dataViewId, string featureCode)
        {
            // Adds one link between one feature code and one view for each call. This method does
            // not check for an existing link, so calling it twice with the same pair sends two
            // inserts.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("Insert into DataViewFeature(DataViewFeature_FeatureCode,DataViewFeature_DataViewID)");
            queryBuilder.Append(" Values(@FeatureCode,@DataViewID)");

            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FeatureCode";
            param.Value = featureCode;
            cmd.Parameters.Add(param);

            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@DataViewID";
            // GetDataViews joins this column to DataView_ID, so the value must be the numeric ID
            // that SaveDataView returns as a string, not the DataView_DataViewID key.
            param.Value = dataViewId;
            cmd.Parameters.Add(param);

            // No result is read back; a failed insert reaches the caller only as an exception from
            // ExecuteNonQuery.
            database.ExecuteNonQuery(cmd);
        }


        /// <summary>
        /// Check Virtual Entity DataView Dependency
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>true if virtual entity are added for this tenantid</returns>
        public bool CheckVirtualEntityDataViewDependency(string dataViewId, string tenantId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            StringBuilder queryBuilder = new StringBuilder();
            // Counts the fields in this view that were extended by the given tenant. The view is
            // matched by its DataViewID, not by its numeric ID.
            queryBuilder.Append("SELECT count(DVF.DataViewField_FieldID) FROM DataViewFields DVF inner join DataView DV on DV.DataView_ID = DVF.DataViewField_DataViewID  ");
            // The DataView rows are not filtered by tenant here; only the field's
            // DataViewField_ExtendedTenantCode is compared with the tenant, so shared fields with
            // a NULL code never count.
            queryBuilder.Append("WHERE DV.DataView_DataViewID=@Id and  DVF.DataViewField_ExtendedTenantCode =@TenantId");

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Id";
            param.Value = dataViewId;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantId";
            param.Value = tenantId;
            cmd.Parameters.Add(param);
            // COUNT always returns exactly one row, so the scalar is never null. Any count above
            // zero gives true; for example, two extended fields give 2 and the method returns
            // true, while 0 returns false.
            if (Convert.ToInt32(database.ExecuteScalar(cmd), CultureInfo.InvariantCulture) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// check data view exist
        /// </summary>
        /// <param name="metaData">metaData</param>
        /// <returns>true if data view already exist</returns>
        public bool CheckDataViewExist(DataViewMetaData metaData)
        {
            // A view counts as existing when it belongs to this tenant or when it is shared,
            // meaning its tenant is null.
            string queryString = "SELECT count (DataView_DataViewID) FROM DataView "
                         + " WHERE DataView_DataViewID=@DataViewID and DataView_MainEntity=@MainEntity and  "
                         + "(DataView_TenantId=@TenantId OR DataView_TenantId is Null)";


            // A new Database is created per call; nothing here takes part in a caller's
            // transaction.
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryString;
            cmd.CommandType = CommandType.Text;

            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@DataViewID";
            // The key, the main entity and the tenant all have to match; a view with the same key
            // under a different main entity does not count as existing.
            param.Value = metaData.DataView.DataViewID;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@MainEntity";
            param.Value = metaData.DataView.MainEntity;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantId";
            param.Value = metaData.TenantId;
            cmd.Parameters.Add(param);
            // A tenant row and a shared row with the same key both add to one count, so either of
            // them alone is enough to return true.
            if (Convert.ToInt32(database.ExecuteScalar(cmd), CultureInfo.InvariantCulture) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// update data view.
        /// </summary>
        /// <param name="metaData">metaData</param>
        public void UpdateDataView(DataViewMetaData metaData)
        {
            // Only the tenant's own row is updated. Shared rows with a null tenant never match
            // this condition.
            string queryString = "Update DataView set DataView_Name=@Name,DataView_Description=@description "
                         + "where DataView_DataViewID=@Id and DataView_MainEntity=@MainEntity and DataView_TenantId=@TenantId";
            // The same connection name is used as everywhere else in the class, through the older
            // helper.
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            // This parameter is created before the command and filled in afterwards; that order is
            // harmless because it only becomes part of the command when it is added to the
            // Parameters collection below.
            DbParameter param = database.DbProviderFactory.CreateParameter();
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryString;
            cmd.CommandType = CommandType.Text;

            param.ParameterName = "@Name";
            // Name is taken from metaData.DataViewName, description from metaData.DataView,
            // matching where SaveDataView reads them.
            param.Value = metaData.DataViewName;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@description";
            param.Value = metaData.DataView.Description;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Id";
            param.Value = metaData.DataView.DataViewID;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@MainEntity";
            param.Value = metaData.DataView.MainEntity;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantId";
            param.Value = metaData.TenantId;
            cmd.Parameters.Add(param);

            // The affected row count is not checked, so when no row matches, for example a shared
            // view, the call returns normally and changes nothing.
            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// delete data view field properties
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="dataViewMetaData">dataViewMetaData</param>
        public void DeleteDataViewFieldProperties(string tenantId, DataViewMetaData dataViewMetaData)
        {
            // With null metadata, a null field dictionary or an empty one, nothing is deleted and
            // no Database is created. It also means the IN list below always has at least one
            // placeholder.
            if (dataViewMetaData != null && dataViewMetaData.AvailableFields != null && dataViewMetaData.AvailableFields.Count > 0)
            {
                Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                string strDataViewFieldIds = string.Empty;
                List<string> fieldIdParameterNames = new List<string>();
                // One placeholder is built per field, numbered from 0. For example, three fields
                // give @FieldId0,@FieldId1,@FieldId2 inside the IN list.
                for (int fieldIndex = 0; fieldIndex < dataViewMetaData.AvailableFields.Count; fieldIndex++)
                {
                    fieldIdParameterNames.Add("@FieldId" + fieldIndex.ToString(CultureInfo.InvariantCulture));
                }
                strDataViewFieldIds = string.Join(",", fieldIdParameterNames);
                // Only the generated placeholder names are joined into the SQL text; the field IDs
                // themselves are passed as parameter values.
                queryBuilder.Append("DELETE FROM DataViewFieldProperties WHERE FieldProperties_FieldID in (" + strDataViewFieldIds + ") and FieldProperties_TenantID=@TenantId;");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param;
                int fieldParamIndex = 0;
                // Values are enumerated once and numbered 0, 1, 2 in that order, so there are
                // exactly as many parameters as placeholders built by the loop above, because both
                // loops cover the same dictionary.
                foreach (DataViewFieldMetaData field in dataViewMetaData.AvailableFields.Values)
                {
                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@FieldId" + (fieldParamIndex++).ToString(CultureInfo.InvariantCulture);
                    // field.ID is the numeric DataViewFields row ID, which is the value
                    // FieldProperties_FieldID holds; the dictionary key is not used.
                    param.Value = field.ID;
                    cmd.Parameters.Add(param);
                }

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TenantId";
                // Only this tenant's properties rows are removed; other tenants' settings for the
                // same field rows stay.
                param.Value = tenantId;
                cmd.Parameters.Add(param);

                database.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// delete data view fields
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="dataViewMetaData">dataViewMetaData</param>
        public void DeleteDataViewFields(string tenantId, DataViewMetaData dataViewMetaData)
        {
            // The same guard as in DeleteDataViewFieldProperties: no metadata or no fields means
            // no statement is built or run.
            if (dataViewMetaData != null && dataViewMetaData.AvailableFields != null && dataViewMetaData.AvailableFields.Count > 0)
            {
                Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                string strDataViewFieldIds = string.Empty;
                List<string> fieldIdParameterNames = new List<string>();
                for (int fieldIndex = 0; fieldIndex < dataViewMetaData.AvailableFields.Count; fieldIndex++)
                {
                    fieldIdParameterNames.Add("@FieldId" + fieldIndex.ToString(CultureInfo.InvariantCulture));
                }
                strDataViewFieldIds = string.Join(",", fieldIdParameterNames);

                // Only field rows whose DataViewField_ExtendedTenantCode equals this tenant are
                // removed, so shared fields with a NULL code stay even when their IDs are in the
                // list. Properties rows are not touched here.
                queryBuilder.Append("DELETE FROM DataViewFields WHERE DataViewField_Id in (" + strDataViewFieldIds + ") and DataViewField_ExtendedTenantCode=@TenantId;");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param;
                int fieldParamIndex = 0;
                foreach (DataViewFieldMetaData field in dataViewMetaData.AvailableFields.Values)
                {
                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@FieldId" + (fieldParamIndex++).ToString(CultureInfo.InvariantCulture);
                    // The numeric row ID of each field is bound, in the same order as the
                    // placeholders were numbered.
                    param.Value = field.ID;
                    cmd.Parameters.Add(param);
                }

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TenantId";
                param.Value = tenantId;
                cmd.Parameters.Add(param);

                // Both this method and DeleteDataViewFieldProperties open their own Database and
                // run without a shared transaction.
                database.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// delete data view features
        /// </summary>
        /// <param name="dataViewMetaData">dataViewMetaData</param>
        public void DeleteDataViewFeatures(DataViewMetaData dataViewMetaData)
        {
            // When the metadata or its DataView is null, nothing is deleted and no Database is
            // created.
            if (dataViewMetaData != null && dataViewMetaData.DataView != null)
            {
                if (!string.IsNullOrEmpty(dataViewMetaData.DataView.ID.ToString()))
                {
                    Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
                    StringBuilder queryBuilder = new StringBuilder();
                    queryBuilder.Append("DELETE FROM DataViewFeature WHERE DataViewFeature_DataViewID=@Id;");

                    DbCommand cmd = database.DbProviderFactory.CreateCommand();
                    cmd.CommandText = queryBuilder.ToString();
                    cmd.CommandType = CommandType.Text;

                    DbParameter param = database.DbProviderFactory.CreateParameter();

                    param.ParameterName = "@Id";
                    // Feature links are keyed by the numeric DataView ID, not by the DataViewID
                    // string.
                    param.Value = dataViewMetaData.DataView.ID;
                    cmd.Parameters.Add(param);

                    // Every feature link of the view is removed in one statement, whatever codes
                    // those links carry.
                    database.ExecuteNonQuery(cmd);
                }
            }
        }

        /// <summary>
        /// delete data view
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="mainEntity">mainEntity</param>
        public void DeleteDataView(string dataViewId, string tenantId, string mainEntity)
        {
            // Works on a single table; the caller decides what else to remove with
            // DeleteDataViewFields, DeleteDataViewFieldProperties and DeleteDataViewFeatures.
            Database database = CelloDbFactory.CreateDataBase(GetCelloConnectionStringName());
            StringBuilder queryBuilder = new StringBuilder();
            // Only the tenant's own view row is deleted, never a shared one. Any fields and
            // feature links that depend on it are not removed here.
            queryBuilder.Append("DELETE FROM DataView WHERE DataView_DataViewID=@DataViewId and DataView_TenantId=@TenantId and DataView_MainEntity=@MainEntity;");

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@DataViewId";
            // Matched against the DataView_DataViewID key, together with the tenant and main
            // entity bound below.
            param.Value = dataViewId;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantId";
            param.Value = tenantId;
            cmd.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@MainEntity";
            param.Value = mainEntity;
            cmd.Parameters.Add(param);

            // The affected row count is not reported, so deleting a view that does not exist, or a
            // shared one, returns normally.
            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// get data view meta data
        /// </summary>
        /// <param name="tenantIdentifier">tenant identifier</param>
        /// <param name="dataViewIdentifier">data view identifier</param>
        /// <returns>returns data view meta data</returns>
        public DataViewMetaData GetDataViewMetaData(string tenantIdentifier, string dataViewIdentifier)
        {
            // Both identifiers must be non-empty before any query runs.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmpty("dataViewIdentifier", dataViewIdentifier);

            // Starts empty and is overwritten on every row read, so it stays empty when no rows
            // come back.
            string dataViewName = string.Empty;
            DataViewMetaData dataViewMeta = null;
            // Keyed by the FieldID string taken from the row, not by the numeric row ID.
            Dictionary<string, DataViewFieldMetaData> availableFields;
            DataViewFieldMetaData field;
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                // IsExtendedField is 0 when DataViewField_ExtendedTenantCode is null, because
                // ISNULL maps null to the value the CASE tests for, and 1 for any other code. Only
                // shared fields (null code) and fields extended by this tenant are joined.
                // Properties come from a left join, so fields without tenant settings still appear
                // with null property columns. In ascending order SQL Server sorts null ordinals
                // first.
                queryBuilder.Append("SELECT DF.DataViewField_ID, D.DataView_Name, DF.DataViewField_FieldID, DF.DataViewField_TypeID, IsExtendedField = CASE ISNULL(DF.DataViewField_ExtendedTenantCode,'00000000-0000-0000-0000-000000000000') WHEN '00000000-0000-0000-0000-000000000000' THEN 0 ELSE 1 END, DF.DataViewField_ExtendedTenantCode, FDP.*, DF.DataViewField_GlobalId, DF.DataViewField_IsFixed FROM DataView AS D INNER JOIN DataViewFields AS DF ON D.DataView_ID = DF.DataViewField_DataViewID AND DF.DataViewField_IsGlobalField = 0 AND (DF.DataViewField_ExtendedTenantCode = @tenantid OR DF.DataViewField_ExtendedTenantCode IS NULL) LEFT OUTER JOIN DataViewFieldProperties AS FDP ON DF.DataViewField_ID = FDP.FieldProperties_FieldID AND (FDP.FieldProperties_TenantID = @tenantid) WHERE D.DataView_DataViewID = @dataViewID ORDER BY FDP.FieldProperties_Ordinal");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantid";
                dbParameter.Value = tenantIdentifier;
                // Both parameters are given DbType.String explicitly, so the provider does not
                // have to infer their types.
                dbParameter.DbType = DbType.String;
                cmd.Parameters.Add(dbParameter);

                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@dataViewID";
                dbParameter.Value = dataViewIdentifier;
                dbParameter.DbType = DbType.String;
                cmd.Parameters.Add(dbParameter);

                dataReader = database.ExecuteReader(cmd);
                // Even when no rows match, a metadata object is returned, with an empty field
                // dictionary and an empty name.
                if (dataReader != null)
                {
                    // Created only when the reader is not null, so a null reader makes the method
                    // return null.
                    dataViewMeta = new DataViewMetaData();
                    // A new dictionary is built for each call and handed to the metadata object at
                    // the end, after all rows have been merged.
                    availableFields = new Dictionary<string, DataViewFieldMetaData>();
                    while (dataReader.Read())
                    {
                        // Every joined row needs a non-NULL DataViewField_TypeID, because
                        // CreateField returns null in that case and the assignments that follow
                        // use field directly.
                        field = CreateField(dataReader);
                        // Every row repeats the same view name, so the last row read sets it.
                        dataViewName = dataReader["DataView_Name"].ToString();
                        // field.ID is the numeric row ID, and the update paths later bind it as
                        // @FieldID.
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        field.FieldID = dataReader["DataViewField_FieldID"].ToString();
                        // A NULL GlobalId becomes an empty string through ToString and leaves
                        // GlobalFieldID at its default; a positive value later sends updates for
                        // this field down the global path in UpdateDataViewField.
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_GlobalId"].ToString()))
                        {
                            field.GlobalFieldID = Convert.ToInt32(dataReader["DataViewField_GlobalId"], CultureInfo.InvariantCulture);
                        }
                        // IsFixed is changed only when the column holds a value; a NULL leaves the
                        // object's default.
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_IsFixed"].ToString()))
                        {
                            field.IsFixed = Convert.ToBoolean(dataReader["DataViewField_IsFixed"], CultureInfo.InvariantCulture);
                        }
                        // The CASE in the query gives 0 or 1, and Convert.ToBoolean maps 0 to
                        // false and 1 to true.
                        field.IsExtendedField = Convert.ToBoolean(dataReader["IsExtendedField"], CultureInfo.InvariantCulture);

                        // A FieldID can come back more than once, once per matching properties
                        // row. An entry already stored is replaced only when its TenantID is
                        // empty, meaning its left join found no tenant properties row. This lets a
                        // row carrying tenant properties win over a bare one, while the first
                        // tenant row that is kept is never overwritten.
                        if (availableFields.ContainsKey(field.FieldID))
                        {
                            if (availableFields[field.FieldID] != null && string.IsNullOrEmpty(availableFields[field.FieldID].TenantID))
                            {
                                availableFields.Remove(field.FieldID);
                                availableFields.Add(field.FieldID, field);
                            }
                        }
                        else
                        {
                            availableFields.Add(field.FieldID, field);
                        }
                    }
                    // Closed before GetDataView opens its own query; the finally block covers the
                    // paths where an exception skips this line.
                    dataReader.Close();
                    // The merged dictionary is attached only after every row has been read, so a
                    // caller never sees a partly built set.
                    dataViewMeta.AvailableFields = availableFields;
                    dataViewMeta.DataViewName = dataViewName;
                    // The view header is read with an exact tenant match, so a view whose
                    // DataView_TenantId is null is not returned here. In that case DataView stays
                    // null even when fields were found.
                    dataViewMeta.DataView = this.GetDataView(dataViewIdentifier, tenantIdentifier);
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            // Null only when ExecuteReader gave null; otherwise a metadata object, even for an
            // unknown view key.
            return dataViewMeta;

        }


        /// <summary>
        /// GetDataView
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Data View</returns>
        public DataView GetDataView(string dataViewId, string tenantId)
        {
            // Only the data view id is checked. The tenant id is used in an exact match, so a null
            // tenant matches no rows.
            Guard.NullOrEmpty("dataViewId", dataViewId);

            // Stays null when no row matches, and the method returns that null.
            DataView dataView = null;
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                // The key and the tenant both have to match exactly.
                queryBuilder.Append("SELECT DataView_ID, DataView_DataViewID, DataView_Name, DataView_Description, DataView_MainEntity,DataView_TenantId FROM DataView WHERE DataView_DataViewID = @dataViewID and DataView_TenantId=@tenantId");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@dataViewID";
                dbParameter.Value = dataViewId;
                // DbType.String is set explicitly for both parameters, as in GetDataViewMetaData.
                dbParameter.DbType = DbType.String;
                cmd.Parameters.Add(dbParameter);
                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                dbParameter.Value = tenantId;
                dbParameter.DbType = DbType.String;
                cmd.Parameters.Add(dbParameter);
                dataReader = database.ExecuteReader(cmd);

                // Only the first row is used; if several rows share the key and the tenant, the
                // rest are ignored.
                if (dataReader != null && dataReader.Read())
                {
                    // ID and DataViewID are read without a NULL check, so both columns must hold
                    // values in any row returned; Convert.ToInt32 would throw on DBNull.
                    dataView = new DataView
                    {
                        ID = Convert.ToInt32(dataReader["DataView_ID"], CultureInfo.InvariantCulture),
                        DataViewID = dataReader["DataView_DataViewID"].ToString()
                    };

                    // The indexes 2 to 5 follow the SELECT column order: name, description, main
                    // entity and tenant id.
                    if (!dataReader.IsDBNull(2))
                    {
                        dataView.Name = dataReader["DataView_Name"].ToString();
                    }

                    if (!dataReader.IsDBNull(3))
                    {
                        dataView.Description = dataReader["DataView_Description"].ToString();
                    }

                    if (!dataReader.IsDBNull(4))
                    {
                        dataView.MainEntity = dataReader["DataView_MainEntity"].ToString();
                    }
                    if (!dataReader.IsDBNull(5))
                    {
                        dataView.TenantId = dataReader["DataView_TenantId"].ToString();
                    }



                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }

            // Returns null when no row matched, which GetDataViewMetaData passes on as a null
            // DataView.
            return dataView;
        }

        /// <summary>
        /// get global fields
        /// </summary>
        /// <param name="tenantIdentifier">tenant identifier</param>
        /// <returns>global fields</returns>
        public Dictionary<int, DataViewFieldMetaData> GetGlobalFields(string tenantIdentifier)
        {
            // The tenant must be non-empty, because it selects whose properties are joined onto
            // the global fields.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Dictionary<int, DataViewFieldMetaData> globalField = null;
            DataViewFieldMetaData field;
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append(
                    "SELECT DF.DataViewField_ID, DF.DataViewField_FieldID, DF.DataViewField_TypeID, DF.DataViewField_ExtendedTenantCode, FDP.* ");
                // Tenant properties come from a left join, so a global field without tenant
                // settings still comes back with null property columns.
                queryBuilder.Append(
                    "FROM DataViewFields AS DF LEFT OUTER JOIN DataViewFieldProperties AS FDP ON DF.DataViewField_ID = FDP.FieldProperties_FieldID AND FDP.FieldProperties_TenantID = @tenantid ");
                // Only rows flagged as global fields are read here.
                queryBuilder.Append("WHERE DF.DataViewField_IsGlobalField = 1");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantid";
                dbParameter.Value = tenantIdentifier;
                // Unlike the other readers, this parameter has no DbType set, so the provider
                // infers it from the string value.
                cmd.Parameters.Add(dbParameter);

                dataReader = database.ExecuteReader(cmd);

                // Created before the reader is checked, so the result is an empty dictionary,
                // never null, when ExecuteReader gives null or no rows match.
                globalField = new Dictionary<int, DataViewFieldMetaData>();
                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        // The query selects no GlobalId, IsFixed or IsExtendedField column, so
                        // those properties keep their defaults on fields read here.
                        field = CreateField(dataReader);
                        // The numeric ID is both the dictionary key and the value update paths
                        // bind as @FieldID.
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        field.FieldID = dataReader["DataViewField_FieldID"].ToString();
                        // Global fields are keyed by their numeric ID. If the left join yields a
                        // duplicate row, the first one read is kept.
                        if (!globalField.ContainsKey(field.ID))
                        {
                            globalField.Add(field.ID, field);
                        }
                    }
                    // Closed inside the try once every row is read; the finally block covers the
                    // exception path.
                    dataReader.Close();
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            return globalField;
        }

        /// <summary>
        /// Get Field Details for given data view and field
        /// </summary>
        /// <param name="tenantIdentifier">tenant identifier</param>
        /// <param name="fieldIdentifier">field Identifier</param>
        /// <param name="dataViewId">data View Id</param>
        /// <returns>field details</returns>
        public DataViewFieldMetaData GetDataViewFieldDetails(string tenantIdentifier, string fieldIdentifier, int dataViewId)
        {
            // Both identifiers must be non-empty; the numeric dataViewId is not checked.
            Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);
            Guard.NullOrEmpty("fieldIdentifier", fieldIdentifier);

            DataViewFieldMetaData field = null;
            IDataReader dataReader = null;

            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                // The same CASE as in GetDataViewMetaData turns a NULL
                // DataViewField_ExtendedTenantCode into IsExtendedField 0 and any other code into
                // 1.
                queryBuilder.Append("SELECT DF.DataViewField_ID, DF.DataViewField_TypeID, IsExtendedField = CASE ISNULL(DF.DataViewField_ExtendedTenantCode,'00000000-0000-0000-0000-000000000000') WHEN '00000000-0000-0000-0000-000000000000' THEN 0 ELSE 1 END");
                queryBuilder.Append(", DF.DataViewField_ExtendedTenantCode, DF.DataViewField_GlobalId, DF.DataViewField_IsFixed");
                // This is an inner join, so the result is null when this tenant has no properties
                // row for the field in this view.
                queryBuilder.Append(", FDP.* FROM DataViewFields AS DF INNER JOIN DataViewFieldProperties AS FDP");
                queryBuilder.Append(" ON DF.DataViewField_ID = FDP.FieldProperties_FieldID AND FDP.FieldProperties_TenantID = @tenantid");
                // dataViewId is the numeric DataView_ID, matched against DataViewField_DataViewID,
                // while fieldIdentifier is the string FieldID.
                queryBuilder.Append(" WHERE DF.DataViewField_FieldID = @fieldid AND DF.DataViewField_DataViewID = @dataViewId");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                // CommandType is not set here; a DbCommand defaults to Text, which is what this
                // SQL needs.
                cmd.CommandText = queryBuilder.ToString();

                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantid";
                dbParameter.Value = tenantIdentifier;
                cmd.Parameters.Add(dbParameter);

                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@fieldid";
                dbParameter.Value = fieldIdentifier;
                cmd.Parameters.Add(dbParameter);

                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@dataViewId";
                dbParameter.Value = dataViewId;
                cmd.Parameters.Add(dbParameter);

                dataReader = database.ExecuteReader(cmd);

                if (dataReader != null)
                {
                    // Only the first matching row is read; any further rows for the same field are
                    // ignored.
                    if (dataReader.Read())
                    {
                        // FieldID is not set from the reader because the query does not select
                        // DataViewField_FieldID; the caller already holds it as fieldIdentifier.
                        field = CreateField(dataReader);
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_GlobalId"].ToString()))
                        {
                            field.GlobalFieldID = Convert.ToInt32(dataReader["DataViewField_GlobalId"], CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_IsFixed"].ToString()))
                        {
                            field.IsFixed = Convert.ToBoolean(dataReader["DataViewField_IsFixed"], CultureInfo.InvariantCulture);
                        }
                        field.IsExtendedField = Convert.ToBoolean(dataReader["IsExtendedField"], CultureInfo.InvariantCulture);
                    }
                    dataReader.Close();
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            // Null when the field has no properties row for this tenant in this view, or when
            // ExecuteReader gave null.
            return field;
        }


        /// <summary>
        /// Gets the global data view field properties.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="fieldIdentifier">The field identifier.</param>
        /// <returns>instance of DataViewFieldMetaData.</returns>
        /// <exception cref="System.ArgumentException">Field identifier should be greater than zero.</exception>
        public DataViewFieldMetaData GetGlobalFieldProperties(string tenantIdentifier, int fieldIdentifier)
        {
            // These three are declared outside the try so that the finally block can close the
            // reader and dispose the connection.
            Database database = null;
            DbCommand cmd = null;
            IDataReader dataReader = null;
            DataViewFieldMetaData field = null;
            try
            {
                // The id is checked before any connection is opened. Any value below 1 throws
                // ArgumentException.
                if (fieldIdentifier < 1)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Field identifier should be greater than zero"));
                }
                database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                // FieldID and the type column are selected so that CreateField and the assignments
                // below can read them.
                queryBuilder.Append("SELECT DF.DataViewField_ID, DF.DataViewField_FieldID, FDP.*, DF.DataViewField_TypeID ");
                // The field is looked up by its numeric row ID. The left join keeps the field even
                // when the tenant has no properties row.
                queryBuilder.Append("FROM DataViewFields AS DF LEFT OUTER JOIN DataViewFieldProperties AS FDP ON DF.DataViewField_ID = FDP.FieldProperties_FieldID AND FDP.FieldProperties_TenantID = @tenantId ");
                queryBuilder.Append("WHERE DF.DataViewField_ID = @fieldid");

                cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter param;
                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@fieldid";
                param.Value = fieldIdentifier;
                // Typed as Int32 to match the numeric row ID column DataViewField_ID.
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@tenantId";
                param.Value = tenantIdentifier;
                // The tenant is used only inside the join condition, so it filters properties rows
                // and never drops the field row itself.
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                dataReader = database.ExecuteReader(cmd);

                if (dataReader != null)
                {
                    // Only the first row is read; a left join with more than one properties row
                    // for this tenant would return several rows.
                    if (dataReader.Read())
                    {
                        field = CreateField(dataReader);
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        field.FieldID = dataReader["DataViewField_FieldID"].ToString();
                    }
                    dataReader.Close();
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                // The connection behind the command is disposed here as well as the reader.
                if (cmd != null && cmd.Connection != null)
                {
                    cmd.Connection.Dispose();
                }
            }
            // Null when no DataViewFields row has this ID; a field without tenant properties still
            // comes back, with default property values.
            return field;

        }

        /// <summary>
        /// update data view field
        /// </summary>
        /// <param name="fieldMetaData">fieldMetaData</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="database">database</param>
        public void UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, int dataViewId, Database database)
        {
            // A field with a positive GlobalFieldID goes down the global path, which keeps one
            // properties row per tenant. Any other field is handled per data view.
            if (fieldMetaData.GlobalFieldID > 0)
            {
                // The global path ignores dataViewId completely and passes on the caller's
                // Database.
                UpdateGlobalDataViewField(fieldMetaData, tenantId, database);
                return;
            }
            else
            {
                // The Database passed in is forwarded, so the update runs on the caller's
                // connection and inside the caller's transaction, if there is one.
                UpdateViewField(fieldMetaData, tenantId, dataViewId, database);
            }

        }

        /// <summary>
        /// update data view field
        /// </summary>
        /// <param name="fieldMetaData">fieldMetaData</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="dataViewId">dataViewId</param>
        public void UpdateDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, int dataViewId)
        {
            // The same routing as the overload above, but passing null makes each helper create
            // its own Database for this one call.
            if (fieldMetaData.GlobalFieldID > 0)
            {
                UpdateGlobalDataViewField(fieldMetaData, tenantId, null);
                return;
            }
            else
            {
                // With no Database given, the count query and the write batch run without a shared
                // transaction unless the caller has an ambient one open.
                UpdateViewField(fieldMetaData, tenantId, dataViewId, null);
            }

        }

        /// <summary>
        /// update view field
        /// </summary>
        /// <param name="fieldMetaData">fieldMetaData</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="database">database</param>
        private static void UpdateViewField(DataViewFieldMetaData fieldMetaData, string tenantId, int dataViewId, Database database)
        {
            // A Database passed in by the caller is reused, so that several updates can run on one
            // connection and inside one transaction. A null Database means a fresh one is created
            // for this call.
            Database dataBase = database ?? CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Step one counts this tenant's properties rows for the given FieldID in the given
            // view; the result picks the branch below.
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT COUNT(*) FROM DataViewFields AS DF");
            queryBuilder.Append(" INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID");
            queryBuilder.Append(" WHERE DF.DataViewField_FieldID = @fieldid AND DFP.FieldProperties_TenantID = @TenantID");
            queryBuilder.Append(" AND DF.DataViewField_DataViewID =@dataViewId");

            DbCommand cmd = dataBase.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@fieldid";
            // @fieldid is matched against the string FieldID column, not against the numeric row
            // ID.
            param.Value = fieldMetaData.FieldID;
            cmd.Parameters.Add(param);
            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantID";
            param.Value = tenantId;
            cmd.Parameters.Add(param);
            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@dataViewId";
            param.Value = dataViewId;
            cmd.Parameters.Add(param);

            // COUNT(*) always returns one row, so the result converts directly; for example 1
            // picks the update branch and 0 the insert branch.
            object returnedObject = dataBase.ExecuteScalar(cmd);

            // A new builder and command are used for the write, so none of the count query's
            // parameters carry over into it.
            queryBuilder = new StringBuilder();
            cmd = dataBase.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // This works as an upsert keyed on whether this tenant already has a properties row
            // for this FieldID in this view. An existing row is updated in place; otherwise a new
            // field row and a new properties row are both inserted.
            if (Convert.ToInt32(returnedObject, CultureInfo.InvariantCulture) > 0)
            {
                // The UPDATE branch addresses rows by fieldMetaData.ID, not by FieldID. The caller
                // must therefore pass metadata that was read from the database with its ID filled
                // in.
                queryBuilder.Append("UPDATE DataViewFields SET DataViewField_TypeID=@typeId where DataViewField_ID=@FieldID ;");
                // Both UPDATEs go in one batch and use @FieldID and @TenantID, which are added
                // after the branch together with the values both branches share.
                queryBuilder.Append("UPDATE DataViewFieldProperties SET FieldProperties_FieldName=@DisplayName, FieldProperties_Ordinal=@Ordinal, FieldProperties_Description=@Description, FieldProperties_IsEditable=@IsEditable, FieldProperties_IsMandatory=@IsMandatory, FieldProperties_IsVisible=@IsVisible, FieldProperties_MaxLength=@MaxLength, FieldProperties_RegExpression=@RegExpression, FieldProperties_UpdatedOn=@UpdatedDate, FieldProperties_UpdatedBy=@UpdatedUser, FieldProperties_ControlFieldID=@controlFieldId, FieldProperties_IsMultiLine=@IsMultiLine,FieldProperties_PickupListID=@pickUpListID,FieldProperties_ViewDataName=@viewDataName,FieldProperties_DefaultValue=@FieldProperties_DefaultValue,FieldProperties_IsHidden=@FieldProperties_IsHidden  WHERE FieldProperties_FieldID = @FieldID AND FieldProperties_TenantID = @TenantID;");
                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@UpdatedDate";
                // The update time is DateTime.Now, the local time of the machine running this
                // code.
                param.Value = DateTime.Now;
                param.DbType = DbType.DateTime;
                cmd.Parameters.Add(param);

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@UpdatedUser";
                // UpdatedBy comes from the metadata, not from an argument.
                param.Value = fieldMetaData.UpdatedBy;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);
            }
            else
            {
                // In the insert branch, new field rows are never global, and their GlobalId and
                // IsFixed are always null.
                queryBuilder.Append("INSERT INTO DataViewFields (DataViewField_FieldID,DataViewField_DataViewID,DataViewField_TypeID,DataViewField_ExtendedTenantCode,");
                queryBuilder.Append(" DataViewField_GlobalId,DataViewField_IsGlobalField,DataViewField_IsFixed)");
                // @isExtendedField is bound to a tenant id or NULL, not to a boolean; it fills
                // DataViewField_ExtendedTenantCode.
                queryBuilder.Append(" VALUES (@fieldIdentifier, @dataViewId, @typeId, @isExtendedField, NULL, 0, NULL);");
                queryBuilder.Append("INSERT INTO DataViewFieldProperties (FieldProperties_FieldID, FieldProperties_TenantID, FieldProperties_FieldName, FieldProperties_Ordinal, FieldProperties_Description, FieldProperties_IsEditable, FieldProperties_IsMandatory, FieldProperties_IsVisible, FieldProperties_MaxLength, FieldProperties_RegExpression, FieldProperties_CreatedOn, FieldProperties_CreatedBy, FieldProperties_ControlFieldID,FieldProperties_IsMultiLine,FieldProperties_PickupListID,FieldProperties_ViewDataName,FieldProperties_DefaultValue,FieldProperties_IsHidden)");
                // The properties row is linked to the field row created by the first INSERT in
                // this same batch. Both statements must stay in one command text and in this
                // order.
                queryBuilder.Append(" VALUES (@@IDENTITY, @TenantID, @DisplayName, @Ordinal, @Description, @IsEditable, @IsMandatory, @IsVisible, @MaxLength, @RegExpression, @CreatedOn, @CreatedBy, @controlFieldId, @IsMultiLine,@pickUpListID,@viewDataName,@FieldProperties_DefaultValue,@FieldProperties_IsHidden);");

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@fieldIdentifier";
                // @fieldIdentifier carries the string FieldID into the new field row; the numeric
                // row ID is assigned by the database.
                param.Value = fieldMetaData.FieldID;
                cmd.Parameters.Add(param);

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@dataViewId";
                // The new field row is tied to the numeric view ID given by the caller.
                param.Value = dataViewId;
                cmd.Parameters.Add(param);

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@isExtendedField";
                // An extended field carries the tenant id as its ExtendedTenantCode. A
                // non-extended field gets NULL, which makes it shared across tenants.
                if (fieldMetaData.IsExtendedField)
                {
                    // The value comes from fieldMetaData.TenantID, while the properties row below
                    // uses the tenantId argument.
                    param.Value = fieldMetaData.TenantID;
                }
                else
                {
                    param.Value = DBNull.Value;
                }
                cmd.Parameters.Add(param);

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedOn";
                // No DbType is set here, so the provider infers it from the DateTime value.
                param.Value = DateTime.Now;
                cmd.Parameters.Add(param);

                param = dataBase.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedBy";
                // CreatedBy comes from the metadata; only the insert branch binds it.
                param.Value = fieldMetaData.CreatedBy;
                cmd.Parameters.Add(param);

            }
            // The command text is set only after the branch has chosen its statements. The
            // parameters added below are shared by both branches, and each branch adds its own
            // extras (timestamps and users) above.
            cmd.CommandText = queryBuilder.ToString();

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@typeId";
            // Convert.ToInt32 on the FieldType enum gives its underlying number, which is what
            // DataViewField_TypeID stores and CreateField turns back into a FieldType.
            param.Value = Convert.ToInt32(fieldMetaData.FieldType, CultureInfo.InvariantCulture);
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantID";
            // tenantId is used for the new properties row in the insert branch and in the WHERE
            // clause of the properties UPDATE.
            param.Value = tenantId;
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldID";
            // In the update branch this numeric ID selects the rows to change. For example,
            // metadata with ID 17 updates DataViewFields row 17 and this tenant's properties row
            // whose FieldProperties_FieldID is 17.
            param.Value = fieldMetaData.ID;
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@DisplayName";
            // A null display name is written as an empty string rather than NULL. Empty
            // description, regex, view data name and default value are written as NULL.
            param.Value = fieldMetaData.DisplayName ?? string.Empty;
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Description";
            if (string.IsNullOrEmpty(fieldMetaData.Description))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = fieldMetaData.Description;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@IsVisible";
            // The three flags are sent as typed booleans in both branches.
            param.Value = fieldMetaData.IsVisible;
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@IsMandatory";
            param.Value = fieldMetaData.IsMandatory;
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@IsEditable";
            param.Value = fieldMetaData.IsEditable;
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@RegExpression";
            if (string.IsNullOrEmpty(fieldMetaData.RegularExpression))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = fieldMetaData.RegularExpression;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Ordinal";
            // Ordinal is what GetDataViewMetaData sorts by when it reads the view's fields.
            param.Value = fieldMetaData.Ordinal;
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@MaxLength";
            // MaxLength is written exactly as given, including 0.
            param.Value = fieldMetaData.MaxLength;
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@IsMultiLine";
            param.Value = DBNull.Value;
            // IsMultiLine is stored only for pick-list and cascade pick-list types, and only when
            // the object really is a PickupListMetaData. In every other case it is NULL.
            if (fieldMetaData.FieldType.Equals(FieldType.PickupList) || fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
            {
                PickupListMetaData pickupListMetaData = fieldMetaData as PickupListMetaData;
                if (pickupListMetaData != null)
                {
                    param.Value = pickupListMetaData.IsMultiLine;
                }
            }
            param.DbType = DbType.Boolean;
            // Typed as Boolean even when the value stays DBNull, so the parameter has a type
            // either way.
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@pickUpListID";
            param.Value = DBNull.Value;
            // A pick list id that is null, empty or only whitespace is stored as NULL.
            if (!string.IsNullOrWhiteSpace(fieldMetaData.PickupListId))
            {
                param.Value = fieldMetaData.PickupListId;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@controlFieldId";
            param.Value = DBNull.Value;
            // ControlFieldId is stored only for cascade pick lists that have a non-empty value;
            // otherwise it is NULL.
            if (fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
            {
                CascadePickupListMetaData cascadeMetaData = fieldMetaData as CascadePickupListMetaData;
                if (cascadeMetaData != null && !string.IsNullOrEmpty(cascadeMetaData.ControlFieldId))
                {
                    param.Value = cascadeMetaData.ControlFieldId;
                }
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@viewDataName";
            if (string.IsNullOrEmpty(fieldMetaData.ViewDataName))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                // A non-empty ViewDataName is written as given; an empty one becomes NULL.
                param.Value = fieldMetaData.ViewDataName;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldProperties_DefaultValue";
            if (string.IsNullOrEmpty(fieldMetaData.DefaultValue))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = fieldMetaData.DefaultValue;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = dataBase.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldProperties_IsHidden";
            // IsHidden is always written as a boolean and is never NULL.
            param.Value = fieldMetaData.IsHidden;
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            // One ExecuteNonQuery runs the whole batch, either both UPDATEs or both INSERTs. Only
            // inside an ambient transaction, such as the one in UpdateDataViewFields, do the two
            // statements commit or roll back together.
            dataBase.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// add extended field
        /// </summary>
        /// <param name="fieldMetaData">fieldMetaData</param>
        /// <param name="dataViewId">dataViewId</param>
        public void AddExtendedField(DataViewFieldMetaData fieldMetaData, int dataViewId)
        {
            // Stays 0 unless the identity query returns a value; 0 is the signal checked before
            // the second insert.
            int fieldId = 0;
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Both inserts run inside one transaction, so a field row is never left without its
            // properties row. An exception before Complete rolls everything back.
            using (var transactionScope = new TransactionScope())
            {
                StringBuilder queryBuilder = new StringBuilder();
                // DataViewField_ExtendedTenantCode is set to the field's own TenantID, which makes
                // the readers' CASE report IsExtendedField 1 for this row.
                queryBuilder.Append("INSERT INTO DataViewFields(DataViewField_ExtendedTenantCode, DataViewField_FieldID, DataViewField_IsGlobalField, DataViewField_TypeID, DataViewField_DataViewID) VALUES(@TenantID, @FieldID, @IsGlobalField, @TypeID, @DataViewID);");
                // SCOPE_IDENTITY, run in the same batch, returns the identity of the
                // DataViewFields row that was just inserted. That value becomes the foreign key of
                // the properties row.
                queryBuilder.Append("select SCOPE_IDENTITY();");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TenantID";
                // The field's TenantID serves as both the extended tenant code here and the
                // properties tenant in the second insert.
                param.Value = fieldMetaData.TenantID;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@FieldID";
                param.Value = fieldMetaData.FieldID;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TypeID";
                param.Value = Convert.ToInt32(fieldMetaData.FieldType, CultureInfo.InvariantCulture);
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@IsGlobalField";
                // Extended fields are never global, so the readers that join on
                // DataViewField_IsGlobalField = 0 include them.
                param.Value = false;
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@DataViewID";
                param.Value = dataViewId;
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                // ExecuteScalar reads the single value from the SELECT SCOPE_IDENTITY() that ends
                // the batch; the INSERT before it adds no result set.
                object rtnObj = database.ExecuteScalar(cmd);
                if (rtnObj != null)
                {
                    // SCOPE_IDENTITY returns a decimal, which Convert.ToInt32 turns into an int;
                    // for example 58 becomes the new field's row ID 58.
                    fieldId = Convert.ToInt32(rtnObj, CultureInfo.InvariantCulture);
                }

                // A null or zero result means no new field id was obtained. Throwing here stops
                // the properties insert and rolls back the transaction.
                if (fieldId == 0)
                {
                    throw new Exception("Inserting record to the table dataViewField failed.");
                }

                // A new command is built for the second insert, so @FieldID can now carry the new
                // numeric ID instead of the string FieldID bound above.
                queryBuilder = new StringBuilder();
                queryBuilder.Append("INSERT INTO DataViewFieldProperties(FieldProperties_FieldID, FieldProperties_Description, FieldProperties_FieldName, FieldProperties_IsEditable,FieldProperties_IsMandatory,FieldProperties_IsVisible,FieldProperties_MaxLength, FieldProperties_Ordinal, FieldProperties_RegExpression, FieldProperties_TenantID, FieldProperties_PickupListID, FieldProperties_CreatedOn, FieldProperties_CreatedBy, FieldProperties_ControlFieldID,FieldProperties_IsMultiLine,FieldProperties_DefaultValue,FieldProperties_IsHidden) VALUES (@FieldID, @Description, @DisplayName, @IsEditable, @IsMandatory, @IsVisible, @MaxLength, @Ordinal, @RegExp, @TenantID, @PickupListID, @CreatedOn, @CreatedBy, @controlFieldId, @IsMultiLine,@FieldProperties_DefaultValue,@FieldProperties_IsHidden)");

                cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@FieldID";
                // This is the identity just read, linking the properties row to the field row
                // inserted in the same transaction.
                param.Value = fieldId;
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@DisplayName";
                // DisplayName is passed as given; unlike UpdateViewField, a null name is not
                // replaced with an empty string here.
                param.Value = fieldMetaData.DisplayName;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@Description";
                if (string.IsNullOrEmpty(fieldMetaData.Description))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = fieldMetaData.Description;
                }
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@IsVisible";
                param.Value = fieldMetaData.IsVisible;
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@IsMandatory";
                param.Value = fieldMetaData.IsMandatory;
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@IsEditable";
                param.Value = fieldMetaData.IsEditable;
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@RegExp";
                if (string.IsNullOrEmpty(fieldMetaData.RegularExpression))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = fieldMetaData.RegularExpression;
                }
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@Ordinal";
                // Ordinal and MaxLength are written as given, with no defaulting.
                param.Value = fieldMetaData.Ordinal;
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@MaxLength";
                param.Value = fieldMetaData.MaxLength;
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@TenantID";
                // The properties row belongs to the field's own TenantID, the same tenant written
                // as its extended code.
                param.Value = fieldMetaData.TenantID;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@PickupListID";
                // In this method only a null or empty pick list id becomes NULL; whitespace is
                // stored as given.
                if (string.IsNullOrEmpty(fieldMetaData.PickupListId))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = fieldMetaData.PickupListId;
                }
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedOn";
                // CreatedOn is the local time of the machine running this code, typed explicitly
                // as DateTime.
                param.Value = DateTime.Now;
                param.DbType = DbType.DateTime;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedBy";
                param.Value = fieldMetaData.CreatedBy;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@IsMultiLine";
                param.Value = DBNull.Value;
                // IsMultiLine is written only for pick-list and cascade pick-list types whose
                // object really is a PickupListMetaData, as in UpdateViewField.
                if (fieldMetaData.FieldType.Equals(FieldType.PickupList) || fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
                {
                    PickupListMetaData pickupListMetaData = fieldMetaData as PickupListMetaData;
                    if (pickupListMetaData != null)
                    {
                        param.Value = pickupListMetaData.IsMultiLine;
                    }
                }
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@controlFieldId";
                param.Value = DBNull.Value;
                // ControlFieldId is written only for a cascade pick list with a non-empty value;
                // all other cases store NULL.
                if (fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
                {
                    CascadePickupListMetaData cascadeMetaData = fieldMetaData as CascadePickupListMetaData;
                    if (cascadeMetaData != null && !string.IsNullOrEmpty(cascadeMetaData.ControlFieldId))
                    {
                        param.Value = cascadeMetaData.ControlFieldId;
                    }
                }
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@FieldProperties_DefaultValue";
                if (string.IsNullOrEmpty(fieldMetaData.DefaultValue))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = fieldMetaData.DefaultValue;
                }
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@FieldProperties_IsHidden";
                param.Value = fieldMetaData.IsHidden;
                param.DbType = DbType.Boolean;
                cmd.Parameters.Add(param);

                // The properties row refers to fieldId from the first insert; if this insert
                // throws, leaving the using block without Complete also rolls back the field row.
                database.ExecuteNonQuery(cmd);
                // Complete must stay the last statement. Anything that throws after it would still
                // commit.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// update global field
        /// </summary>
        /// <param name="fieldMetaData">fieldMetaData</param>
        /// <param name="tenantId">tenantId</param>
        public void UpdateGlobalField(DataViewFieldMetaData fieldMetaData, string tenantId)
        {
            // Passing data view 0 only matters when GlobalFieldID is not positive; global fields
            // ignore the data view id.
            UpdateDataViewField(fieldMetaData, tenantId, 0);
        }

        /// <summary>
        /// Updates the global data view field.
        /// </summary>
        /// <param name="fieldMetaData">The field meta data.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="database">The database.</param>
        private static void UpdateGlobalDataViewField(DataViewFieldMetaData fieldMetaData, string tenantId, Database database)
        {
            Database db;
            DbCommand cmd = null;

            // Reuses the caller's Database when one is given, so the update joins the caller's
            // transaction; otherwise a new one is created for this call.
            db = database ?? CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder queryBuilder = new StringBuilder();
            // Unlike the per-view count, this one is not limited to a data view, so this tenant's
            // properties row on any field row with this FieldID counts.
            queryBuilder.Append("SELECT COUNT(*) FROM DataViewFields AS DF INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID WHERE DF.DataViewField_FieldID = @fieldid AND DFP.FieldProperties_TenantID = @tenantId");

            cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = queryBuilder.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter param = db.DbProviderFactory.CreateParameter();
            // This parameter carries the string FieldID for the count query; on the write command
            // below, @FieldID is bound again to the numeric row ID.
            param.ParameterName = "@FieldID";
            param.Value = fieldMetaData.FieldID;
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@tenantId";
            param.Value = tenantId;
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            // COUNT(*) always gives one row, so the value converts directly; above zero means
            // update, zero means insert.
            object rtnObj = db.ExecuteScalar(cmd);

            queryBuilder = new StringBuilder();
            // A new command is built for the write, so the count query's parameters do not carry
            // over.
            cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;

            // The field's type is always updated, whether the tenant's properties row exists or
            // not.
            queryBuilder.Append("Update DataViewFields set DataViewField_TypeID=@typeId where DataViewField_ID=@FieldID ;");
            if (Convert.ToInt32(rtnObj, CultureInfo.InvariantCulture) > 0)
            {
                // For global fields a tenant may change only the ordinal, the pick-list settings,
                // the default value and the hidden flag. Name, description, flags, max length and
                // regex are left as they are.
                queryBuilder.Append("UPDATE DataViewFieldProperties SET FieldProperties_Ordinal=@Ordinal, FieldProperties_UpdatedOn=@UpdatedDate, FieldProperties_UpdatedBy=@UpdatedUser, FieldProperties_ControlFieldID=@controlFieldId, FieldProperties_IsMultiLine=@IsMultiLine,FieldProperties_PickupListID=@pickUpListID,FieldProperties_ViewDataName=@viewDataName,FieldProperties_DefaultValue=@FieldProperties_DefaultValue,FieldProperties_IsHidden=@FieldProperties_IsHidden WHERE FieldProperties_FieldID = @FieldID AND FieldProperties_TenantID = @TenantID");



                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@UpdatedDate";
                param.Value = DateTime.Now;
                param.DbType = DbType.DateTime;
                cmd.Parameters.Add(param);

                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@UpdatedUser";
                // UpdatedBy comes from the metadata, and the update time is the local time of this
                // machine.
                param.Value = fieldMetaData.UpdatedBy;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);
            }
            else
            {
                // When a tenant has no properties row yet, one is created with a blank name, blank
                // description, all flags false, max length 0 and a blank regex. Only the ordinal
                // and the pick-list, default and hidden settings come from the caller.
                queryBuilder.Append("INSERT INTO DataViewFieldProperties (FieldProperties_FieldID, FieldProperties_TenantID, FieldProperties_FieldName, FieldProperties_Ordinal, FieldProperties_Description, FieldProperties_IsEditable, FieldProperties_IsMandatory, FieldProperties_IsVisible, FieldProperties_MaxLength, FieldProperties_RegExpression, FieldProperties_CreatedOn, FieldProperties_CreatedBy, FieldProperties_ControlFieldID,FieldProperties_IsMultiLine,FieldProperties_PickupListID,FieldProperties_ViewDataName,FieldProperties_DefaultValue,FieldProperties_IsHidden) VALUES (@FieldID, @TenantID, '', @Ordinal, '', 0, 0, 0, 0, '', @CreatedOn, @CreatedBy, @controlFieldId, @IsMultiLine,@pickUpListID,@viewDataName,@FieldProperties_DefaultValue,@FieldProperties_IsHidden)");

                // The new properties row is linked to fieldMetaData.ID, the existing global field
                // row; no new field row is created on this path.
                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedOn";
                param.Value = DateTime.Now;
                param.DbType = DbType.DateTime;
                cmd.Parameters.Add(param);

                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@CreatedBy";
                // CreatedBy comes from the metadata, as in the other insert paths.
                param.Value = fieldMetaData.CreatedBy;
                param.DbType = DbType.String;
                cmd.Parameters.Add(param);
            }
            cmd.CommandText = queryBuilder.ToString();

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@typeId";
            // The type number is written by the field UPDATE that starts both batches.
            param.Value = Convert.ToInt32(fieldMetaData.FieldType, CultureInfo.InvariantCulture);
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@TenantID";
            param.Value = tenantId;
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldID";
            // In both branches this numeric ID addresses the global field row, so the metadata
            // must carry the ID read from the database, as GetGlobalFields and
            // GetGlobalFieldProperties fill it.
            param.Value = fieldMetaData.ID;
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@Ordinal";
            // Ordinal is one of the few values a tenant may set on a global field.
            param.Value = fieldMetaData.Ordinal;
            param.DbType = DbType.Int32;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@IsMultiLine";
            param.Value = DBNull.Value;
            if (fieldMetaData.FieldType.Equals(FieldType.PickupList) || fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
            {
                PickupListMetaData pickupListMetaData = fieldMetaData as PickupListMetaData;
                if (pickupListMetaData != null)
                {
                    param.Value = pickupListMetaData.IsMultiLine;
                }
            }
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@controlFieldId";
            param.Value = DBNull.Value;
            if (fieldMetaData.FieldType.Equals(FieldType.CascadePickupList))
            {
                CascadePickupListMetaData cascadeMetaData = fieldMetaData as CascadePickupListMetaData;
                if (cascadeMetaData != null && !string.IsNullOrEmpty(cascadeMetaData.ControlFieldId))
                {
                    param.Value = cascadeMetaData.ControlFieldId;
                }
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@pickUpListID";
            param.Value = DBNull.Value;
            // A pick list id that is null, empty or only whitespace becomes NULL, as in
            // UpdateViewField.
            if (!string.IsNullOrWhiteSpace(fieldMetaData.PickupListId))
            {
                param.Value = fieldMetaData.PickupListId;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@viewDataName";
            if (string.IsNullOrEmpty(fieldMetaData.ViewDataName))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = fieldMetaData.ViewDataName;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldProperties_DefaultValue";
            if (string.IsNullOrEmpty(fieldMetaData.DefaultValue))
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = fieldMetaData.DefaultValue;
            }
            param.DbType = DbType.String;
            cmd.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@FieldProperties_IsHidden";
            param.Value = fieldMetaData.IsHidden;
            param.DbType = DbType.Boolean;
            cmd.Parameters.Add(param);

            // The type update and the properties write run as one batch in one ExecuteNonQuery.
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// get data views
        /// </summary>
        /// <param name="featureCodes">featureCodes</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>data views</returns>
        public List<DataView> GetDataViews(List<string> featureCodes, string tenantId)
        {
            Database database;
            DbCommand cmd = null;
            DbParameter param;
            StringBuilder queryBuilder;
            // Numbers the feature-code parameters and also tells the loop when the first and the
            // last code have been reached.
            int i = 0;
            // Created up front, so the method returns an empty list rather than null when nothing
            // is found.
            List<DataView> dataViews = new List<DataView>();
            DataView dataView;
            IDataReader dataReader = null;
            try
            {
                // An empty list returns an empty result without touching the database.
                if (featureCodes.Count > 0)
                {
                    database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                    cmd = database.DbProviderFactory.CreateCommand();
                    queryBuilder = new StringBuilder();
                    // DISTINCT is needed because a view linked to several of the requested
                    // features would otherwise be returned once per matching link.
                    queryBuilder.Append("SELECT DISTINCT DataView_ID, DataView_DataViewID, DataView_Name, DataView_Description, DataView_MainEntity,DataView_TenantId ");
                    queryBuilder.Append("FROM DataView AS DV INNER JOIN DataViewFeature AS DVF ON DV.DataView_ID = DVF.DataViewFeature_DataViewID ");
                    // Each code gets its own numbered parameter, and the conditions are joined
                    // with OR inside one pair of parentheses. For example, codes A and B give
                    // WHERE ( ... = @featureCode0 OR ... = @featureCode1 ) and
                    // DataView_TenantId=@tenantId.
                    foreach (string code in featureCodes)
                    {
                        // i++ is post-increment, so the first name is @featureCode0 while i
                        // becomes 1 right after.
                        string paraName = "@featureCode" + i++;
                        param = database.DbProviderFactory.CreateParameter();
                        param.ParameterName = paraName;
                        param.Value = code;
                        param.DbType = DbType.String;
                        cmd.Parameters.Add(param);
                        // True only on the first pass, because i has just gone from 0 to 1; this
                        // opens the OR group once.
                        if (i == 1)
                        {
                            queryBuilder.Append(" WHERE (");
                        }
                        // No trailing OR is written after the last code, because at that point i
                        // equals the count.
                        queryBuilder.Append(" DVF.DataViewFeature_FeatureCode = " + paraName + (featureCodes.Count == i ? "" : " OR "));
                    }
                    if (i == 0)
                    {
                        queryBuilder.Append("  WHERE DataView_TenantId=@tenantId ");

                    }
                    else
                    {
                        // Closes the OR group, so the tenant filter applies to every code; without
                        // the parentheses AND would bind only to the last condition.
                        queryBuilder.Append(")  and DataView_TenantId=@tenantId");
                    }
                    // Views come back ordered by main entity; views with the same main entity have
                    // no further ordering.
                    queryBuilder.Append(" ORDER BY DV.DataView_MainEntity");
                    cmd.CommandText = queryBuilder.ToString();
                    cmd.CommandType = CommandType.Text;

                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@tenantId";
                    // An exact tenant match, so shared views with a NULL tenant are not listed.
                    param.Value = tenantId;
                    param.DbType = DbType.String;
                    cmd.Parameters.Add(param);

                    dataReader = database.ExecuteReader(cmd);
                    if (dataReader != null)
                    {
                        while (dataReader.Read())
                        {
                            dataView = new DataView
                            {
                                ID = Convert.ToInt32(dataReader["DataView_ID"], CultureInfo.InvariantCulture),
                                DataViewID = dataReader["DataView_DataViewID"].ToString()
                            };

                            // The IsDBNull indexes 2 to 5 are tied to the column order of the
                            // SELECT above. Reordering those columns would break this mapping.
                            if (!dataReader.IsDBNull(2))
                            {
                                dataView.Name = dataReader["DataView_Name"].ToString();
                            }

                            if (!dataReader.IsDBNull(3))
                            {
                                dataView.Description = dataReader["DataView_Description"].ToString();
                            }

                            if (!dataReader.IsDBNull(4))
                            {
                                dataView.MainEntity = dataReader["DataView_MainEntity"].ToString();
                            }
                            if (!dataReader.IsDBNull(5))
                            {
                                dataView.TenantId = dataReader["DataView_TenantId"].ToString();
                            }
                            // Each distinct view row is added once, because DISTINCT in the query
                            // has already removed repeats.
                            dataViews.Add(dataView);
                        }
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                // The connection attached to the command is disposed along with the reader,
                // whenever the Database has attached one.
                if (cmd != null && cmd.Connection != null)
                {
                    cmd.Connection.Dispose();
                }
            }
            // Empty, never null, when the code list is empty or nothing matches.
            return dataViews;
        }

        /// <summary>
        /// Updates the data view fields.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="dataviewId">The dataview identifier.</param>
        public void UpdateDataViewFields(Dictionary<string, DataViewFieldMetaData> fields, string tenantId, int dataviewId)
        {
            // One Database instance is handed to every field update, so they all use the same
            // connection handling inside the scope.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // All field updates share one Database and run in one ambient transaction. If any of
            // them throws, Complete is never reached and all the updates are rolled back.
            using (TransactionScope transactionScope = new TransactionScope())
            {
                // The dictionary keys are not used; each value's own FieldID and ID drive its
                // update.
                foreach (KeyValuePair<string, DataViewFieldMetaData> keyValuePair in fields)
                {
                    // Each field is routed by its own GlobalFieldID, so one call can mix global
                    // and per-view updates.
                    this.UpdateDataViewField(keyValuePair.Value, tenantId, dataviewId, database);
                }
                // Complete is reached only after every field has been written; an exception in any
                // update skips it.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// get data view field default values
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <returns>data view field default values</returns>
        public Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(int dataViewId)
        {
            // Stays null when ExecuteReader gives null; otherwise it is replaced by a dictionary,
            // possibly empty.
            Dictionary<string, DataViewFieldMetaData> availableFields = null;
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT DF.DataViewField_ID, DF.DataViewField_FieldID,DF.DataViewField_IsFixed,");
                queryBuilder.Append(" DFP.*, DF.DataViewField_TypeID FROM DataViewFields AS DF ");
                queryBuilder.Append(" INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID");
                // Default values are the properties rows that have no tenant, for fields of this
                // view.
                queryBuilder.Append(" WHERE DFP.FieldProperties_TenantID IS NULL AND DF.DataViewField_DataViewID = @dataViewId");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@dataViewId";
                // The numeric view ID selects the fields; no tenant is involved in this query.
                dbParameter.Value = dataViewId;
                cmd.Parameters.Add(dbParameter);

                dataReader = database.ExecuteReader(cmd);
                if (dataReader != null)
                {
                    availableFields = new Dictionary<string, DataViewFieldMetaData>();
                    while (dataReader.Read())
                    {
                        // CreateField reads every FieldProperties_* column through DFP.*, so all
                        // the columns it needs are present.
                        DataViewFieldMetaData field = CreateField(dataReader);
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        // FieldID is the string key of the result dictionary, not the numeric row
                        // ID.
                        field.FieldID = dataReader["DataViewField_FieldID"].ToString();
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_IsFixed"].ToString()))
                        {
                            field.IsFixed = Convert.ToBoolean(dataReader["DataViewField_IsFixed"], CultureInfo.InvariantCulture);
                        }

                        // When FieldID repeats, the first row read is kept.
                        if (!availableFields.ContainsKey(field.FieldID))
                        {
                            availableFields.Add(field.FieldID, field);
                        }
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            // Null only when ExecuteReader gave null; otherwise the view's default field settings
            // keyed by FieldID.
            return availableFields;
        }

        /// <summary>
        /// get data view fields
        /// </summary>
        /// <param name="dataViewId">dataViewId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>data view fields</returns>
        public Dictionary<string, DataViewFieldMetaData> GetDataViewFields(int dataViewId, string tenantId)
        {
            Dictionary<string, DataViewFieldMetaData> availableFields = null;
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT DF.DataViewField_ID, DF.DataViewField_FieldID,DF.DataViewField_IsFixed");
                // The same CASE as in the other readers gives IsExtendedField 0 for a NULL tenant
                // code and 1 otherwise.
                queryBuilder.Append(", DFP.*, DF.DataViewField_TypeID, IsExtendedField = CASE ISNULL(DF.DataViewField_ExtendedTenantCode,'00000000-0000-0000-0000-000000000000') WHEN '00000000-0000-0000-0000-000000000000' THEN 0 ELSE 1 END");
                queryBuilder.Append(" FROM DataViewFields AS DF ");
                queryBuilder.Append(" INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID");
                // Only fields that have a properties row for this tenant are returned, because
                // this is an inner join.
                queryBuilder.Append(" WHERE DFP.FieldProperties_TenantID = @tenantId AND DF.DataViewField_DataViewID = @dataViewId");

                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;
                DbParameter dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@dataViewId";
                dbParameter.Value = dataViewId;
                cmd.Parameters.Add(dbParameter);

                dbParameter = database.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@tenantId";
                // The tenant filter is on the properties row, not on the field's extended tenant
                // code.
                dbParameter.Value = tenantId;
                cmd.Parameters.Add(dbParameter);

                dataReader = database.ExecuteReader(cmd);
                if (dataReader != null)
                {
                    availableFields = new Dictionary<string, DataViewFieldMetaData>();
                    while (dataReader.Read())
                    {
                        DataViewFieldMetaData field = CreateField(dataReader);
                        field.ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture);
                        field.FieldID = dataReader["DataViewField_FieldID"].ToString();
                        if (!string.IsNullOrEmpty(dataReader["DataViewField_IsFixed"].ToString()))
                        {
                            field.IsFixed = Convert.ToBoolean(dataReader["DataViewField_IsFixed"], CultureInfo.InvariantCulture);
                        }
                        // Read from the computed CASE column and converted from 0 or 1 to a
                        // boolean.
                        field.IsExtendedField = Convert.ToBoolean(dataReader["IsExtendedField"], CultureInfo.InvariantCulture);


                        // When FieldID repeats, the first row read is kept.
                        if (!availableFields.ContainsKey(field.FieldID))
                        {
                            availableFields.Add(field.FieldID, field);
                        }
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
            // Null only when ExecuteReader gave null; an empty dictionary when no field has this
            // tenant's properties.
            return availableFields;
        }

        /// <summary>
        /// get global field default values
        /// </summary>
        /// <returns>global field default values</returns>
        public Dictionary<string, DataViewFieldMetaData> GetGlobalFieldDefaultValues()
        {
            // Declared outside the try so the finally block can reach the command's connection.
            DbCommand cmd = null;
            StringBuilder queryBuilder;
            Dictionary<string, DataViewFieldMetaData> availableFields = null;
            IDataReader dataReader = null;
            DataViewFieldMetaData field = null;

            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                queryBuilder = new StringBuilder();
                // Global defaults are rows with both a null tenant and a null data view. The
                // IsDBNull indexes 2 to 9 below follow this exact column order.
                queryBuilder.Append("SELECT DF.DataViewField_ID, DF.DataViewField_FieldID, DFP.FieldProperties_FieldName, DFP.FieldProperties_IsVisible, DFP.FieldProperties_IsEditable, DFP.FieldProperties_IsMandatory, DFP.FieldProperties_RegExpression, DFP.FieldProperties_MaxLength, DF.DataViewField_TypeID, DFP.FieldProperties_Ordinal FROM DataViewFields AS DF INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID WHERE DFP.FieldProperties_TenantID IS NULL and DF.DataViewField_DataViewID IS NULL");

                cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;
                // No parameters are needed; the filter is fixed in the SQL text.
                dataReader = database.ExecuteReader(cmd);
                if (dataReader != null)
                {
                    availableFields = new Dictionary<string, DataViewFieldMetaData>();

                    while (dataReader.Read())
                    {
                        // Built as a plain DataViewFieldMetaData even for pick-list types, because
                        // this query selects no pick-list columns and does not go through
                        // CreateField.
                        field = new DataViewFieldMetaData
                        {
                            ID = Convert.ToInt32(dataReader["DataViewField_ID"], CultureInfo.InvariantCulture),
                            FieldID = dataReader["DataViewField_FieldID"].ToString()
                        };

                        if (!dataReader.IsDBNull(2))
                        {
                            field.DisplayName = dataReader["FieldProperties_FieldName"].ToString();
                        }

                        if (!dataReader.IsDBNull(3))
                        {
                            field.IsVisible = Convert.ToBoolean(dataReader["FieldProperties_IsVisible"], CultureInfo.InvariantCulture);
                        }

                        if (!dataReader.IsDBNull(4))
                        {
                            field.IsEditable = Convert.ToBoolean(dataReader["FieldProperties_IsEditable"], CultureInfo.InvariantCulture);
                        }

                        if (!dataReader.IsDBNull(5))
                        {
                            field.IsMandatory = Convert.ToBoolean(dataReader["FieldProperties_IsMandatory"], CultureInfo.InvariantCulture);
                        }

                        if (!dataReader.IsDBNull(6))
                        {
                            field.RegularExpression = dataReader["FieldProperties_RegExpression"].ToString();
                        }

                        if (!dataReader.IsDBNull(7))
                        {
                            // A NULL MaxLength leaves the default; otherwise the stored number is
                            // used as is.
                            field.MaxLength = Convert.ToInt32(dataReader["FieldProperties_MaxLength"], CultureInfo.InvariantCulture);
                        }

                        if (!dataReader.IsDBNull(8))
                        {
                            // Enum.ToObject turns the stored number back into a FieldType; a
                            // number with no named member still converts without an error.
                            field.FieldType = (FieldType)Enum.ToObject(typeof(FieldType), dataReader["DataViewField_TypeID"]);
                        }

                        if (!dataReader.IsDBNull(9))
                        {
                            field.Ordinal = Convert.ToInt32(dataReader["FieldProperties_Ordinal"], CultureInfo.InvariantCulture);
                        }

                        // When FieldID repeats, the first row read is kept.
                        if (!availableFields.ContainsKey(field.FieldID))
                        {
                            availableFields.Add(field.FieldID, field);
                        }
                    }
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (cmd.Connection != null)
                {
                    cmd.Connection.Dispose();
                }
            }
            // Keyed by FieldID; null only when ExecuteReader gave null.
            return availableFields;
        }

        /// <summary>
        /// delete extended field
        /// </summary>
        /// <param name="fieldId">fieldId</param>
        public void DeleteExtendedField(int fieldId)
        {
            DbCommand cmd = null;

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            using (var transactionScope = new TransactionScope())
            {
                StringBuilder queryBuilder = new StringBuilder();
                // Properties rows are deleted before the field row they reference, in one batch
                // and one transaction, so a failure leaves both in place.
                queryBuilder.Append("DELETE FROM DataViewFieldProperties WHERE FieldProperties_FieldID = @FieldId;");
                queryBuilder.Append("DELETE FROM DataViewFields WHERE DataViewField_ID = @FieldId;");

                cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = queryBuilder.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@FieldId";
                // The numeric row ID, as the readers fill into field.ID.
                param.Value = fieldId;
                param.DbType = DbType.Int32;
                cmd.Parameters.Add(param);

                // Properties rows of every tenant for this field row are removed, not only one
                // tenant's, and the field row goes whether or not it carries an extended tenant
                // code.
                database.ExecuteNonQuery(cmd);

                // Complete runs only after the batch succeeds, so a failure leaves both tables as
                // they were.
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// get connection string name
        /// </summary>
        /// <returns>connection string name</returns>
        private static string GetConnectionStringName()
        {
            return DbMetaData.GetNorbeVexConnectionString().Name;
        }


        /// <summary>
        /// create data view field meta data instance
        /// </summary>
        /// <param name="dataReader">dataReader</param>
        /// <returns>instance of DataViewFieldMetaData</returns>
        private static DataViewFieldMetaData CreateField(IDataReader dataReader)
        {
            // Returns null when the type column is null, because DBNull.ToString() is empty. When
            // the type is a pick list or cascade pick list, the matching subtype is built so that
            // its extra properties can be filled.
            if (!string.IsNullOrEmpty(dataReader["DataViewField_TypeID"].ToString()))
            {
                // Enum.ToObject accepts the boxed integer column directly, so the provider's
                // integer type does not need converting first.
                FieldType fieldType = (FieldType)Enum.ToObject(typeof(FieldType), dataReader["DataViewField_TypeID"]);
                if (fieldType.Equals(FieldType.PickupList))
                {
                    // The cast holds because the helper fills in and returns the same instance it
                    // was given.
                    PickupListMetaData pickupList = (PickupListMetaData)GetDataViewFieldMetaDataDetailsFromReader(new PickupListMetaData(), dataReader);
                    // A null IsMultiLine column reads as false.
                    pickupList.IsMultiLine = (!string.IsNullOrEmpty(dataReader["FieldProperties_IsMultiLine"].ToString())
                                              && Convert.ToBoolean(dataReader["FieldProperties_IsMultiLine"], CultureInfo.InvariantCulture));
                    // The subtype object is returned as its base type, and callers that need
                    // pick-list data can test for it with as.
                    return pickupList;
                }
                if (fieldType.Equals(FieldType.CascadePickupList))
                {
                    CascadePickupListMetaData cascadePickupList = (CascadePickupListMetaData)GetDataViewFieldMetaDataDetailsFromReader(new CascadePickupListMetaData(), dataReader);
                    // A null ControlFieldID becomes an empty string, since DBNull.ToString()
                    // returns an empty string.
                    cascadePickupList.ControlFieldId = dataReader["FieldProperties_ControlFieldID"].ToString();
                    // A NULL IsMultiLine column reads as false, the same as for a plain pick list.
                    cascadePickupList.IsMultiLine = (!string.IsNullOrEmpty(dataReader["FieldProperties_IsMultiLine"].ToString())
                                                     && Convert.ToBoolean(dataReader["FieldProperties_IsMultiLine"], CultureInfo.InvariantCulture));
                    return cascadePickupList;
                }
                // Any other type, including numbers with no named FieldType member, gets the base
                // class.
                return GetDataViewFieldMetaDataDetailsFromReader(new DataViewFieldMetaData(), dataReader);
            }
            // Null is returned only when the type column is NULL or empty.
            return null;
        }

        /// <summary>
        /// get data view field metadata details from reader
        /// </summary>
        /// <param name="dataViewFieldMetaData">dataViewFieldMetaData</param>
        /// <param name="dataReader">dataReader</param>
        /// <returns>data view field metadata</returns>
        private static DataViewFieldMetaData GetDataViewFieldMetaDataDetailsFromReader(DataViewFieldMetaData dataViewFieldMetaData, IDataReader dataReader)
        {
            // Each column is checked through ToString(). A DBNull column gives an empty string, so
            // null columns leave the object's default values untouched. The reader must expose
            // every column named here, which is why the queries select FDP.* or DFP.*.
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_FieldName"].ToString()))
            {
                dataViewFieldMetaData.DisplayName = dataReader["FieldProperties_FieldName"].ToString();
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_Description"].ToString()))
            {
                dataViewFieldMetaData.Description = dataReader["FieldProperties_Description"].ToString();
            }

            if (!string.IsNullOrEmpty(dataReader["DataViewField_TypeID"].ToString()))
            {
                // FieldType is read again here, so the base object gets it too, not only the
                // subtypes CreateField picks out.
                dataViewFieldMetaData.FieldType = (FieldType)Enum.ToObject(typeof(FieldType), dataReader["DataViewField_TypeID"]);
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_IsVisible"].ToString()))
            {
                // Flags are converted with Convert.ToBoolean, so a stored bit 1 reads as true and
                // 0 as false.
                dataViewFieldMetaData.IsVisible = Convert.ToBoolean(dataReader["FieldProperties_IsVisible"], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_IsEditable"].ToString()))
            {
                dataViewFieldMetaData.IsEditable = Convert.ToBoolean(dataReader["FieldProperties_IsEditable"], CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_Ordinal"].ToString()))
            {
                // Ordinal stays at its default when the left join found no properties row.
                dataViewFieldMetaData.Ordinal = Convert.ToInt32(dataReader["FieldProperties_Ordinal"], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_IsMandatory"].ToString()))
            {
                dataViewFieldMetaData.IsMandatory = Convert.ToBoolean(dataReader["FieldProperties_IsMandatory"], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_RegExpression"].ToString()))
            {
                dataViewFieldMetaData.RegularExpression = dataReader["FieldProperties_RegExpression"].ToString();
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_MaxLength"].ToString()))
            {
                dataViewFieldMetaData.MaxLength = Convert.ToInt32(dataReader["FieldProperties_MaxLength"], CultureInfo.InvariantCulture);
            }

            // TenantID stays null when the left join found no properties row; GetDataViewMetaData
            // relies on that to let a row with tenant properties replace a bare one.
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_TenantID"].ToString()))
            {
                dataViewFieldMetaData.TenantID = dataReader["FieldProperties_TenantID"].ToString();
            }

            if (!string.IsNullOrEmpty(dataReader["FieldProperties_PickupListID"].ToString()))
            {
                dataViewFieldMetaData.PickupListId = dataReader["FieldProperties_PickupListID"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_CreatedOn"].ToString()))
            {
                // A datetime column converts directly; the current culture would only matter if
                // the value came back as text.
                dataViewFieldMetaData.CreatedOn = Convert.ToDateTime(dataReader["FieldProperties_CreatedOn"]);
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_CreatedBy"].ToString()))
            {
                dataViewFieldMetaData.CreatedBy = dataReader["FieldProperties_CreatedBy"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_UpdatedOn"].ToString()))
            {
                dataViewFieldMetaData.UpdatedOn = Convert.ToDateTime(dataReader["FieldProperties_UpdatedOn"]);
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_UpdatedBy"].ToString()))
            {
                dataViewFieldMetaData.UpdatedBy = dataReader["FieldProperties_UpdatedBy"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_ViewDataName"].ToString()))
            {
                dataViewFieldMetaData.ViewDataName = dataReader["FieldProperties_ViewDataName"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_DefaultValue"].ToString()))
            {
                dataViewFieldMetaData.DefaultValue = dataReader["FieldProperties_DefaultValue"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["FieldProperties_IsHidden"].ToString()))
            {
                dataViewFieldMetaData.IsHidden = Convert.ToBoolean(dataReader["FieldProperties_IsHidden"], CultureInfo.InvariantCulture);
            }

            // Returns the same instance it was given, which is why CreateField can cast the result
            // back to the subtype.
            return dataViewFieldMetaData;
        }
    }
}

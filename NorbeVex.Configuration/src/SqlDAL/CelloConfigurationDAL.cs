/*
 * Reads the base, tenant-independent configuration: modules, features, privileges, usages, data
 * views, entities, entity fields and entity privileges. Each comes back as a dictionary or list
 * keyed by its code or id. Each public method opens a Database through CelloDbFactory with the
 * single name from GetConnectionStringName, builds a text command, reads rows with a data reader
 * and maps each row through a private helper. Lists of codes go through AddInParameters, which
 * adds one numbered parameter per value to the same command and returns their names for an IN
 * clause, so it must run on the command that is then executed. Most queries keep only active rows
 * or rows whose tenant id is null, and no state is kept between calls.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Sql;
using System.Text;
using System.Data;
using NorbeVex.Library.DataAccessLayer;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using NorbeVex.Library.Helpers;
using NorbeVex.Configuration.DAL;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ViewManagement;
using DataView = NorbeVex.Model.ViewManagement.DataView;
#endregion
namespace NorbeVex.Configuration.SqlDAL
{
    /// <summary>
    /// Has no fields; each call builds its own Database and command, so instances hold nothing
    /// between calls.
    /// </summary>
    internal class CelloConfigurationDAL : ICelloConfigurationDAL
    {
        #region ICelloConfigurationDAL Members


        /// <summary>
        /// Gets the module and its dependent Details
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Module> GetAllModules()
        {
            // Keyed by Module_Code; if two active rows share a code, the first one read is kept
            // and later ones are dropped.
            Dictionary<string, Module> modules = new Dictionary<string, Module>();

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // Only rows with module_status = 1 are read; this table has no tenant filter here.
            dbCommand.CommandText = "Select * from modules where module_status=1";
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    Module moduleDetail = GetModuleDetailsFromReader(dbDataReader);
                    if (!modules.ContainsKey(moduleDetail.ModuleCode))
                        modules.Add(moduleDetail.ModuleCode, moduleDetail);
                }
            }
            return modules;
        }

        /// <summary>
        /// Runs one query per entry of moduleId and returns a map from each given module id to its
        /// active features keyed by Feature_Code. A module with no active features still gets an
        /// empty inner dictionary.
        /// </summary>
        public Dictionary<string, Dictionary<string, Feature>> GetFeatureByModuleIds(string[] moduleId)
        {
            Dictionary<string, Dictionary<string, Feature>> features = new Dictionary<string, Dictionary<string, Feature>>();
            foreach (string key in moduleId)
            {
                Dictionary<string, Feature> value = new Dictionary<string, Feature>();
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // The module id is bound as a parameter, and a fresh Database and command are made
                // for each id.
                dbCommand.CommandText = " Select * from Features where Feature_ModuleCode=@moduleId and Feature_status=1";
                dbCommand.CommandType = CommandType.Text;
                DbParameter prm = db.DbProviderFactory.CreateParameter();
                prm.ParameterName = "@moduleId";
                prm.Value = key;
                dbCommand.Parameters.Add(prm);
                using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
                {
                    while (dbDataReader.Read())
                    {
                        Feature featureDetail = GetFeatureDetailsFromReader(dbDataReader);
                        // Within one module, a repeated feature code keeps the first row read.
                        if (!value.ContainsKey(featureDetail.FeatureCode))
                            value.Add(featureDetail.FeatureCode, featureDetail);
                    }
                }
                // Dictionary.Add throws ArgumentException if the same module id appears twice in
                // the input array, so ids must be distinct; for {"M1","M1"} the second pass fails
                // after its query has run.
                features.Add(key, value);
            }

            return features;
        }

        public Dictionary<string, Privilege> GetPrivilegeDetailsByFeatureIds(string[] featureIds)
        {
            Dictionary<string, Privilege> privilegeDetails = new Dictionary<string, Privilege>();
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            // AddInParameters runs while the text is being built, so its numbered parameters are
            // already on dbCommand when the command executes. For featureIds {"F1","F2"} the
            // clause reads in (@featureId0,@featureId1). Only active links to active privileges
            // with a null tenant id are returned.
            dbCommand.CommandText = "select P.* from Privileges as P inner join FeaturePrivileges as FP on FP.FeaturePrivileges_PrivilegeCode = "
            + "P.Privilege_ID and FP.FeaturePrivileges_FeatureCode in (" + AddInParameters(db, dbCommand, "@featureId", featureIds) + ") and FP.FeaturePrivileges_Status = 1"
            + " and P.Privilege_Status = 1 AND P.Privilege_TenantId IS NULL";
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    Privilege privilege = GetPrivilegeDetailsFromReader(dbDataReader);
                    // A privilege linked to several of the requested features comes back once per
                    // link; only the first row per Privilege_ID is kept.
                    if (!privilegeDetails.ContainsKey(privilege.Id))
                        privilegeDetails.Add(privilege.Id, privilege);
                }
            }
            return privilegeDetails;
        }

        /// <summary>
        /// Unlike GetFeatureByModuleIds, this issues a single query for all modules and groups the
        /// rows afterwards, so a module with no active usage has no entry in the result.
        /// </summary>
        public Dictionary<string, Dictionary<string, Usage>> GetUsageByModuleIds(string[] moduleIds)
        {
            Dictionary<string, Dictionary<string, Usage>> usages = new Dictionary<string, Dictionary<string, Usage>>();

            // Database object
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            // Command object
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // SQL Query 
            string query = " Select * from Usage INNER JOIN UsageType on UsageType_Code=Usage_UsageTypeCode";

            // Where Module code in (******)
            query += " where Usage_ModuleCode in (" + AddInParameters(db, dbCommand, "@moduleId", moduleIds) + ") and Usage_Status = 1";

            dbCommand.CommandText = query;
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    Usage usage = GetUsageDetailsFromReader(dbDataReader);

                    // Rows are grouped under Usage_ModuleCode. Add on the inner dictionary throws
                    // if two active usages in one module share a Usage_Code.
                    if (usages.ContainsKey(usage.UsageModuleCode))
                        usages[usage.UsageModuleCode].Add(usage.UsageCode, usage);
                    else
                        usages.Add(usage.UsageModuleCode, new Dictionary<string, Usage> { { usage.UsageCode, usage } });
                }
            }
            return usages;
        }

        /// <summary>
        /// Returns base data views linked to any of the given features, ordered by main entity.
        /// DISTINCT removes the repeats the join would give for a view linked to more than one
        /// requested feature.
        /// </summary>
        public List<DataView> GetDataViews(List<string> featureCodes)
        {
            List<DataView> dataViews = new List<DataView>();
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = "SELECT DISTINCT DataView_ID, DataView_DataViewID, DataView_Name, DataView_Description, DataView_MainEntity, DataView_TenantId FROM DataView AS DV INNER JOIN DataViewFeature AS DVF ON DV.DataView_ID = DVF.DataViewFeature_DataViewID WHERE DV.DataView_TenantId IS NULL AND DVF.DataViewFeature_FeatureCode in (" + AddInParameters(db, dbCommand, "@featureCode", featureCodes) + ") ORDER BY DV.DataView_MainEntity";
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    DataView item = new DataView
                    {
                        ID = Convert.ToInt32(dbDataReader["DataView_ID"], CultureInfo.InvariantCulture),
                        DataViewID = Convert.ToString(dbDataReader["DataView_DataViewID"], CultureInfo.InvariantCulture)
                    };
                    // The ordinals 2 to 5 match Name, Description, MainEntity and TenantId in the
                    // explicit column list above; a null column leaves the property unset.
                    if (!dbDataReader.IsDBNull(2))
                        item.Name = Convert.ToString(dbDataReader["DataView_Name"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(3))
                        item.Description = Convert.ToString(dbDataReader["DataView_Description"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(4))
                        item.MainEntity = Convert.ToString(dbDataReader["DataView_MainEntity"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(5))
                        item.TenantId = Convert.ToString(dbDataReader["DataView_TenantId"], CultureInfo.InvariantCulture);

                    dataViews.Add(item);
                }
            }
            return dataViews;
        }
        /// <summary>
        /// Same row mapping as GetDataViews, but over every base data view and keyed by
        /// DataView_DataViewID. Add throws if two base views share that id.
        /// </summary>
        public Dictionary<string, DataView> GetAllDataViews()
        {
            var dataViews = new Dictionary<string, NorbeVex.Model.ViewManagement.DataView>();
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // Only base views with a null tenant id are loaded.
            dbCommand.CommandText = "SELECT * FROM DataView WHERE DataView_TenantId IS NULL";
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    DataView item = new DataView
                    {
                        ID = Convert.ToInt32(dbDataReader["DataView_ID"], CultureInfo.InvariantCulture),
                        DataViewID = Convert.ToString(dbDataReader["DataView_DataViewID"], CultureInfo.InvariantCulture)
                    };
                    // Because this query selects *, these ordinal checks depend on the DataView
                    // table's own column order placing Name, Description, MainEntity and TenantId
                    // at positions 2 to 5.
                    if (!dbDataReader.IsDBNull(2))
                        item.Name = Convert.ToString(dbDataReader["DataView_Name"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(3))
                        item.Description = Convert.ToString(dbDataReader["DataView_Description"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(4))
                        item.MainEntity = Convert.ToString(dbDataReader["DataView_MainEntity"], CultureInfo.InvariantCulture);
                    if (!dbDataReader.IsDBNull(5))
                        item.TenantId = Convert.ToString(dbDataReader["DataView_TenantId"], CultureInfo.InvariantCulture);

                    dataViews.Add(item.DataViewID, item);
                }
            }
            return dataViews;
        }
        /// <summary>
        /// Both overloads share GetAllEntityMetaDatas; passing an array limits the result to
        /// entities linked to those features.
        /// </summary>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaData(string[] featureIds)
        {
            return GetAllEntityMetaDatas(featureIds);
        }

        /// <summary>
        /// Passing null drops the feature filter, so every active base entity with an active
        /// feature-privilege link is returned.
        /// </summary>
        public Dictionary<string, EntityMetaData> GetAllEntityMetaData()
        {
            return GetAllEntityMetaDatas(null);
        }

        /// <summary>
        /// Returns the active base fields of the given entities, grouped by EntityFields_EntityId
        /// and then by field id. Unlike GetBaseFields, the select includes the entity id column so
        /// that rows can be grouped.
        /// </summary>
        public Dictionary<string, Dictionary<string, EntityFieldMetaData>> GetBaseFieldsForEntities(string[] entityNames)
        {
            var objFieldMetaData = new Dictionary<string, Dictionary<string, EntityFieldMetaData>>();

            var db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var dbCommand = db.DbProviderFactory.CreateCommand();
            var sbQuery = new StringBuilder();
            sbQuery.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,");
            sbQuery.Append("EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId,EntityFields_EntityId");
            // The IN list holds @entityName0, @entityName1 and so on, and @Status is added after
            // them; all are matched by name.
            sbQuery.Append(" FROM EntityFields WHERE EntityFields_EntityId IN(" + AddInParameters(db, dbCommand, "@entityName", entityNames) + ") and EntityFields_TenantId is null and EntityFields_Status=@Status");

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            var prm = db.DbProviderFactory.CreateParameter();
            prm.ParameterName = "@Status";
            prm.Value = true;
            dbCommand.Parameters.Add(prm);
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    var item = new EntityFieldMetaData
                    {
                        EntityFieldIdentifier = DbHelper.ToNullableString(dbDataReader, "EntityFields_Id"),
                        EntityId = DbHelper.ToNullableString(dbDataReader, "EntityFields_EntityId"),
                        Name = DbHelper.ToNullableString(dbDataReader, "EntityFields_Name"),
                        TypeID = DbHelper.ToNullableString(dbDataReader, "EntityFields_DataFieldTypeID"),
                        ValidationRegEx = DbHelper.ToNullableString(dbDataReader, "EntityFields_validationRegEx"),
                        IsUnique = DbHelper.ToBool(dbDataReader, "EntityFields_IsUnique"),
                        AvailableInMainSchema = DbHelper.ToBool(dbDataReader, "EntityFields_AvailableInMainSchema"),
                        PickupListId = DbHelper.ToNullableString(dbDataReader, "EntityFields_PickUpListId"),
                        Length = dbDataReader["EntityFields_Length"] is System.DBNull ? 0 : DbHelper.ToInt(dbDataReader, "EntityFields_Length"),
                        TenantId = DbHelper.ToNullableString(dbDataReader, "EntityFields_TenantId"),
                        MappedColumnName = DbHelper.ToNullableString(dbDataReader, "EntityFields_MappedColumnName"),
                        ReferenceEntityId = DbHelper.ToNullableString(dbDataReader, "EntityFields_ReferenceEntityId")
                    };

                    // The inner entry is first added as null if absent and then overwritten, so a
                    // repeated field id within one entity keeps the last row read instead of
                    // throwing.
                    if (!objFieldMetaData.ContainsKey(item.EntityId))
                        objFieldMetaData.Add(item.EntityId, new Dictionary<string, EntityFieldMetaData>());
                    if (!objFieldMetaData[item.EntityId].ContainsKey(item.EntityFieldIdentifier))
                        objFieldMetaData[item.EntityId].Add(item.EntityFieldIdentifier, null);
                    objFieldMetaData[item.EntityId][item.EntityFieldIdentifier] = item;

                }
            }
            return objFieldMetaData;
        }

        /// <summary>
        /// Returns the active base fields of one entity keyed by field id. The query and read run
        /// inside the delegate given to DbHelper.SuppressTransaction. The dictionary filled by that
        /// delegate is returned once the call completes.
        /// </summary>
        public Dictionary<string, EntityFieldMetaData> GetBaseFields(string entityName)
        {
            var dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();

            DbHelper.SuppressTransaction(() =>
                {
                    var db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                    var sbQuery = new StringBuilder();
                    sbQuery.Append("SELECT EntityFields_Id , EntityFields_Name, EntityFields_DataFieldTypeId ,EntityFields_ValidationRegEx, EntityFields_IsUnique,EntityFields_AvailableInMainSchema,EntityFields_PickUpListId,EntityFields_Length,EntityFields_TenantId,EntityFields_MappedColumnName,EntityFields_ReferenceEntityId");
                    sbQuery.Append(" FROM " + " EntityFields WHERE EntityFields_EntityId = @EntityName and EntityFields_TenantId is null and EntityFields_Status=@Status");

                    DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                    dbCommand.CommandText = sbQuery.ToString();
                    dbCommand.CommandType = CommandType.Text;
                    DbParameter prm = db.DbProviderFactory.CreateParameter();
                    prm.ParameterName = "@EntityName";
                    prm.Value = entityName;
                    dbCommand.Parameters.Add(prm);
                    prm = db.DbProviderFactory.CreateParameter();
                    prm.ParameterName = "@Status";
                    prm.Value = true;
                    dbCommand.Parameters.Add(prm);
                    using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
                    {
                        while (dbDataReader.Read())
                        {
                            EntityFieldMetaData objEntityFieldMetaData;

                            objEntityFieldMetaData = new EntityFieldMetaData();
                            // Columns are read by ordinal, so positions 0 to 10 must stay in step
                            // with the select list above. Null text columns become empty strings,
                            // null flags become false and a null length becomes 0.
                            objEntityFieldMetaData.EntityFieldIdentifier = dbDataReader.IsDBNull(0) ? string.Empty : dbDataReader[0].ToString();
                            objEntityFieldMetaData.Name = dbDataReader.IsDBNull(1) ? string.Empty : dbDataReader[1].ToString();
                            objEntityFieldMetaData.TypeID = dbDataReader.IsDBNull(2) ? string.Empty : dbDataReader[2].ToString();
                            objEntityFieldMetaData.ValidationRegEx = dbDataReader.IsDBNull(3) ? string.Empty : dbDataReader[3].ToString();
                            objEntityFieldMetaData.IsUnique = !dbDataReader.IsDBNull(4) ? dbDataReader.GetBoolean(4) : false;
                            objEntityFieldMetaData.AvailableInMainSchema = !dbDataReader.IsDBNull(5) ? dbDataReader.GetBoolean(5) : false;
                            objEntityFieldMetaData.PickupListId = dbDataReader.IsDBNull(6) ? string.Empty : dbDataReader[6].ToString();
                            objEntityFieldMetaData.Length = !dbDataReader.IsDBNull(7) ? dbDataReader.GetInt32(7) : 0;
                            objEntityFieldMetaData.TenantId = dbDataReader.IsDBNull(8) ? string.Empty : dbDataReader[8].ToString();
                            objEntityFieldMetaData.MappedColumnName = dbDataReader.IsDBNull(9) ? string.Empty : dbDataReader[9].ToString();
                            // ReferenceEntityId has no null check; DBNull.ToString() yields an
                            // empty string, so a null column still ends up empty.
                            objEntityFieldMetaData.ReferenceEntityId = dbDataReader[10].ToString();
                            // Add throws if the same field id is read twice for this entity.
                            dicEntityFieldMetaData.Add(objEntityFieldMetaData.EntityFieldIdentifier, objEntityFieldMetaData);
                        }
                    }
                });
            return dicEntityFieldMetaData;
        }

        /// <summary>
        /// Returns the base display properties of every field in one data view, keyed by
        /// DataViewField_FieldID. Field rows are joined to their property rows with a null tenant
        /// id, and CreateField picks the metadata subtype from the field's type id.
        /// </summary>
        public Dictionary<string, DataViewFieldMetaData> GetDataViewFieldDefaultValues(int dataViewId)
        {
            Dictionary<string, DataViewFieldMetaData> objDataViewFieldDefaultValues = new Dictionary<string, DataViewFieldMetaData>();

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT DF.DataViewField_ID, DF.DataViewField_FieldID,DF.DataViewField_IsFixed,");
            sbQuery.Append(" DFP.*, DF.DataViewField_TypeID FROM DataViewFields AS DF ");
            sbQuery.Append(" INNER JOIN DataViewFieldProperties AS DFP ON DF.DataViewField_ID = DFP.FieldProperties_FieldID");
            sbQuery.Append(" WHERE DFP.FieldProperties_TenantID IS NULL AND DF.DataViewField_DataViewID = @dataViewId");

            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sbQuery.ToString();
            cmd.CommandType = CommandType.Text;
            DbParameter prm = db.DbProviderFactory.CreateParameter();
            prm.ParameterName = "@dataViewId";
            prm.Value = dataViewId;
            cmd.Parameters.Add(prm);
            using (IDataReader dbDataReader = db.ExecuteReader(cmd))
            {
                while (dbDataReader.Read())
                {
                    // CreateField returns null when the row has no type id. Such rows are
                    // skipped.
                    DataViewFieldMetaData dataViewFieldDefaultValues = CreateField(dbDataReader);
                    if (dataViewFieldDefaultValues == null)
                        continue;
                    // ID, FieldID and IsFixed come from DataViewFields and are set after
                    // CreateField has filled the property columns.
                    dataViewFieldDefaultValues.ID = Convert.ToInt32(dbDataReader["DataViewField_ID"]);
                    dataViewFieldDefaultValues.FieldID = Convert.ToString(dbDataReader["DataViewField_FieldID"]);
                    // IsFixed is assigned only when the column is not null, because
                    // DBNull.ToString() is empty; otherwise the object's own default stays.
                    if (!string.IsNullOrEmpty(dbDataReader["DataViewField_IsFixed"].ToString()))
                        dataViewFieldDefaultValues.IsFixed = Convert.ToBoolean(dbDataReader["DataViewField_IsFixed"]);
                    // Add throws on a second row with the same field id, for example when one
                    // field joins to more than one base property row.
                    objDataViewFieldDefaultValues.Add(dataViewFieldDefaultValues.FieldID, dataViewFieldDefaultValues);
                }
            }
            return objDataViewFieldDefaultValues;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Configuration.ConfigurationManager.get_ConnectionStrings")]
        private static string GetConnectionStringName()
        {
            // Every query here passes this one connection string name to
            // CelloDbFactory.CreateDataBase.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Adds one command parameter per value and returns the parameter list for an IN clause.
        /// </summary>
        private static string AddInParameters(Database db, DbCommand dbCommand, string prefix, IEnumerable<string> values)
        {
            // Builds parameter names from the prefix and a running index. For prefix "@moduleId"
            // and values {"A", null, "C"} it adds @moduleId0 = "A", @moduleId1 = "" and @moduleId2
            // = "C", and returns "@moduleId0,@moduleId1,@moduleId2". Only the names go into the
            // SQL text, never the values.
            List<string> names = new List<string>();
            // values must not be null, because foreach over a null reference throws;
            // GetAllEntityMetaDatas checks for null before calling.
            foreach (string value in values)
            {
                DbParameter prm = db.DbProviderFactory.CreateParameter();
                prm.ParameterName = prefix + names.Count.ToString(CultureInfo.InvariantCulture);
                prm.Value = value ?? string.Empty;
                dbCommand.Parameters.Add(prm);
                names.Add(prm.ParameterName);
            }
            // With no values the method returns a quoted empty literal, so the caller's text
            // becomes IN ('') rather than the invalid IN ().
            if (names.Count == 0)
                return "''";
            return string.Join(",", names);
        }

        private static Module GetModuleDetailsFromReader(IDataReader moduleReader)
        {
            // Text columns use ToString(), so a null column becomes an empty string rather than
            // null.
            Module moduleDetail = new Module
            {
                ModuleCode = moduleReader["Module_Code"].ToString(),
                ModuleName = moduleReader["Module_Name"].ToString(),
                CreatedBy = moduleReader["Module_CreatedBy"].ToString(),
                UpdatedBy = moduleReader["Module_UpdatedBy"].ToString()
            };
            // Optional columns are checked through their text form: DBNull gives an empty string,
            // so a null ServiceCode or date leaves the property at its default.
            if (!string.IsNullOrEmpty(moduleReader["Module_ServiceCode"].ToString()))
                moduleDetail.ServiceCode = moduleReader["Module_ServiceCode"].ToString();
            if (!string.IsNullOrEmpty(moduleReader["Module_CreatedOn"].ToString()))
                moduleDetail.CreatedOn = Convert.ToDateTime(moduleReader["Module_CreatedOn"]);
            if (!string.IsNullOrEmpty(moduleReader["Module_UpdatedOn"].ToString()))
                moduleDetail.UpdatedOn = Convert.ToDateTime(moduleReader["Module_UpdatedOn"]);
            // Status is converted without a null check, so the column must hold a value.
            moduleDetail.Status = Convert.ToBoolean(moduleReader["Module_Status"]);
            return moduleDetail;
        }

        private static Feature GetFeatureDetailsFromReader(IDataReader featureReader)
        {
            // Status is set in the initializer, and only the two dates are treated as optional.
            Feature featureDetail = new Feature
            {
                FeatureCode = featureReader["Feature_Code"].ToString(),
                FeatureName = featureReader["Feature_Name"].ToString(),
                FeatureModuleCode = featureReader["Feature_ModuleCode"].ToString(),
                CreatedBy = featureReader["Feature_CreatedBy"].ToString(),
                UpdatedBy = featureReader["Feature_UpdatedBy"].ToString(),
                Status = Convert.ToBoolean(featureReader["Feature_Status"])
            };
            if (!string.IsNullOrEmpty(featureReader["Feature_CreatedOn"].ToString()))
                featureDetail.CreatedOn = Convert.ToDateTime(featureReader["Feature_CreatedOn"]);
            if (!string.IsNullOrEmpty(featureReader["Feature_UpdatedOn"].ToString()))
                featureDetail.UpdatedOn = Convert.ToDateTime(featureReader["Feature_UpdatedOn"]);
            return featureDetail;
        }

        private static Privilege GetPrivilegeDetailsFromReader(IDataReader dataReader)
        {
            // CreatedOn is converted directly and so must be present; UpdatedOn is optional and
            // stays at its default when null.
            Privilege privilegeDetail = new Privilege
            {
                Id = dataReader["Privilege_ID"].ToString(),
                Name = dataReader["Privilege_Name"].ToString(),
                Description = dataReader["Privilege_Description"].ToString(),
                BasePrivilege = dataReader["Privilege_BasePrivilege"].ToString(),
                CreatedBy = dataReader["Privilege_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["Privilege_CreatedOn"])
            };
            if (!string.IsNullOrEmpty(dataReader["Privilege_UpdatedOn"].ToString()))
                privilegeDetail.UpdatedOn = Convert.ToDateTime(dataReader["Privilege_UpdatedOn"]);
            privilegeDetail.UpdatedBy = dataReader["Privilege_UpdatedBy"].ToString();
            privilegeDetail.Status = Convert.ToBoolean(dataReader["Privilege_Status"]);
            return privilegeDetail;
        }

        /// <summary>
        /// Maps one Entity row. Both connection-name properties fall back to
        /// "ApplicationConnectionString" when their columns are null, so they are never null.
        /// </summary>
        private static EntityMetaData GetEntityMetaDataFromReader(IDataReader dbDataReader)
        {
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
                UpdatedOn = DbHelper.ToDateTime(dbDataReader, "Entity_UpdatedOn")
            };
        }

        /// <summary>
        /// Shared body of both GetAllEntityMetaData overloads. Because of the join, an entity
        /// appears once per active feature-privilege link; only the first row per Entity_ID is
        /// kept.
        /// </summary>
        private static Dictionary<string, EntityMetaData> GetAllEntityMetaDatas(string[] featureIds)
        {
            Dictionary<string, EntityMetaData> entityMetaDataList = new Dictionary<string, EntityMetaData>();

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append("SELECT *");
            sbQuery.Append(" FROM Entity ");
            sbQuery.Append(" INNER JOIN EntityFeaturePrivilege on EntityFeaturePrivilege_EntityId = Entity_ID");
            // @Status is named twice in the text, so one parameter serves both status conditions.
            sbQuery.Append(" where Entity_Status = @Status and EntityFeaturePrivilege_Status=@Status and Entity_TenantId is Null");
            // A null or empty array adds no feature clause at all, which widens the result instead
            // of emptying it.
            if (featureIds != null && featureIds.Length > 0)
                sbQuery.Append(" and EntityFeaturePrivilege_FeatureCode in (" + AddInParameters(db, dbCommand, "@featureId", featureIds) + ")");

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbParameter prm = db.DbProviderFactory.CreateParameter();
            prm.ParameterName = "@Status";
            prm.Value = true;
            dbCommand.Parameters.Add(prm);
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                while (dbDataReader.Read())
                {
                    EntityMetaData entityIdentifiers = GetEntityMetaDataFromReader(dbDataReader);

                    if (!entityMetaDataList.ContainsKey(entityIdentifiers.EntityIdentifier))
                        entityMetaDataList.Add(entityIdentifiers.EntityIdentifier, entityIdentifiers);
                }
            }

            return entityMetaDataList;
        }

        /// <summary>
        /// Returns active base entity privileges for the given entity ids, grouped by entity and
        /// then by privilege id. The result is built and returned inside the using block, so the
        /// reader is disposed after the return value is produced.
        /// </summary>
        public Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds)
        {
            var db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var dbCommand = db.DbProviderFactory.CreateCommand();
            // Only active links with a null tenant id are read, for any of the given entity ids.
            dbCommand.CommandText = "Select * from EntityPrivileges where EntityId in (" + AddInParameters(db, dbCommand, "@entityId", entityIds) + ") and Status=1 and EntityPrivileges_TenantId is Null";
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dbDataReader = db.ExecuteReader(dbCommand))
            {
                var entityPrivilegeList = new Dictionary<string, Dictionary<string, EntityPrivilege>>();
                while (dbDataReader.Read())
                {
                    EntityPrivilege entityPrivilege = GetEntityPrivilegeDetailsFromReader(dbDataReader);
                    if (!entityPrivilegeList.ContainsKey(entityPrivilege.EntityId))
                        entityPrivilegeList.Add(entityPrivilege.EntityId, new Dictionary<string, EntityPrivilege>());
                    // As in GetBaseFieldsForEntities, the entry is created as null and then
                    // overwritten, so the last row for an entity and privilege pair wins.
                    if (!entityPrivilegeList[entityPrivilege.EntityId].ContainsKey(entityPrivilege.PrivilegeId))
                        entityPrivilegeList[entityPrivilege.EntityId].Add(entityPrivilege.PrivilegeId, null);
                    entityPrivilegeList[entityPrivilege.EntityId][entityPrivilege.PrivilegeId] = entityPrivilege;
                }
                return entityPrivilegeList;
            }
        }

        /// <summary>
        /// Column names here carry no table prefix, unlike the other mappers. Text columns become
        /// empty when null, AddedOn and EditedOn are optional dates, and Status must be present.
        /// </summary>
        private static EntityPrivilege GetEntityPrivilegeDetailsFromReader(IDataReader entityPrivilegeReader)
        {
            EntityPrivilege privilegeDetail = new EntityPrivilege
            {
                Id = entityPrivilegeReader["EntityPrivilegesID"].ToString(),
                EntityId = entityPrivilegeReader["EntityID"].ToString(),
                PrivilegeId = entityPrivilegeReader["PrivilegeID"].ToString(),
                CreatedBy = entityPrivilegeReader["AddedBy"].ToString()
            };

            // The audit columns AddedBy, AddedOn, EditedBy and EditedOn map onto CreatedBy,
            // CreatedOn, UpdatedBy and UpdatedOn.
            if (!string.IsNullOrEmpty(entityPrivilegeReader["AddedOn"].ToString()))
                privilegeDetail.CreatedOn = Convert.ToDateTime(entityPrivilegeReader["AddedOn"]);

            privilegeDetail.UpdatedBy = entityPrivilegeReader["EditedBy"].ToString();
            if (!string.IsNullOrEmpty(entityPrivilegeReader["EditedOn"].ToString()))
                privilegeDetail.UpdatedOn = Convert.ToDateTime(entityPrivilegeReader["EditedOn"]);
            privilegeDetail.Status = Convert.ToBoolean(entityPrivilegeReader["Status"], CultureInfo.InvariantCulture);
            return privilegeDetail;

        }

        /// <summary>
        /// Sets the Data View Field Values from the Data Reader, and returns the single instance.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private static DataViewFieldMetaData CreateField(IDataReader dataReader)
        {
            // A null DataViewField_TypeID gives empty text, and the method then returns null.
            if (!string.IsNullOrEmpty(dataReader["DataViewField_TypeID"].ToString()))
            {
                // The raw column value is turned into FieldType by number; Enum.ToObject also
                // converts a value that has no named member.
                FieldType type = (FieldType)Enum.ToObject(typeof(FieldType), dataReader["DataViewField_TypeID"]);

                // Pick-up list fields get PickupListMetaData so that IsMultiLine can be set. The
                // shared helper fills the common properties and returns the same instance, which
                // makes the cast back valid.
                if (type.Equals(FieldType.PickUpList))
                {
                    PickupListMetaData fieldData;
                    fieldData = (PickupListMetaData)GetDataViewFieldMetaDataDetailsFromReader(new PickupListMetaData(), dataReader);
                    // IsMultiLine is false when the column is null and otherwise takes the
                    // column's boolean value.
                    fieldData.IsMultiLine = (!String.IsNullOrEmpty(dataReader["FieldProperties_IsMultiLine"].ToString()))
                        && Convert.ToBoolean(dataReader["FieldProperties_IsMultiLine"]);
                    return fieldData;
                }

                if (type.Equals(FieldType.CascadePickUpList))
                {
                    CascadePickupListMetaData fieldData;
                    fieldData = (CascadePickupListMetaData)GetDataViewFieldMetaDataDetailsFromReader(new CascadePickupListMetaData(), dataReader);
                    // Cascading lists also carry the id of the controlling field; a null column
                    // gives an empty string.
                    fieldData.ControlFieldId = dataReader["FieldProperties_ControlFieldID"].ToString();
                    fieldData.IsMultiLine = (!String.IsNullOrEmpty(dataReader["FieldProperties_IsMultiLine"].ToString()))
                        && Convert.ToBoolean(dataReader["FieldProperties_IsMultiLine"]);
                    return fieldData;
                }

                // Every other field type uses the base class.
                return GetDataViewFieldMetaDataDetailsFromReader(new DataViewFieldMetaData(), dataReader);
            }

            return null;
        }

        /// <summary>
        /// Fills the shared properties on the instance passed in and returns that same instance, so
        /// CreateField can pass a subtype and cast the result back. FieldType is read again from
        /// DataViewField_TypeID here through DbHelper.ToEnum.
        /// </summary>
        private static DataViewFieldMetaData GetDataViewFieldMetaDataDetailsFromReader(DataViewFieldMetaData dataViewFieldMetaData, IDataReader dataReader)
        {
            dataViewFieldMetaData.EntityFieldIdentifier = DbHelper.ToNullableString(dataReader, "DataViewField_FieldID");
            dataViewFieldMetaData.DisplayName = DbHelper.ToNullableString(dataReader, "FieldProperties_FieldName");
            // Description is read with ToString(), so a null column becomes an empty string.
            dataViewFieldMetaData.Description = dataReader["FieldProperties_Description"].ToString();
            dataViewFieldMetaData.FieldType = DbHelper.ToEnum<FieldType>(dataReader, "DataViewField_TypeID");
            dataViewFieldMetaData.IsVisible = DbHelper.ToBool(dataReader, "FieldProperties_IsVisible");
            dataViewFieldMetaData.IsEditable = DbHelper.ToBool(dataReader, "FieldProperties_IsEditable");
            dataViewFieldMetaData.Ordinal = DbHelper.ToInt(dataReader, "FieldProperties_Ordinal");
            dataViewFieldMetaData.IsMandatory = DbHelper.ToBool(dataReader, "FieldProperties_IsMandatory");
            dataViewFieldMetaData.RegularExpression = DbHelper.ToNullableString(dataReader, "FieldProperties_RegExpression");
            dataViewFieldMetaData.MaxLength = DbHelper.ToInt(dataReader, "FieldProperties_MaxLength");
            dataViewFieldMetaData.TenantID = DbHelper.ToNullableString(dataReader, "FieldProperties_TenantID");
            dataViewFieldMetaData.PickupListId = DbHelper.ToNullableString(dataReader, "FieldProperties_PickupListID");
            dataViewFieldMetaData.CreatedOn = DbHelper.ToDateTime(dataReader, "FieldProperties_CreatedOn");
            dataViewFieldMetaData.CreatedBy = DbHelper.ToNullableString(dataReader, "FieldProperties_CreatedBy");
            dataViewFieldMetaData.UpdatedOn = DbHelper.ToDateTime(dataReader, "FieldProperties_UpdatedOn");
            dataViewFieldMetaData.UpdatedBy = DbHelper.ToNullableString(dataReader, "FieldProperties_UpdatedBy");
            return dataViewFieldMetaData;

        }

        /// <summary>
        /// Maps one row of Usage joined to UsageType; UsageTypeName comes from the joined table,
        /// and text columns read with ToString() become empty strings when null.
        /// </summary>
        private static Usage GetUsageDetailsFromReader(IDataReader usageReader)
        {
            return new Usage
            {
                UsageCode = usageReader["Usage_Code"].ToString(),
                UsageModuleCode = usageReader["Usage_ModuleCode"].ToString(),
                UsageName = usageReader["Usage_Name"].ToString(),
                UsageTypeCode = usageReader["Usage_UsageTypeCode"].ToString(),
                UsageTypeName = usageReader["UsageType_Name"].ToString(),
                Threshold = DbHelper.ToDouble(usageReader, "Usage_Threshold"),
                Status = DbHelper.ToBool(usageReader, "Usage_Status"),
                CreatedBy = usageReader["Usage_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(usageReader, "Usage_CreatedOn"),
                UpdatedBy = usageReader["Usage_UpdatedBy"].ToString(),
                UpdatedOn = DbHelper.ToDateTime(usageReader, "Usage_UpdatedOn"),
                CanGenerateInvoice = DbHelper.ToBool(usageReader, "Usage_CanGenerateInvoice")
            };
        }
        #endregion
    }
}

/*
 * Resolves column, primary-key, foreign-key, extension-field and tenant-column metadata for schema
 * tables, and builds field descriptions and value lists for a query builder. Key and column
 * lookups first ask FieldsCachingService, which returns the tables it holds and sets an out list
 * of tables still missing. Only those missing tables are fetched through IQueryEntityDAL, using
 * the connection string name of the entity metadata registered for the first table in the list;
 * non-empty results are then cached and merged in. Entity metadata and extension fields come from
 * IDataManagementService, resolved per call through ServiceLocator; the class keeps no fields or
 * state of its own. GetFieldValues sends reference fields to a table or pick list lookup and base
 * fields through an audit-field check, and each table lookup is filtered by a tenant column found
 * through GetTenantColumnName.
 */
using System;
using System.Collections.Generic;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System.Linq;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Model.GlobalVariableManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.Reporting;
using System.Data;
using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Service to perform Business activities on Fields.
    /// </summary>
    public class FieldService : IFieldService
    {
        /// <summary>
        /// Gets the ColumnRelationship MetaData of all primary keys from a given table name.
        /// </summary>
        /// <param name="tableName">The primary table column name.</param>
        /// <returns>
        /// Dictionary with key as ColumnName and the value contains the ColumnRelationship MetaData
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Exception while getting primary keys.
        /// </exception>
        public Dictionary<string, ColumnRelationshipMetaData> GetAllPrimaryKeysByTableName(string tableName)
        {
            Guard.NullOrEmpty("tableName", tableName);

            // Wraps the single name in a list so the batch method's cache and DAL path is reused.
            // The result is that table's inner dictionary, or null when the batch result is null,
            // empty or has no entry under this exact name.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> tableData = GetAllPrimaryKeysByTableNames(new List<string>() { tableName });
            if (tableData != null && tableData.Count > 0 && tableData.ContainsKey(tableName))
            {
                return tableData[tableName];
            }
            return null;
        }
        /// <summary>
        /// Gets all column names of the first given entity table,
        /// including its extended fields.
        /// </summary>
        public Dictionary<string, ColumnRelationshipMetaData> GetAllColumnNames(Dictionary<string, string> entityTables, String tenantId)
        {
            Guard.NullOrEmptyEnumerable("entityTables", entityTables);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IQueryEntityDAL dalImp = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
                // Only the first entry of entityTables is used: its value is the schema table name
                // here and its key is the entity id further down; any further entries are ignored.
                string schemaTableName = entityTables.First().Value;
                IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
                // The connection string name comes from the metadata registered for this schema
                // table under the passed tenant. Without it no DAL call can be made, so the method
                // throws before touching the database.
                EntityMetaData emd = _DataManagementService.GetEntityMetaDataForSchemaTable(schemaTableName, tenantId);
                if (emd == null || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
                {
                    throw new QueryBuilderException("Unable to resolve the entitymetadata / connectionstring for the given schema table name");
                }

                //Get Column Names
                Dictionary<string, ColumnRelationshipMetaData> columnList = dalImp.GetAllColumnNamesWithConnectionString(schemaTableName, emd.EntitySchemaTableConnectionStringName)[schemaTableName];
                //Get Primary Key Columns
                Dictionary<string, ColumnRelationshipMetaData> primaryKeyColumns = GetAllPrimaryKeysByTableName(schemaTableName);
                // Only the first primary-key column is kept, so with a composite key the table and
                // schema of that first column alone feed every extension entry below.
                ColumnRelationshipMetaData primary = null;
                if (primaryKeyColumns != null && primaryKeyColumns.Count > 0)
                {
                    if (primaryKeyColumns.First().Value != null)
                    {
                        primary = primaryKeyColumns.First().Value;
                    }
                }
                string entityId = entityTables.First().Key;
                // Each extension field of the entity is appended to the physical column list as a
                // pseudo-column whose key encodes the field.
                Dictionary<string, EntityFieldMetaData> extendedFields = _DataManagementService.GetExtendedFields(entityId, tenantId);
                foreach (var extention in extendedFields)
                {
                    // Defaults are schema "dbo" and an empty table name when no primary-key
                    // metadata was found; both depend only on primary, so every iteration gets the
                    // same values.
                    var primarySchemaName = "dbo";
                    string primaryTableName = string.Empty;
                    if (primary != null)
                    {
                        primaryTableName = primary.PrimaryTableName;
                    }
                    if (primary != null && !string.IsNullOrEmpty(primary.PrimarySchemaName))
                    {
                        primarySchemaName = primary.PrimarySchemaName;
                    }
                    ColumnRelationshipMetaData columnRelationshipMetaData = new ColumnRelationshipMetaData();
                    columnRelationshipMetaData.PrimarySchemaName = primarySchemaName;
                    columnRelationshipMetaData.PrimaryTableName = primaryTableName;
                    // Example: identifier "F1", primary table "Orders" and field name "Note" give
                    // "Extn.F1~Orders~Note"; with no primary key the middle part is empty, giving
                    // "Extn.F1~~Note".
                    string primaryColumnName = ("Extn." + extention.Value.EntityFieldIdentifier + "~" + primaryTableName + "~" + extention.Value.Name);
                    columnRelationshipMetaData.PrimaryColumnName = primaryColumnName;
                    // A composed key that already exists, whether a real column or an earlier
                    // extension entry, is skipped rather than overwritten.
                    if (!columnList.ContainsKey(primaryColumnName))
                    {
                        columnList.Add(primaryColumnName, columnRelationshipMetaData);
                    }
                }
                return columnList;
            }
            catch (ArgumentException ex)
            {
                // Argument errors from the service and DAL calls are rethrown with a
                // method-specific message, keeping the original as the inner exception.
                throw new ArgumentException("Exception while getting ColumnNames.", ex);
            }
        }
        /// <summary>
        /// Gets the ColumnRelationship MetaData of all primary keys from a given table name.
        /// </summary>
        /// <param name="tableNames">List containing the table Names.</param>
        /// <returns>
        /// Dictionary with key as primary table and
        /// the value contains Dictionary as primary key and the foreign key
        /// </returns>
        /// <exception cref="QueryBuilderException">
        /// Exception while getting primary keys.
        /// </exception>
        public Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllPrimaryKeysByTableNames(List<string> tableNames)
        {
            Guard.NullOrEmptyEnumerable("tableNames", tableNames);

            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            // The connection is resolved from the first name only, under the current user's tenant
            // (UserIdentity.TenantID), so every uncached table in the list is read over that one
            // connection.
            string schemaName = tableNames[0];
            EntityMetaData emd = _DataManagementService.GetEntityMetaDataForSchemaTable(schemaName, UserIdentity.TenantID);
            // This check runs before the cache is consulted, so an unresolvable first table throws
            // even when all keys are already cached; it is outside the try, so the exception is
            // not rewrapped.
            if (emd == null || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
            {
                throw new QueryBuilderException("Unable to resolve the entitymetadata / connectionstring for the given schema table name");
            }
            List<string> remainingTablesForPrimaryKeyRetrieval = null;
            // After this call the out list holds the names the cache could not supply.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> dictPkColumns = FieldsCachingService.GetPrimaryKeyColumnsFromCache(tableNames, out remainingTablesForPrimaryKeyRetrieval);

            try
            {
                // Fast path: the cache supplied something and nothing is missing, so no DAL object
                // is created.
                if (dictPkColumns != null && dictPkColumns.Count > 0 && remainingTablesForPrimaryKeyRetrieval.Count == 0)
                {
                    //Get Primary Keys from cache 
                    return dictPkColumns;
                }
                else
                {
                    if (dictPkColumns == null)
                    {
                        dictPkColumns = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
                    }
                    IQueryEntityDAL dalImp = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
                    Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> objPKDetails = null;
                    // Only tables missing from the cache go to the database, and only a non-empty
                    // DAL result is written back to the cache.
                    if (remainingTablesForPrimaryKeyRetrieval != null && remainingTablesForPrimaryKeyRetrieval.Count > 0)
                    {
                        //Get Primary Key details
                        objPKDetails = dalImp.GetAllParentKeysByTableNamesWithConnectionString(remainingTablesForPrimaryKeyRetrieval, emd.EntitySchemaTableConnectionStringName);
                        if (objPKDetails != null && objPKDetails.Count > 0)
                        {
                            FieldsCachingService.AddPrimaryKeyColumnsToCache(objPKDetails);
                        }
                    }

                    // Cached entries win: a DAL table is added only under a key the cache did not
                    // already fill. Example: tables [A, B], cache holds A, out list [B], DAL
                    // returns {B}; the result is {A, B}.
                    if (dictPkColumns != null && dictPkColumns.Count > 0)
                    {
                        if (objPKDetails != null)
                        {
                            foreach (KeyValuePair<string, Dictionary<string, ColumnRelationshipMetaData>> kvpair in objPKDetails)
                            {
                                if (!dictPkColumns.ContainsKey(kvpair.Key))
                                {
                                    dictPkColumns.Add(kvpair.Key, kvpair.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When nothing came from the cache the DAL result is returned as is, which
                        // is null if no DAL call was made or it returned null.
                        dictPkColumns = objPKDetails;
                    }
                    return dictPkColumns;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                // Database and argument errors are both rewrapped as QueryBuilderException with
                // the original as inner exception.
                throw new QueryBuilderException("Exception while getting  all primary keys Details.", ex);
            }
            catch (ArgumentException ex)
            {
                throw new QueryBuilderException("Exception while getting  all primary keys Details.", ex);
            }
        }
        /// <summary>
        /// Gets the ColumnRelationship MetaData of all foreign keys from a given table name.
        /// </summary>
        /// <param name="tableNames">List containing the table Names.</param>
        /// <returns>
        /// Dictionary with key as primary table and
        /// the value contains Dictionary as primary key and the foreign key
        /// </returns>
        /// <exception cref="QueryBuilderException">
        /// Exception while getting foreign keys.
        /// </exception>
        public Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllForeignKeysByTableNames(List<string> tableNames)
        {
            Guard.NullOrEmptyEnumerable("tableNames", tableNames);

            List<string> remainingTablesForForeignKeyRetrieval = null;
            // Same cache-first pattern as the primary-key method, but here the entity metadata is
            // resolved only after a cache miss, so a fully cached call needs no metadata.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> dictFkColumns = FieldsCachingService.GetForeignKeyColumnsFromCache(tableNames, out remainingTablesForForeignKeyRetrieval);

            try
            {
                //all foreign keys are retrievable from cache itself
                if (dictFkColumns != null && dictFkColumns.Count > 0 && remainingTablesForForeignKeyRetrieval.Count == 0)
                {
                    //Get Foreign Keys from cache 
                    return dictFkColumns;
                }
                else
                {
                    if (dictFkColumns == null)
                    {
                        dictFkColumns = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
                    }

                    IQueryEntityDAL dalImp = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));

                    Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> objFKDetails = null;

                    IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
                    string schemaName = tableNames[0];
                    // Connection lookup uses the first table name and the current user's tenant,
                    // as for primary keys; this throw sits inside the try.
                    EntityMetaData emd = _DataManagementService.GetEntityMetaDataForSchemaTable(schemaName, UserIdentity.TenantID);
                    if (emd == null || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
                    {
                        throw new QueryBuilderException("Unable to resolve the entitymetadata / connectionstring for the given schema table name");
                    }

                    // Only uncached tables are queried, and only a non-empty result is cached.
                    if (remainingTablesForForeignKeyRetrieval != null && remainingTablesForForeignKeyRetrieval.Count > 0)
                    {
                        //Get Foreign Key details
                        objFKDetails = dalImp.GetAllForeignKeysByTableNamesWithConnectionString(remainingTablesForForeignKeyRetrieval, emd.EntitySchemaTableConnectionStringName);

                        if (objFKDetails != null && objFKDetails.Count > 0)
                        {
                            FieldsCachingService.AddForeignKeyColumnsToCache(objFKDetails);
                        }
                    }

                    // Merge rule: cached tables keep their entries, and DAL tables are added only
                    // for keys the cache did not supply; with an empty cache result the DAL result
                    // is returned directly, possibly null.
                    if (dictFkColumns != null && dictFkColumns.Count > 0)
                    {
                        if (objFKDetails != null)
                        {
                            foreach (KeyValuePair<string, Dictionary<string, ColumnRelationshipMetaData>> kvpair in objFKDetails)
                            {
                                if (!dictFkColumns.ContainsKey(kvpair.Key))
                                {
                                    dictFkColumns.Add(kvpair.Key, kvpair.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        dictFkColumns = objFKDetails;
                    }
                    return dictFkColumns;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                throw new QueryBuilderException("Exception while getting  all foreign keys Details.", ex);
            }
            catch (ArgumentException ex)
            {
                throw new QueryBuilderException("Exception while getting  all foreign keys Details.", ex);
            }
        }
        /// <summary>
        /// Gets the column names for the given set of entityTables list
        /// </summary>
        /// <param name="tableNames">entityTables.</param>
        /// <returns>
        /// Dictionary with key as tableName and value as dictionary which contains ColumnRelationShipMetaData.
        /// </returns>
        public Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetColumnNamesByTables(List<string> tableNames)
        {
            // No guard or try here: the first name is indexed further down, so callers must pass a
            // non-empty list, and database errors reach the caller unwrapped.
            List<string> remainingTablesForColumnRetrieval = null;
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> dictTableColumns = FieldsCachingService.GetAllColumnNameByTablesFromCache(tableNames, out remainingTablesForColumnRetrieval);

            //all columns are retrievable from cache itself
            if (dictTableColumns != null && dictTableColumns.Count > 0 && remainingTablesForColumnRetrieval.Count == 0)
            {
                //Get Column Names from cache 
                return dictTableColumns;
            }
            if (dictTableColumns == null)
            {
                dictTableColumns = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            }
            IQueryEntityDAL dalImp = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));

            // Despite its name this holds per-table column metadata returned by the DAL.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> objFKDetails = null;

            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            string schemaName = tableNames[0];
            // The connection comes from the first table's metadata under the current user's
            // tenant, resolved only when the cache did not answer fully.
            EntityMetaData emd = _DataManagementService.GetEntityMetaDataForSchemaTable(schemaName, UserIdentity.TenantID);
            if (emd == null || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
            {
                throw new QueryBuilderException("Unable to resolve the entitymetadata / connectionstring for the given schema table name");
            }

            if (remainingTablesForColumnRetrieval != null && remainingTablesForColumnRetrieval.Count > 0)
            {
                //Get Column details
                objFKDetails = dalImp.GetAllColumnNamesByTableNamesWithConnectionString(remainingTablesForColumnRetrieval, emd.EntitySchemaTableConnectionStringName);

                // Only a non-empty DAL result is added to the column cache.
                if (objFKDetails != null && objFKDetails.Count > 0)
                {
                    FieldsCachingService.AddAllColumnNamesByTablesToCache(objFKDetails);
                }
            }

            // When the cache held tables and the DAL returned a result, DAL tables are added only
            // under keys the cache did not already fill.
            if (dictTableColumns.Count > 0 && objFKDetails != null)
            {
                foreach (KeyValuePair<string, Dictionary<string, ColumnRelationshipMetaData>> kvpair in objFKDetails)
                {
                    if (!dictTableColumns.ContainsKey(kvpair.Key))
                    {
                        dictTableColumns.Add(kvpair.Key, kvpair.Value);
                    }
                }
            }
            else
            {
                dictTableColumns = objFKDetails;
            }
            return dictTableColumns;
        }

        /// <summary>
        ///  Get all extendedfields based on primary key from a given entity tables
        /// </summary>
        /// <param name="entityTables">The entity ids with their schema table names.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// Dictionary with key schemaTableName and the value contains extendedfields MetaData
        /// </returns>
        public Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllExtendedFieldsByTableNames(Dictionary<string, string> entityTables, string tenantId)
        {
            Guard.NullOrEmptyEnumerable("entityTables", entityTables);

            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> extendedEntityList = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();

            // Primary keys for all schema table values are fetched in one batch, which throws if
            // the first table's metadata or connection cannot be resolved.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> primaryKeyColumnList = GetAllPrimaryKeysByTableNames(entityTables.Values.ToList());

            foreach (KeyValuePair<string, string> entryList in entityTables)
            {
                // Extension fields are looked up per entity id, the dictionary key, under the
                // passed tenant.
                Dictionary<string, EntityFieldMetaData> extendedFields = _DataManagementService.GetExtendedFields(entryList.Key, tenantId);

                // Example: "Sales.Orders" gives schema "Sales" and table "Orders"; a value without
                // a dot gives schema "dbo" and the value itself as table name. Only the first two
                // dot segments are used.
                string schemaName = "dbo";
                if (entryList.Value.Contains('.'))
                {
                    schemaName = entryList.Value.Split('.')[0];
                }

                string tableName = entryList.Value;
                if (entryList.Value.Contains('.'))
                {
                    tableName = entryList.Value.Split('.')[1];
                }

                var primaryKeyMetaData = new ColumnRelationshipMetaData();
                // Without primary-key metadata for the table an empty metadata object is used, and
                // its unset PrimaryColumnName adds nothing to the composed key.
                if (primaryKeyColumnList != null && primaryKeyColumnList.ContainsKey(entryList.Value))
                {
                    // Only the first primary-key column of the table is used in the key.
                    primaryKeyMetaData = primaryKeyColumnList[entryList.Value].Values.First();
                }

                // The outer result is keyed by the schema table value exactly as given, e.g.
                // "Sales.Orders".
                var key = entryList.Value;
                foreach (var extendedField in extendedFields)
                {
                    Dictionary<string, ColumnRelationshipMetaData> dictExtendedKeys = new Dictionary<string, ColumnRelationshipMetaData>();

                    var entityField = new ColumnRelationshipMetaData();
                    // Example: entity "E1", key column "OrderId", identifier "F1", name "Note"
                    // give "Extn.E1~OrderId~F1~Note"; unlike the GetAllColumnNames format this
                    // carries the entity id and key column.
                    entityField.PrimaryColumnName = "Extn." + entryList.Key + "~" + primaryKeyMetaData.PrimaryColumnName + "~" + extendedField.Value.EntityFieldIdentifier + "~" + extendedField.Value.Name;
                    entityField.PrimarySchemaName = schemaName;
                    entityField.PrimaryTableName = tableName;
                    // The type id is mapped to a SQL type name, and unrecognised ids become
                    // varchar.
                    entityField.PrimaryColumnDataType = GetDbDataTypeForExtnFieldDataTypeId(extendedField.Value.TypeID);

                    // The inner key prefixes the bare table name, e.g.
                    // "Orders.Extn.E1~OrderId~F1~Note".
                    string tableColumnName = entityField.PrimaryTableName + "." + entityField.PrimaryColumnName;
                    dictExtendedKeys.Add(tableColumnName, entityField);

                    // The outer entry is created lazily, so an entity without extension fields
                    // gets no entry at all.
                    if (!extendedEntityList.ContainsKey(key))
                    {
                        extendedEntityList.Add(key, new Dictionary<string, ColumnRelationshipMetaData>());
                    }
                    // Dictionary.Add throws ArgumentException if the same composed key repeats
                    // within one table.
                    extendedEntityList[key].Add(tableColumnName, entityField);
                }
            }
            return extendedEntityList;
        }

        /// <summary>
        /// Gets all column names of the given entity tables.
        /// </summary>
        /// <param name="entityTables">The entity ids with their schema table names.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// Dictionary with key as schemaTableName and the value contains ColumnName and columnRelationship MetaData
        /// </returns>
        /// <exception cref="QueryBuilderException">Exception while getting ColumnNames.</exception>
        public Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNamesByTableNames(Dictionary<string, string> entityTables, String tenantId)
        {
            Guard.NullOrEmptyEnumerable("entityTables", entityTables);

            try
            {
                // Entity ids are dropped; only the schema table names go to the cached column
                // lookup, and only DbException is rewrapped as QueryBuilderException.
                List<string> tableNames = entityTables.Values.ToList();
                //Get Column Names
                return GetColumnNamesByTables(tableNames);
            }
            catch (System.Data.Common.DbException ex)
            {
                throw new QueryBuilderException("Exception while getting ColumnNames.", ex);
            }
        }

        /// <summary>
        /// Gets the tenant column name from a given table name.
        /// </summary>
        /// <param name="tableName">Table Name.</param>
        /// <returns>tenant ColumnName</returns>
        public string GetTenantColumnName(string tableName)
        {
            Guard.NullOrEmpty("tableName", tableName);

            try
            {
                string schemaTableName = null;
                IQueryEntityDAL dalImp = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
                // Accepts "Table" or "schema.Table". A bare name is looked up as "dbo.Table".
                if (!tableName.Contains('.'))
                {
                    schemaTableName = string.Format("{0}.{1}", "dbo", tableName);
                }
                else
                {
                    schemaTableName = tableName;
                    // For "schema.Table" the local tableName becomes the bare table; the metadata
                    // lookup and DAL call both use the full schemaTableName.
                    tableName = tableName.Split('.')[1];
                }
                var dataMgmtService = ServiceLocator.Resolve<IDataManagementService>();
                // Metadata is resolved under the current user's tenant, as there is no tenant
                // parameter.
                EntityMetaData emd = dataMgmtService.GetEntityMetaDataForSchemaTable(schemaTableName, UserIdentity.TenantID);
                if (emd == null || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
                {
                    throw new QueryBuilderException("Unable to resolve the entitymetadata / connectionstring for the given schema table name");
                }
                // Callers treat a null or empty result as meaning the table has no tenant column
                // and then return null instead of values.
                return dalImp.GetTenantIdColumnWithConnectionString(schemaTableName, emd.EntitySchemaTableConnectionStringName);
            }
            catch (System.Data.Common.DbException ex)
            {
                throw new QueryBuilderException("Exception while getting Tenant Column Name.", ex);
            }
        }

        /// <summary>
        /// Gets the all global variables.
        /// </summary>
        /// <param name="queryType">Query type</param>
        /// <returns>
        /// Dictionary with the variableName as key and the global variable object as value.
        /// </returns>
        public Dictionary<string, NorbeVex.Model.GlobalVariableManagement.GlobalVariables> GetAllGlobalVariables(QueryTypes queryType)
        {
            // All global variables are loaded first and filtered in memory.
            Dictionary<string, NorbeVex.Model.GlobalVariableManagement.GlobalVariables> dictGlobalVariables = ServiceLocator.Resolve<IGlobalVariableService>().GetAllGlobalVariables();
            if (dictGlobalVariables != null && dictGlobalVariables.Count > 0)
            {
                //filter
                switch (queryType)
                {
                    case NorbeVex.QueryBuilderLibrary.Model.QueryTypes.ReportQuery:
                        // For ReportQuery only variables whose VariableScope equals the enum
                        // member name "ReportQuery", ignoring case, are kept; every other query
                        // type gets the full dictionary.
                        return dictGlobalVariables.Where(gv => gv.Value.VariableScope.Equals(queryType.ToString(), StringComparison.OrdinalIgnoreCase))
                            .ToDictionary(t => t.Key, t => t.Value);
                    default:
                        return dictGlobalVariables;
                }
            }
            // Null, not an empty dictionary, is returned when the service yields null or no
            // variables.
            return null;
        }

        /// <summary>
        /// Gets the tenant field meta data for the given entity
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>EntityFieldInfo</returns>
        public EntityFieldInfo GetTenantFieldForEntity(string entityId, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("entityId", entityId);

            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

            EntityMetaData entityMetaData = _DataManagementService.GetEntityMetaData(entityId, tenantId);
            if (entityMetaData == null)
            {
                return null;
            }

            // Columns come from the cached column lookup with one entry, and the result is indexed
            // by that schema table name.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> columnList = GetAllColumnNamesByTableNames(
                new Dictionary<string, string>() { { entityId, entityMetaData.SchemaTableName } }, tenantId);

            EntityFieldInfo tenantInfo = null;
            foreach (var col in columnList[entityMetaData.SchemaTableName])
            {
                // The unanchored, case-insensitive pattern matches names such as "TenantId",
                // "tenant_id", "Tenant.Code" or "TENANTIDENTIFIER", and also names that merely
                // contain one; the first match in enumeration order wins.
                if (System.Text.RegularExpressions.Regex.IsMatch(col.Value.PrimaryColumnName, @"tenant[.\-_]*(identifier|id|code)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // DisplayName and MappedFieldName both hold the raw column name; the method
                    // returns null when no column matches.
                    tenantInfo = new EntityFieldInfo
                        {
                            DisplayName = col.Value.PrimaryColumnName,
                            MappedFieldName = col.Value.PrimaryColumnName,
                            EntityName = entityId,
                            FieldIdentifier = string.Empty,
                            Type = col.Value.PrimaryColumnDataType
                        };
                    break;
                }
            }

            return tenantInfo;
        }

        /// <summary>
        /// Gets the Primary fields list for the given entity
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Dictionary containing the ColumnName as key and EntityFieldInfo as value</returns>
        public Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string entityId, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("entityId", entityId);

            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

            EntityMetaData entityMetaData = _DataManagementService.GetEntityMetaData(entityId, tenantId);
            if (entityMetaData == null)
            {
                return null;
            }

            // Key lookup goes through the batch method, which resolves the connection under the
            // current user's tenant rather than the tenantId argument.
            var objPKDetails = GetAllPrimaryKeysByTableNames(new List<string>() { entityMetaData.SchemaTableName });
            // Null is returned in three cases: no entity metadata, no key result, or no key entry
            // for the entity's schema table.
            if (objPKDetails == null || objPKDetails.Count < 1)
            {
                return null;
            }

            Dictionary<string, ColumnRelationshipMetaData> primaryKeyMetaData = null;
            if (objPKDetails.ContainsKey(entityMetaData.SchemaTableName))
            {
                primaryKeyMetaData = objPKDetails[entityMetaData.SchemaTableName];
            }
            if (primaryKeyMetaData == null || primaryKeyMetaData.Count < 1)
            {
                return null;
            }

            Dictionary<string, EntityFieldInfo> finalList = new Dictionary<string, EntityFieldInfo>();
            foreach (KeyValuePair<string, ColumnRelationshipMetaData> primaryKey in primaryKeyMetaData)
            {
                //build field info
                EntityFieldInfo fieldInfo = new EntityFieldInfo()
                {
                    DisplayName = primaryKey.Value.PrimaryColumnName,
                    EntityName = entityMetaData.EntityIdentifier,
                    FieldIdentifier = primaryKey.Value.PrimaryColumnName,
                    HasPrivilege = true,
                    IsExpressionColumn = false,
                    IsExtensionField = false,
                    IsIdentity = true,
                    IsNullable = false,
                    IsReferenceField = false,
                    IsVisible = true,
                    MappedFieldName = primaryKey.Value.PrimaryColumnName,
                    Type = SqlDbType.UniqueIdentifier.ToString("F")
                };

                // If an entity field maps to this column, compared ignoring case, its identifier
                // and mapped name replace the defaults, each falling back to the column name when
                // empty.
                EntityFieldMetaData fld = entityMetaData.FieldsMetaData.Values.ToList().Where(fd => fd.MappedColumnName.Equals(primaryKey.Value.PrimaryColumnName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (fld != null)
                {
                    fieldInfo.FieldIdentifier = string.IsNullOrEmpty(fld.EntityFieldIdentifier) ? primaryKey.Value.PrimaryColumnName : fld.EntityFieldIdentifier;
                    fieldInfo.MappedFieldName = string.IsNullOrEmpty(fld.MappedColumnName) ? primaryKey.Value.PrimaryColumnName : fld.MappedColumnName;
                }

                // Each primary-key column name becomes a key of the result, holding the field info
                // built above.
                if (!finalList.ContainsKey(primaryKey.Key))
                {
                    finalList.Add(primaryKey.Key, null);
                }
                finalList[primaryKey.Key] = fieldInfo;
            }
            return finalList;
        }

        /// <summary>
        /// The entity's primary fields as the given query names them: the query's primary entity
        /// goes by the query's alias for it.
        /// </summary>
        public Dictionary<string, EntityFieldInfo> GetPrimaryFieldsForEntity(string queryId, string entityId, string tenantId)
        {
            Guard.NullOrEmpty("queryId", queryId);
            // The other overload runs first, so its tenant and entity guards and null results
            // apply here too.
            Dictionary<string, EntityFieldInfo> fields = GetPrimaryFieldsForEntity(entityId, tenantId);
            QueryDetails query = ServiceLocator.Resolve<IQueryDetailsService>().GetQueryDetailsByQueryId(queryId);
            // Fields are returned unchanged unless the query, its info and alias exist and
            // entityId equals the query's primary entity identifier ignoring case. Example:
            // entityId "Order", primary "order", alias "o" gives EntityName "o" on every field.
            if (fields == null || query == null || query.QueryInfo == null || string.IsNullOrEmpty(query.QueryInfo.PrimaryEntityAlias)
                || !entityId.Equals(query.QueryInfo.PrimaryEntityIdentifier, StringComparison.OrdinalIgnoreCase))
                return fields;

            // Each EntityFieldInfo was newly built by the other overload, so renaming here affects
            // only this result.
            foreach (EntityFieldInfo field in fields.Values)
                field.EntityName = query.QueryInfo.PrimaryEntityAlias;
            return fields;
        }

        #region Private methods
        /// <summary>
        /// Maps an extension-field type id to a SQL type name with an exact, case-sensitive string
        /// switch; a null or unrecognised id falls to "varchar".
        /// </summary>
        private static string GetDbDataTypeForExtnFieldDataTypeId(string extensionFieldDatatTypeId)
        {
            switch (extensionFieldDatatTypeId)
            {
                case "7a31dc0a-6e6e-4284-88c1-cef92aa54782":
                    return "bit";
                case "904da674-2436-43c3-be5e-422b46d73c84":
                    return "date";
                case "18dd64f3-330a-40ce-8777-c8a0256f6df6":
                    return "float";
                case "0cb87b97-1064-4bd5-9446-19f63cb44913":
                    return "int";
                case "0419e788-0182-4f85-a91c-5b13fc71de85":
                    return "varchar";
                case "0886b5c3-ac29-495b-891f-a3518080f119":
                    return "varchar";
                default:
                    return "varchar";
            }
        }

        /// <summary>
        /// Gets the possible field values of the given field.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>string list</returns>
        public List<string> GetFieldValues(EntityFieldInfo fieldInfo, string searchValue, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.Null("fieldInfo", fieldInfo);
            Guard.NullOrEmpty("fieldInfo.EntityName", fieldInfo.EntityName);
            Guard.NullOrEmpty("fieldInfo.MappedFieldName", fieldInfo.MappedFieldName);

            //Extn field
            if (fieldInfo.IsExtensionField)
            {
                //for the time being skip getting the values from the extension fields
                return null;
            }
            //Reference field
            if (fieldInfo.IsReferenceField)
            {
                // Reference fields are resolved through their configured reference table or pick
                // list instead of their own entity's table.
                return this.GetReferenceFieldValues(fieldInfo, searchValue, tenantId);
            }
            return this.GetBaseFieldValues(fieldInfo, searchValue, tenantId);
        }

        /// <summary>
        /// Gets the values of the given base field.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>String list</returns>
        private List<string> GetBaseFieldValues(EntityFieldInfo fieldInfo, string searchValue, string tenantId)
        {
            // DisplayName is required here as well, although MappedFieldName is the column that
            // gets queried.
            if (string.IsNullOrEmpty(fieldInfo.EntityName) || string.IsNullOrEmpty(fieldInfo.DisplayName))
            {
                return null;
            }

            //check whether base field is a audit field
            IQueryConfigurationService _queryConfigurationService = (IQueryConfigurationService)ServiceLocator.GetServiceImplementation(typeof(IQueryConfigurationService));
            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            IQueryDetailsDAL iDAL = (IQueryDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryDetailsDAL));

            // Audit-field configuration keys are regex patterns tested against MappedFieldName,
            // ignoring case and pattern whitespace; Find returns the first matching key in
            // key-list order, or null.
            Dictionary<string, AuditFields> hashAuditFieldDetails = _queryConfigurationService.GetAuditFieldsFromConfigurationFile();
            string matchedKey = hashAuditFieldDetails.Keys.ToList().Find(af => System.Text.RegularExpressions.Regex.IsMatch(fieldInfo.MappedFieldName, af, System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                        System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace | System.Text.RegularExpressions.RegexOptions.CultureInvariant));

            if (!string.IsNullOrEmpty(matchedKey))
            {
                AuditFields auditFieldDetails = hashAuditFieldDetails[matchedKey];
                // An audit field's values come from the configured reference entity's table and
                // display column, not from the field's own entity.
                EntityMetaData emd = _DataManagementService.GetEntityMetaData(auditFieldDetails.ReferenceEntity, tenantId);
                if (emd == null || string.IsNullOrEmpty(emd.SchemaTableName) || string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
                {
                    return null;
                }

                // A tenant column named in the audit configuration is preferred; otherwise it is
                // looked up from the reference table.
                var tenantColumnName = auditFieldDetails.TenantColumnName;
                if (string.IsNullOrEmpty(tenantColumnName))
                {
                    tenantColumnName = GetTenantColumnName(emd.SchemaTableName);
                }
                if (string.IsNullOrEmpty(tenantColumnName))
                {
                    return null;
                }

                return iDAL.GetFieldValues(emd.SchemaTableName, auditFieldDetails.DisplayColumn, tenantColumnName,
                    searchValue, emd.EntitySchemaTableConnectionStringName, tenantId);
            }


            // Non-audit path: values are read from the field's own entity table using its mapped
            // column.
            EntityMetaData emd_base = _DataManagementService.GetEntityMetaData(fieldInfo.EntityName, tenantId);
            if (emd_base == null || string.IsNullOrEmpty(emd_base.SchemaTableName) || string.IsNullOrEmpty(emd_base.EntitySchemaTableConnectionStringName))
            {
                return null;
            }

            // The full schema table name is passed so its schema is kept. Values are always
            // filtered by the tenant column, so a table without one returns null.
            string tenantColumnName_base = GetTenantColumnName(emd_base.SchemaTableName);
            if (string.IsNullOrEmpty(tenantColumnName_base))
            {
                return null;
            }

            return iDAL.GetFieldValues(emd_base.SchemaTableName, fieldInfo.MappedFieldName, tenantColumnName_base,
                searchValue, emd_base.EntitySchemaTableConnectionStringName, tenantId);
        }

        /// <summary>
        /// Gets the values of the given reference field.
        /// </summary>
        /// <param name="fieldInfo">The field info.</param>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>String list</returns>
        private List<string> GetReferenceFieldValues(EntityFieldInfo fieldInfo, string searchValue, string tenantId)
        {
            if (string.IsNullOrEmpty(fieldInfo.EntityName) || string.IsNullOrEmpty(fieldInfo.DisplayName))
            {
                return null;
            }

            IQueryConfigurationService _queryConfigurationService = (IQueryConfigurationService)ServiceLocator.GetServiceImplementation(typeof(IQueryConfigurationService));
            IQueryDetailsDAL iDAL = (IQueryDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryDetailsDAL));
            IDataManagementService _DataManagementService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

            // Reference configuration is looked up by entity name and mapped field name for the
            // tenant.
            EntityFieldDetails refDetails = _queryConfigurationService.GetReferenceFieldData(fieldInfo.EntityName, fieldInfo.MappedFieldName, tenantId);

            // Type is compared exactly: "Table" needs display column, reference table and schema
            // table names, "PickupList" needs a pick list id, and anything else returns null.
            if (refDetails != null && refDetails.Type == "Table" &&
                !string.IsNullOrEmpty(refDetails.DisplayColumnName) &&
                !string.IsNullOrEmpty(refDetails.ReferenceTableName) &&
                !string.IsNullOrEmpty(refDetails.ReferenceSchemaTableName))
            {
                // This default connection string name stays in use when there is no reference
                // entity or its metadata has no connection string name.
                string connectionStringName = "ApplicationConnectionString";
                string tenantColumnName = string.Empty;
                string entityId = refDetails.ReferenceEntityName;
                // Without a reference entity name the tenant column is looked up from
                // ReferenceTableName, which GetTenantColumnName reads as "dbo.<name>" when it has
                // no dot.
                if (string.IsNullOrEmpty(refDetails.ReferenceEntityName))
                {
                    entityId = refDetails.ReferenceTableName;
                    tenantColumnName = GetTenantColumnName(refDetails.ReferenceTableName);
                }
                else
                {
                    EntityMetaData emd = _DataManagementService.GetEntityMetaData(entityId, tenantId);
                    if (emd != null && !string.IsNullOrEmpty(emd.EntitySchemaTableConnectionStringName))
                    {
                        connectionStringName = emd.EntitySchemaTableConnectionStringName;
                    }
                    // In this branch the tenant column is always taken from the reference entity's
                    // schema table.
                    if (string.IsNullOrEmpty(tenantColumnName))
                    {
                        tenantColumnName = GetTenantColumnName(emd.SchemaTableName);
                    }
                }
                if (string.IsNullOrEmpty(tenantColumnName))
                {
                    return null;
                }
                // Values are read from ReferenceSchemaTableName's display column, filtered by
                // tenant column and search value over the chosen connection.
                return iDAL.GetFieldValues(refDetails.ReferenceSchemaTableName, refDetails.DisplayColumnName, tenantColumnName,
                    searchValue, connectionStringName, tenantId);
            }
            else if (refDetails != null &&
                refDetails.Type == "PickupList" &&
                    !string.IsNullOrEmpty(refDetails.ReferencePickListId))
            {
                NorbeVex.ServiceContracts.Configuration.IPickupListService pickupListService = (NorbeVex.ServiceContracts.Configuration.IPickupListService)
                    ServiceLocator.GetServiceImplementation(typeof(NorbeVex.ServiceContracts.Configuration.IPickupListService));
                // Pick list values are returned as their item names; a null list falls through to
                // the null return.
                var plValues = pickupListService.GetPickupListValues(refDetails.ReferencePickListId, tenantId);
                if (plValues != null)
                {
                    return plValues.Select(p => p.ItemName).ToList();
                }
            }
            return null;
        }
        #endregion
    }
}

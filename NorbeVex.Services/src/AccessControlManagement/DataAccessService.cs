/*
 * Resolves view privileges and data scopes for entities, and checks whether given records fall
 * inside a data scope. The lookup methods read from DataAccessCacheService first. On a miss they
 * load from the IDataAccessDAL resolved through DALImplementationFactory, attach each scope's
 * dynamic variables, and write the result back to the cache. The ValidateDataScope overloads pass
 * through private helpers that build SQL text from the entity's table, the bridge condition, the
 * transformed scope query and a quoted id list, then hand it to the DAL. GetDataSecurityJson
 * combines entity, field and per-record privileges into one JSON string. The class keeps no
 * instance fields; the state it shares lives in the cache and in UserIdentity.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text;

using NorbeVex.Configuration;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ViewManagement;
using Newtonsoft.Json;

#endregion NameSpaces

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Implementation of IDataAccessService.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataAccessService : IDataAccessService
    {

        /// <summary>
        /// Gets the entity view priveleges for all entities.
        /// </summary>
        public IDictionary<string, string> GetViewPrivilegesForAllEntities()
        {
            // The cache is checked first. A non-null cached dictionary is returned as is, and no
            // license, configuration or database lookup takes place.
            Dictionary<string, string> viewPrivileges = DataAccessCacheService.GetEntityViewPrivilegesFromCache();

            if (viewPrivileges != null)
            {
                return viewPrivileges;
            }

            // On a cache miss, the entity list comes from the current tenant's license: its
            // feature keys select entities through the configuration manager.
            string tenantId = UserIdentity.TenantID;

            ILicenseService licenseSer = ServiceLocator.Resolve<ILicenseService>();

            TenantLicense license = licenseSer.GetTenantLicense(tenantId);

            // A license with no feature details gives null. Nothing is cached in that case, so
            // every later call repeats the license lookup.
            if (license.LicenseFeatureDetails == null || license.LicenseFeatureDetails.Count == 0)
            {
                return null;
            }

            string[] features = license.LicenseFeatureDetails.Keys.ToArray();

            CelloConfigurationManager configmanager = new CelloConfigurationManager();

            string[] entityIdentifiers = configmanager.GetEntitiesByFeatures(features);

            viewPrivileges = new Dictionary<string, string>();

            // Get the all entity from configuration file.
            if (entityIdentifiers != null && entityIdentifiers.Length > 0)
            {
                foreach (string entityIdentifier in entityIdentifiers)
                {
                    string[] entityPrivileges = configmanager.GetEntityPrivileges(entityIdentifier);

                    // An entity is included only when its configured privileges contain exactly
                    // "View_" plus its identifier. For example, entity Order needs View_Order;
                    // Edit_Order alone is not enough.
                    if (entityPrivileges != null && entityPrivileges.Contains("View_" + entityIdentifier))
                    {
                        viewPrivileges.Add(entityIdentifier, "View_" + entityIdentifier);
                    }
                }
            }

            // Gets the metaData from the database.
            IDictionary<string, string> jsonString = DALImplementationFactory.Resolve<IDataAccessDAL>().GetViewPrivilegesForEntity();

            // Entities with view privileges defined in the database are merged in. Entries with a
            // null or empty value are skipped. A key already taken from configuration keeps its
            // first value, so Add never sees a duplicate key.
            if ((jsonString != null) && (jsonString.Count > 0))
            {
                foreach (var item in jsonString.Where(x => !string.IsNullOrEmpty(x.Value)))
                {
                    if (!viewPrivileges.ContainsKey(item.Key))
                    {
                        viewPrivileges.Add(item.Key, "View_" + item.Key);
                    }
                }
            }

            // The merged dictionary is cached before it is returned, even when it is empty.
            DataAccessCacheService.AddEntityViewPrivilegesToCache(viewPrivileges);

            return viewPrivileges;

        }


        /// <summary>
        /// Returns the bridge configuration that links an entity to a named data scope, read
        /// through the cache. The miss test is a null value, so a DAL result of null is cached but
        /// fetched again on every call.
        /// </summary>
        public EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName)
        {
            EntityBasedDataScope entityBasedDataScope = null;

            entityBasedDataScope = DataAccessCacheService.GetEntityBasedDataScopeFromCache(entityIdentifier, dataScopeName);

            if (entityBasedDataScope == null)
            {
                // Get the entity based dataScope.
                entityBasedDataScope = DALImplementationFactory.Resolve<IDataAccessDAL>().GetEntityBasedDataScope(entityIdentifier, dataScopeName);

                DataAccessCacheService.AddEntityBasedDataScopeToCache(entityIdentifier, dataScopeName, entityBasedDataScope);
            }

            return entityBasedDataScope;
        }

        /// <summary>
        /// Looks up a single scope by name. On a cache miss it loads every scope at once, attaches
        /// their dynamic variables and caches the whole set, so later lookups for other names are
        /// served from the cache.
        /// </summary>
        public DataScope GetDataScope(string dataScopeName)
        {
            DataScope dataScope = DataAccessCacheService.GetDataScopeFromCache(dataScopeName);

            if (dataScope != null)
            {
                return dataScope;
            }

            IDataAccessDAL dalImpl = DALImplementationFactory.Resolve<IDataAccessDAL>();

            Dictionary<string, DataScope> availableScopes = new Dictionary<string, DataScope>(StringComparer.OrdinalIgnoreCase);

            availableScopes = dalImpl.GetAllDataScope();

            // When the requested name is not among the loaded scopes, null is returned before
            // anything is cached, so the full load runs again on the next call.
            if (availableScopes == null || availableScopes.Count < 1 || !availableScopes.ContainsKey(dataScopeName))
            {
                return null;
            }

            // Dynamic variables are fetched in one batch for all scope ids and attached to the
            // scope with the same key. Keys that have no matching scope are ignored.
            var dynamicVariables = dalImpl.GetDynamicVariables(availableScopes.Keys.ToArray());

            if (dynamicVariables != null && dynamicVariables.Count > 0)
            {
                foreach (var variables in dynamicVariables)
                {
                    if (availableScopes.ContainsKey(variables.Key))
                    {
                        availableScopes[variables.Key].DynamicVariables = variables.Value;
                    }
                }
            }

            // Add all datascopes to cache.
            DataAccessCacheService.AddAllDataScopeToCache(availableScopes);

            // Get the required datascope.
            if (availableScopes != null && availableScopes.ContainsKey(dataScopeName))
            {
                dataScope = availableScopes[dataScopeName];
            }

            return dataScope;
        }

        /// <summary>
        /// Gets the dynamic query from the datascope which was having the max access level
        /// </summary>
        /// <param name="rolePrivileges"></param>
        /// <returns></returns>
        public DataScope GetDataScope(Dictionary<string, RolePrivilege> rolePrivileges)
        {
            DataScope dataScopeInfo = null;

            // A null dictionary throws. An empty one skips the loop, reaches the empty-list check
            // and returns null.
            if (rolePrivileges == null)
            {
                throw new ArgumentException("RolePrivieges is null or empty", "rolePrivileges");
            }

            // dataScopeList keys scopes by their access level so the highest level can be picked.
            // dataScopeAccLevel maps a data scope id back to the role key that supplied it.
            Dictionary<int, DataScope> dataScopeList = new Dictionary<int, DataScope>();
            Dictionary<string, string> dataScopeAccLevel = new Dictionary<string, string>();

            foreach (KeyValuePair<string, RolePrivilege> item in rolePrivileges)
            {
                // A single privilege with no data scope id makes the whole call return null,
                // whatever the other entries hold.
                if (string.IsNullOrEmpty(item.Value.DataScopeId))
                {
                    return null;
                }

                DataScope dynamicQueryinfo = GetDataScope(item.Value.DataScopeId);

                // When two scopes share an access level, only the first one met is kept, and only
                // its role is recorded. Names that GetDataScope cannot resolve are skipped.
                if (dynamicQueryinfo != null && !dataScopeList.ContainsKey(dynamicQueryinfo.AccessLevel))
                {
                    dataScopeList.Add(dynamicQueryinfo.AccessLevel, dynamicQueryinfo);
                    dataScopeAccLevel.Add(item.Value.DataScopeId, item.Key);
                }
            }
            if (dataScopeList == null || dataScopeList.Keys.Count <= 0)
            {
                return null;
            }

            // The scope with the highest access level wins. For example, privileges resolving to
            // levels 1, 3 and 2 select the scope at level 3.
            dataScopeInfo = dataScopeList[dataScopeList.Keys.Max()];

            // The winning scope's dynamic variables receive the values held by the role privilege
            // that referenced it, matched by DynamicVariableId. A variable with no matching value
            // keeps whatever value it already had.
            if (rolePrivileges.ContainsKey(dataScopeAccLevel[dataScopeInfo.Id]))
            {
                Dictionary<string, DynamicDatascopeValue> dynamicVariablesValues = rolePrivileges[dataScopeAccLevel[dataScopeInfo.Id]].DynamicDatascopeValues;

                if (dynamicVariablesValues != null && dynamicVariablesValues.Count > 0 && dataScopeInfo.DynamicVariables != null && dataScopeInfo.DynamicVariables.Count > 0)
                {
                    foreach (DynamicVariable dynamicVariable in dataScopeInfo.DynamicVariables.Values)
                    {
                        if (dynamicVariablesValues.ContainsKey(dynamicVariable.DynamicVariableId))
                        {
                            dynamicVariable.DynamicDatascopeValue = dynamicVariablesValues[dynamicVariable.DynamicVariableId];
                        }
                    }
                }
            }

            return dataScopeInfo;
        }

        /// <summary>
        /// Executes the datascope query and get the count.
        /// </summary>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="entity">The BaseEntity.</param>
        /// <returns></returns>
        public bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, BaseEntity entity)
        {
            // No bridge configuration, or no entity, means no scope restriction applies, so
            // validation passes.
            if (entityBasedDataScope == null)
                return true;
            if (entity == null)
                return true;

            // An entity without an Identifier is checked through its bridge condition property by
            // ValidateDataScopeQuery. Otherwise its identifier, with single quotes doubled for a
            // SQL string literal, is counted against the scope query, and the check passes when at
            // least one row matches.
            if (string.IsNullOrEmpty(entity.Identifier))
                return ValidateDataScopeQuery(dataScope, entityBasedDataScope, entity);

            return GetDataScopeQueryCount(entity.EntityIdentifier, dataScope, entityBasedDataScope, "'" + entity.Identifier.Replace("'", "''") + "'") != 0;

        }

        /// <summary>
        /// Executes the datascope query and get the count.
        /// </summary>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <returns></returns>
        public bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, string referenceId)
        {
            // Without a bridge configuration, entity identifier or reference id there is nothing
            // to check, and the result is true.
            if (entityBasedDataScope == null)
                return true;

            if (string.IsNullOrEmpty(entityIdentifier) || string.IsNullOrEmpty(referenceId))
            {
                return true;
            }

            // For example, reference id O'Neil becomes 'O''Neil' in the IN list. A nonzero count
            // means the record lies inside the scope.
            return GetDataScopeQueryCount(entityIdentifier, dataScope, entityBasedDataScope, "'" + referenceId.Replace("'", "''") + "'") != 0;
        }

        /// <summary>
        /// To validate the data scope
        /// </summary>
        /// <param name="dataScope"><see cref="NorbeVex.Model.AccessControlManagement.DataScope"/> dataScope</param>
        /// <param name="entityBasedDataScope"><see cref="NorbeVex.Model.AccessControlManagement.EntityBasedDataScope"/> EntityBasedDataScope</param>
        /// <param name="entityIdentifier">string parameter entityIdentifier</param>
        /// <param name="referenceIds">string array parameter referenceIds</param>
        /// <returns>validation result for each reference id</returns>
        public Dictionary<string, bool> ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, string[] referenceIds)
        {
            // Unlike the single-id overloads, a missing bridge configuration or empty input
            // returns null here rather than a pass.
            if (entityBasedDataScope == null)
                return null;

            if (string.IsNullOrEmpty(entityIdentifier) || referenceIds == null || referenceIds.Length == 0)
            {
                return null;
            }

            var validationDictionary = new Dictionary<string, bool>();

            // Each id has its quotes doubled, and a null id becomes empty. Ids a, b'c and null end
            // up as 'a','b''c','' once the outer quotes are added in the next step.
            string referenceIdString = string.Join("','", referenceIds.Select(id => (id ?? string.Empty).Replace("'", "''")));

            // A single query returns the primary keys of the listed records that lie inside the
            // scope.
            var validDataScopFields = GetValidatedDataScopeQueryFields(entityIdentifier, dataScope, entityBasedDataScope, "'" + referenceIdString + "'");

            // Each distinct id maps to whether the query returned it, and a duplicate id in the
            // input is recorded once. The test is an exact string match against the returned keys,
            // so an id that differs only in case or format counts as outside the scope.
            foreach (string refId in referenceIds)
            {
                if (!validationDictionary.ContainsKey(refId))
                {
                    if (validDataScopFields != null && validDataScopFields.Contains(refId))
                    {
                        validationDictionary.Add(refId, true);
                    }
                    else
                    {
                        validationDictionary.Add(refId, false);
                    }
                }
            }
            return validationDictionary;
        }

        /// <summary>
        /// Validates the data scope.
        /// </summary>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="entityList">The entity list.</param>
        /// <returns></returns>
        public bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, Dictionary<string, BaseEntity> entityList)
        {
            // Passes only when the number of matching rows equals the number of entries in
            // entityList, that is, when every listed entity is inside the scope.
            if (entityBasedDataScope == null)
                return true;

            // Each entry's value is converted with Convert.ToString, quoted and prefixed with a
            // comma. The leading comma is removed afterwards, so values A and B give 'A','B'.
            StringBuilder entityString = new StringBuilder();
            foreach (KeyValuePair<string, BaseEntity> entity in entityList)
            {
                entityString.Append(",'");
                entityString.Append(Convert.ToString(entity.Value).Replace("'", "''"));
                entityString.Append("'");
            }
            // Removing a character from an empty builder would throw ArgumentOutOfRangeException,
            // hence the length check.
            if (entityString.Length > 0)
            {
                entityString.Remove(0, 1);
            }
            return GetDataScopeQueryCount(entityIdentifier, dataScope, entityBasedDataScope, entityString.ToString()) == entityList.Count;
        }

        /// <summary>
        /// To get all the data scopes.
        /// </summary>
        /// <returns>List of DataScopes</returns>
        public List<DataScope> GetAllDataScope()
        {

            // Follows the same load, attach and cache path as GetDataScope(string), but returns
            // every scope as a list and wraps database failures in DataAccessException.
            try
            {
                // A cached set is returned as a new list built from its values.
                Dictionary<string, DataScope> availableScopes = DataAccessCacheService.GetAllDataScope();

                if (availableScopes != null)
                {
                    return availableScopes.Values.ToList();
                }

                IDataAccessDAL dalImpl = DALImplementationFactory.Resolve<IDataAccessDAL>();

                availableScopes = dalImpl.GetAllDataScope();

                // When no scopes exist, the method returns null and caches nothing.
                if (availableScopes == null || availableScopes.Count < 1)
                {
                    return null;
                }

                var dynamicVariables = dalImpl.GetDynamicVariables(availableScopes.Keys.ToArray());

                if (dynamicVariables != null && dynamicVariables.Count > 0)
                {
                    foreach (var variables in dynamicVariables)
                    {
                        if (availableScopes.ContainsKey(variables.Key))
                        {
                            availableScopes[variables.Key].DynamicVariables = variables.Value;
                        }
                    }
                }

                // Add all datascopes to cache.
                DataAccessCacheService.AddAllDataScopeToCache(availableScopes);

                return availableScopes != null ? availableScopes.Values.ToList() : null;
            }

            catch (DbException dbe)
            {
                throw new DataAccessException("Exception while fetching data scope details ", dbe);
            }
        }

        /// <summary>
        /// Passes straight through to the DAL with no caching; only DbException is translated.
        /// </summary>
        public Dictionary<string, Dictionary<string, DataScope>> GetAllDataScopeBasedonEntity(string[] entityIds)
        {

            try
            {
                return DALImplementationFactory.Resolve<IDataAccessDAL>().GetAllDataScopeBasedonEntity(entityIds);
            }

            catch (DbException dbe)
            {
                throw new DataAccessException("Exception while fetching data scope details for entities",
                    dbe);
            }
        }

        /// <summary>
        /// Gets the dynamic variable information for a given dynamicVariableId.
        /// </summary>
        /// <param name="dynamicVariableId">String parameter dynamicVariableId</param>
        /// <returns>DynamicVariableInformation</returns>
        public DynamicVariable GetDynamicVariable(string dynamicVariableId)
        {
            DynamicVariable dynamicVariable = null;

            // A null or empty id throws before any DAL work.
            if (string.IsNullOrEmpty(dynamicVariableId))
            {
                throw new ArgumentException("Dynamic Identifier is null or empty.", "dynamicVariableId");
            }

            try
            {
                var dalImpl = DALImplementationFactory.Resolve<IDataAccessDAL>();

                dynamicVariable = dalImpl.GetDynamicVariable(dynamicVariableId);

                // Only Function-typed variables that have a value query are expanded: the query
                // runs and its result is stored in DynamicValues. All other variables are returned
                // as loaded.
                if (dynamicVariable != null && dynamicVariable.FieldTypeId == FieldType.Function && !string.IsNullOrEmpty(dynamicVariable.DynamicValueQuery))
                {
                    dynamicVariable.DynamicValues = dalImpl.ExecuteDynamicValueQuery(dynamicVariable.DynamicValueQuery);
                }
            }
            catch (DbException dbe)
            {
                throw new DataAccessException("Exception while fetching dynamic variable for given dynamicVariableId", dbe);
            }

            return dynamicVariable;
        }

        /// <summary>
        /// Gets the dynamic variable information for a given dataScopeId.
        /// </summary>
        /// <param name="dataScopeId">String parameter DataScopeId</param>
        /// <returns>Dictionary dynamic variables</returns>
        public Dictionary<string, DynamicVariable> GetDynamicVariables(string dataScopeId)
        {
            // A null or empty id throws before any DAL work.
            if (string.IsNullOrEmpty(dataScopeId))
            {
                throw new ArgumentException("Datascope Identifier is null or empty.", "dataScopeId");
            }

            try
            {
                var dalImpl = DALImplementationFactory.Resolve<IDataAccessDAL>();

                var dynamicVariables = dalImpl.GetDynamicVariables(dataScopeId);

                // A null or empty result is returned unchanged rather than replaced with an empty
                // dictionary.
                if (dynamicVariables == null || dynamicVariables.Count < 1)
                {
                    return dynamicVariables;
                }

                // Each Function-typed variable with a query triggers its own database call, so
                // three such variables mean three extra queries.
                foreach (var dynamicVariable in dynamicVariables.Values)
                {
                    if (dynamicVariable != null && dynamicVariable.FieldTypeId == FieldType.Function && !string.IsNullOrEmpty(dynamicVariable.DynamicValueQuery))
                    {
                        dynamicVariable.DynamicValues = dalImpl.ExecuteDynamicValueQuery(dynamicVariable.DynamicValueQuery);
                    }
                }

                return dynamicVariables;
            }
            catch (DbException dbe)
            {
                throw new DataAccessException("Exception while fetching dynamic variables for given datascopeId", dbe);
            }
        }

        /// <summary>
        /// Gets the dynamic variable information for a given dataScopeIds.
        /// </summary>
        /// <returns>Dictionary dynamic variables</returns>
        public Dictionary<string, Dictionary<string, DynamicVariable>> GetDynamicVariables(string[] dataScopeIds)
        {
            // The id array is checked by Guard before the DAL is resolved.
            Guard.NullOrEmptyEnumerable("dataScopeIds", dataScopeIds, false);

            try
            {
                var dalImpl = DALImplementationFactory.Resolve<IDataAccessDAL>();

                var dynamicVariables = dalImpl.GetDynamicVariables(dataScopeIds);

                if (dynamicVariables == null || dynamicVariables.Count < 1)
                {
                    return dynamicVariables;
                }

                // Applies the same expansion as the single-scope overload to every scope's
                // variables. Null or empty inner dictionaries are skipped.
                foreach (var dynamicVariablesList in dynamicVariables.Values)
                {
                    if (dynamicVariablesList != null && dynamicVariablesList.Count >= 1)
                    {
                        foreach (var dynamicVariable in dynamicVariablesList.Values)
                        {
                            if (dynamicVariable != null && dynamicVariable.FieldTypeId == FieldType.Function && !string.IsNullOrEmpty(dynamicVariable.DynamicValueQuery))
                            {
                                dynamicVariable.DynamicValues = dalImpl.ExecuteDynamicValueQuery(dynamicVariable.DynamicValueQuery);
                            }
                        }
                    }
                }

                return dynamicVariables;
            }
            catch (DbException dbe)
            {
                throw new DataAccessException("Exception while fetching dynamic variables for given datascopeIds", dbe);
            }
        }


        #region PrivateMethod

        /// <summary>
        /// Gets the datascopes based on the given entity
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="condition">The condition.</param>
        /// <returns></returns>
        private static int GetDataScopeQueryCount(string entityIdentifier, DataScope dataScope,
            EntityBasedDataScope entityBasedDataScope, string condition)
        {
            // Builds and runs a query of the form: select count(*) from Table where <bridge>
            // (<scope query>) and <pk> in (<condition>). With primary key Id, no bridge condition
            // and scope query S, this gives: where Id IN (S) and Id in ('7').
            EntityMetaData entityMetaData = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(entityIdentifier, UserIdentity.TenantID);
            string selectclause = "select count(*) from " + entityMetaData.SchemaTableName;

            // BridgeFilter is read without a null check, so callers must pass an
            // entityBasedDataScope whose BridgeFilter is set.
            string bridgecondition = entityBasedDataScope.BridgeFilter.Condition;
            if (string.IsNullOrEmpty(bridgecondition))
            {
                bridgecondition = string.Format("{0} IN", entityMetaData.PrimaryKeyName );
            }

           // The scope query is rendered with its dynamic and global variables substituted before
           // it goes into the parentheses.
           string datascope = GetTransformedDataScopeQuery(dataScope, entityIdentifier);

            string query = string.Format("{0} where {1} ({2}) and {3} in ({4}) ",
            selectclause,
            bridgecondition,
            datascope,
            entityMetaData.PrimaryKeyName,
            condition);


            // The scalar result is converted with Convert.ToInt32. The callers compare it with
            // zero or with the number of requested records.
            return Convert.ToInt32(DALImplementationFactory.Resolve<IDataAccessDAL>()
                            .ExecuteDataScopeValidationQuery(query, entityMetaData.EntitySchemaTableConnectionStringName));
        }

        /// <summary>
        /// Gets the datascopes based on the given entity
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScope">The data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        /// <param name="condition">The condition.</param>
        /// <returns></returns>
        private static List<string> GetValidatedDataScopeQueryFields(string entityIdentifier, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string condition)
        {
            // Uses the same query shape as GetDataScopeQueryCount but selects the primary key
            // column, so the DAL can report which of the listed keys matched.
            EntityMetaData entityMetaData = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(entityIdentifier, UserIdentity.TenantID);
            string selectclause = "select " + entityMetaData.PrimaryKeyName + " from " + entityMetaData.SchemaTableName;

            string bridgecondition = entityBasedDataScope.BridgeFilter.Condition;
            if (string.IsNullOrEmpty(bridgecondition))
            {
                bridgecondition = string.Format("{0} IN", entityMetaData.PrimaryKeyName);
            }

            string datascope = GetTransformedDataScopeQuery(dataScope, entityIdentifier);

            string query = string.Format("{0} WHERE {1} ({2}) and {3} in ({4})",
            selectclause,
            bridgecondition,
            datascope,
            entityMetaData.PrimaryKeyName,
            condition);


            return DALImplementationFactory.Resolve<IDataAccessDAL>()
                            .GetValidatedDataScopeFields(query, entityMetaData.PrimaryKeyName, entityMetaData.EntitySchemaTableConnectionStringName);
        }

        private static bool ValidateDataScopeQuery(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, BaseEntity entity)
        {
            // This check applies only when the bridge names a condition property; without one,
            // validation passes.
            if (entityBasedDataScope == null || entityBasedDataScope.BridgeFilter == null || string.IsNullOrEmpty(entityBasedDataScope.BridgeFilter.ConditionProperty))
                return true;

            string condition = string.Empty;


            string property = null;

            if (!string.IsNullOrEmpty(entityBasedDataScope.BridgeFilter.ConditionProperty))
            {
                property = entityBasedDataScope.BridgeFilter.ConditionProperty;
            }
            else
            {
                EntityMetaData entityMetaData = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(entity.EntityIdentifier, UserIdentity.TenantID);

                if (entityMetaData != null && !string.IsNullOrEmpty(entityMetaData.PrimaryKeyName))
                {
                    property = entityMetaData.PrimaryKeyName;
                }
            }

            // Reads the named property by reflection. The property must exist on the entity's
            // runtime type and have a public getter, and a null value throws ArgumentException.
            object propValue = entity.GetType().GetProperty(property).GetGetMethod().Invoke(entity, null);

            if (propValue == null)
                throw new ArgumentException("Property value is null");
            
             // The value is turned into text with single quotes doubled, then substituted for
             // every @Condition placeholder in the scope's ContainsCondition.
             condition  = propValue.ToString().Replace("'", "''");
            
            string containscondition = dataScope.Filter.ContainsCondition.Replace("@Condition", condition);

            string query = GetTransformedDataScopeQuery(dataScope, entity.EntityIdentifier);

            // The whole transformed query is lowercased so the where test below finds the keyword
            // in any case. This also lowercases any literal values inside the query.
            query = (!string.IsNullOrEmpty(query)) ? query.ToLowerInvariant() : null;

            // If the query already contains where, the contains condition is appended with and;
            // otherwise a where clause is added. An empty query produces an empty string, which is
            // still passed to the DAL.
            var selectquery = (!string.IsNullOrEmpty(query)) ? query.Contains("where") ? query + " and " + containscondition : string.Format("{0} where {1}", query, containscondition) : string.Empty;

            return DALImplementationFactory.Resolve<IDataAccessDAL>().CheckAndExecuteDataScopeValidationQuery(selectquery);
        }

        /// <summary>
        /// To gets the datascope filter
        /// </summary>
        /// <param name="entityId">entity Id</param>
        /// <param name="permissionName">permission name</param>
        /// <returns>List of query result</returns>
        public List<string> GetDataScopeFilterData(string entityId, string permissionName)
        {
            // Resolves the scope and bridge for this entity and permission through the access
            // control service, then runs the transformed scope query and returns its result rows.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("PermissionName", permissionName);

            DataScope dataScope = null;
            EntityBasedDataScope entityBasedDataScope = null;

            ServiceLocator.Resolve<IAccessControlService>().SetDataScopes(entityId, permissionName, out dataScope, out entityBasedDataScope);

            // When no bridge configuration exists, the method returns an empty list rather than
            // null.
            if (entityBasedDataScope == null || entityBasedDataScope.BridgeFilter == null)
                return new List<string>();

            var dataScopeQuery = GetTransformedDataScopeQuery(dataScope, entityId, permissionName);
            return DALImplementationFactory.Resolve<IDataAccessDAL>().GetDataScopeFilterData(dataScopeQuery);
        }

        /// <summary>
        /// Builds the scope text from SelectList, followed by Condition when Condition is set.
        /// DataScope.TransformDataScopeCondtion then substitutes the scope's dynamic variables, and
        /// global variables are transformed twice: first with the entity id and permission, then
        /// with neither.
        /// </summary>
        private static string GetTransformedDataScopeQuery(DataScope dataScope, string entityId = null, string permission = null)
        {
            // Transform the global Variable
            return GlobalVariablesHelper.TransformGlobalVariables(
                GlobalVariablesHelper.TransformGlobalVariables(
                    DataScope.TransformDataScopeCondtion((!string.IsNullOrEmpty(dataScope.Filter.Condition))
                    ? string.Format("{0} {1}", dataScope.Filter.SelectList, dataScope.Filter.Condition)
                                   : dataScope.Filter.SelectList, dataScope.DynamicVariables), entityId, permission));
        }

        #endregion PrivateMethod


        /// <summary>
        /// Gets the data security info
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="entityId"></param>
        /// <param name="permission"></param>
        /// <param name="referenceIds"></param>
        /// <param name="dataviewId"></param>
        /// <returns></returns>
        public string GetDataSecurityJson(string tenantId, string entityId, string permission, string[] referenceIds, string dataviewId)
        {
            // Builds a JSON object holding Entity and EntityPermissions, and FieldMetaData and
            // RecordPermissions when field data exists. Each early return serializes only what has
            // been set so far, so consumers must tolerate missing properties.
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmptyEnumerable("referenceIds", referenceIds);

            dynamic obj = new System.Dynamic.ExpandoObject();

            obj.Entity = entityId;

            var entityPrivileges = ServiceLocator.Resolve<IEntityPrivilegeService>().GetEntityPrivileges(entityId);
            Dictionary<string, bool> entityPermissions = new Dictionary<string, bool>();

            // With no configured entity privileges, the four default privileges (each prefix plus
            // the entity id) are checked for the current user. Otherwise every configured
            // privilege id is checked instead.
            if (entityPrivileges == null || entityPrivileges.Count < 1)
            {
                entityPermissions.Add(EntityPrivilegePrefix.ViewPrefix + entityId, UserIdentity.HasPrivilege(EntityPrivilegePrefix.ViewPrefix + entityId));
                entityPermissions.Add(EntityPrivilegePrefix.EditPrefix + entityId, UserIdentity.HasPrivilege(EntityPrivilegePrefix.EditPrefix + entityId));
                entityPermissions.Add(EntityPrivilegePrefix.AddPrefix + entityId, UserIdentity.HasPrivilege(EntityPrivilegePrefix.AddPrefix + entityId));
                entityPermissions.Add(EntityPrivilegePrefix.DeletePrefix + entityId, UserIdentity.HasPrivilege(EntityPrivilegePrefix.DeletePrefix + entityId));
            }
            else
            {
                entityPrivileges.Values.ToList().ForEach
                (
                    privilege => entityPermissions.Add(privilege.PrivilegeId, UserIdentity.HasPrivilege(privilege.PrivilegeId)
                        ));
            }

            obj.EntityPermissions = entityPermissions;

            List<string> fieldIds = new List<string>();
            // Fields come from the entity metadata when no data view is given, and from the data
            // view's available fields otherwise. In both cases the full field objects are emitted
            // as FieldMetaData.
            if (string.IsNullOrEmpty(dataviewId))
            {
                EntityMetaData entityMetaData = ServiceLocator.Resolve<IDataManagementService>().GetEntityMetaData(entityId, tenantId);

                if (entityMetaData == null || entityMetaData.FieldsMetaData == null || entityMetaData.FieldsMetaData.Count < 1)
                {
                    return JsonConvert.SerializeObject(obj);
                }
                entityMetaData.FieldsMetaData.Values.ToList().ForEach(
                   field => fieldIds.Add(field.EntityFieldIdentifier)
                   );
                obj.FieldMetaData = entityMetaData.FieldsMetaData.Values.ToList();

            }
            else
            {
                DataViewMetaData dataViewData = ServiceLocator.Resolve<IViewMetaDataService>().GetDataViewMetaData(tenantId, dataviewId, entityId);

                if (dataViewData == null || dataViewData.AvailableFields == null || dataViewData.AvailableFields.Count < 1)
                {
                    return JsonConvert.SerializeObject(obj);
                }
                dataViewData.AvailableFields.Values.ToList().ForEach(
                   field => fieldIds.Add(field.FieldID)
                   );
                obj.FieldMetaData = dataViewData.AvailableFields.Values.ToList();
            }

            if (fieldIds == null || fieldIds.Count < 1)
            {
                return JsonConvert.SerializeObject(obj);
            }

            // Each field adds three privilege names. For example, field F1 gives ViewField_F1,
            // EditField_F1 and DeleteField_F1.
            List<string> permissions = new List<string>();

            fieldIds.ForEach(id =>
                {
                    List<string> privileges = new List<string>()
                {
                    "ViewField_" + id,
                    "EditField_" + id,
                    "DeleteField_" + id
                };

                    permissions.AddRange(privileges);
                });

            // The result is keyed by privilege name, and each entry holds a map from reference id
            // to a granted flag.
            var fieldPermission = ServiceLocator.Resolve<IAccessControlService>().CheckPrivilegeForFields(entityId, referenceIds, permissions.ToArray());

            if (fieldPermission == null || fieldPermission.Count < 1)
            {
                return JsonConvert.SerializeObject(obj);
            }

            Dictionary<string, Dictionary<string, bool>> recordPermissions = new Dictionary<string, Dictionary<string, bool>>();
            // A privilege whose map is null is treated as granted for every requested reference
            // id.
            fieldPermission =
                fieldPermission.ToDictionary
                (
                    ad => ad.Key,

                    ad =>
                    {
                        Dictionary<string, bool> emptyPrivileges = ad.Value;

                        if (emptyPrivileges == null)
                        {
                            emptyPrivileges = referenceIds.ToDictionary(ri => ri, ri => true);
                        }

                        return emptyPrivileges;
                    }
                );
            // Turns privilege-to-record into record-to-privilege. Each record id is given a
            // dictionary from InitFieldPrivileges, with every field privilege set to true, and
            // then the flag returned for this privilege is written into it.
            foreach (KeyValuePair<string, Dictionary<string, bool>> records in fieldPermission)
            {
                foreach (KeyValuePair<string, bool> recordItem in records.Value)
                {
                    recordPermissions.AddIfNotExist(recordItem.Key, InitFieldPrivileges(permissions));
                    (recordPermissions.TryGetValue(recordItem.Key) ?? InitFieldPrivileges(permissions)).AddOrReplace(records.Key, recordItem.Value);

                }
            }
            obj.RecordPermissions = recordPermissions;

            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Creates a new dictionary with every given privilege name mapped to true. ToDictionary
        /// throws if the list holds the same name twice, which happens when a field id repeats.
        /// </summary>
        private static Dictionary<string, bool> InitFieldPrivileges(List<string> privileges)
        {

            return privileges.ToDictionary(d => d, d => true);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.Reporting;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;

namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Query definitions: stored with their query info as XML, formed into SQL by the query
    /// formation manager and run on their primary entity's connection.
    /// </summary>
    public class QueryDetailsService : IQueryDetailsService
    {
        private const string VIEW_PERMISSION_PREFIX = "ViewField_";

        private static IQueryDetailsDAL QueryDetailsDAL
        {
            get { return (IQueryDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryDetailsDAL)); }
        }

        private static IQueryRelationDAL QueryRelationDAL
        {
            get { return (IQueryRelationDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryRelationDAL)); }
        }

        private static IDataManagementService MetadataService
        {
            get { return (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService)); }
        }

        private static IAccessControlService AccessControlService
        {
            get { return (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService)); }
        }

        #region Query definitions

        public QueryDetails GetQueryDetailsByQueryId(string queryId)
        {
            Guard.NullOrEmpty("queryId", queryId);
            return WithQueryInfo(QueryDetailsDAL.GetQueryDetailsByQueryId(queryId));
        }

        public List<QueryDetails> GetAllQueryDetails(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            List<QueryDetails> queries = QueryDetailsDAL.GetAllQueryDetails(tenantId);
            if (queries != null)
                queries.ForEach(q => WithQueryInfo(q));
            return queries;
        }

        public Dictionary<string, string> GetShallowQueryDetails(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            return QueryDetailsDAL.GetShallowQueryDetails(tenantId);
        }

        public string SaveQueryDetails(QueryDetails queryDetails)
        {
            Guard.Null("queryDetails", queryDetails);
            Guard.NullOrEmpty("queryDetails.Name", queryDetails.Name);
            Guard.Null("queryDetails.QueryInfo", queryDetails.QueryInfo);

            if (QueryDetailsDAL.CheckDuplicateName(queryDetails.Name, queryDetails.Identifier, queryDetails.IsGlobal ? null : queryDetails.TenantId, queryDetails.QueryType))
                throw new DuplicateQueryDetailsNameException(string.Format("A query named \"{0}\" already exists.", queryDetails.Name));

            queryDetails.XmlQueryInfo = SerializeQueryInfo(queryDetails.QueryInfo);
            return string.IsNullOrEmpty(queryDetails.Identifier)
                ? QueryDetailsDAL.InsertQueryDetails(queryDetails)
                : QueryDetailsDAL.UpdateQueryDetails(queryDetails);
        }

        public void DeleteQueryDetails(string queryId)
        {
            Guard.NullOrEmpty("queryId", queryId);
            QueryDetailsDAL.DeleteQueryDetails(queryId);
        }

        public Dictionary<string, string> GetDynamicVariables(string queryId)
        {
            QueryDetails queryDetails = GetQueryDetailsByQueryId(queryId);
            var variables = new Dictionary<string, string>();
            if (queryDetails == null || queryDetails.QueryInfo == null || queryDetails.QueryInfo.FilterClauseFields == null)
                return variables;

            foreach (FilterClauseModel filter in queryDetails.QueryInfo.FilterClauseFields.Where(f => f.ValueType == FilterFieldValueType.DynamicVariable && !string.IsNullOrEmpty(f.ValueLabel)))
                variables[filter.ValueLabel] = filter.Value;
            return variables;
        }

        public Dictionary<string, QueryDetails> GetAllGlobalReportQueries()
        {
            return QueryDetailsDAL.GetAllGlobalReportQueries();
        }

        public Dictionary<string, QueryDetails> GetGlobalReportQueriesForTenant(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            return QueryDetailsDAL.GetGlobalReportQueriesForTenant(tenantId);
        }

        public Dictionary<string, QueryDetails> GetAllDataScopeQueries()
        {
            return QueryDetailsDAL.GetAllDataScopeQueries();
        }

        public int CopyAllQueriesFromParent()
        {
            return CopyAllQueriesFromParent(UserIdentity.TenantID);
        }

        public int CopyAllQueriesFromParent(string targetTenantId)
        {
            Guard.NullOrEmpty("targetTenantId", targetTenantId);
            string parentTenantId = ((ITenantAccessService)ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService))).GetParentTenantId(targetTenantId, null);
            if (string.IsNullOrEmpty(parentTenantId))
                return 0;
            return QueryDetailsDAL.CopyAllQueriesFromParent(parentTenantId, targetTenantId, UserIdentity.UserId);
        }

        public int CopyAllGlobalReportQueries(string targetTenantId, string targetUserId)
        {
            Guard.NullOrEmpty("targetTenantId", targetTenantId);
            return QueryDetailsDAL.CopyAllGlobalReportQueries(targetTenantId, targetUserId);
        }

        public int CopyGlobalReportQuery(string queryId, string targetTenantId, string targetUserId)
        {
            Guard.NullOrEmpty("queryId", queryId);
            Guard.NullOrEmpty("targetTenantId", targetTenantId);
            if (!QueryDetailsDAL.IsGlobalQueryCopiable(queryId, targetTenantId))
                throw new DuplicateQueryDetailsNameException("The tenant already holds a query of this global query's name.");
            return QueryDetailsDAL.CopyGlobalReportQuery(queryId, targetTenantId, targetUserId);
        }

        #endregion

        #region Running queries

        public DataTable ExecuteQuery(string queryId, string tenantId, QuerySearchCondition querySearchCondition)
        {
            return ExecuteQuery(queryId, tenantId, querySearchCondition, null);
        }

        public DataTable ExecuteQuery(string queryId, string tenantId, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables)
        {
            return ExecuteQueryDetails(GetQueryForTenant(queryId, tenantId), querySearchCondition, dynamicVariables);
        }

        public DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition)
        {
            return ExecuteQueryDetails(queryDetails, querySearchCondition, null);
        }

        public DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables)
        {
            querySearchCondition = querySearchCondition ?? new QuerySearchCondition();
            string connectionStringName;
            FormedQuery query = FormQuery(queryDetails, querySearchCondition, dynamicVariables, out connectionStringName);
            var executionDAL = (IQueryExecutionDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryExecutionDAL));
            DataScope dataScope;
            EntityBasedDataScope entityDataScope;
            SetViewDataScopes(queryDetails, out dataScope, out entityDataScope);

            DataTable result = executionDAL.ExecuteQuery(query, connectionStringName, dataScope, entityDataScope, queryDetails.QueryType);
            if (querySearchCondition.SetTotalCount)
                querySearchCondition.TotalCount = executionDAL.TotalCount(query, connectionStringName, dataScope, entityDataScope, queryDetails.QueryType);
            return result;
        }

        public int TotalCount(string queryId, string tenantId)
        {
            return TotalCount(GetQueryForTenant(queryId, tenantId), null);
        }

        public int TotalCount(string queryId, string tenantId, Dictionary<string, string> dynamicVariables)
        {
            return TotalCount(GetQueryForTenant(queryId, tenantId), dynamicVariables);
        }

        public int TotalCount(QueryDetails queryDetails)
        {
            return TotalCount(queryDetails, null);
        }

        public int TotalCount(QueryDetails queryDetails, Dictionary<string, string> dynamicVariables)
        {
            string connectionStringName;
            FormedQuery query = FormQuery(queryDetails, new QuerySearchCondition(), dynamicVariables, out connectionStringName);
            var executionDAL = (IQueryExecutionDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryExecutionDAL));
            DataScope dataScope;
            EntityBasedDataScope entityDataScope;
            SetViewDataScopes(queryDetails, out dataScope, out entityDataScope);
            return executionDAL.TotalCount(query, connectionStringName, dataScope, entityDataScope, queryDetails.QueryType);
        }

        public string GetDataScopeSQLQuery(string queryId)
        {
            Dictionary<QuerySegments, string> segments = GetDataScopeQuerySegments(queryId);
            var sql = new StringBuilder(segments[QuerySegments.Select]).Append(segments[QuerySegments.Join]);
            if (!string.IsNullOrEmpty(segments[QuerySegments.Filter].Trim()))
                sql.Append(" WHERE ").Append(segments[QuerySegments.Filter]);
            return sql.Append(segments[QuerySegments.GroupBy]).ToString().Trim();
        }

        public Dictionary<QuerySegments, string> GetDataScopeQuerySegments(string queryId)
        {
            QueryDetails queryDetails = GetQueryDetailsByQueryId(queryId);
            // The DAL answers an unknown id with an empty definition.
            if (queryDetails == null || string.IsNullOrEmpty(queryDetails.Identifier))
                throw new QueryBuilderException(string.Format("The query \"{0}\" is not found.", queryId));

            string connectionStringName;
            FormedQuery query = FormQuery(queryDetails, new QuerySearchCondition(), null, out connectionStringName);
            return new Dictionary<QuerySegments, string>
            {
                { QuerySegments.Select, query.SelectClauseQuery },
                { QuerySegments.Join, query.JoinClauseQuery },
                { QuerySegments.Filter, query.FilterClauseQuery },
                { QuerySegments.GroupBy, query.GroupClauseQuery },
                { QuerySegments.OrderBy, query.OrderByClauseQuery }
            };
        }

        #endregion

        #region Entities and fields

        /// <summary>
        /// The entities of the module's features in the tenant's licence whose view privilege the user holds.
        /// </summary>
        public List<string> GetAllViewableEntities(string moduleId, string tenantId)
        {
            Guard.NullOrEmpty("moduleId", moduleId);
            Guard.NullOrEmpty("tenantId", tenantId);
            var entityService = (IEntityService)ServiceLocator.GetServiceImplementation(typeof(IEntityService));
            Dictionary<string, Module> modules = entityService.GetLicensePackageModulesForTenant(tenantId);
            if (modules == null || !modules.ContainsKey(moduleId))
                return new List<string>();

            Dictionary<string, Feature> features;
            Dictionary<string, Dictionary<string, Feature>> moduleFeatures = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).GetFeatureByModuleIds(new[] { moduleId });
            if (moduleFeatures == null || !moduleFeatures.TryGetValue(moduleId, out features) || features.Count == 0)
                return new List<string>();

            Dictionary<string, EntityMetaData> entities = MetadataService.GetAllEntityMetaDataIsExtendable(features.Values.Select(f => f.FeatureCode).ToArray());
            return entities == null ? new List<string>() : Viewable(entities.Keys.ToList(), id => id);
        }

        /// <summary>
        /// The tenant's entities whose tables are parents or children (TypeName "ParentEntity" or
        /// "ChildEntity") of the entity's table, less the selected tables, that the user may view.
        /// </summary>
        public List<EntityMetaData> GetViewableRelatedEntities(string selectedTables, string entityId, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            var related = new List<EntityMetaData>();
            EntityMetaData entity = MetadataService.GetEntityMetaData(entityId, tenantId);
            Dictionary<string, EntityMetaData> entities = ((IEntityService)ServiceLocator.GetServiceImplementation(typeof(IEntityService))).GetEntityMetaDataForTenant(tenantId);
            if (entity == null || string.IsNullOrEmpty(entity.SchemaTableName) || entities == null)
                return related;

            var queryEntityDAL = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
            string connection = entity.EntitySchemaTableConnectionStringName;
            string[] selected = (selectedTables ?? string.Empty).Split(',').Select(t => t.Trim()).ToArray();
            foreach (TableRelationshipMetaData relation in queryEntityDAL.GetParentTableDetailsForPrimaryTableWithConnectionString(entity.SchemaTableName, connection).Values
                .Concat(queryEntityDAL.GetForeignTableDetailsForPrimaryTableWithConnectionString(entity.SchemaTableName, connection).Values))
            {
                bool parent = relation.TypeName == "ParentEntity";
                string table = parent ? relation.ParentTableName : relation.ChildTableName;
                string schemaTable = (parent ? relation.ParentTableSchema : relation.ChildTableSchema) + "." + table;
                EntityMetaData match = entities.Values.FirstOrDefault(e => schemaTable.Equals(e.SchemaTableName, StringComparison.OrdinalIgnoreCase) || table.Equals(e.SchemaTableName, StringComparison.OrdinalIgnoreCase));
                if (match != null && match.EntityIdentifier != entityId && !selected.Contains(match.SchemaTableName, StringComparer.OrdinalIgnoreCase))
                    related.Add(new EntityMetaData { EntityIdentifier = match.EntityIdentifier, EntityName = match.EntityName, SchemaTableName = match.SchemaTableName, EntitySchemaTableConnectionStringName = match.EntitySchemaTableConnectionStringName, TypeName = relation.TypeName });
            }
            return Viewable(related, e => e.EntityIdentifier);
        }

        public Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string entityId, string tenantId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            Guard.NullOrEmpty("tenantId", tenantId);
            EntityMetaData metaData = MetadataService.GetEntityMetaData(entityId, tenantId);
            var fields = new Dictionary<string, EntityFieldInfo>();
            if (metaData == null || metaData.FieldsMetaData == null)
                return fields;

            foreach (EntityFieldMetaData field in metaData.FieldsMetaData.Values)
            {
                fields[field.EntityFieldIdentifier] = new EntityFieldInfo
                {
                    EntityName = entityId,
                    FieldIdentifier = field.EntityFieldIdentifier,
                    DisplayName = field.Name,
                    MappedFieldName = field.MappedColumnName,
                    Type = field.TypeID,
                    MaxLength = field.Length,
                    IsExtensionField = !field.AvailableInMainSchema,
                    IsReferenceField = !string.IsNullOrEmpty(field.ReferenceEntityId) || !string.IsNullOrEmpty(field.PickupListId),
                    IsVisible = true,
                    HasPrivilege = true
                };
            }
            return fields;
        }

        public Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string queryId, string entityId, string tenantId)
        {
            Dictionary<string, EntityFieldInfo> fields = GetFieldInfoForEntityId(entityId, tenantId);
            QueryDetails queryDetails = GetQueryDetailsByQueryId(queryId);
            if (queryDetails == null || queryDetails.QueryInfo == null || string.IsNullOrEmpty(queryDetails.QueryInfo.PrimaryEntityAlias)
                || !entityId.Equals(queryDetails.QueryInfo.PrimaryEntityIdentifier, StringComparison.OrdinalIgnoreCase))
                return fields;

            foreach (EntityFieldInfo field in fields.Values)
                field.EntityName = queryDetails.QueryInfo.PrimaryEntityAlias;
            return fields;
        }

        public List<EntityFieldInfo> UpdateFieldPrivileges(List<EntityFieldInfo> fields)
        {
            if (fields == null || fields.Count == 0)
                return fields;

            var accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            foreach (IGrouping<string, EntityFieldInfo> entityFields in fields.Where(f => !string.IsNullOrEmpty(f.FieldIdentifier)).GroupBy(f => f.EntityName))
            {
                Dictionary<string, bool> privileges = accessControlService.CheckPrivilegeForFields(entityFields.Key, entityFields.Select(f => VIEW_PERMISSION_PREFIX + f.FieldIdentifier).Distinct().ToArray());
                foreach (EntityFieldInfo field in entityFields)
                {
                    bool hasPrivilege;
                    field.HasPrivilege = privileges == null || !privileges.TryGetValue(VIEW_PERMISSION_PREFIX + field.FieldIdentifier, out hasPrivilege) || hasPrivilege;
                }
            }
            return fields;
        }

        #endregion

        #region Query relations

        public Dictionary<string, QueryRelation> GetQueryRelations(string parentQueryId, string tenantId)
        {
            return QueryRelationDAL.GetQueryRelations(parentQueryId, tenantId);
        }

        public QueryRelation GetQueryRelation(string queryRelationId, string tenantId)
        {
            return QueryRelationDAL.GetQueryRelation(queryRelationId, tenantId);
        }

        public void AddQueryRelation(QueryRelation queryRelation)
        {
            Guard.Null("queryRelation", queryRelation);
            CheckRelationName(queryRelation);
            QueryRelationDAL.AddQueryRelation(queryRelation);
        }

        public void UpdateQueryRelation(QueryRelation queryRelation)
        {
            Guard.Null("queryRelation", queryRelation);
            CheckRelationName(queryRelation);
            QueryRelationDAL.UpdateQueryRelation(queryRelation);
        }

        public void DeleteQueryRelation(string queryRelationId, string tenantId)
        {
            QueryRelationDAL.DeleteQueryRelation(queryRelationId, tenantId);
        }

        public void DeleteQueryRelationByParentQueryId(string parentQueryId, string tenantId)
        {
            QueryRelationDAL.DeleteQueryRelationByParentQueryId(parentQueryId, tenantId);
        }

        private static void CheckRelationName(QueryRelation queryRelation)
        {
            if (QueryRelationDAL.CheckDuplicationRelationName(queryRelation.Name, queryRelation.ParentQueryId, queryRelation.Id, queryRelation.TenantId))
                throw new DuplicateQueryDetailsNameException(string.Format("A relation named \"{0}\" already exists for this query.", queryRelation.Name));
        }

        #endregion

        #region Private

        // The items whose entity's view privilege the user holds.
        private static List<T> Viewable<T>(List<T> items, Func<T, string> entityId)
        {
            bool[] canView = AccessControlService.CheckPrivileges(items.Select(i => EntityPrivilegePrefix.ViewPrefix + entityId(i)).ToArray());
            return items.Where((item, i) => canView[i]).ToList();
        }

        // The data scopes of the user's view privilege on the query's primary entity.
        private static void SetViewDataScopes(QueryDetails queryDetails, out DataScope dataScope, out EntityBasedDataScope entityDataScope)
        {
            string entityId = queryDetails.QueryInfo.PrimaryEntityIdentifier;
            AccessControlService.SetDataScopes(entityId, EntityPrivilegePrefix.ViewPrefix + entityId, out dataScope, out entityDataScope);
        }

        private QueryDetails GetQueryForTenant(string queryId, string tenantId)
        {
            QueryDetails queryDetails = GetQueryDetailsByQueryId(queryId);
            // The DAL answers an unknown id with an empty definition.
            if (queryDetails == null || string.IsNullOrEmpty(queryDetails.Identifier))
                throw new QueryBuilderException(string.Format("The query \"{0}\" is not found.", queryId));
            // A global query runs on the calling tenant's rows.
            if (queryDetails.IsGlobal || string.IsNullOrEmpty(queryDetails.TenantId))
                queryDetails.TenantId = tenantId;
            return queryDetails;
        }

        private static FormedQuery FormQuery(QueryDetails queryDetails, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables, out string connectionStringName)
        {
            Guard.Null("queryDetails", queryDetails);
            WithQueryInfo(queryDetails);
            if (queryDetails.QueryInfo == null)
                throw new QueryBuilderException(string.Format("The query \"{0}\" holds no query definition.", queryDetails.Name));

            // Dynamic variables take the values the caller gives for the filters named after them.
            if (dynamicVariables != null && queryDetails.QueryInfo.FilterClauseFields != null)
            {
                foreach (FilterClauseModel filter in queryDetails.QueryInfo.FilterClauseFields.Where(f => f.ValueType == FilterFieldValueType.DynamicVariable && f.ValueLabel != null && dynamicVariables.ContainsKey(f.ValueLabel)))
                    filter.Value = dynamicVariables[filter.ValueLabel];
            }

            // The entities the definition joins, as parents or children of its primary entity.
            var relatedEntities = new List<EntityMetaData>();
            foreach (string parent in queryDetails.QueryInfo.ParentEntityIdentifiers ?? new string[0])
                relatedEntities.Add(new EntityMetaData { SchemaTableName = parent, TypeName = "ParentEntity" });
            foreach (string child in queryDetails.QueryInfo.ChildEntityIdentifiers ?? new string[0])
                relatedEntities.Add(new EntityMetaData { SchemaTableName = child, TypeName = "ChildEntity" });

            EntityMetaData primary = MetadataService.GetEntityMetaData(queryDetails.QueryInfo.PrimaryEntityIdentifier, queryDetails.TenantId);
            connectionStringName = primary == null || string.IsNullOrEmpty(primary.EntitySchemaTableConnectionStringName)
                ? NorbeVex.Library.DAL.Constants.ApplicationConnectionString
                : primary.EntitySchemaTableConnectionStringName;

            return new QueryFormationManager(queryDetails, relatedEntities, querySearchCondition).FormQuery();
        }

        private static QueryDetails WithQueryInfo(QueryDetails queryDetails)
        {
            if (queryDetails != null && queryDetails.QueryInfo == null && !string.IsNullOrEmpty(queryDetails.XmlQueryInfo))
                queryDetails.QueryInfo = DeserializeQueryInfo(queryDetails.XmlQueryInfo);
            return queryDetails;
        }

        // The query info is a data contract (its field privileges are a dictionary, which the
        // XmlSerializer cannot write), so it is stored in the data contract's XML.
        private static string SerializeQueryInfo(QueryInfo queryInfo)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(QueryInfo)).WriteObject(stream, queryInfo);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static QueryInfo DeserializeQueryInfo(string xml)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (QueryInfo)new DataContractSerializer(typeof(QueryInfo)).ReadObject(stream);
            }
        }

        #endregion
    }
}

/*
 * Builds the separate text parts of an SQL SELECT statement (select list, FROM with LEFT JOINs,
 * WHERE, GROUP BY, ORDER BY and, for report queries, a row-number page filter) from a QueryDetails
 * description. The constructor loads the primary entity's metadata. FormQuery then gathers view
 * privileges, sets extension fields aside and calls ProcessFields, which fills joinDetails with
 * one join per referenced entity or lookup and rewrites matching clause fields in QueryInfo to
 * point at the join alias and display column. ResolveReferences then fills the thread-static
 * ResolvedReferences map used to rewrite expression columns, and each clause builder reads the
 * rewritten QueryInfo. Because QueryInfo's lists are changed in place and joinDetails only grows,
 * the steps in FormQuery depend on running in that order on fresh state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using NorbeVex.Library;
using System.Globalization;
using System.Linq;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.Reporting;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.GlobalVariableManagement;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.GlobalVariableManagement;
using NorbeVex.Library.Configuration;
using NorbeVex.Model.GlobalVariables;

namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Holds the state for forming one query: the query description, the related entities, the
    /// alias-keyed join list and the fields collected along the way.
    /// </summary>
    class QueryFormationManager
    {
        /// <summary>
        /// Carries the tenant, query type and QueryInfo; ProcessFields, ExtractExtendedFields and
        /// GetFieldPrivileges change QueryInfo's field lists and their FieldInfo objects in place.
        /// </summary>
        QueryDetails queryDetails { get; set; }
        QuerySearchCondition querySearchCondition { get; set; }
        /// <summary>
        /// Filled by GetUniqueRefFields from the select, expression, order and filter fields, then
        /// split by SeggRefFields into primary, parent and child groups.
        /// </summary>
        List<EntityFieldInfo> allRefFields = new List<EntityFieldInfo>();
        /// <summary>
        /// Keyed by MappedFieldName and filled by ExtractExtendedFields for report queries; when
        /// non-empty, the select and group by clauses also carry the primary entity's key column.
        /// </summary>
        Dictionary<string, EntityFieldInfo> extendedFields = new Dictionary<string, EntityFieldInfo>();
        /// <summary>
        /// Maps each join alias to its join; GetJoinClauseQuery writes one LEFT JOIN per entry
        /// using the key as the table alias. Keys are entity names, "Name(field)" forms or a name
        /// plus a random number, and every new key must be unique because entries are added with
        /// Dictionary.Add.
        /// </summary>
        Dictionary<string, JoinDetails> joinDetails = new Dictionary<string, JoinDetails>();
        /// <summary>
        /// Looked up by CheckIsChildEntityId and CheckIsParentEntityId, which match an entity name
        /// against each entry's SchemaTableName.
        /// </summary>
        List<EntityMetaData> relatedEntities;
        IQueryConfigurationService queryConfigService = (IQueryConfigurationService)ServiceLocator.GetServiceImplementation(typeof(IQueryConfigurationService));
        IDataManagementService metadataService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
        /// <summary>
        /// Privilege keys are this prefix plus a field's FieldIdentifier; for identifier "7" the
        /// key is "ViewField_7". The same form is used to build, check and read privileges.
        /// </summary>
        private const string VIEW_PERMISSION_PREFIX = "ViewField_";

        /// <summary>
        /// Describes one LEFT JOIN: table RefSchemaTableName under the dictionary key as alias,
        /// joined ON [alias].[RefFieldName] = [MappedEntityId].[MappedFieldName], plus a tenant
        /// condition when TenantIdColumnName is set.
        /// </summary>
        private class JoinDetails
        {
            public string PickUpListId { get; set; }
            public string TenantIdColumnName { get; set; }
            public string RefEntityId { get; set; }
            public string RefSchemaTableName { get; set; }
            public string RefFieldName { get; set; }
            public string MappedEntityId { get; set; }
            public string MappedFieldName { get; set; }
            public string MappedSchemaTableName { get; set; }
        }

        /// <summary>
        /// Serves as the primary table's alias in report queries and as the entity name compared
        /// with each field's EntityName.
        /// </summary>
        private string PrimaryEntityId
        {
            get
            {
                return queryDetails.QueryInfo.PrimaryEntityIdentifier;
            }
        }

        /// <summary>
        /// Set once by the constructor, which throws if no metadata is found, so later members can
        /// read it without a null check.
        /// </summary>
        private EntityMetaData PrimaryEntityMetaData
        {
            get;
            set;
        }

        private string TenantId
        {
            get
            {
                return queryDetails.TenantId;
            }
        }

        /// <summary>
        /// Each thread keeps its own copy, and the static clause builders read it through
        /// ResolvedReferences. The constructor and FormQuery both replace it, so on one thread the
        /// most recently reset map is the one in effect.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, string> resolvedReferences;

        private static Dictionary<string, string> ResolvedReferences { get { return resolvedReferences; } set { resolvedReferences = value; } }

        /// <summary>
        /// Initializes a new instance of the QueryFormationManager.
        /// </summary>
        /// <param name="queryDetails">The Query Details</param>
        /// <param name="relatedEntities">List of child entities or the parent entities which are directly related to the primary entity.</param>
        /// <param name="querySearchCondition">Search condition List.</param>
        public QueryFormationManager(QueryDetails queryDetails, List<EntityMetaData> relatedEntities, QuerySearchCondition querySearchCondition)
        {
            // The arguments are stored as given; relatedEntities may be null, in which case no
            // field is treated as belonging to a parent or child entity.
            this.queryDetails = queryDetails;
            this.relatedEntities = relatedEntities;
            this.querySearchCondition = querySearchCondition;

            // This local has the same service type as the metadataService field and is used only
            // for the lookup below.
            IDataManagementService metadataService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));

            PrimaryEntityMetaData = metadataService.GetEntityMetaData(PrimaryEntityId, TenantId);

            if (PrimaryEntityMetaData == null)
                throw new QueryBuilderException(String.Format("Entity Metadata is not found for the primary entity - \"{0}\".", PrimaryEntityId));

            // Gives the thread a fresh map so references left by an earlier query on the same
            // thread are not applied to this one.
            ResolvedReferences = new Dictionary<string, string>();
        }

        /// <summary>
        /// Form the Entire Query
        /// </summary>
        public FormedQuery FormQuery()
        {
            //Get TenantId Column From PrimaryEntity For Filtering
            string primaryEntityTenantIdColumName = GetPrimaryEntityTenantIdColumn(PrimaryEntityMetaData.SchemaTableName, PrimaryEntityMetaData.EntitySchemaTableConnectionStringName);

            // The WHERE clause filters the primary table on this column; an empty result stops
            // query building for every query type.
            if (string.IsNullOrEmpty(primaryEntityTenantIdColumName))
                throw new QueryBuilderException("Cannot Build Query as the Primary Entity Table does not have TenantId Column!");

            // Maps entity name to privilege key to allowed flag. Fields with no entry here are
            // treated as visible by every clause builder.
            Dictionary<string, Dictionary<string, bool>> fieldPermissions = new Dictionary<string, Dictionary<string, bool>>();
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Copies each expression column's fields into QueryInfo.ExpressionFields so that
            // privilege gathering, reference joins and ResolveReferences see them. This relies on
            // ExpressionFields already being a list whenever any column has fields.
            if (queryDetails.QueryInfo.ExpressionColumns != null && queryDetails.QueryInfo.ExpressionColumns.Count > 0)
                foreach (ExpressionColumnInfo expressionColumn in queryDetails.QueryInfo.ExpressionColumns)
                    if (expressionColumn.ExpressionFields != null && expressionColumn.ExpressionFields.Count > 0)
                        queryDetails.QueryInfo.ExpressionFields.AddRange(expressionColumn.ExpressionFields);

            // For report queries, builds the privilege key lists from the fields unless the caller
            // supplied FieldPrivileges already.
            if (queryDetails.QueryType.Equals(QueryTypes.ReportQuery))
                GetFieldPrivileges();

            // One access check per entity, passing all of that entity's privilege keys at once; a
            // duplicate entity key here would make Dictionary.Add throw.
            if (queryDetails.QueryInfo.FieldPrivileges != null && queryDetails.QueryInfo.FieldPrivileges.Count > 0)
            {
                foreach (KeyValuePair<string, List<string>> kvp in queryDetails.QueryInfo.FieldPrivileges)
                    fieldPermissions.Add(kvp.Key, accessControlService.CheckPrivilegeForFields(kvp.Key, kvp.Value.ToArray()));
            }

            // Takes extension fields out of the select list before ProcessFields, so they get
            // neither joins nor select columns here; they stay available through
            // GetExtendedFields.
            if (queryDetails.QueryType.Equals(QueryTypes.ReportQuery))
                ExtractExtendedFields();

            // Must run before any clause is built, because it creates the joins and rewrites the
            // select, filter, order and group fields to use join aliases.
            ProcessFields();

            // ResolveReferences runs on a fresh map after ProcessFields; the map is later read
            // when expression columns are written into the select and filter clauses.
            ResolvedReferences = new Dictionary<string, string>();
            ResolveReferences(queryDetails.QueryInfo.ExpressionFields);
            //Form Join Clause Query
            string joinClause = string.Empty;
            // Report queries always alias the primary table by PrimaryEntityId; other query types
            // use PrimaryEntityAlias when it is set.
            if (queryDetails.QueryType.Equals(NorbeVex.QueryBuilderLibrary.Model.QueryTypes.ReportQuery))
                joinClause = GetJoinClauseQuery(joinDetails, PrimaryEntityId, PrimaryEntityMetaData.SchemaTableName, TenantId);
            else
            {
                string primaryEntityAlias = string.IsNullOrEmpty(queryDetails.QueryInfo.PrimaryEntityAlias) ? PrimaryEntityId : queryDetails.QueryInfo.PrimaryEntityAlias;
                joinClause = GetJoinClauseQuery(joinDetails, primaryEntityAlias, PrimaryEntityMetaData.SchemaTableName, TenantId);
            }
            //Form Select Clause Query
            string selectClause;
            // With extension fields present, the primary entity's key is added as the first
            // column, aliased by the key name itself.
            if (extendedFields != null && extendedFields.Count > 0)
                selectClause = GetSelectClauseQuery(queryDetails.QueryInfo.SelectClauseFields, fieldPermissions, PrimaryEntityId, PrimaryEntityMetaData.PrimaryKeyName, queryDetails.QueryInfo, queryDetails.QueryType);
            else
            {
                string primaryEntityAlias = string.IsNullOrEmpty(queryDetails.QueryInfo.PrimaryEntityAlias) ? PrimaryEntityId : queryDetails.QueryInfo.PrimaryEntityAlias;
                selectClause = GetSelectClauseQuery(queryDetails.QueryInfo.SelectClauseFields, fieldPermissions, primaryEntityAlias, null, queryDetails.QueryInfo, queryDetails.QueryType);
            }

            //Form GroupBy Clause Query
            string groupByClause = string.Empty;
            // FindIndex returns -1 when no select field is aggregated, which keeps the primary key
            // out of the GROUP BY.
            int index = queryDetails.QueryInfo.SelectClauseFields.FindIndex(p => p.AggregateFunction != AggregateFunction.NONE);
            if (extendedFields != null && extendedFields.Count > 0 && index >= 0)
                groupByClause = GetGroupByClauseQuery(queryDetails.QueryInfo.GroupClauseFields, fieldPermissions, PrimaryEntityId, PrimaryEntityMetaData.PrimaryKeyName);
            else
                groupByClause = GetGroupByClauseQuery(queryDetails.QueryInfo.GroupClauseFields, fieldPermissions);
            string orderByClause = string.Empty;

            // With no grouping, the explicit order list is used, or the primary key ascending when
            // there is none.
            if (string.IsNullOrEmpty(groupByClause))
                    orderByClause = GetOrderByClauseQuery(queryDetails.QueryInfo.OrderClauseFields);
            else
            {
                // Reuses the grouping as the sort when no order fields are given;
                // GetGroupByClauseQuery returns trimmed text, so "GROUP BY [Orders].[Status]"
                // becomes " ORDER BY [Orders].[Status]".
                if (queryDetails.QueryInfo.OrderClauseFields == null || queryDetails.QueryInfo.OrderClauseFields.Count == 0)
                    orderByClause = groupByClause.Replace("GROUP BY ", " ORDER BY ");
                else
                    orderByClause = GetOrderByClauseQuery(queryDetails.QueryInfo.OrderClauseFields);
            }

            //Form Filter Clause Query
            string filterClause = GetFilterClauseQuery(queryDetails.QueryInfo, PrimaryEntityId, primaryEntityTenantIdColumName, TenantId, queryDetails.QueryType);

            // Each part gets a trailing space so the parts can be joined directly. The select
            // clause still holds the literal "@orderBy" token inside ROW_NUMBER() over(...), and
            // nothing in this class replaces it.
            FormedQuery queryForeadFileReader = new FormedQuery();
            queryForeadFileReader.SelectClauseQuery = selectClause + " ";
            queryForeadFileReader.JoinClauseQuery = joinClause + " ";
            queryForeadFileReader.FilterClauseQuery = filterClause + " ";
            queryForeadFileReader.GroupClauseQuery = groupByClause + " ";
            queryForeadFileReader.OrderByClauseQuery = orderByClause + " ";
            if (queryDetails.QueryType.Equals(QueryTypes.ReportQuery))
            {
                string paginationFilterClauseQuery;
                // No row filter when both bounds are 0, either is negative, or start exceeds end.
                // For start 11 and end 20 the text is " ) as ResultTable WHERE RowNumber >=11 and
                // RowNumber <=20"; it begins by closing a subquery that this class does not open.
                if ((querySearchCondition.RecordStart == 0 && querySearchCondition.RecordEnd == 0) || (querySearchCondition.RecordStart < 0 || querySearchCondition.RecordEnd < 0 || querySearchCondition.RecordStart > querySearchCondition.RecordEnd))
                    paginationFilterClauseQuery = " ) as ResultTable ";
                else
                    paginationFilterClauseQuery = " ) as ResultTable WHERE RowNumber >=" + querySearchCondition.RecordStart + " and RowNumber <=" + querySearchCondition.RecordEnd;
                queryForeadFileReader.PaginationFilterClauseQuery = paginationFilterClauseQuery + " ";
            }
            return queryForeadFileReader;
        }

        /// <summary>
        /// Builds, per entity, the list of "ViewField_" keys for select fields and then expression
        /// fields, skipping fields with an empty FieldIdentifier. It returns at once when the
        /// caller supplied privileges, and its result is stored back on QueryInfo.
        /// </summary>
        private void GetFieldPrivileges()
        {
            if (queryDetails.QueryInfo.FieldPrivileges != null)
                return;
            Dictionary<string, List<string>> fieldPrivileges = new Dictionary<string, List<string>>();

            // Select fields are added without a duplicate check, so the same key can appear twice
            // in an entity's list.
            foreach (SelectClauseModel field in queryDetails.QueryInfo.SelectClauseFields)
            {
                if (string.IsNullOrEmpty(field.FieldInfo.FieldIdentifier))
                    continue;
                if (!fieldPrivileges.ContainsKey(field.FieldInfo.EntityName))
                    fieldPrivileges.Add(field.FieldInfo.EntityName, new List<string>());

                fieldPrivileges[field.FieldInfo.EntityName].Add(VIEW_PERMISSION_PREFIX + field.FieldInfo.FieldIdentifier);
            }

            // With no expression fields, the select-field lists are the final result.
            if (queryDetails.QueryInfo.ExpressionFields == null || queryDetails.QueryInfo.ExpressionFields.Count < 1)
            {
                queryDetails.QueryInfo.FieldPrivileges = fieldPrivileges;
                return;
            }

            foreach (EntityFieldInfo field in queryDetails.QueryInfo.ExpressionFields)
            {
                if (string.IsNullOrEmpty(field.FieldIdentifier))
                    continue;

                if (!fieldPrivileges.ContainsKey(field.EntityName))
                    fieldPrivileges.Add(field.EntityName, new List<string>());

                List<string> entityFields = fieldPrivileges[field.EntityName];
                string viewCheckField = VIEW_PERMISSION_PREFIX + field.FieldIdentifier;

                // Expression fields are only added when their key is not already listed; an empty
                // list cannot contain the key, so both branches add in that case.
                if (entityFields.Count > 0)
                {
                    if (!entityFields.Contains(viewCheckField))
                        fieldPrivileges[field.EntityName].Add(viewCheckField);
                }
                else
                    fieldPrivileges[field.EntityName].Add(viewCheckField);
            }

            queryDetails.QueryInfo.FieldPrivileges = fieldPrivileges;
        }

        #region Building Query

        /// <summary>
        /// Turns expression columns into " ,expression AS alias" fragments after replacing
        /// "Entity.MappedField" text of each reference field with "RefEntity.DisplayColumn". A
        /// reference with a pick list id maps to an empty string, so its text is removed from the
        /// expression. The Expression property of each column is overwritten in place.
        /// </summary>
        private string GetSelectClauseWithExpressionColumns(IList<ExpressionColumnInfo> expressionClauses, IEnumerable<EntityFieldInfo> expressionFields)
        {
            string selectClauseWithExpressionColumns = string.Empty;
            Dictionary<string, string> referenceReplacements = new Dictionary<string, string>();

            // Expression fields.
            if (expressionFields != null && expressionFields.Count() > 0)
            {
                foreach (EntityFieldInfo field in expressionFields)
                {
                    if (!field.IsReferenceField)
                        continue;

                    // Reference fields with no configuration data are left out of the replacement
                    // map, so their text stays as written.
                    EntityFieldDetails fieldData = queryConfigService.GetReferenceColumnDataForFieldInfo(field, queryDetails.TenantId);

                    if (fieldData == null)
                        continue;

                    string field1 = field.EntityName + "." + field.MappedFieldName;
                    string field2 = string.Empty;

                    if (String.IsNullOrEmpty(fieldData.ReferencePickListId) == true)
                        field2 = fieldData.ReferenceEntityName + "." + fieldData.DisplayColumnName;

                    // The first mapping found for a given "Entity.MappedField" key wins.
                    if (!referenceReplacements.ContainsKey(field1))
                        referenceReplacements.Add(field1, field2);
                }
            }

            // Each expression is checked against every mapping in turn; for example
            // "Orders.CustomerId + 1" with mapping Orders.CustomerId to Customers.Name becomes
            // "Customers.Name + 1".
            for (int i = 0; i < expressionClauses.Count; i++)
            {
                foreach (KeyValuePair<string, string> loReference in referenceReplacements)
                {
                    if (expressionClauses[i].Expression.Contains(loReference.Key))
                    {
                        expressionClauses[i].Expression = expressionClauses[i].Expression.Replace(loReference.Key, loReference.Value);
                    }
                }
                selectClauseWithExpressionColumns += string.Format(" ,{0} AS {1}", expressionClauses[i].Expression, expressionClauses[i].Alias);
            }

            return selectClauseWithExpressionColumns;
        }

        /// <summary>
        /// Returns the live dictionary, which holds entries only after FormQuery has run for a
        /// report query.
        /// </summary>
        public Dictionary<string, EntityFieldInfo> GetExtendedFields()
        {
            return extendedFields;
        }

        /// <summary>
        /// Parent and child entities are registered in joinDetails before any reference field is
        /// processed, because ProcessRefFields looks up a child's existing join entry and uses
        /// parent and child aliases on the mapped side. Reference fields are then handled primary
        /// first, then parent, then child.
        /// </summary>
        private void ProcessFields()
        {
            GetUniqueRefFields();
            List<string> parentEntities = new List<string>();
            List<string> childEntities = new List<string>();
            List<EntityFieldInfo> primaryRefFieds = new List<EntityFieldInfo>();
            List<EntityFieldInfo> parentRefFieds = new List<EntityFieldInfo>();
            List<EntityFieldInfo> childRefFieds = new List<EntityFieldInfo>();
            SeggRefFields(parentEntities, childEntities, primaryRefFieds, parentRefFieds, childRefFieds);
            ProcessParentEntities(parentEntities);
            ProcessChildEntities(childEntities);
            ProcessRefFields(primaryRefFieds);
            ProcessRefFields(parentRefFieds);
            ProcessRefFields(childRefFieds);
        }

        /// <summary>
        /// Joins each child entity's table ON [child].[display column] = [primary].[primary key]. A
        /// name such as "Invoice(OrderRef)" yields table entity "Invoice" and join column
        /// "OrderRef", while the alias keeps the full "Invoice(OrderRef)".
        /// </summary>
        private void ProcessChildEntities(List<string> childEntities)
        {
            if (childEntities.Count > 0)
            {
                childEntities.ForEach(entityName =>
                {
                    string field = entityName;
                    string displayFieldName = string.Empty;

                    if (entityName.Contains("("))
                    {
                        field = entityName.Split('(')[0];
                        displayFieldName = entityName.Split('(')[1].TrimEnd(')');
                    }

                    // Without an explicit column in parentheses, the configured mapping from the
                    // child to the primary entity supplies it; the indexer throws
                    // KeyNotFoundException if the result has no entry for PrimaryEntityId.
                    if (string.IsNullOrEmpty(displayFieldName))
                        displayFieldName = queryConfigService.GetMappedColumnName(field, PrimaryEntityId)[PrimaryEntityId];

                    EntityMetaData mappedMetaData = metadataService.GetEntityMetaData(field, TenantId);

                    if (mappedMetaData == null)
                        throw new QueryBuilderException(String.Format("Entity Metadata is not found for the entity - \"{0}\".", field));

                    AddEntityAlias(entityName, displayFieldName, mappedMetaData.SchemaTableName, PrimaryEntityMetaData.PrimaryKeyName);
                });
            }
        }

        /// <summary>
        /// Joins each parent entity's table ON [parent].[ReferenceColumnName] =
        /// [primary].[MappedColumnName], using the primary entity's configured reference field that
        /// points at that parent.
        /// </summary>
        private void ProcessParentEntities(List<string> parentEntities)
        {
            if (parentEntities.Count > 0)
            {
                parentEntities.ForEach(entityName =>
                {
                    string mappedFieldName = null;
                    string field = entityName;

                    if (entityName.Contains("("))
                    {
                        field = entityName.Split('(')[0];
                    }

                    var fieldNames = queryConfigService.GetMappedColumnName(PrimaryEntityId, field);

                    // The full name, including any "(...)" suffix, is tried before the bare entity
                    // name; if neither is found, mappedFieldName stays null for the lookup below.
                    if (fieldNames.ContainsKey(entityName))
                    {
                        mappedFieldName = fieldNames[entityName];
                    }
                    else if (fieldNames.ContainsKey(field))
                    {
                        mappedFieldName = fieldNames[field];
                    }

                    EntityFieldDetails loFieldData = queryConfigService.GetReferenceFieldData(PrimaryEntityId, mappedFieldName, TenantId);

                    // A missing reference column, reference table or mapped column means the
                    // configuration cannot form the join, so a QueryConfigurationException names
                    // the entity and field.
                    if (loFieldData == null || string.IsNullOrEmpty(loFieldData.ReferenceColumnName) || string.IsNullOrEmpty(loFieldData.ReferenceSchemaTableName) || string.IsNullOrEmpty(loFieldData.MappedColumnName))
                        throw new QueryConfigurationException(string.Format("Error in Query Configuration XML File for the Entity - '{0}', Reference Field - '{1}'", PrimaryEntityId, mappedFieldName));

                    AddEntityAlias(entityName, loFieldData.ReferenceColumnName, loFieldData.ReferenceSchemaTableName, loFieldData.MappedColumnName);
                });
            }
        }

        /// <summary>
        /// Sorts the collected fields: primary-entity fields are kept only when they are reference
        /// fields; each child or parent entity name is listed once whatever its fields are; and
        /// child or parent reference fields are also kept for ProcessRefFields. Fields of any other
        /// entity are not placed in any list.
        /// </summary>
        private void SeggRefFields(List<string> parentEntities, List<string> childEntities, List<EntityFieldInfo> primaryRefFieds, List<EntityFieldInfo> parentRefFieds, List<EntityFieldInfo> childRefFieds)
        {
            allRefFields.ForEach(field =>
            {
                if (field.EntityName == PrimaryEntityId)
                {
                    if (field.IsReferenceField)
                        primaryRefFieds.Add(field);
                }
                else if (CheckIsChildEntityId(field.EntityName))
                {
                    if (!field.IsReferenceField)
                    {
                        if (!childEntities.Contains(field.EntityName))
                            childEntities.Add(field.EntityName);
                    }
                    else
                    {
                        if (!childEntities.Contains(field.EntityName))
                            childEntities.Add(field.EntityName);

                        childRefFieds.Add(field);
                    }
                }
                else if (CheckIsParentEntityId(field.EntityName))
                {
                    if (!field.IsReferenceField)
                    {
                        if (!parentEntities.Contains(field.EntityName))
                            parentEntities.Add(field.EntityName);
                    }
                    else
                    {
                        if (!parentEntities.Contains(field.EntityName))
                            parentEntities.Add(field.EntityName);

                        parentRefFieds.Add(field);
                    }
                }
            });
        }

        /// <summary>
        /// Adds a join whose mapped side is always the primary table. When the alias is taken,
        /// "Name(refField)" is tried instead; if that is taken too, Dictionary.Add throws
        /// ArgumentException.
        /// </summary>
        private void AddEntityAlias(string entityName, string refFieldName, string refSchemaTableName, string mappedFieldName, string pickUpListId = null, string tenantIdColumnName = null)
        {
            if (joinDetails.ContainsKey(entityName))
                entityName = string.Format("{0}({1})", entityName, refFieldName);

            joinDetails.Add(entityName, new JoinDetails
            {
                PickUpListId = pickUpListId,
                TenantIdColumnName = tenantIdColumnName,
                MappedEntityId = PrimaryEntityId,
                MappedFieldName = mappedFieldName,
                MappedSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                RefEntityId = entityName,
                RefFieldName = refFieldName,
                RefSchemaTableName = refSchemaTableName
            });
        }

        /// <summary>
        /// For each reference field, finds its target from configuration, adds a LEFT JOIN under a
        /// unique alias and repoints every clause field using that reference to the target's
        /// display column. Pick-list fields are neither joined nor rewritten here. Fields that
        /// point back at the primary entity get a second copy of the primary table under a new
        /// alias.
        /// </summary>
        private void ProcessRefFields(List<EntityFieldInfo> refFields)
        {
            if (refFields.Count == 0)
                return;
            // This local is used for the schema-table lookup; the entity lookup further down uses
            // the field of the same service type.
            IDataManagementService metadataService = (IDataManagementService)ServiceLocator.GetServiceImplementation(typeof(IDataManagementService));
            foreach (EntityFieldInfo field in refFields)
            {
                string entityName = field.EntityName;

                // The "(...)" suffix is dropped only for configuration and metadata lookups;
                // field.EntityName keeps it for matching clause fields and for the mapped-side
                // alias.
                if (field.EntityName.Contains("("))
                    entityName = field.EntityName.Split('(')[0];

                EntityFieldDetails fieldData = queryConfigService.GetReferenceFieldData(entityName, field.MappedFieldName, TenantId);

                // A usable reference needs either both a reference column and a reference table,
                // or a pick list id.
                if (fieldData == null || ((string.IsNullOrEmpty(fieldData.ReferenceColumnName) || string.IsNullOrEmpty(fieldData.ReferenceSchemaTableName)) && string.IsNullOrEmpty(fieldData.ReferencePickListId)))
                    throw new QueryConfigurationException(string.Format("Error in Query Configuration XML File for the Entity - '{0}', Mapped Column Name - '{1}'", entityName, field.MappedFieldName));

                if (!fieldData.Type.Equals("PickupList"))
                {
                    string refTenantIdColumnName = string.Empty;
                    string refEntityId = fieldData.ReferenceEntityName;
                    string refSchemaTableName = fieldData.ReferenceSchemaTableName;
                    string refColumnName = fieldData.ReferenceColumnName;

                    // With neither a pick list id nor a reference entity, the target is a plain
                    // table. Its tenant column is found with the table's own connection string, or
                    // the primary entity's when the table has no metadata or none is set, and the
                    // alias becomes ReferenceTableName.
                    if (string.IsNullOrEmpty(fieldData.ReferencePickListId) && string.IsNullOrEmpty(fieldData.ReferenceEntityName))
                    {
                        string connectionStringName;

                        EntityMetaData refEntityMetaData = metadataService.GetEntityMetaDataForSchemaTable(fieldData.ReferenceSchemaTableName, TenantId);

                        if (refEntityMetaData == null || string.IsNullOrEmpty(refEntityMetaData.EntitySchemaTableConnectionStringName))
                            connectionStringName = PrimaryEntityMetaData.EntitySchemaTableConnectionStringName;
                        else
                            connectionStringName = refEntityMetaData.EntitySchemaTableConnectionStringName;

                        refTenantIdColumnName = GetPrimaryEntityTenantIdColumn(fieldData.ReferenceSchemaTableName, connectionStringName);
                        refEntityId = fieldData.ReferenceTableName;
                    }
                    // A reference to another entity: a taken alias becomes "Name(mappedField)". If
                    // that is taken as well, no join is added, but the fields are still rewritten
                    // to that existing alias.
                    if (refEntityId != PrimaryEntityId)
                    {
                        if (joinDetails.ContainsKey(refEntityId))
                            refEntityId = string.Format("{0}({1})", refEntityId, field.MappedFieldName);

                        if (!joinDetails.ContainsKey(refEntityId))
                        {
                            string mappedEntityName = PrimaryEntityId;
                            string mappedSchematableName = PrimaryEntityMetaData.SchemaTableName;
                            // For a parent or child field, the mapped side uses the field's full
                            // entity name, which matches the alias registered by
                            // ProcessParentEntities or ProcessChildEntities. For example,
                            // Invoice(OrderRef).CustomerId joins ON [Customers].[Id] =
                            // [Invoice(OrderRef)].[CustomerId].
                            if (entityName != PrimaryEntityId)
                            {
                                EntityMetaData mappedMetaData = this.metadataService.GetEntityMetaData(entityName, TenantId);

                                if (mappedMetaData == null)
                                {
                                    throw new QueryBuilderException(String.Format("Entity Metadata is not found for the entity - \"{0}\".", entityName));
                                }

                                mappedEntityName = field.EntityName;
                                mappedSchematableName = mappedMetaData.SchemaTableName;
                            }
                            joinDetails.Add(refEntityId, new JoinDetails
                            {
                                PickUpListId = fieldData.ReferencePickListId,
                                TenantIdColumnName = refTenantIdColumnName,
                                MappedEntityId = mappedEntityName,
                                MappedFieldName = field.MappedFieldName,
                                MappedSchemaTableName = mappedSchematableName,
                                RefEntityId = refEntityId,
                                RefFieldName = refColumnName,
                                RefSchemaTableName = refSchemaTableName
                            });
                        }
                    }
                    else
                    {
                        // A primary-entity field that references the primary entity gets a new
                        // alias made of the entity id plus a random number from 0 to 99, retried
                        // until unused. The primary table is joined again ON [alias].[primary key]
                        // = [primary].[field], so the alias differs from run to run.
                        if (field.EntityName == PrimaryEntityId)
                        {
                            string selfRefEntityId = refEntityId;
                            Random aliasRandom = new Random();
                            do
                            {
                                refEntityId = string.Format("{0}{1}", selfRefEntityId, aliasRandom.Next(100));
                            } while (joinDetails.ContainsKey(refEntityId));

                            if (!joinDetails.ContainsKey(refEntityId))
                            {
                                joinDetails.Add(refEntityId, new JoinDetails
                                {
                                    PickUpListId = string.Empty,
                                    TenantIdColumnName = string.Empty,
                                    MappedEntityId = field.EntityName,
                                    MappedFieldName = field.MappedFieldName,
                                    MappedSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                                    RefEntityId = refEntityId,
                                    RefSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                                    RefFieldName = PrimaryEntityMetaData.PrimaryKeyName
                                });
                            }
                        }
                        else if (CheckIsChildEntityId(field.EntityName))
                        {
                            // A child field referencing the primary entity: the child's own join
                            // entry stores the primary key as its mapped field, so a different
                            // field needs its own copy of the primary table, aliased
                            // "Primary(field)". With the same field, no join is added and the
                            // fields are rewritten to the primary alias.
                            if (joinDetails[field.EntityName].MappedFieldName != field.MappedFieldName)
                            {
                                refEntityId = string.Format("{0}({1})", refEntityId, field.MappedFieldName);
                                joinDetails.Add(refEntityId, new JoinDetails
                                {
                                    PickUpListId = string.Empty,
                                    TenantIdColumnName = string.Empty,
                                    MappedEntityId = field.EntityName,
                                    MappedFieldName = field.MappedFieldName,
                                    MappedSchemaTableName = joinDetails[field.EntityName].RefSchemaTableName,
                                    RefEntityId = refEntityId,
                                    RefSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                                    RefFieldName = PrimaryEntityMetaData.PrimaryKeyName
                                });
                            }
                        }
                        else
                        {
                            // The remaining case is a parent field referencing the primary entity;
                            // it gets an alias suffix from 101 to 199, a range that cannot clash
                            // with the 0 to 99 suffixes used for self references.
                            string parentRefEntityId = refEntityId;
                            Random aliasRandom = new Random();
                            do
                            {
                                refEntityId = string.Format("{0}{1}", parentRefEntityId, aliasRandom.Next(101, 200));
                            } while (joinDetails.ContainsKey(refEntityId));

                            if (!joinDetails.ContainsKey(refEntityId))
                            {
                                joinDetails.Add(refEntityId, new JoinDetails
                                {
                                    PickUpListId = string.Empty,
                                    TenantIdColumnName = string.Empty,
                                    MappedEntityId = field.EntityName,
                                    MappedFieldName = field.MappedFieldName,
                                    MappedSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                                    RefEntityId = refEntityId,
                                    RefSchemaTableName = PrimaryEntityMetaData.SchemaTableName,
                                    RefFieldName = PrimaryEntityMetaData.PrimaryKeyName
                                });
                            }
                        }
                    }

                    // Runs for every non-pick-list reference, including the case where no new join
                    // was added, so clause fields always end up on refEntityId.
                    ReplaceAllClauseFields(field.EntityName, field.MappedFieldName, fieldData.DisplayColumnName, refEntityId);
                }
            }
        }

        /// <summary>
        /// Repoints every select, filter, order and group field that matches the original entity
        /// and mapped field to alias and displayFieldName. DisplayName is prefixed before
        /// EntityName changes, so for Orders.CustomerId shown as "Customer" the column becomes
        /// [Customers].[Name] AS [Orders.Customer]. Once rewritten, a field no longer matches the
        /// original pair.
        /// </summary>
        private void ReplaceAllClauseFields(string entityName, string mappedFieldName, string displayFieldName, string alias)
        {
            foreach (SelectClauseModel field in queryDetails.QueryInfo.SelectClauseFields)
            {
                if (field.FieldInfo.EntityName == entityName && field.FieldInfo.MappedFieldName == mappedFieldName)
                {
                    field.FieldInfo.MappedFieldName = displayFieldName;
                    field.FieldInfo.DisplayName = field.FieldInfo.EntityName + "." + field.FieldInfo.DisplayName;
                    field.FieldInfo.EntityName = alias;
                }
            }

            if (queryDetails.QueryInfo.FilterClauseFields != null)
            {
                foreach (FilterClauseModel field in queryDetails.QueryInfo.FilterClauseFields)
                {
                    // Filters whose value is a global variable are left unchanged.
                    if (field.ValueType != FilterFieldValueType.GlobalVariable)
                    {
                        if (field.FieldInfo.EntityName == entityName && field.FieldInfo.MappedFieldName == mappedFieldName)
                        {
                            field.FieldInfo.MappedFieldName = displayFieldName;
                            field.FieldInfo.DisplayName = field.FieldInfo.EntityName + "." + field.FieldInfo.DisplayName;
                            field.FieldInfo.EntityName = alias;
                        }
                    }
                }
            }

            if (queryDetails.QueryInfo.OrderClauseFields != null)
            {
                foreach (OrderByClauseModel field in queryDetails.QueryInfo.OrderClauseFields)
                {
                    if (field.FieldInfo.EntityName == entityName && field.FieldInfo.MappedFieldName == mappedFieldName)
                    {
                        field.FieldInfo.MappedFieldName = displayFieldName;
                        field.FieldInfo.DisplayName = field.FieldInfo.EntityName + "." + field.FieldInfo.DisplayName;
                        field.FieldInfo.EntityName = alias;
                    }
                }
            }

            if (queryDetails.QueryInfo.GroupClauseFields != null)
            {
                foreach (EntityFieldInfo field in queryDetails.QueryInfo.GroupClauseFields)
                {
                    if (field.EntityName == entityName && field.MappedFieldName == mappedFieldName)
                    {
                        field.MappedFieldName = displayFieldName;
                        field.DisplayName = field.EntityName + "." + field.DisplayName;
                        field.EntityName = alias;
                    }
                }
            }
        }

        /// <summary>
        /// The first related entity whose SchemaTableName equals the id decides the answer; no
        /// match or a null list gives false. CheckIsParentEntityId follows the same rule for
        /// "ParentEntity".
        /// </summary>
        private bool CheckIsChildEntityId(string entityId)
        {
            if (relatedEntities != null)
            {
                foreach (EntityMetaData entity in relatedEntities)
                {
                    if (entity.SchemaTableName == entityId)
                        return entity.TypeName == "ChildEntity";
                }
            }
            return false;
        }

        private bool CheckIsParentEntityId(string entityId)
        {
            if (relatedEntities != null)
            {
                foreach (EntityMetaData entity in relatedEntities)
                {
                    if (entity.SchemaTableName == entityId)
                        return entity.TypeName == "ParentEntity";
                }
            }
            return false;
        }

        /// <summary>
        /// Trims the free-form filter and, unless it already ends with AND or OR (any case),
        /// appends AND so the tenant condition can follow. For example "Status = 1" becomes "Status
        /// = 1  AND " before the generated conditions. The trimmed text is written back to
        /// queryInfo.
        /// </summary>
        private string GetFilterClauseQuery(QueryInfo queryInfo, string primaryEntityId, string primaryEntityTenantIdColumName, string tenantId, QueryTypes queryType)
        {
            StringBuilder commonFilterClause = new StringBuilder();

            if (!string.IsNullOrEmpty(queryInfo.FreeFlowFilterClause))
            {
                queryInfo.FreeFlowFilterClause = queryInfo.FreeFlowFilterClause.Trim();

                if (queryInfo.FreeFlowFilterClause.EndsWith(ConjuctionOperator.AND.ToString("F"), StringComparison.OrdinalIgnoreCase))
                    commonFilterClause.Append(string.Format("{0} ", queryInfo.FreeFlowFilterClause));
                else if (queryInfo.FreeFlowFilterClause.EndsWith(ConjuctionOperator.OR.ToString("F"), StringComparison.OrdinalIgnoreCase))
                    commonFilterClause.Append(string.Format("{0} ", queryInfo.FreeFlowFilterClause));
                else
                    commonFilterClause.Append(string.Format("{0}  {1} ", queryInfo.FreeFlowFilterClause, ConjuctionOperator.AND.ToString("F")));
            }

            return GetFilterClauseQuery(commonFilterClause, queryInfo.FilterClauseFields, primaryEntityId, primaryEntityTenantIdColumName, tenantId, queryInfo.WhereCondition, queryType);
        }

        /// <summary>
        /// Appends the tenant condition except for datascope queries, then a virtual-entity
        /// condition when the primary entity's metadata has a TenantId, then the numbered search
        /// conditions arranged by filterPattern. The pattern is ignored when there are no filter
        /// fields.
        /// </summary>
        private string GetFilterClauseQuery(StringBuilder filterQuery, List<FilterClauseModel> list, string primaryEntityId, string primaryEntityTenantIdColumName, string tenantId, string filterPattern, QueryTypes queryType)
        {
            //Filtering based on Tenant ID
            if (queryType != NorbeVex.QueryBuilderLibrary.Model.QueryTypes.DatascopeQuery)
                filterQuery.AppendFormat(CultureInfo.InvariantCulture, " [{0}].[{1}] = '{2}'", primaryEntityId, primaryEntityTenantIdColumName, tenantId);

            //Filtering based on VirtualEntity_EntityId for virtual entity
            if (!string.IsNullOrEmpty(this.PrimaryEntityMetaData.TenantId))
            {
                if (filterQuery.Length > 0)
                    filterQuery.Append(" AND");

                // The VirtualEntity_EntityId column of the primary alias is compared with the
                // primary entity id itself, since the format uses argument 0 twice.
                filterQuery.AppendFormat(CultureInfo.InvariantCulture, " [{0}].[VirtualEntity_EntityId] = '{0}'", primaryEntityId);
            }

            //if search Condtion is Empty dont proceed with filter pattern and return.
            if (list == null || list.Count == 0)
                return filterQuery.ToString();

            // When earlier conditions exist, the pattern's conditions are wrapped as " AND ( ...
            // )" so that its OR operators cannot loosen the tenant or virtual-entity conditions.
            if ((string.IsNullOrEmpty(filterPattern) == false) && filterPattern.Length > 0)
            {
                bool hasUserCommonFilter = false;
                if (!string.IsNullOrEmpty(filterQuery.ToString()))
                {
                    filterQuery.Append(" AND (");
                    hasUserCommonFilter = true;
                }
                int fieldID = -1;
                // A one-character pattern must be a single field number, such as "3"; anything
                // else throws ArgumentException.
                if (filterPattern.Length == 1)
                {
                    if (int.TryParse(filterPattern, out fieldID))
                    {
                        filterQuery.Append(GetFieldString(list, fieldID));
                        filterQuery.Append(hasUserCommonFilter ? " )" : string.Empty);
                        return filterQuery.ToString();
                    }
                    throw new ArgumentException("Invalid input in the filter pattern");
                }

                // Tokens "(", ")", "AND" and "OR" are copied with exact-case matching, numbers
                // become field conditions, and any other token is dropped. Tokens 1, AND, (, 2,
                // OR, 3, ) give " cond1 AND ( cond2 OR cond3 )".
                string[] groupParameters = filterPattern.Split(QueryBuilderSeparators.DataTypeSeparator);
                foreach (string parameter in groupParameters)
                {

                    if (parameter == "(" || parameter == ")" || parameter == "AND" || parameter == "OR")
                        filterQuery.Append(" " + parameter);
                    else if (int.TryParse(parameter, out fieldID))
                    {
                        filterQuery.Append(GetFieldString(list, fieldID));
                    }
                }
                filterQuery.Append(hasUserCommonFilter ? " )" : string.Empty);
            }
            return filterQuery.ToString();
        }

        /// <summary>
        /// Finds the filter field whose FieldIdentifier equals the number's text and writes its
        /// condition; an unknown number yields an empty string, leaving nearby operators in place.
        /// The field's Value is set for global and dynamic variables before the condition is
        /// written.
        /// </summary>
        private static string GetFieldString(List<FilterClauseModel> list, int fieldId)
        {
            FilterClauseModel selectedFilterField = null;
            foreach (FilterClauseModel filterField in list)
            {
                if (filterField.FieldInfo.FieldIdentifier.Equals(fieldId.ToString()))
                {
                    selectedFilterField = filterField;
                    break;
                }
            }
            if (selectedFilterField == null)
                return string.Empty;
            switch (selectedFilterField.ValueType)
            {
                case FilterFieldValueType.GlobalVariable:

                    // Quotes around a global variable's label are removed before the name lookup,
                    // so "'Region'" and "Region" find the same variable.
                    if (selectedFilterField.ValueLabel.StartsWith("'", StringComparison.OrdinalIgnoreCase) && selectedFilterField.ValueLabel.EndsWith("'", StringComparison.OrdinalIgnoreCase))
                        selectedFilterField.ValueLabel = selectedFilterField.ValueLabel.TrimStart('\'').TrimEnd('\'');

                    AssignGlobalVariableValue(selectedFilterField);

                    break;
                case FilterFieldValueType.DynamicVariable:
                    // Dynamic values are quoted with embedded quotes doubled, so O'Brien becomes
                    // 'O''Brien'; an empty value becomes ''. Static and column values are used as
                    // they stand.
                    selectedFilterField.Value = !string.IsNullOrEmpty(selectedFilterField.Value) ? string.Format("'{0}'", selectedFilterField.Value.Replace("'", "''")) : "''";
                    break;
                case FilterFieldValueType.Static:
                    break;
                case FilterFieldValueType.Column:
                    break;
                default:
                    break;
            }


            // Expression columns are written as unbracketed text, with resolved references
            // applied.
            if (selectedFilterField.FieldInfo.IsExpressionColumn)
            {
                return string.Format(" {0} {1} {2}", ApplyReferenceMappingToExpressionColumn(selectedFilterField.FieldInfo.MappedFieldName), FilterOperatorConstants.GetOperator(selectedFilterField.Operator), selectedFilterField.Value);
            }

            string fieldExpression;
            switch (selectedFilterField.Operator)
            {
                case FilterOperator.BETWEEN:
                    // The value is split on commas and the first two parts are used; "10,20" gives
                    // ([E].[F] >= 10 AND [E].[F] <= 20), and fewer than two parts throw
                    // IndexOutOfRangeException.
                    string[] loParameters = selectedFilterField.Value.Split(',');
                    fieldExpression = string.Format(" ([{0}].[{1}] >= {2} AND [{0}].[{1}] <= {3})", selectedFilterField.FieldInfo.EntityName, selectedFilterField.FieldInfo.MappedFieldName, loParameters[0], loParameters[1]);
                    break;
                case FilterOperator.CONTAINS:
                    // A value starting with a quote loses its first and last characters before
                    // being wrapped in %, so "'abc'" becomes '%abc%'.
                    string formattedFilterValue = selectedFilterField.Value.StartsWith("'") ? selectedFilterField.Value.Substring(1, selectedFilterField.Value.Length - 2) : selectedFilterField.Value;
                    fieldExpression = string.Format(" [{0}].[{1}] {2} '%{3}%'", selectedFilterField.FieldInfo.EntityName, selectedFilterField.FieldInfo.MappedFieldName, FilterOperatorConstants.GetOperator(selectedFilterField.Operator), formattedFilterValue);
                    break;
                case FilterOperator.IN:
                    fieldExpression = string.Format(" [{0}].[{1}] {2} ({3})", selectedFilterField.FieldInfo.EntityName, selectedFilterField.FieldInfo.MappedFieldName, FilterOperatorConstants.GetOperator(selectedFilterField.Operator), selectedFilterField.Value);
                    break;
                default:
                    fieldExpression = string.Format(" [{0}].[{1}] {2} {3}", selectedFilterField.FieldInfo.EntityName, selectedFilterField.FieldInfo.MappedFieldName, FilterOperatorConstants.GetOperator(selectedFilterField.Operator), selectedFilterField.Value);
                    break;
            }
            return fieldExpression;
        }

        /// <summary>
        /// Sets a filter field's Value from the named global variable: strings are quoted with
        /// embedded quotes doubled, while integer, date and number values are inserted raw. A
        /// missing variable, an empty value or any other data type leaves Value unchanged.
        /// </summary>
        private static void AssignGlobalVariableValue(FilterClauseModel field)
        {
            try
            {
                NorbeVex.Model.GlobalVariableManagement.GlobalVariables globalVariable = ServiceLocator.Resolve<IGlobalVariableService>().GetGlobalVariableByName(field.ValueLabel);

                if (globalVariable == null || String.IsNullOrEmpty(globalVariable.VariableValue))
                    return;

                switch (globalVariable.DataType)
                {
                    case GlobalVariableDataTypes.String:
                        field.Value = string.Format("'{0}'", globalVariable.VariableValue.Replace("'", "''"));
                        break;
                    case GlobalVariableDataTypes.Integer:
                    case GlobalVariableDataTypes.Date:
                    case GlobalVariableDataTypes.Number:
                        field.Value = globalVariable.VariableValue;
                        break;
                    default:
                        break;
                }

            }
            catch (System.InvalidOperationException ex)
            {
                // An InvalidOperationException from the lookup is reported as several variables
                // matching the name.
                throw new QueryBuilderException("More matches found for this global variable", ex);
            }
            catch (GlobalVariablesException ex)
            {
                throw new QueryBuilderException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns "GROUP BY" followed by the primary key, when both key arguments are given, and
        /// then the listed fields. Fields whose view privilege is explicitly false are skipped, and
        /// expression columns are written as their raw text. It returns empty when there is nothing
        /// to group by, including when every field was skipped.
        /// </summary>
        private static string GetGroupByClauseQuery(List<EntityFieldInfo> list, Dictionary<string, Dictionary<string, bool>> fieldPrivileges, string primaryEntityId = null, string primaryKeyName = null)
        {
            string groupByClause = " GROUP BY";
            StringBuilder strGBy = new StringBuilder(groupByClause);
            if ((list == null || list.Count == 0) && string.IsNullOrEmpty(primaryEntityId) && string.IsNullOrEmpty(primaryKeyName))
                return string.Empty;

            if (!string.IsNullOrEmpty(primaryEntityId) && !string.IsNullOrEmpty(primaryKeyName))
                strGBy.Append(string.Format(" [{0}].[{1}],", primaryEntityId, primaryKeyName));

            if (list != null && list.Count > 0)
            {
                foreach (EntityFieldInfo field in list)
                {
                    if (fieldPrivileges != null && fieldPrivileges.ContainsKey(field.EntityName) && fieldPrivileges[field.EntityName] != null && fieldPrivileges[field.EntityName].ContainsKey(VIEW_PERMISSION_PREFIX + field.FieldIdentifier) && fieldPrivileges[field.EntityName][VIEW_PERMISSION_PREFIX + field.FieldIdentifier] == false)
                        continue;

                    if (field.IsExpressionColumn)
                        strGBy.Append(string.Format(" {0}, ", field.MappedFieldName));
                    else
                        strGBy.Append(string.Format(" [{0}].[{1}],", field.EntityName, field.MappedFieldName));
                }
            }

            if (strGBy.ToString().Equals(groupByClause))
                strGBy = new StringBuilder();

            // The result is trimmed, so it starts with "GROUP BY" without a leading space, which
            // FormQuery's Replace call depends on. Fields [Orders].[Status] and YEAR(x) give
            // "GROUP BY [Orders].[Status], YEAR(x)".
            if (strGBy.ToString().Trim().EndsWith(",", StringComparison.OrdinalIgnoreCase))
                return strGBy.ToString().Trim().TrimEnd(',');

            return strGBy.ToString().Trim();
        }

        /// <summary>
        /// With no order fields, sorts by the primary key ascending, for example " ORDER BY
        /// [Orders].[OrderId] ASC". Otherwise each field is followed by its SortDirection text,
        /// expression columns are written unbracketed, and the last comma is removed.
        /// </summary>
        private string GetOrderByClauseQuery(List<OrderByClauseModel> list)
        {
            StringBuilder strGBy = new StringBuilder(" ORDER BY");

            if (list == null || list.Count == 0)
            {
                strGBy.Append(string.Format(" [{0}].[{1}] {2}", PrimaryEntityId, PrimaryEntityMetaData.PrimaryKeyName, "ASC"));
                return strGBy.ToString();
            }

            foreach (OrderByClauseModel field in list)
            {
                if (field.FieldInfo.IsExpressionColumn)
                {
                    string mappedField = field.FieldInfo.MappedFieldName;
                    strGBy.Append(string.Format(" {0} {1},", mappedField, field.SortDirection));
                }
                else if (!field.FieldInfo.IsExpressionColumn)
                {
                    strGBy.Append(string.Format(" [{0}].[{1}] {2},", field.FieldInfo.EntityName, field.FieldInfo.MappedFieldName, field.SortDirection));
                }
            }

            if (!strGBy.ToString().EndsWith(",", StringComparison.OrdinalIgnoreCase)) return strGBy.ToString();
            else return strGBy.ToString().Remove(strGBy.Length - 1, 1);
        }

        /// <summary>
        /// Replaces each resolved "Entity.MappedField" text in the expression with its
        /// "RefTable.DisplayColumn" text, checking the keys one after another. An empty or unset
        /// map returns the expression unchanged.
        /// </summary>
        private static string ApplyReferenceMappingToExpressionColumn(string expressionColumn)
        {
            if (ResolvedReferences == null || ResolvedReferences.Count < 1)
                return expressionColumn;

            foreach (KeyValuePair<string, string> reference in ResolvedReferences)
                if (expressionColumn.Contains(reference.Key))
                    expressionColumn = expressionColumn.Replace(reference.Key, reference.Value);

            return expressionColumn;
        }

        /// <summary>
        /// Datascope queries start with a plain SELECT, and all others start with a ROW_NUMBER
        /// column that the pagination filter reads. Fields the user may not view and fields not
        /// marked visible are left out. Datetime and smalldatetime columns are converted to VARCHAR
        /// using the style from DateTimeHelper, and a trailing comma is removed.
        /// </summary>
        private static string GetSelectClauseQuery(List<SelectClauseModel> list, Dictionary<string, Dictionary<string, bool>> fieldPrivileges, string primaryEntityId = null, string primaryKeyName = null, QueryInfo queryInfo = null, QueryTypes queryType = QueryTypes.ReportQuery)
        {
            StringBuilder selectCaluse = new StringBuilder();
            if (queryType.Equals(QueryTypes.DatascopeQuery))
                selectCaluse.Append("SELECT ");
            else
                selectCaluse.Append("SELECT ROW_NUMBER() over(@orderBy) as RowNumber,");
            if (!string.IsNullOrEmpty(primaryEntityId) && !string.IsNullOrEmpty(primaryKeyName))
                selectCaluse.Append(string.Format(" [{0}].[{1}] AS [{2}],", primaryEntityId, primaryKeyName, primaryKeyName));

            int datetimeStyle = DateTimeHelper.GetSQLDateTimeFormat();

            foreach (SelectClauseModel field in list)
            {
                if (field.FieldInfo.IsExpressionColumn)
                {
                    // An expression column is matched to its ExpressionColumnInfo by DisplayName,
                    // which is compared with the column alias.
                    if (!FieldHasViewPrivilege(field.FieldInfo.DisplayName, fieldPrivileges, queryInfo))
                        continue;
                }
                else if (fieldPrivileges != null && fieldPrivileges.Count > 0 && fieldPrivileges.ContainsKey(field.FieldInfo.EntityName) && fieldPrivileges[field.FieldInfo.EntityName] != null && fieldPrivileges[field.FieldInfo.EntityName].ContainsKey(VIEW_PERMISSION_PREFIX + field.FieldInfo.FieldIdentifier) && fieldPrivileges[field.FieldInfo.EntityName][VIEW_PERMISSION_PREFIX + field.FieldInfo.FieldIdentifier] == false)
                    continue;

                if (field.FieldInfo.IsVisible)
                {
                    if (field.FieldInfo.IsExpressionColumn)
                    {
                        // An expression column with no DisplayName is labelled with its
                        // EntityName.
                        string displayName = !string.IsNullOrEmpty(field.FieldInfo.DisplayName) ? field.FieldInfo.DisplayName : field.FieldInfo.EntityName;
                        if (field.AggregateFunction != AggregateFunction.NONE)
                        {
                            selectCaluse.Append(string.Format("{0}({1}) AS [{2}],", field.AggregateFunction, ApplyReferenceMappingToExpressionColumn(field.FieldInfo.MappedFieldName), displayName));
                        }
                        else
                        {
                            selectCaluse.Append(string.Format("{0} AS [{1}],", ApplyReferenceMappingToExpressionColumn(field.FieldInfo.MappedFieldName), displayName));
                        }
                    }
                    else
                    {
                        string displayName = field.FieldInfo.DisplayName;
                        if (field.AggregateFunction == AggregateFunction.NONE)
                        {
                            if (field.FieldInfo.Type.Equals("datetime", StringComparison.OrdinalIgnoreCase) || field.FieldInfo.Type.Equals("smalldatetime", StringComparison.OrdinalIgnoreCase))
                                selectCaluse.Append(string.Format(" CONVERT(VARCHAR,[{0}].[{1}],{2}) AS [{3}],", field.FieldInfo.EntityName, field.FieldInfo.MappedFieldName, datetimeStyle, displayName));
                            else
                            {
                                string entityName = field.FieldInfo.EntityName;
                                // In datascope queries, fields of the primary entity (compared
                                // without case) are written against PrimaryEntityAlias, the alias
                                // the FROM clause uses for those queries.
                                if (queryType.Equals(QueryTypes.DatascopeQuery))
                                    entityName = queryInfo != null && field.FieldInfo.EntityName.Equals(queryInfo.PrimaryEntityIdentifier, StringComparison.OrdinalIgnoreCase) ? queryInfo.PrimaryEntityAlias : field.FieldInfo.EntityName;
                                selectCaluse.Append(string.Format(" [{0}].[{1}] AS [{2}],", entityName, field.FieldInfo.MappedFieldName, displayName));

                            }
                        }
                        else
                        {
                            // The enum's name is used as the SQL function, so SUM over
                            // [Orders].[Total] gives " SUM([Orders].[Total]) AS [display]".
                            selectCaluse.Append(string.Format(" {0}([{1}].[{2}]) AS [{3}],", field.AggregateFunction, field.FieldInfo.EntityName, field.FieldInfo.MappedFieldName, displayName));
                        }
                    }
                }
            }
            if (!selectCaluse.ToString().EndsWith(",", StringComparison.OrdinalIgnoreCase)) return selectCaluse.ToString();
            else return selectCaluse.ToString().Remove(selectCaluse.Length - 1, 1);
        }

        /// <summary>
        /// Allows the column when there are no privileges, no query info or no expression columns.
        /// Denies it when its alias matches no expression column or when any of its fields has a
        /// view privilege explicitly set to false. A column with no fields is allowed.
        /// </summary>
        private static bool FieldHasViewPrivilege(string expressionAliasName, Dictionary<string, Dictionary<string, bool>> fieldPrivileges, QueryInfo queryInfo)
        {
            if (fieldPrivileges == null || fieldPrivileges.Count < 1 || queryInfo == null)
                return true;

            if (queryInfo.ExpressionColumns == null || queryInfo.ExpressionColumns.Count < 1)
                return true;

            ExpressionColumnInfo expCol = queryInfo.ExpressionColumns.FirstOrDefault(p => p.Alias.Equals(expressionAliasName, StringComparison.OrdinalIgnoreCase));

            if (expCol == null)
                return false;

            if (expCol.ExpressionFields == null || expCol.ExpressionFields.Count <= 0)
                return true;

            foreach (EntityFieldInfo field in expCol.ExpressionFields)
            {
                if (fieldPrivileges.ContainsKey(field.EntityName) && fieldPrivileges[field.EntityName] != null && fieldPrivileges[field.EntityName].ContainsKey(VIEW_PERMISSION_PREFIX + field.FieldIdentifier) && fieldPrivileges[field.EntityName][VIEW_PERMISSION_PREFIX + field.FieldIdentifier] == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For each expression field with reference data, maps "Entity.MappedField" to
        /// "RefTable.DisplayColumn", for example Orders.CustomerId to Customers.Name. Pairs with an
        /// empty part (a leading or trailing dot) are skipped, and the first mapping for a key
        /// wins.
        /// </summary>
        private void ResolveReferences(List<EntityFieldInfo> entityFieldInfos)
        {
            if (entityFieldInfos == null || entityFieldInfos.Count < 1)
                return;

            foreach (var field in entityFieldInfos)
            {
                var fieldData = queryConfigService.GetReferenceColumnDataForFieldInfo(field, queryDetails.TenantId);

                if (fieldData != null)
                {
                    string field1 = string.Format("{0}.{1}", field.EntityName, field.MappedFieldName);
                    string field2 = string.Format("{0}.{1}", fieldData.ReferenceTableName, fieldData.DisplayColumnName);

                    if (!field1.StartsWith(".", StringComparison.OrdinalIgnoreCase) && !field1.EndsWith(".", StringComparison.OrdinalIgnoreCase) && !field2.StartsWith(".", StringComparison.OrdinalIgnoreCase) && !field2.EndsWith(".", StringComparison.OrdinalIgnoreCase) && !ResolvedReferences.ContainsKey(field1))
                        ResolvedReferences.Add(field1, field2);
                }
            }
        }

        /// <summary>
        /// Starts with " FROM" and the primary table under the given alias, then adds one LEFT JOIN
        /// per joinDetails entry. Names split into exactly two parts are bracketed as schema and
        /// table; for joined tables, any other split keeps only the first part.
        /// </summary>
        private static string GetJoinClauseQuery(Dictionary<string, JoinDetails> entityJoinDetails, string primaryEntityId, string primarySchemaTableName, string tenantId)
        {
            StringBuilder strJoinClause = new StringBuilder(" FROM");

            string[] schemaTableNames = null;

            if (primarySchemaTableName.Contains('.'))
            {
                schemaTableNames = primarySchemaTableName.Split('.');

                strJoinClause.Append(String.Format(" [{0}].[{1}] AS [{2}]", schemaTableNames[0], schemaTableNames[1], primaryEntityId));
            }
            else
                strJoinClause.Append(String.Format(" [{0}] AS [{1}]", primarySchemaTableName, primaryEntityId));

            foreach (KeyValuePair<string, JoinDetails> joinDetail in entityJoinDetails)
            {
                schemaTableNames = joinDetail.Value.RefSchemaTableName.Split('.');
                string schemaTableName = string.Empty;

                if (schemaTableNames.Length == 2)
                    schemaTableName = string.Format("[{0}].[{1}]", schemaTableNames[0], schemaTableNames[1]);
                else
                    schemaTableName = string.Format("[{0}]", schemaTableNames[0]);

                // For example " LEFT JOIN [dbo].[Customers] AS [Customers] ON [Customers].[Id] =
                // [Orders].[CustomerId]".
                strJoinClause.Append(String.Format(" LEFT JOIN {0} AS [{1}] ON [{1}].[{2}] = [{3}].[{4}]",
                    schemaTableName, joinDetail.Key, joinDetail.Value.RefFieldName, joinDetail.Value.MappedEntityId, joinDetail.Value.MappedFieldName));

                // The tenant condition sits in the ON clause and accepts the tenant's rows or rows
                // whose tenant column is NULL.
                if (!string.IsNullOrEmpty(joinDetail.Value.TenantIdColumnName))
                    strJoinClause.Append(String.Format(" AND ([{0}].[{1}] = '{2}' OR [{0}].[{1}] IS NULL)", joinDetail.Key, joinDetail.Value.TenantIdColumnName, tenantId));
            }
            return strJoinClause.ToString();
        }

        /// <summary>
        /// Moves extension fields from the select list into extendedFields, keeping the first per
        /// MappedFieldName, and replaces the select list with a new list of the remaining fields.
        /// </summary>
        private void ExtractExtendedFields()
        {
            List<SelectClauseModel> tempSelectClauseFields = new List<SelectClauseModel>();

            foreach (SelectClauseModel field in queryDetails.QueryInfo.SelectClauseFields)
            {
                if (!field.FieldInfo.IsExtensionField)
                    tempSelectClauseFields.Add(field);
                else
                {
                    if (!extendedFields.ContainsKey(field.FieldInfo.MappedFieldName))
                        extendedFields.Add(field.FieldInfo.MappedFieldName, field.FieldInfo);
                }
            }
            queryDetails.QueryInfo.SelectClauseFields = tempSelectClauseFields;
        }

        /// <summary>
        /// Collects every non-expression select field and every expression field as they are. Order
        /// and filter fields are added only when no collected field has the same mapped name,
        /// entity and display name, so a repeated field is not processed a second time.
        /// </summary>
        private void GetUniqueRefFields()
        {
            foreach (SelectClauseModel field in queryDetails.QueryInfo.SelectClauseFields.Where(field => !field.FieldInfo.IsExpressionColumn))
            {
                allRefFields.Add(field.FieldInfo);
            }

            if (queryDetails.QueryInfo.ExpressionFields != null && queryDetails.QueryInfo.ExpressionFields.Count > 0)
            {
                queryDetails.QueryInfo.ExpressionFields.ForEach(field => allRefFields.Add(field));
            }

            if (queryDetails.QueryInfo.OrderClauseFields != null)
            {
                queryDetails.QueryInfo.OrderClauseFields.ForEach(field =>
                {
                    if (!allRefFields.Any(f => f.MappedFieldName == field.FieldInfo.MappedFieldName && f.EntityName == field.FieldInfo.EntityName && f.DisplayName == field.FieldInfo.DisplayName))
                        allRefFields.Add(field.FieldInfo);
                });
            }

            if (queryDetails.QueryInfo.FilterClauseFields != null)
            {
                queryDetails.QueryInfo.FilterClauseFields.ForEach(field =>
                {
                    if (!allRefFields.Any(f => f.MappedFieldName == field.FieldInfo.MappedFieldName && f.EntityName == field.FieldInfo.EntityName && f.DisplayName == field.FieldInfo.DisplayName))
                        allRefFields.Add(field.FieldInfo);
                });
            }
        }

        /// <summary>
        /// Asks the query DAL for a table's tenant id column on the given connection; it is used
        /// for the primary table and for plain reference tables, and an empty result means the
        /// table has none.
        /// </summary>
        private static string GetPrimaryEntityTenantIdColumn(string tableName, string connectionStringName)
        {
            var queryDAL = (IQueryEntityDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryEntityDAL));
            return queryDAL.GetTenantIdColumnWithConnectionString(tableName, connectionStringName);
        }
        #endregion
    }
}

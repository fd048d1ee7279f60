#region Namespace

using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using NorbeVex.Library;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.Reporting;

#endregion

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// Defines signatures for service operations
    /// </summary>
    [ServiceContract]
    public interface IQueryDetailsService
    {
        /// <summary>
        /// Deleting the Query
        /// </summary>
        /// <param name="queryId">Query Identifier of the query to be deleted</param>
        [OperationContract]
        void DeleteQueryDetails(string queryId);


        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <returns>
        /// Records of the query
        /// </returns>
        [OperationContract]
        DataTable ExecuteQuery(string queryId, string tenantId, QuerySearchCondition querySearchCondition);


        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <returns>
        /// Records of the query
        /// </returns>
        [OperationContract(Name = "ExecuteQueryWithDynamicVariables")]
        DataTable ExecuteQuery(string queryId, string tenantId, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables);


        /// <summary>
        ///  Fetching the total count of Rows for the Query
        /// </summary>
        /// <returns>
        /// Total count of rows of Query
        /// </returns>
        [OperationContract(Name = "GetTotalRowsCountForQueryId")]
        int TotalCount(string queryId, string tenantId);


        /// <summary>
        ///  Fetching the total count of Rows for the Query
        /// </summary>
        /// <returns>
        /// Total count of rows of Query
        /// </returns>
        [OperationContract(Name = "GetTotalRowsCountForQueryIdWithDynamicVariables")]
        int TotalCount(string queryId, string tenantId, Dictionary<string, string> dynamicVariables);


        /// <summary>
        ///  Fetching the total count of Rows for the Query
        /// </summary>
        /// <returns>
        /// Total count of rows of Query
        /// </returns>
        [OperationContract(Name = "GetTotalRowsCountForQueryDetails")]
        int TotalCount(QueryDetails queryDetails);


        /// <summary>
        ///  Fetching the total count of Rows for the Query
        /// </summary>
        /// <returns>
        /// Total count of rows of Query
        /// </returns>
        [OperationContract(Name = "GetTotalRowsCountForQueryDetailsWithDynamicVariables")]
        int TotalCount(QueryDetails queryDetails, Dictionary<string, string> dynamicVariables);


        /// <summary>
        ///  Execute the query for the given query details
        /// </summary>
        /// <param name="queryDetails">The query details.</param>
        /// <param name="querySearchCondition">The search condition.</param>
        /// <returns>
        ///  Datatable with the execute query output.
        /// </returns>
        [OperationContract]
        DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition);


        /// <summary>
        ///  Execute the query for the given query details
        /// </summary>
        /// <param name="dynamicVariables">The dynamicVariables.</param>
        /// <returns>
        ///  Datatable with the execute query output.
        /// </returns>
        [OperationContract(Name = "ExecuteQueryDetailsWithDynamicVariables")]
        DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables);


        /// <summary>
        ///  Gets all the queries for the current tenant id
        /// </summary>
        /// <param name="tenantId">Current tenant id</param>
        /// <returns>Gets the list of query details</returns>
        [OperationContract]
        List<QueryDetails> GetAllQueryDetails(string tenantId);


        /// <summary>
        ///  Gets all the queries for the current tenant id
        /// </summary>
        /// <param name="tenantId">Current tenant id</param>
        /// <returns>Gets the list of query details</returns>
        [OperationContract]
        Dictionary<string, string> GetShallowQueryDetails(string tenantId);


        /// <summary>
        ///  Gets all viewable entities
        /// </summary>
        /// <param name="moduleId">The moduleId</param>
        /// <param name="tenantId">Current Tenant Id</param>
        /// <returns>List of View entities</returns>
        [OperationContract]
        List<string> GetAllViewableEntities(string moduleId, string tenantId);


        /// <summary>
        ///  Gets field info for the entity identifier.
        /// </summary>
        /// <param name="entityId">Entity Identifier</param>
        /// <param name="tenantId">Current Tenant Id</param>
        /// <returns>List of field info</returns>
        [OperationContract(Name = "GetFieldInfoForEntityId")]
        Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string entityId, string tenantId);


        /// <summary>
        /// Gets the field info for entity identifier for a given query operating under the tenant.
        /// </summary>
        /// <param name="queryId">The query id</param>
        /// <param name="entityId">The entity id</param>
        /// <param name="tenantId">Current Tenant Id</param>
        /// <returns>List of Field info</returns>
        [OperationContract(Name = "GetFieldInfoForEntityIdByQueryId")]
        Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string queryId, string entityId, string tenantId);

        /// <summary>
        /// Gets the query details.
        /// </summary>
        /// <param name="queryId">The unique identifier for the query to be retrieve.</param>
        /// <returns>
        /// Query details.
        /// </returns>
        [OperationContract]
        QueryDetails GetQueryDetailsByQueryId(string queryId);


        /// <summary>
        ///  Gets viewable related entities
        /// </summary>
        /// <param name="selectedTables">List of selected tables</param>
        /// <param name="tenantId">Current tenant id</param>
        /// <returns>Entity List metadata</returns>
        [OperationContract]
        List<EntityMetaData> GetViewableRelatedEntities(string selectedTables, string entityId, string tenantId);


        /// <summary>
        /// Saving the given Query Details
        /// </summary>
        /// <param name="queryDetails">The queryDetails.</param>
        /// <returns>
        /// Generated query id
        /// </returns>
        [OperationContract]
        string SaveQueryDetails(QueryDetails queryDetails);


        /// <summary>
        ///  Gets dynamic variables for the given query identifier
        /// </summary>
        /// <param name="queryId">Query Info</param>
        /// <returns>List of dynamic variables</returns>
        [OperationContract]
        Dictionary<string, string> GetDynamicVariables(string queryId);


        /// <summary>
        /// Update IsOnDemand flags for given fields
        /// </summary>
        /// <param name="fields">List of EntityFieldInfo for update</param>
        /// <returns>List of updated EntityFieldInfo</returns>
        [OperationContract]
        List<EntityFieldInfo> UpdateFieldPrivileges(List<EntityFieldInfo> fields);


        /// <summary>
        /// Gets the all global report queries.
        /// </summary>
        /// <returns>
        /// The all global query details
        /// </returns>
        [OperationContract]
        Dictionary<string, QueryDetails> GetAllGlobalReportQueries();


        /// <summary>
        /// Gets the queries for tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// All the queries of tenant.
        /// </returns>
        [OperationContract]
        Dictionary<string, QueryDetails> GetGlobalReportQueriesForTenant(string tenantId);


        /// <summary>
        /// Copies all the queries from the parent tenant.
        /// </summary>
        /// <returns>
        /// Returns the non-zero value to notify the changes are initiated.
        /// </returns>
        [OperationContract]
        int CopyAllQueriesFromParent();


        /// <summary>
        /// Copy the queries.
        /// </summary>
        /// <param name="targetTenantId">The target tenant Id.</param>
        /// <returns>Returns the non-zero value to notify the changes are initiated.</returns>
        [OperationContract(Name = "CopyAllQueriesFromParentToTargetTenant")]
        int CopyAllQueriesFromParent(string targetTenantId);

        /// <summary>
        /// Copies every global report query to the target tenant and records the given user against
        /// the copies. The return value follows the pattern of the copy operations above, where a
        /// non-zero result means the copy was started. The target tenant and user are passed
        /// explicitly rather than taken from the caller's context, so a caller can copy into a
        /// tenant other than its own.
        /// </summary>
        [OperationContract]
        int CopyAllGlobalReportQueries(string targetTenantId, string targetUserId);

        /// <summary>
        /// Copies a single global report query, identified by queryId, to the target tenant under
        /// the given user. The return value follows the same convention as
        /// CopyAllGlobalReportQueries, with a non-zero result meaning the copy was initiated.
        /// </summary>
        [OperationContract]
        int CopyGlobalReportQuery(string queryId, string targetTenantId, string targetUserId);

        /// <summary>
        /// Returns the data-scope queries keyed by string, in the same dictionary shape that
        /// GetAllGlobalReportQueries uses. It takes no tenant id, so it is not limited to the
        /// caller's tenant.
        /// </summary>
        [OperationContract]
        Dictionary<string, QueryDetails> GetAllDataScopeQueries();

        /// <summary>
        /// Returns the SQL text for the data-scope query with the given id. Only the query id is
        /// passed and no tenant id, so the SQL that comes back does not depend on which tenant
        /// calls it.
        /// </summary>
        [OperationContract]
        string GetDataScopeSQLQuery(string queryId);

        /// <summary>
        /// Returns the same data-scope query broken into segments and keyed by QuerySegments.
        /// Because QuerySegments is the dictionary key, each segment kind can appear at most once
        /// in the result.
        /// </summary>
        [OperationContract]
        Dictionary<QuerySegments, string> GetDataScopeQuerySegments(string queryId);

        /// <summary>
        /// This and the query-relation members that follow have no OperationContract attribute, so
        /// WCF does not expose them as service operations, and clients that call through the
        /// service cannot reach them. They can be called only through a direct reference to an
        /// implementing class. If any of them is to be reachable by service clients, it needs the
        /// attribute added. Every relation member that looks up or deletes a relation takes a
        /// tenant id alongside the relation or parent id.
        /// </summary>
        Dictionary<string, QueryRelation> GetQueryRelations(string parentQueryId, string tenantId);

        QueryRelation GetQueryRelation(string queryRelationId, string tenantId);

        void AddQueryRelation(QueryRelation queryRelation);

        void UpdateQueryRelation(QueryRelation queryRelation);

        void DeleteQueryRelation(string queryRelationId, string tenantId);

        /// <summary>
        /// Removes the relations whose parent is the given query within the given tenant. It is the
        /// bulk counterpart of DeleteQueryRelation, which removes a single relation by its own id.
        /// </summary>
        void DeleteQueryRelationByParentQueryId(string parentQueryId, string tenantId);
    }
}

using System.Collections.Generic;
using System.Linq;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library;
using System.Data;
using NorbeVex.Model.Reporting;
using NorbeVex.Model.DataManagement;
using NorbeVex.QueryBuilderLibrary;
namespace NorbeVex.QueryBuilderLibrary.ServiceProxies
{
    /// <summary>
    /// Proxie class to invoke service methods.
    /// </summary>
    public static class QueryDetailsProxy
    {
        #region Public functions
        /// <summary>
        /// This function returns dataset results for given query details and query search condition.
        /// </summary>
        /// <param name="queryDetails">A <see cref="QueryDetails"/> instance.</param>
        /// <param name="querySearchCondition">A <see cref="QuerySearchCondition"/> instance.</param>
        /// <returns>This returns a dataset.</returns>
        public static DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition)
        {
            // Takes the QueryDetails object itself, whereas ExecuteQueryById passes only an id and
            // a tenant.
            return GetQueryDetailsService().ExecuteQueryDetails(queryDetails, querySearchCondition);
        }

        /// <summary>
        /// This function returns dataset results for given query details and query search condition.
        /// </summary>
        /// <param name="queryDetails">A <see cref="QueryDetails"/> instance.</param>
        /// <param name="querySearchCondition">A <see cref="QuerySearchCondition"/> instance.</param>
        /// <param name="dynamicVariables">A dictionary, which contains dynamic variable replacement.</param>
        /// <returns>This returns a dataset.</returns>
        public static DataTable ExecuteQueryDetails(QueryDetails queryDetails, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables)
        {
            return GetQueryDetailsService().ExecuteQueryDetails(queryDetails, querySearchCondition, dynamicVariables);
        }

        /// <summary>
        /// This function returns the whole result (no search condition) for given query details and dynamic variables.
        /// </summary>
        public static DataTable ExecuteQueryDetails(QueryDetails queryDetails, Dictionary<string, string> variables = null)
        {
            return GetQueryDetailsService().ExecuteQueryDetails(queryDetails, null, variables);
        }

        /// <summary>
        /// This function returns all query details for given tenant.
        /// </summary>
        /// <param name="tenantId">A string represents tenantid.</param>
        /// <returns>This returns a collection of query details.</returns>
        public static List<QueryDetails> GetAllQueryDetails(string tenantId)
        {
            return GetQueryDetailsService().GetAllQueryDetails(tenantId);
        }

        /// <summary>
        /// This function returns all query details for given tenant.
        /// </summary>
        /// <param name="tenantId">A string represents tenantid.</param>
        /// <returns>This returns a collection of query details.</returns>
        public static Dictionary<string, string> GetShallowQueryDetails(string tenantId)
        {
            // Returns a string-to-string map rather than the full QueryDetails objects that
            // GetAllQueryDetails returns.
            return GetQueryDetailsService().GetShallowQueryDetails(tenantId);
        }

        /// <summary>
        /// This function returns viewable entities for current logged in user.
        /// </summary>
        /// <param name="moduleId">A string represents moduleid.</param>
        /// <param name="tenantId">A string represents t.</param>
        /// <returns>This returns a collection of entityid.</returns>
        public static List<string> GetAllViewableEntities(string moduleId, string tenantId)
        {
            return GetQueryDetailsService().GetAllViewableEntities(moduleId, tenantId);
        }

        /// <summary>
        /// This function returns fields information for given entityid.
        /// </summary>
        /// <param name="entityId">A string represents "entityid".</param>
        /// <param name="tenantId">A string represents "tenantid".</param>
        /// <returns>This returns a collection of <see cref="EntityFieldInfo"/>.</returns>
        public static Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string entityId, string tenantId)
        {
            return GetQueryDetailsService().GetFieldInfoForEntityId(entityId, tenantId);
        }

        /// <summary>
        /// This function returns fields information for given entityid.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        /// <param name="entityId">A string as "entityId".</param>
        /// <param name="tenantId">A string as "tenantId".</param>
        /// <returns>This returns a collection of <see cref="EntityFieldInfo"/>.</returns>
        public static Dictionary<string, EntityFieldInfo> GetFieldInfoForEntityId(string queryId, string entityId, string tenantId)
        {
            // This overload adds queryId first. All parameters are strings, so the compiler does
            // not check their order.
            return GetQueryDetailsService().GetFieldInfoForEntityId(queryId, entityId, tenantId);
        }
        /// <summary>
        /// This function returns query details information for given queryid.
        /// </summary>
        /// <param name="queryId">A string represents queryid.</param>
        /// <returns>This returns a <see cref="QueryDetails"/> instance.</returns>
        public static QueryDetails GetQueryDetailsByQueryId(string queryId)
        {
            return GetQueryDetailsService().GetQueryDetailsByQueryId(queryId);
        }

        /// <summary>
        /// This function returns all viewable related entities.
        /// </summary>
        /// <param name="selectedTables">A string represents selectedtable.</param>
        /// <param name="entityId">A string represents entity.</param>
        /// <param name="tenantId">A string represents tenantid.</param>
        /// <returns>This returns a instance of <see cref="EntityMetaData"/>.</returns>
        public static List<EntityMetaData> GetViewableRelatedEntities(string selectedTables, string entityId, string tenantId)
        {
            // selectedTables is a single string, not a list, and is passed to the service without
            // parsing.
            return GetQueryDetailsService().GetViewableRelatedEntities(selectedTables, entityId, tenantId);
        }

        /// <summary>
        /// This function saves or update query information.
        /// </summary>
        /// <param name="queryDetails">A <see cref="QueryDetails"/> instance.</param>
        /// <returns>This returns a string as query id.</returns>
        public static string SaveQuery(QueryDetails queryDetails)
        {
            // The proxy name differs from the service member: SaveQuery forwards to
            // SaveQueryDetails. The returned string is the query id.
            return GetQueryDetailsService().SaveQueryDetails(queryDetails);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        /// <param name="tenantId">A string as "tenantId".</param>
        /// <param name="querySearchCondition">A <see cref="QuerySearchCondition"/> instance.</param>
        /// <returns>This returns a list of query details.</returns>
        public static DataTable ExecuteQueryById(string queryId, string tenantId, QuerySearchCondition querySearchCondition)
        {
            // Forwards to the service's ExecuteQuery, not to a member named ExecuteQueryById. This
            // overload passes no dynamic variable map.
            return GetQueryDetailsService().ExecuteQuery(queryId, tenantId, querySearchCondition);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        /// <param name="tenantId">A string as "tenantId".</param>
        /// <param name="querySearchCondition">A <see cref="QuerySearchCondition"/> instance.</param>
        /// <param name="dynamicVariables">A dictionary instance, which contains dynamic variables.</param>
        /// <returns>This returns a list of query details.</returns>
        public static DataTable ExecuteQueryById(string queryId, string tenantId, QuerySearchCondition querySearchCondition, Dictionary<string, string> dynamicVariables)
        {
            // Same as the three-argument form but also passes the replacement map.
            // GetDynamicVariables returns such a map for a saved query id.
            return GetQueryDetailsService().ExecuteQuery(queryId, tenantId, querySearchCondition, dynamicVariables);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        /// <param name="tenantId">A string as "tenantId".</param>
        /// <returns>This returns count represents no of rows affected.</returns>
        public static int TotalCount(string queryId, string tenantId)
        {
            // Two TotalCount overloads take a query id and two take a QueryDetails object, each
            // with or without dynamicVariables. Pick the one matching the execute call so the
            // count and the rows use the same variable map.
            return GetQueryDetailsService().TotalCount(queryId, tenantId);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        /// <param name="tenantId">A string as "tenantId".</param>
        /// <param name="dynamicVariables">A dictionary instance, which contains dynamic variables.</param>
        /// <returns>This returns count represents no of rows affected.</returns>
        public static int TotalCount(string queryId, string tenantId, Dictionary<string, string> dynamicVariables)
        {
            return GetQueryDetailsService().TotalCount(queryId, tenantId, dynamicVariables);
        }

        /// <summary>
        /// This function deletes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryId">A string as "queryId".</param>
        public static void DeleteQueryDetails(string queryId)
        {
            // Takes no tenant id, unlike DeleteQueryRelation, so the query id alone is passed to
            // the service. Relations are handled through DeleteQueryRelationByParentQueryId, which
            // is a separate call.
            GetQueryDetailsService().DeleteQueryDetails(queryId);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryDetails">A instance of <see cref="QueryDetails"/>.</param>        
        /// <returns>This returns count represents no of rows affected.</returns>
        public static int TotalCount(QueryDetails queryDetails)
        {
            return GetQueryDetailsService().TotalCount(queryDetails);
        }

        /// <summary>
        /// This function executes query for given queryid, searchcondition.
        /// </summary>
        /// <param name="queryDetails">A instance of <see cref="QueryDetails"/>.</param>
        /// <param name="dynamicVariables">A dictionary instance, which contains dynamic variables.</param>
        /// <returns>This returns count represents no of rows affected.</returns>
        public static int TotalCount(QueryDetails queryDetails, Dictionary<string, string> dynamicVariables)
        {
            return GetQueryDetailsService().TotalCount(queryDetails, dynamicVariables);
        }

        /// <summary>
        /// This function returns dynamic variables replacement for given queryid.
        /// </summary>
        /// <param name="queryId">A string represents queryid.</param>
        /// <returns>This returns a dictionary.</returns>
        public static Dictionary<string, string> GetDynamicVariables(string queryId)
        {
            return GetQueryDetailsService().GetDynamicVariables(queryId);
        }

        /// <summary>
        /// This sevice updates the field privileges in query builder and returns if not having select permission
        /// </summary>
        /// <param name="fields">A list of fields.</param>
        /// <returns>This returns a list of field for which user as select permission.</returns>
        public static List<EntityFieldInfo> UpdateFieldPrivileges(List<EntityFieldInfo> fields)
        {
            // Per the contract, the returned list holds only fields the user may select, so
            // callers should use the result rather than the list passed in.
            return GetQueryDetailsService().UpdateFieldPrivileges(fields);
        }

        /// <summary>
        /// This function copies all query details from parent tenant.
        /// </summary>
        /// <returns>This returns an integer.</returns>
        public static int CopyAllQueriesFromParent()
        {
            // There is no tenant argument, so the caller does not choose the target tenant here.
            // Use the overload with targetTenantId to copy into a named tenant.
            return GetQueryDetailsService().CopyAllQueriesFromParent();
        }

        /// <summary>
        /// This function copies all query details from parent tenant.
        /// </summary>
        /// <param name="targetTenantId">A string represents target tenantid.</param>
        /// <returns>This returns an integer.</returns>
        public static int CopyAllQueriesFromParent(string targetTenantId)
        {
            return GetQueryDetailsService().CopyAllQueriesFromParent(targetTenantId);
        }

        /// <summary>
        /// This function returns all global report queries.
        /// </summary>
        /// <returns>This returns a dictionary.</returns>
        public static Dictionary<string, QueryDetails> GetAllGlobalReportQueries()
        {
            return GetQueryDetailsService().GetAllGlobalReportQueries();
        }

        /// <summary>
        /// This function returns all global report queries for given tenant by excluding its parents.
        /// </summary>
        /// <param name="tenantId">A string represents tenantid.</param>
        /// <returns>This returns a dictionary.</returns>
        public static Dictionary<string, QueryDetails> GetGlobalReportQueriesForTenant(string tenantId)
        {
            // Tenant-specific counterpart of GetAllGlobalReportQueries. Both return the service's
            // dictionary unchanged.
            return GetQueryDetailsService().GetGlobalReportQueriesForTenant(tenantId);
        }
        /// <summary>
        /// This function copies the global query from source to destination tenant.
        /// </summary>
        /// <param name="queryId">Indicates a global query id.</param>
        /// <param name="targetTenantId">Indicates the destination tenant.</param>
        /// <param name="targetUserId">Indicates the destination user id.</param>
        /// <returns>Returns the number of rows copied.</returns>
        public static int CopyGlobalQuery(string queryId, string targetTenantId, string targetUserId)
        {
            // Forwards to CopyGlobalReportQuery. The argument order is queryId, targetTenantId,
            // targetUserId; all are strings, so a swap compiles silently.
            return GetQueryDetailsService().CopyGlobalReportQuery(queryId, targetTenantId, targetUserId);
        }
        /// <summary>
        /// Retrieves the associated query relations specified in the <paramref name="parentQueryId"/>.
        /// </summary>
        /// <param name="parentQueryId">A parent query id.</param>
        /// <param name="tenantId">A tenant id.</param>
        /// <returns>Returns the query relations associated with parent query id.</returns>
        public static Dictionary<string, QueryRelation> GetQueryRelations(string parentQueryId, string tenantId)
        {
            // The relation methods resolve through the generic ServiceLocator.Resolve rather than
            // GetQueryDetailsService, so a change to that helper's lookup does not reach them.
            // Keep both lookups pointing at the same implementation.
            return ServiceLocator.Resolve<IQueryDetailsService>().GetQueryRelations(parentQueryId, tenantId);
        }

        /// <summary>
        /// Retrieves the query relation specified in the <paramref name="queryRelationId"/>.
        /// </summary>
        /// <param name="queryRelationId">A query Relation id.</param>
        /// <param name="tenantId">A tenant id.</param>
        /// <returns>Returns the query relation for the corresponding patameter value.</returns>
        public static QueryRelation GetQueryRelation(string queryRelationId, string tenantId)
        {
            return ServiceLocator.Resolve<IQueryDetailsService>().GetQueryRelation(queryRelationId, tenantId);
        }

        /// <summary>
        /// Adds the query relationship.
        /// </summary>
        /// <param name="queryRelation">The query relation.</param>
        public static void AddQueryRelation(QueryRelation queryRelation)
        {
            // Add and Update are separate calls, and the proxy does not choose between them, so
            // the caller must know whether the relation already exists.
            ServiceLocator.Resolve<IQueryDetailsService>().AddQueryRelation(queryRelation);
        }

        /// <summary>
        /// Updates the query relationship.
        /// </summary>
        /// <param name="queryRelation">The query relation.</param>
        public static void UpdateQueryRelation(QueryRelation queryRelation)
        {
            ServiceLocator.Resolve<IQueryDetailsService>().UpdateQueryRelation(queryRelation);
        }

        /// <summary>
        /// Deletes the query relation specified in the <paramref name="queryRelationId"/>.
        /// </summary>
        /// <param name="queryRelationId">A query relation id.</param>
        /// <param name="tenantId">A tenant id.</param>
        public static void DeleteQueryRelation(string queryRelationId, string tenantId)
        {
            ServiceLocator.Resolve<IQueryDetailsService>().DeleteQueryRelation(queryRelationId, tenantId);
        }

        /// <summary>
        /// Deletes the query relation by parent query id.
        /// </summary>
        /// <param name="parentQueryId">A parent query Id.</param>
        /// <param name="tenantId">A tenant Id.</param>
        public static void DeleteQueryRelationByParentQueryId(string parentQueryId, string tenantId)
        {
            // Removes relations by their parent query id, whereas DeleteQueryRelation takes the
            // relation's own id.
            ServiceLocator.Resolve<IQueryDetailsService>().DeleteQueryRelationByParentQueryId(parentQueryId, tenantId);
        }

        #endregion

        #region Private Function
        /// <summary>
        /// To get the query details service implementation.
        /// </summary>
        /// <returns>Returns IQueryDetailsService instance.</returns>
        private static IQueryDetailsService GetQueryDetailsService()
        {
            // Resolved anew on every call, and nothing is cached in this class. The direct cast
            // throws InvalidCastException when the registered object is not an
            // IQueryDetailsService, and a null result makes the calling method throw
            // NullReferenceException. The query relation methods below do not use this helper.
            return (IQueryDetailsService)ServiceLocator.GetServiceImplementation(typeof(IQueryDetailsService));
        }
        #endregion
    }
}

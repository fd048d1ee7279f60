#region Namespaces

using System;
using System.Collections.Generic;
using NorbeVex.QueryBuilderLibrary.Model;

#endregion

namespace NorbeVex.QueryBuilderLibrary.DAL
{
    /// <summary>
    /// Interface which defines Query Details data access layers.
    /// </summary>
    public interface IQueryDetailsDAL
    {
        /// <summary>
        /// Deletes Query data.
        /// </summary>
        /// <param name="queryId">Query Id.</param>        
        void DeleteQueryDetails(string queryId);

        /// <summary>
        /// Gets query details.
        /// </summary>
        /// <returns></returns>
        List<QueryDetails> GetAllQueryDetails(string tenantId);
        /// <summary>
        /// Returns global report queries keyed by a string, shared across tenants.
        /// </summary>
        Dictionary<string, QueryDetails> GetAllGlobalReportQueries();
        /// <summary>
        /// Global report queries offered to the given tenant, keyed by a string.
        /// </summary>
        Dictionary<string, QueryDetails> GetGlobalReportQueriesForTenant(string tenantId);
        /// <summary>
        /// Tells whether the given global query may be copied into the given tenant.
        /// </summary>
        bool IsGlobalQueryCopiable(string queryId, string tenantId);
        /// <summary>
        /// Data scope queries keyed by a string, not limited to a tenant.
        /// </summary>
        Dictionary<string, QueryDetails> GetAllDataScopeQueries();
        /// <summary>
        /// Gets the queryId, queryName index of all available queries.
        /// </summary>
        /// <returns>queryId, queryName index of all available queries.</returns>
        /// <example>List of queryid, queryName can be retrieved using the following code.
        /// 
        /// <code>
        /// dal.GetShallowQueryDetails(tenantId);
        /// </code>
        /// </example>
        Dictionary<string, string> GetShallowQueryDetails(string tenantId);
        
        /// <summary>
        /// Gets the query details by query id.
        /// </summary>
        /// <param name="queryId">The query identifier.</param>
        /// <returns>Query Details.</returns>
        QueryDetails GetQueryDetailsByQueryId(string queryId);

        /// <summary>
        /// Inserts the query details.
        /// </summary>
        /// <param name="queryData">Query Details.</param>
        /// <returns></returns>
        string InsertQueryDetails(QueryDetails queryData);

        /// <summary>
        /// Updates the query details.
        /// </summary>
        /// <param name="queryDetails">Query Details.</param>
        string UpdateQueryDetails(QueryDetails queryDetails);

        /// <summary>
        /// Kept for existing callers; the overload that takes a query type should be used instead.
        /// </summary>
        [Obsolete("Will be removed from Version 4.0")]
        bool CheckDuplicateName(string queryName, string queryId, string tenantId);
        /// <summary>
        /// Checks name uniqueness within a tenant and query type; the query id is passed so the
        /// query's own record can be told apart from a clash.
        /// </summary>
        bool CheckDuplicateName(string queryName, string queryId, string tenantId, QueryTypes queryType);

        /// <summary>
        /// Gets the audit field values for ids.
        /// </summary>
        /// <param name="replacableAuditFieldIds">The replacable audit field ids.</param>
        /// <param name="auditFieldDetail">The audit field detail.</param>
        /// <returns></returns>
        Dictionary<string, string> GetAuditFieldValuesForIds(Dictionary<string, List<string>> replacableAuditFieldIds, AuditFields auditFieldDetail);

        /// <summary>
        /// Gets the pick up list of values for ids.
        /// </summary>
        /// <param name="referenceFieldDetails">The reference field details.</param>
        /// <param name="refIds">The ref ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, string> GetPickUpListOfValuesForIds(EntityFieldDetails referenceFieldDetails, List<string> refIds, string tenantId);

        /// <summary>
        /// Gets the reference values for ids.
        /// </summary>
        /// <param name="referenceFieldDetails">The reference field details.</param>
        /// <param name="refIds">The ref ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        Dictionary<string, string> GetReferenceValuesForIds(EntityFieldDetails referenceFieldDetails, List<string> refIds, string tenantId, string connectionStringName);

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <param name="schemaTableName">Name of the schema table.</param>
        /// <param name="mappedFieldName">Name of the mapped field.</param>
        /// <param name="tenantIdColumnName">Name of the tenant id column.</param>
        /// <param name="searchValue">The search value.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        List<string> GetFieldValues(string schemaTableName, string mappedFieldName, string tenantIdColumnName, string searchValue, string connectionStringName, string tenantId);

        /// <summary>
        /// Copies every query of the parent tenant into the target tenant under the target user and
        /// returns an int count.
        /// </summary>
        int CopyAllQueriesFromParent(string parentTenantId, string targetTenantId, string targetUserId);
        /// <summary>
        /// Copies all global report queries into the target tenant and returns an int count.
        /// </summary>
        int CopyAllGlobalReportQueries(string targetTenantId, string targetUserId);
        /// <summary>
        /// Copies a single global report query into the target tenant and returns an int count.
        /// </summary>
        int CopyGlobalReportQuery(string queryId, string targetTenantId, string targetUserId);
    }
}

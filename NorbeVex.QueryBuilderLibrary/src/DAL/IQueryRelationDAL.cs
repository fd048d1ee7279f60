using System.Collections.Generic;
using NorbeVex.QueryBuilderLibrary.Model;

namespace NorbeVex.QueryBuilderLibrary.DAL
{
    /// <summary>
    /// Interface that defines query releation data access methods.
    /// </summary>
    public interface IQueryRelationDAL
    {
        /// <summary>
        /// Returns all releations based on the parent query
        /// </summary>
        /// <param name="parentQueryId">Parent Entity</param>
        /// <param name="tenantId"></param>
        /// <returns>List of QueryRelation instances based on the parent Query.</returns>
        Dictionary<string, QueryRelation> GetQueryRelations(string parentQueryId, string tenantId);

        /// <summary>
        /// Returns the query relation by the Id.
        /// </summary>
        /// <param name="queryRelationId">Query Relation Id.</param>
        /// <param name="tenantId"></param>
        /// <returns>QueryRelation Instance.</returns>
        QueryRelation GetQueryRelation(string queryRelationId, string tenantId);
            

        /// <summary>
        /// Add the query relation
        /// </summary>
        /// <param name="queryRelation">Query Relation</param>
        void AddQueryRelation(QueryRelation queryRelation);

        /// <summary>
        /// Updates the query relation
        /// </summary>
        /// <param name="queryRelation">Query Relation</param>
        void UpdateQueryRelation(QueryRelation queryRelation);

        /// <summary>
        /// Deletes the query relation.
        /// </summary>
        /// <param name="queryRelationId">Query Relation Id.</param>
        /// <param name="tenantId"></param>
        void DeleteQueryRelation(string queryRelationId, string tenantId);

        /// <summary>
        /// Deletes the query relations of the parent query.
        /// </summary>
        /// <param name="parentQueryId">Parent Query Id.</param>
        /// <param name="tenantId"></param>
        void DeleteQueryRelationByParentQueryId(string parentQueryId, string tenantId);

        /// <summary>
        /// Determines whether [is duplication relation name] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parentQueryId">The parent query id.</param>
        /// <param name="id">The id.</param>
        /// <param name="tenantId"></param>
        /// <returns>
        ///   <c>true</c> if [is duplication relation name] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        bool CheckDuplicationRelationName(string name, string parentQueryId, string id, string tenantId);
    }
}

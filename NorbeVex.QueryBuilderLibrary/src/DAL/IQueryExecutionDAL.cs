#region Using Directives

using System;
using System.Data;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.QueryBuilderLibrary.Model;

#endregion

namespace NorbeVex.QueryBuilderLibrary.DAL
{
    /// <summary>
    /// Interface which defines query execution data access layer methods.
    /// </summary>
    public interface IQueryExecutionDAL
    {        
        /// <summary>
        /// Executes the query with respect to the supplied filters and orders.
        /// </summary>
        /// <param name="query">Query Data.</param>        
        /// <returns>Query Results.</returns>
        [Obsolete("Will be removed from Version 4.0")]
        DataTable ExecuteQuery(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope);

        /// <summary>
        /// The query type chooses how the query is run; the data scope arguments apply access
        /// limits to the rows returned.
        /// </summary>
        DataTable ExecuteQuery(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType);
        
        /// <summary>
        /// Totals the count of the records for the given query.
        /// </summary>
        /// <param name="query">The query.</param>        
        /// <returns>Total Count of the query results.</returns>
         [Obsolete("Will be removed from Version 4.0")]
        int TotalCount(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope);

         /// <summary>
         /// Counts rows under the same data scope limits as ExecuteQuery, so paging totals match
         /// the rows that can be fetched.
         /// </summary>
         int TotalCount(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType);
    }
}

#region NameSpaces

using System;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.DAL;
using NorbeVex.Library;
using System.Diagnostics;

#endregion

namespace NorbeVex.QueryBuilderLibrary.SqlDAL
{
    /// <summary>
    /// Provides Functionalities to execute the Query formed and get values from Database.
    /// </summary>
    public class QueryExecutionDAL : IQueryExecutionDAL
    {

        #region IQueryExecutionDAL Members

        /// <summary>
        /// Validates the Query formed and executes the Query formed.
        /// </summary>
        /// <param name="query">Formed Query</param>
        /// <returns>Query Results</returns>
        public DataTable ExecuteQuery(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope)
        {
            return GetQueryResults(query, connectionStringName, datascope, entityBasedDataScope, QueryTypes.ReportQuery);
        }

        /// <summary>
        /// Validates the Query formed and executes the Query formed.
        /// </summary>
        /// <param name="query">Formed Query</param>
        /// <param name="queryType">QueryType</param>
        /// <returns>Query Results</returns>
        public DataTable ExecuteQuery(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType)
        {
            return GetQueryResults(query, connectionStringName, datascope, entityBasedDataScope, queryType);
        }

        /// <summary>
        /// Get total count of records in query formed
        /// </summary>
        /// <param name="query">Formed Query</param>
        /// <returns>Total Count</returns>
        public int TotalCount(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope)
        {
            return GetTotalRecordsForQuery(query, connectionStringName, datascope, entityBasedDataScope, QueryTypes.ReportQuery);
        }

        /// <summary>
        /// Get total count of records in query formed
        /// </summary>
        /// <param name="query">Formed Query</param>
        /// <param name="queryType">QueryType</param>
        /// <returns>Total Count</returns>
        public int TotalCount(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType)
        {
            return GetTotalRecordsForQuery(query, connectionStringName, datascope, entityBasedDataScope, queryType);
        }

        #endregion

        #region private

        /// <summary>
        /// Validates and gets the Query Results
        /// </summary>
        /// <param name="query">Formed Query</param>
        /// <returns>Returns Query Results</returns>
        private static DataTable GetQueryResults(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType)
        {
            try
            {
                // Report queries wrap the select in "SELECT * from ( ", so SelectClauseQuery and
                // JoinClauseQuery together must close that derived table; other query types run
                // the select as it stands.
                StringBuilder selectQuery = queryType.Equals(QueryTypes.ReportQuery)
                                                ? new StringBuilder("SELECT * from ( ")
                                                : new StringBuilder();

                selectQuery.Append(query.SelectClauseQuery);

                selectQuery.Append(query.JoinClauseQuery);

                // The "@orderBy" placeholder is replaced only after select and join are joined, so
                // it can sit in either part; if OrderByClauseQuery is null, every occurrence is
                // removed.
                selectQuery.Replace("@orderBy", query.OrderByClauseQuery);


                StringBuilder filterQuery = new StringBuilder();

                // FilterClauseQuery and GroupClauseQuery must not be null, because Trim is called
                // on them before the empty check.
                if (!string.IsNullOrEmpty(query.FilterClauseQuery.Trim()))
                {
                    filterQuery.Append(query.FilterClauseQuery);
                }

                if (!string.IsNullOrEmpty(query.GroupClauseQuery.Trim()))
                {
                    filterQuery.Append(query.GroupClauseQuery);
                }

                // Only report queries get the pagination filter, so other query types return every
                // matching row.
                filterQuery.Append(queryType.Equals(QueryTypes.ReportQuery)
                       ? query.PaginationFilterClauseQuery
                       : string.Empty);

                FetchQuery fetchQuery = new FetchQuery(connectionStringName, datascope, entityBasedDataScope);
                {
                    fetchQuery.SelectCondition = selectQuery;

                    // FilterCondition is left unset when there is no filter, group or pagination
                    // text at all, unlike the count path, which always assigns it.
                    if (!string.IsNullOrEmpty(filterQuery.ToString()))
                    {
                        fetchQuery.FilterCondition = filterQuery;
                    }

                }

                DataSet dsResults = new DBAccess(connectionStringName, UserIdentity.TenantID).ExecuteDataSet(fetchQuery);

                Trace.WriteLine(fetchQuery.ToString());

                if (dsResults != null && dsResults.Tables != null && dsResults.Tables.Count > 0)
                {
                    // RowNumber is a helper column used for paging; it is dropped so callers see
                    // only the requested columns.
                    if (dsResults.Tables[0].Columns != null && dsResults.Tables[0].Columns.Contains("RowNumber"))
                    {
                        dsResults.Tables[0].Columns.Remove("RowNumber");
                    }

                    return dsResults.Tables[0];
                }

                // A null return means no table came back, which is distinct from an empty table.
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Gets the total records for query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>Total records for query</returns>
        private static int GetTotalRecordsForQuery(FormedQuery query, string connectionStringName, DataScope datascope, EntityBasedDataScope entityBasedDataScope, QueryTypes queryType)
        {
            try
            {
                // Report counts wrap the whole select as a derived table, so grouping limits what
                // is counted; other types count straight over the join clause with no select list.
                StringBuilder selectQuery = queryType.Equals(QueryTypes.ReportQuery)
                                                ? new StringBuilder("SELECT count(*) from ( ")
                                                : new StringBuilder("SELECT COUNT(*) ");

                selectQuery.Append(queryType.Equals(QueryTypes.ReportQuery)
                                       ? query.SelectClauseQuery
                                       : string.Empty);

                selectQuery.Append(query.JoinClauseQuery);

                selectQuery.Replace("@orderBy", query.OrderByClauseQuery);


                StringBuilder filterQuery = new StringBuilder();

                if (!string.IsNullOrEmpty(query.FilterClauseQuery.Trim()))
                {
                    filterQuery.Append(query.FilterClauseQuery);
                }

                if (!string.IsNullOrEmpty(query.GroupClauseQuery.Trim()))
                {
                    filterQuery.Append(query.GroupClauseQuery);
                }

                // For report queries the derived table is closed without the page window, so the
                // count covers every record rather than only the rows of the current page.
                filterQuery.Append(queryType.Equals(QueryTypes.ReportQuery)
                       ? " ) as ResultTable "
                       : string.Empty);


                FetchQuery fetchQuery = new FetchQuery(connectionStringName, datascope, entityBasedDataScope);
                {
                    fetchQuery.SelectCondition = selectQuery;
                    fetchQuery.FilterCondition = filterQuery;
                }

                DBAccess dbAccess = new DBAccess(connectionStringName, UserIdentity.TenantID);

                // The cast assumes the scalar is a non-null boxed int; a null result or any other
                // numeric type throws here.
                return (int)dbAccess.ExecuteScalar(fetchQuery);
            }
            finally
            {
            }
        }

        #endregion
    }
}

#region

using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.QueryBuilderLibrary;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;
using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.ServiceContracts;

#endregion

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// Discovers parameters and result column names for queries, stored procedures and built-in
    /// queries through the metadata DAL.
    /// </summary>
    public class QueryMetaDataService : IQueryMetaDataService
    {
        public List<string> DiscoverQueryParameters(string query, string connectionStringName)
        {
            var queryMetaDataDao = (IQueryMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryMetaDataDAL));

            return queryMetaDataDao.DiscoverQueryParameters(query, connectionStringName);
        }

        /// <summary>
        /// Gets the column meta data for query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public List<string> GetColumnMetaDataForQuery(string query, string connectionStringName, Dictionary<string, string> queryParameters = null)
        {
            // The match ignores case and spans lines. Everything from "where" to the end of the
            // query is cut before column metadata is read.
            var match = Regex.Match(query, @"(where).+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
            {
                // Replace removes every occurrence of the matched text, not just the first.
                query = query.Replace(match.ToString(), string.Empty);
            }

            var queryMetaDataDao = (IQueryMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryMetaDataDAL));

            // Null is passed on purpose, so queryParameters is never used for query column
            // metadata.
            return queryMetaDataDao.GetColumnMetaDataForQuery(query, connectionStringName, null);
        }

        /// <summary>
        /// Discovers the SP parameters.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        public List<string> DiscoverSPParameters(string spName, string connectionStringName)
        {
            var queryMetaDataDao = (IQueryMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryMetaDataDAL));

            return queryMetaDataDao.DiscoverSqlSpParameters(spName, connectionStringName);
        }

        /// <summary>
        /// Gets the column meta data for a stored procedure.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="spParameters"></param>
        /// <returns></returns>
        public List<string> GetColumnMetaDataForSP(string spName, string connectionStringName, Dictionary<string, string> spParameters = null)
        {
            var queryMetaDataDao = (IQueryMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryMetaDataDAL));
            return queryMetaDataDao.GetColumnMetaDataForSp(spName, connectionStringName, spParameters);
        }

        /// <summary>
        /// Gets the column meta data for built in query.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<string> GetColumnMetaDataForBuiltInQuery(string queryId, string connectionStringName, string tenantId)
        {
            Guard.NullOrEmpty("queryId", queryId, false);

            // An empty connection string name falls back to the default connection.
            if (string.IsNullOrEmpty(connectionStringName))
            {
                connectionStringName = DBHelpers.GetNorbeVexConnectionStringName;
            }
            var queryDetailsService = (IQueryDetailsService)ServiceLocator.GetServiceImplementation(typeof(IQueryDetailsService));

            var queryOutput = new List<string>();
            var queryDetails = queryDetailsService.GetQueryDetailsByQueryId(queryId);

            if (queryDetails != null && queryDetails.QueryInfo != null && queryDetails.QueryInfo.SelectClauseFields != null && queryDetails.QueryInfo.SelectClauseFields.Count > 0)
            {
                foreach (SelectClauseModel selectClauseField in queryDetails.QueryInfo.SelectClauseFields)
                {
                    // Only visible fields appear, in select clause order.
                    if (selectClauseField.FieldInfo.IsVisible)
                    {
                        // An expression column is listed by its display name alone, without the
                        // entity prefix.
                        if (selectClauseField.FieldInfo.IsExpressionColumn)
                        {
                            queryOutput.Add(selectClauseField.FieldInfo.DisplayName);
                        }
                        else
                        {
                            if (selectClauseField.AggregateFunction != AggregateFunction.NONE)
                            {
                                // For example, Sum over entity Orders and field Total gives
                                // "Sum(Orders.Total)".
                                var columnName = selectClauseField.AggregateFunction + "(" + selectClauseField.FieldInfo.EntityName + "." + selectClauseField.FieldInfo.DisplayName + ")";
                                queryOutput.Add(columnName);
                            }
                            else
                            {
                                queryOutput.Add(selectClauseField.FieldInfo.EntityName + "." + selectClauseField.FieldInfo.DisplayName);
                            }
                        }
                    }
                }
            }

            // A query that is missing or has no select fields gives an empty list, not null.
            return queryOutput;
        }
    }
}

using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary> 
    /// Interace for Querymetadata implementations 
    /// </summary>
    public interface IQueryMetaDataDAL
    {
        List<string> DiscoverQueryParameters(string query, string connectionStringName);
        List<string> DiscoverSqlSpParameters(string spName, string connectionStringName);
        /// <summary>
        /// Gets the column metadata for a query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="connectionStringName">The connection string name.</param>
        /// <returns></returns>
        List<string> GetColumnMetaDataForQuery(string query, string connectionStringName, Dictionary<string,string> queryParameters = null);
        /// <summary>
        /// Gets the column meta data for sp.
        /// </summary>
        /// <param name="spName">Name of the sp.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        List<string> GetColumnMetaDataForSp(string spName, string connectionStringName, Dictionary<string, string> spParameters = null);

        /// <summary>
        /// Checks whether the content of the given type can run against the named connection using
        /// the supplied parameter values.
        /// </summary>
        bool ValidateSourceConent(string contentType, string content, Dictionary<string, string> parameters,string connectionStringName = null);
    }
}

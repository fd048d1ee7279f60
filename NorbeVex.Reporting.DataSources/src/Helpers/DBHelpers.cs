using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.ServiceContracts;

namespace NorbeVex.Reporting.DataSources.Helpers
{
    /// <summary>
    /// Database helpers of the reporting DALs: the connection string they work on, parameters,
    /// and running a data source's own SQL text or stored procedure.
    /// </summary>
    public static class DBHelpers
    {
        /// <summary>
        /// Name of the connection string the reporting tables live in.
        /// </summary>
        public static string GetNorbeVexConnectionStringName
        {
            get { return NorbeVex.Library.DAL.Constants.NorbeVexConnectionString; }
        }

        /// <summary>
        /// A parameter of the given database's provider.
        /// </summary>
        public static DbParameter GetParameter(Database database, string name, object value)
        {
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? System.DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// Runs a source's content, SQL text or a stored procedure's name as the source type says,
        /// with its parameters, on the application's database (where the query metadata DAL
        /// checks it), and returns the first result set.
        /// </summary>
        public static DataTable Execute(string content, string sourceTypeId, Dictionary<string, object> parameters)
        {
            Database database = CelloDbFactory.CreateDataBase(NorbeVex.Library.DAL.Constants.ApplicationConnectionString);
            using (DbCommand command = database.DbProviderFactory.CreateCommand())
            {
                command.CommandText = content;
                command.CommandType = sourceTypeId == DataSourceConstants.StoredProcedureSource ? CommandType.StoredProcedure : CommandType.Text;
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                        command.Parameters.Add(GetParameter(database, parameter.Key, parameter.Value));
                }

                DataSet dataSet = database.ExecuteDataSet(command);
                return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
            }
        }
    }
}

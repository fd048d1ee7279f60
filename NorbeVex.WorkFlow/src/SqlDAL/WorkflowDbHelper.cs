using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Runs one command on the workflow database (WorkFlowConnectionString): a query's rows go to
    /// readRow one by one, a command without readRow is executed as a non-query.
    /// </summary>
    internal static class WorkflowDbHelper
    {
        internal static void Execute(string query, Action<SqlCommand> addParameters, Action<IDataReader> readRow)
        {
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings[WorkflowConstants.ConnectionString].ToString()))
            using (SqlCommand cmd = new SqlCommand(query, connection))
            {
                addParameters(cmd);
                connection.Open();
                if (readRow == null)
                {
                    cmd.ExecuteNonQuery();
                    return;
                }
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        readRow(reader);
                    }
                }
            }
        }
    }
}

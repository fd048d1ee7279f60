/*
 * Runs a SQL Server stored procedure with parameters built by reflection from an input object's
 * properties, then writes output parameter values back onto that same object. InvokeSP builds the
 * parameter list from the mappings, opens a new connection, executes in the requested mode,
 * collects output parameters and closes the connection in a finally block. The Connection and
 * Command fields carry state between these steps, so UpdateOutParameters reads the command that
 * ExecuteProcedure has just run.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using NorbeVex.WorkFlow.Model;
using System.Collections.Generic;

namespace NorbeVex.WorkFlow
{
    public class SpService
    {
        private SqlConnection Connection { get; set; }

        /// <summary>
        /// Holds the most recently executed command so its output parameter values can be read
        /// after execution finishes.
        /// </summary>
        private SqlCommand Command { get; set; }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// Replaced with a new list only when the executed command had parameters; after a call
        /// with no parameters it keeps the previous call's list, or stays null.
        /// </summary>
        public List<DbParameter> OutParameters { get; private set; }

        public SpService(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// A new SqlConnection is created on every call, so each InvokeSP works on its own
        /// connection.
        /// </summary>
        private void Open()
        {
            Connection = new SqlConnection(ConnectionString);
            Connection.Open();
        }

        public void Close()
        {
            if (Connection != null)
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Parameters are built before any connection opens, so a null input throws there with no
        /// connection to clean up. The result depends on executeType: a DataTable, the affected row
        /// count, or the first column of the first row.
        /// </summary>
        public object InvokeSP(string procedureName, ExecuteType executeType, List<SpInputMapping> inputMappings, object input)
        {
            var sqlParameters = CreateParamters(inputMappings, input);
            object output = null;

            try
            {
                Open();
                output = ExecuteProcedure(procedureName, executeType, sqlParameters);
                // Output values are read after execution and before Close; with ExecuteReader the
                // reader is already closed, which is when SqlClient makes output values available.
                UpdateOutParameters(input);
            }
            finally
            {
                Close();
            }

            return output;
        }

        private object ExecuteProcedure(string procedureName, ExecuteType executeType, List<SqlParameter> parameters)
        {
            object output = null;
            // If the connection is not open, no command is created and the method returns null.
            if(Connection != null && Connection.State == ConnectionState.Open)
            {
                Command = new SqlCommand(procedureName, Connection);
                Command.CommandType = CommandType.StoredProcedure;

                if (parameters != null)
                {
                    Command.Parameters.Clear();
                    foreach (var parameter in parameters)
                    {
                        Command.Parameters.Add(parameter);
                    }
                }

                // An executeType other than these three cases leaves output null.
                switch (executeType)
                {
                    case ExecuteType.ExecuteReader:
                        {
                            var reader = Command.ExecuteReader();
                            var dataTable = new DataTable(procedureName);
                            // Load reads the whole result set into a table named after the
                            // procedure.
                            dataTable.Load(reader);
                            output = dataTable;
                            reader.Close();
                        }
                        break;

                    case ExecuteType.ExecuteNonQuery:
                        {                            
                            output = Command.ExecuteNonQuery();
                        }
                        break;

                    case ExecuteType.ExecuteScalar:
                        {
                            output = Command.ExecuteScalar();
                        }
                        break;
                }
            }

            return output;
        }

        private void UpdateOutParameters(object output)
        {
            if(Command.Parameters.Count > 0)
            {
                Type type = output.GetType();
                OutParameters = new List<DbParameter>();
                OutParameters.Clear();

                for (int i = 0; i < Command.Parameters.Count; i++)
                {
                    if(Command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        OutParameters.Add(new SqlParameter(Command.Parameters[i].ParameterName, Command.Parameters[i].Value));
                        // The lookup uses the parameter name without its "@" prefix, matching the
                        // property names used when the parameters were created.
                        PropertyInfo typePropertyInfo = type.GetProperty(Command.Parameters[i].ParameterName.TrimStart('@'));
                        if(typePropertyInfo != null)
                        {
                            typePropertyInfo.SetValue(output, Command.Parameters[i].Value, null);
                        }
                    }
                }
            }
        }

        private List<SqlParameter> CreateParamters(List<SpInputMapping> list, object input)
        {
            Type inputType = input.GetType();
            List<SqlParameter> parameters = new List<SqlParameter>();
            if (list != null)
            {
                foreach (var item in list)
                {
                    PropertyInfo inputProperty = inputType.GetProperty(item.ParameterName);
                    object value = null;

                    // Input and InputOutput parameters take the property value, with DBNull for a
                    // null value; Output and a missing property send null.
                    if((item.Direction == ParameterDirection.Input || item.Direction == ParameterDirection.InputOutput) && inputProperty != null)
                    {
                        value = inputProperty.GetValue(input, null) ?? DBNull.Value;
                    }

                    var parameter = new SqlParameter("@" + item.ParameterName, value);

                    parameter.Direction = item.Direction;
                    if(parameter.Direction == ParameterDirection.Output)
                    {
                        // Variable-length output parameters need a size; int.MaxValue imposes no
                        // practical limit on the returned value.
                        parameter.Size = int.MaxValue;
                    }

                    parameters.Add(parameter);
                }
            }
            return parameters;
        }
    }
}

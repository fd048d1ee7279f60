/*** System Directives ***/

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using System.Text.RegularExpressions;

/*** NorbeVex Directives ***/
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.DAL;

namespace NorbeVex.Reporting.DataSources.SqlDAL
{
    /// <summary>
    /// This class contains Query MetaData methods
    /// </summary>
    public class QueryMetaDataDAL : IQueryMetaDataDAL
    {
        private const string SqlTextParametersPattern = @"(@)(\w)+";

        /// <summary>
        /// Returns the result-column list of a text query by executing it through
        /// GetColumnMetaData; an empty or null connection-string name falls back to
        /// getConnectionString.
        /// </summary>
        public List<string> GetColumnMetaDataForQuery(string query, string connectionStringName, Dictionary<string, string> queryParameters = null)
        {
            // The input check runs before any database object is created, so text that IsInfected
            // flags throws InfectedInputException without reaching the database.
            if (Helpers.Helpers.IsInfected(query))
            {
                throw new InfectedInputException("Your Query Is detected to contain SQL Injection. Ensure Safe Query");
            }

            if (string.IsNullOrEmpty(connectionStringName))
                connectionStringName = getConnectionString();

            Database db = CelloDbFactory.CreateDataBase(connectionStringName);
            DbCommand command = db.DbProviderFactory.CreateCommand();

            command.CommandText = query;
            command.CommandType = CommandType.Text;
            // With no parameters the command runs as is; otherwise each dictionary entry becomes
            // one provider parameter below.
            if (queryParameters == null || queryParameters.Count < 1)
                return GetColumnMetaData(db, command);

            foreach (var item in queryParameters)
            {
                IDataParameter spParameter = db.DbProviderFactory.CreateParameter();

                // Name and value are copied from the dictionary entry as strings, unlike the
                // stored-procedure path, which builds its parameters through
                // DBHelpers.GetParameter.
                spParameter.ParameterName = item.Key;
                spParameter.Value = item.Value;

                command.Parameters.Add(spParameter);
            }

            return GetColumnMetaData(db, command);
        }
        
        /// <summary>
        /// Same flow as GetColumnMetaDataForQuery, but the text is run as a stored-procedure name,
        /// so the procedure is executed to learn its result columns.
        /// </summary>
        public List<string> GetColumnMetaDataForSp(string spName, string connectionStringName, Dictionary<string, string> spParameters = null)
        {
            if (Helpers.Helpers.IsInfected(spName))
            {
                throw new InfectedInputException("Your Query Is detected to contain SQL Injection. Ensure Safe Query");
            }

            if (string.IsNullOrEmpty(connectionStringName))
                connectionStringName = getConnectionString();

            Database db = CelloDbFactory.CreateDataBase(connectionStringName);
            DbCommand command = db.DbProviderFactory.CreateCommand();

            command.CommandText = spName;
            command.CommandType = CommandType.StoredProcedure;

            if (!Helpers.Helpers.IsNullOrEmpty(spParameters))
            {
                foreach (var item in spParameters)
                {
                    command.Parameters.Add(Helpers.DBHelpers.GetParameter(db, item.Key, item.Value));
                }
            }

            return GetColumnMetaData(db, command);
        }

        /// <summary>
        /// Asks the database for the stored procedure's parameter list and returns the names of
        /// those a caller must supply.
        /// </summary>
        public List<string> DiscoverSqlSpParameters(string spName, string connectionStringName)
        {
            if (Helpers.Helpers.IsInfected(spName))
            {
                throw new InfectedInputException("Your Query Is detected to contain SQL Injection. Ensure Safe Query");
            }

            if (string.IsNullOrEmpty(connectionStringName))
                connectionStringName = getConnectionString();

            List<string> result = null;
            Database db = CelloDbFactory.CreateDataBase(connectionStringName);
            DbCommand command = db.DbProviderFactory.CreateCommand();

            command.CommandText = spName;
            command.CommandType = CommandType.StoredProcedure;

            // DiscoverParameters fills command.Parameters, which is then read back; nothing is
            // executed here.
            db.DiscoverParameters(command);

            var paramContainer = command.Parameters;

            result = new List<string>();
            foreach (IDataParameter item in paramContainer)
            {
                // Return-value and Output parameters are dropped, while Input and InputOutput ones
                // are kept in their discovered order.
                if (!item.Direction.Equals(ParameterDirection.ReturnValue))
                {
                    if (!item.Direction.Equals(ParameterDirection.Output))
                    {
                        result.Add(item.ParameterName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds parameter names purely by pattern matching on the query text, without opening a
        /// connection.
        /// </summary>
        public List<string> DiscoverQueryParameters(string query, string connectionStringName)
        {
            if (Helpers.Helpers.IsInfected(query))
            {
                throw new InfectedInputException("Your Query Is detected to contain SQL Injection. Ensure Safe Query");
            }

            if (string.IsNullOrEmpty(connectionStringName))
                connectionStringName = getConnectionString();

            MatchCollection matches = Regex.Matches(query, SqlTextParametersPattern);
            // Returns null, not an empty list, when the text has no @ names, so callers must check
            // for null.
            if (matches == null || matches.Count < 1) return null;

            List<string> result = new List<string>();
            // Repeated names are kept, so "@a OR @a" gives two entries.
            foreach (Match mtch in matches)
            {
                result.Add(mtch.ToString());
            }

            return result;
        }

        /// <summary>
        /// Checks that source content can run: text content is run, stored-procedure content is
        /// executed, one content type is accepted without running, and unknown types yield false.
        /// </summary>
        public bool ValidateSourceConent(string contentType, string content, Dictionary<string, string> parameters, string connectionStringName)
        {
            if (string.IsNullOrEmpty(connectionStringName))
                connectionStringName = getConnectionString();

            Database db = CelloDbFactory.CreateDataBase(connectionStringName);
            DbCommand command = db.DbProviderFactory.CreateCommand();

            // For the text-query type a leading SELECT or SELECT DISTINCT gets TOP 1, so
            // validation fetches at most one row; "  select distinct Name from T" becomes "SELECT
            // distinct TOP 1  Name from T". This rewrite happens before the switch and the input
            // check.
            content = contentType == DataSourceConstants.TextQuerySource ? Regex.Replace(content, @"^\s*select(\s+distinct)?\b", "SELECT$1 TOP 1 ", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace) : content;
            command.CommandText = content;

            switch (contentType)
            {
                case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                    command.CommandType = CommandType.Text;
                    break;

                case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                    command.CommandType = CommandType.StoredProcedure;
                    break;

                // This content type returns true at once, before the input check and without
                // executing anything.
                case "35782E2D-8FE9-4444-8C8D-D5F77855BE29":
                    return true;

                default:
                    return false;
            }

            // The check sees the rewritten content and is reached only by the two executing
            // content types.
            if (Helpers.Helpers.IsInfected(content))
            {
                throw new InfectedInputException("Your Query Is detected to contain SQL Injection. Ensure Safe Query");
            }

            if (!Helpers.Helpers.IsNullOrEmpty(parameters))
            {
                foreach (var item in parameters)
                {
                    command.Parameters.Add(DBHelpers.GetParameter(db, item.Key, item.Value));
                }
            }

            IDataReader reader = null;
            try
            {
                reader = db.ExecuteReader(command);

                // Only the first row is touched, by reading its first field, and a result with no
                // rows still returns true.
                while (reader.Read())
                {
                    reader[0].ToString();
                    break;
                }
                return true;
            }
            catch (SqlException ex)
            {
                throw new InvalidSourceContentException(ex.Message.ToString(), ex);
            }
            finally
            {
                // The reader is closed whether execution succeeded, failed or returned early.
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Supplies the fixed connection-string name used by every public method when the caller
        /// gives null or empty.
        /// </summary>
        private static string getConnectionString()
        {
            return "ApplicationConnectionString";
        }

        /// <summary>
        /// Executes the command and turns its schema table into a list, one entry per result
        /// column, taken from the first field of each schema row.
        /// </summary>
        private static List<string> GetColumnMetaData(Database db, DbCommand command)
        {
            List<string> result = null;

            IDataReader reader = null;
            try
            {
                reader = db.ExecuteReader(command);
                DataTable schema = reader.GetSchemaTable();
                result = new List<string>();
                for (int i = 0; i < schema.Rows.Count; i++)
                {
                    result.Add(schema.Rows[i][0].ToString());
                }

                // The list is returned only after the finally block has closed the reader.
                return result;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

    }
}

/*
 * Reads and writes rows of the TextSource table for one tenant, turning each row into a
 * TextSource. Each method builds parameterized SQL text, gets a Database from CelloDbFactory with
 * the connection string name from DBHelpers, and runs it through ExecuteReader, ExecuteScalar or
 * ExecuteNonQuery. Reads and updates match only rows whose status is true, and inserts always set
 * status true, so rows with status false cannot be read or updated through this class.
 * FillTextSourceFromReader is the one place that maps columns to properties, and both read methods
 * share it.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using NorbeVex;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using System;
namespace NorbeVex.Reporting.DataSources.SqlDAL
{
    public partial class TextDataSourceDAL : ITextDataSourceDAL
    {
        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public IObjectSource GetSource(string sourceId, string tenantId)
        {
            // Selects the active row matching tenant and id; the values travel as parameters, not
            // inside the SQL text.
            StringBuilder builder = new StringBuilder();

            builder.Append("SELECT * FROM TextSource ");
            builder.Append("WHERE TextSource_TenantId=@tid AND TextSource_Status=@status and TextSource_Id=@id ");

            Database database = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = builder.ToString();
            command.CommandType = CommandType.Text;
            command.Parameters.Add(DBHelpers.GetParameter(database, "@tid", tenantId));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@status", true));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@id", sourceId));

            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(command);
                TextSource textSource = null;

                // If several rows match, each one overwrites textSource, so the last row read
                // wins; with no matching row the method returns null.
                while (dataReader.Read())
                {
                    textSource = FillTextSourceFromReader(dataReader);
                }

                return textSource;
            }
            finally
            {
                // The finally block closes the reader whether reading succeeds or throws.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Maps the current row by column name, so each named column must be in the SELECT * result
        /// or the indexer fails. A NULL date turns into an empty string through ToString and maps
        /// to DateTime.MinValue; any other date text is parsed with Convert.ToDateTime under the
        /// current culture. Status text such as "True" goes through Convert.ToBoolean, so a NULL
        /// status, which becomes an empty string, makes it throw a FormatException.
        /// </summary>
        static TextSource FillTextSourceFromReader(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                return null;
            }

            return new TextSource()
            {
                Id = dataReader["TextSource_Id"].ToString(),
                Content = dataReader["TextSource_Content"].ToString(),
                CreatedBy = dataReader["TextSource_CreatedBy"].ToString(),
                CreatedOn = string.IsNullOrEmpty(dataReader["TextSource_CreatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["TextSource_CreatedOn"].ToString()),
                Name = dataReader["TextSource_Name"].ToString(),
                Status = Convert.ToBoolean(dataReader["TextSource_Status"].ToString()),
                TenantId = dataReader["TextSource_TenantId"].ToString(),
                UpdatedBy = dataReader["TextSource_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["TextSource_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["TextSource_UpdatedOn"].ToString())
            };
        }

        /// <summary>
        /// Gets all sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            // Loads every active source of the tenant keyed by Id; when no row matches, the result
            // is an empty dictionary, not null.
            StringBuilder builder = new StringBuilder();

            builder.Append("SELECT * FROM TextSource ");
            builder.Append(" WHERE TextSource_TenantId=@TextSource_TenantId AND TextSource_Status = @TextSource_Status");

            Database database = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandType = CommandType.Text;
            command.CommandText = builder.ToString();
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_TenantId", tenantId));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_Status", true));

            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(command);
                Dictionary<string, IObjectSource> componentStatus = new Dictionary<string, IObjectSource>();

                while (dataReader.Read())
                {
                    IObjectSource component = FillTextSourceFromReader(dataReader);
                    // A repeated Id is skipped, so the first row read for that Id is kept and Add
                    // cannot throw.
                    if (component != null && !componentStatus.ContainsKey(component.Id))
                    {
                        componentStatus.Add(component.Id, component);
                    }
                }

                return componentStatus;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Adds the Source.
        /// </summary>
        /// <param name="newSource">The new Source.</param>
        /// <returns></returns>
        public string AddSource(IObjectSource newSource)
        {
            // The cast throws InvalidCastException when the source is not a TextSource; a null
            // source passes the cast and fails at the first property read.
            TextSource textSource = (TextSource)newSource;

            StringBuilder builder = new StringBuilder();

            // OUTPUT inserted.TextSource_Id returns the id the database generates, so any Id set
            // on the passed object is not used. The creation time comes from the server's
            // getdate(), not from CreatedOn.
            builder.Append("INSERT INTO TextSource(TextSource_Name,TextSource_Content,TextSource_TenantId,TextSource_CreatedBy,TextSource_CreatedOn,TextSource_Status) OUTPUT inserted.TextSource_Id VALUES(");
            builder.Append("@name,@content,@tenantid,@createdby,getdate(),@status)");

            Database database = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandType = CommandType.Text;
            command.CommandText = builder.ToString();
            command.Parameters.Add(DBHelpers.GetParameter(database, "@name", textSource.Name));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@content", textSource.Content));
           
            command.Parameters.Add(DBHelpers.GetParameter(database, "@tenantid", textSource.TenantId));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@createdby", textSource.CreatedBy));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@status", true));

            // ExecuteScalar returns that single generated id, which is converted to a string for
            // the caller.
            object o = database.ExecuteScalar(command);
            return o.ToString();
        }

        /// <summary>
        /// Updates the Source.
        /// </summary>
        /// <param name="updatedSource">The updated Source.</param>
        /// <returns></returns>
        public int UpdateSource(IObjectSource updatedSource)
        {
            // Only name, content, updater and update time change; tenant, creator, creation time
            // and status keep their stored values.
            TextSource textSource = (TextSource)updatedSource;

            StringBuilder builder = new StringBuilder();

            builder.Append("UPDATE TextSource SET TextSource_Name = @TextSource_Name,TextSource_Content = @TextSource_Content, TextSource_UpdatedBy = @TextSource_UpdatedBy,TextSource_UpdatedOn = getdate()");
            // The WHERE clause limits the change to the active row with this id and tenant, so a
            // deactivated row or a row of another tenant is left untouched.
            builder.Append(" WHERE TextSource_Id = @TextSource_Id AND TextSource_TenantId=@TextSource_TenantId AND TextSource_Status=@TextSource_Status");

            Database database = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandType = CommandType.Text;
            command.CommandText = builder.ToString();
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_Name", textSource.Name));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_Content", textSource.Content));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_UpdatedBy", textSource.UpdatedBy));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_Id", textSource.Id));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_TenantId", textSource.TenantId));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@TextSource_Status", true));

            // Returns the affected-row count, which is 0 when no active row matched the id and
            // tenant.
            return database.ExecuteNonQuery(command);
        }
    }
}

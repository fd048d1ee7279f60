/*
 * Reads and writes rows of the LocaleTemplate table, where each row holds one template's content
 * for one locale. The public fetch methods all go through private builders that assemble a
 * parameterised select, open a data reader, turn each row into a LocaleTemplate with
 * GetLocaleTemplateFromReader and collect the results in dictionaries. The insert, update and
 * delete methods each build and run a single command. Every method creates its own Database object
 * from the same connection string name, so calls share no state. Lists of template ids become one
 * numbered parameter per id through GetTemplateIdParameterNames, which keeps the ids out of the
 * SQL text.
 */
using System.Collections.Generic;
using System.Data;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Template.DAL;
using NorbeVex.Template.Model;
using System.Text;
using System.Data.Common;
using System;
using System.Globalization;

namespace NorbeVex.Template.SqlDAL
{
    /// <summary>
    /// SQL provider calls related to LocaleTemplate.
    /// </summary>
    internal class LocaleTemplateDAL : ILocaleTemplateDAL
    {
        #region Public Methods - LocaleTemplateDAL

        #region Fetch methods

        /// <summary>
        /// Returns all the LocaleTemplates by templateIds.
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <returns>Dictonary of key as localeName and value as LocaleTemplate</returns>
        public Dictionary<string, LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            // Passing empty strings for both filters makes FetchLocaleTemplates return every
            // locale row of the template. The rows are keyed by LocaleId, because the LocaleName
            // key is used only when a locale name filter is given.
            return FetchLocaleTemplates(templateId, string.Empty, string.Empty);
        }

        /// <summary>
        /// Gets the locale templates by TemplateIds.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <param name="localeId">Locale Name</param>
        /// <returns></returns>
        public Dictionary<string, LocaleTemplate> GetLocaleTemplatesByTemplateIds(string[] templateIds, string localeId)
        {            
            // The private overload matches the second argument against the
            // LocaleTemplate_LocaleName column and keys the result by TemplateId. Each template
            // therefore gives at most one entry, and two matching rows for the same template make
            // Dictionary.Add throw.
            return FetchLocaleTemplatesByTemplateIds(templateIds, localeId);
        }

        /// <summary>
        /// Gets the locale templates by TemplateIds.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string,LocaleTemplate>> GetLocaleTemplatesByTemplateIds(string[] templateIds)
        {
            // Returns a two-level map whose outer key is TemplateId and whose inner key is
            // LocaleId. A template with no locale rows is absent from the outer map rather than
            // mapped to an empty one.
            return FetchLocaleTemplatesByTemplateIds(templateIds);
        }

        /// <summary>
        /// Returns a LocaleTemplate by locale id.
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <param name="localeId">locale Id.</param>
        /// <returns>LocaleTemplate</returns>
        public LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            // A non-empty localeId filters the query on that locale and keys the dictionary by
            // LocaleId, which is what lets the ContainsKey lookup below find the row.
            Dictionary<string, LocaleTemplate> localeTemplates = FetchLocaleTemplates(templateId, localeId, string.Empty);

            // An absent key means no row matched the template and locale, and the method reports
            // that as null rather than throwing.
            if (localeTemplates.ContainsKey(localeId))
                return localeTemplates[localeId];
            else
                return null;
        }

        /// <summary>
        /// Returns a LocaleTempalte by locale name
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <param name="localeName">locale name.</param>
        /// <returns>LocaleTemplate</returns>
        public LocaleTemplate GetLocaleTemplateByLocaleName(string templateId, string localeName)
        {
            // A locale name both adds the LocaleName filter and switches the dictionary key to
            // LocaleName, so the lookup below uses the same value the rows were stored under.
            Dictionary<string, LocaleTemplate> localeTemplates = FetchLocaleTemplates(templateId, string.Empty, localeName);

            if (localeTemplates.ContainsKey(localeName))
                return localeTemplates[localeName];
            else
                return null;
        }
        #endregion

        #region Add, Update and Delete Methods

        /// <summary>
        /// Adds the specified LocaleTemplate
        /// </summary>
        /// <param name="localeTemplate">LocaleTemplate</param>
        public string AddLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // The OUTPUT clause makes the insert return the LocaleTemplate_Id the database
            // assigned to the new row, and ExecuteScalar reads it back. The creation time comes
            // from the server's Getdate() rather than from the model.
            StringBuilder insertCommand = new StringBuilder("Insert into LocaleTemplate (LocaleTemplate_TemplateId, LocaleTemplate_LocaleName, LocaleTemplate_Content, ")
                    .Append("LocaleTemplate_LocaleId, LocaleTemplate_CreatedBy, LocaleTemplate_CreatedOn, LocaleTemplate_Status) ")
                    .Append(" OUTPUT Inserted.LocaleTemplate_Id values (@LocaleTemplate_TemplateId, @LocaleTemplate_LocaleName, @LocaleTemplate_Content, @LocaleTemplate_LocaleId, ")
                    .Append(" @LocaleTemplate_CreatedBy, Getdate(), @LocaleTemplate_Status)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = insertCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", localeTemplate.TemplateId, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeTemplate.LocaleId, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_Content", localeTemplate.ContentText, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleName", localeTemplate.LocaleName, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_CreatedBy", localeTemplate.CreatedBy, database, dbCommand);
            // New rows always start with status true; the model's own status is not read.
            DbHelper.AddParameter("@LocaleTemplate_Status", true, database, dbCommand);

            Object ret = database.ExecuteScalar(dbCommand);
            // A null or empty scalar result becomes an empty string, so callers get an empty id
            // rather than null when nothing was returned.
            return (ret != null && !String.IsNullOrEmpty(ret.ToString())) ? ret.ToString() : string.Empty;
        }

        /// <summary>
        /// Updates the LocaleTemplate.
        /// </summary>
        /// <param name="localeTemplate">LocaleTemplate.</param>
        public string UpdateLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // Only the content column changes. The row is found by the pair of template id and
            // locale id, so name, creator and status stay as they were.
            string updateCommand = "Update LocaleTemplate set LocaleTemplate_Content=@LocaleTemplate_Content where LocaleTemplate_TemplateId=@LocaleTemplate_TemplateId and LocaleTemplate_LocaleId=@LocaleTemplate_LocaleId";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = updateCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", localeTemplate.TemplateId, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeTemplate.LocaleId, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_Content", localeTemplate.ContentText, database, dbCommand);

            // The affected row count is not checked, so an update that matches no row still
            // completes normally.
            database.ExecuteNonQuery(dbCommand);
            
            // The id returned is the one already on the passed model, not a value read back from
            // the database.
            return localeTemplate.Id;
        }

        /// <summary>
        /// Deletes the locale template.
        /// </summary>
        /// <param name="localeId">The locale id.</param>
        /// <param name="templateId">The template id.</param>
        public void DeleteLocaleTemplate(string localeId, string templateId)
        {
            // Removes every row for the given template and locale pair. The method takes the
            // locale id first and the template id second, the reverse of the order the fetch
            // methods use, so callers must pass them in that order.
            string deleteCommand = "Delete from LocaleTemplate where LocaleTemplate_TemplateId=@LocaleTemplate_TemplateId and LocaleTemplate_LocaleId=@LocaleTemplate_LocaleId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = deleteCommand.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", templateId, database, dbCommand);
            DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeId, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns>Connection string.</returns>
        private static string GetConnectionStringName()
        {
            // Both DAL classes resolve their Database through this same name, so they read and
            // write the same store.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Builds one parameter name for each template id.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <returns>Parameter names in the order of the template ids.</returns>
        private static string[] GetTemplateIdParameterNames(string[] templateIds)
        {
            // Three ids, for example, give @templateId0, @templateId1 and @templateId2. The
            // invariant culture keeps the index digits plain whatever the thread culture is. An
            // empty array yields an empty array, and a null array throws on Length.
            string[] parameterNames = new string[templateIds.Length];

            for (int i = 0; i < templateIds.Length; i++)
                parameterNames[i] = "@templateId" + i.ToString(CultureInfo.InvariantCulture);

            return parameterNames;
        }

        /// <summary>
        /// Returns all the LocaleTemplates by templateIds.
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <returns>Dictonary of key as localeName and value as LocaleTemplate</returns>
        private static Dictionary<string, LocaleTemplate> FetchLocaleTemplates(string templateId, string localeId, string localeName)
        {
            // Every query is scoped to one template. Each locale filter is appended only when its
            // argument is non-empty, and a matching parameter is added under the same condition
            // further down, so the clauses and parameters must stay in step.
            StringBuilder query = new StringBuilder("select LocaleTemplate_Content, LocaleTemplate_LocaleName, LocaleTemplate_LocaleId, LocaleTemplate_Id, LocaleTemplate_TemplateId from LocaleTemplate where LocaleTemplate_TemplateId = @LocaleTemplate_TemplateId");
            
            if (!string.IsNullOrEmpty(localeId))
                query.Append(" and LocaleTemplate_LocaleId = @LocaleTemplate_LocaleId ");

            if (!string.IsNullOrEmpty(localeName))
                query.Append(" and LocaleTemplate_LocaleName = @LocaleTemplate_LocaleName ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_TemplateId", templateId, database, dbCommand);
            
            if (!string.IsNullOrEmpty(localeId))
                DbHelper.AddParameter("@LocaleTemplate_LocaleId", localeId, database, dbCommand);

            if (!string.IsNullOrEmpty(localeName))
                DbHelper.AddParameter("@LocaleTemplate_LocaleName", localeName, database, dbCommand);

            IDataReader dataReader = null;
            try
            {
                Dictionary<string, LocaleTemplate> localeTemplateCollection = new Dictionary<string, LocaleTemplate>();

                LocaleTemplate localeTemplate = null;

                dataReader = database.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    localeTemplate = GetLocaleTemplateFromReader(templateId, dataReader);

                    // Keys must be unique: two rows with the same key, either LocaleId or
                    // LocaleName when filtering by name, make Add throw an ArgumentException.
                    if (!string.IsNullOrEmpty(localeName))
                        localeTemplateCollection.Add(localeTemplate.LocaleName, localeTemplate);
                    else
                        localeTemplateCollection.Add(localeTemplate.LocaleId, localeTemplate);
                }

                return localeTemplateCollection;
            }
            finally
            {
                // Closing the reader in finally releases it whether the loop finishes, Add throws
                // or the read fails. The null check covers ExecuteReader throwing before the
                // reader was assigned.
                if (dataReader != null && !dataReader.IsClosed) 
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Gets the locale template from reader.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="dataReader">The data reader.</param>
        /// <returns>A localeTemplate object from database.</returns>
        private static LocaleTemplate GetLocaleTemplateFromReader(string templateId, IDataReader dataReader)
        {
            // Every column is converted with ToString, so a database null becomes an empty string
            // rather than null.
            return new LocaleTemplate
            {
                Id = dataReader["LocaleTemplate_Id"].ToString(),
                ContentText = dataReader["LocaleTemplate_Content"].ToString(),
                LocaleId = dataReader["LocaleTemplate_LocaleId"].ToString(),
                TemplateId = dataReader["LocaleTemplate_TemplateId"].ToString(),
                LocaleName = dataReader["LocaleTemplate_LocaleName"].ToString()
            };
        }

        /// <summary>
        /// Fetches the locale templates by template ids.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <param name="localeName">Name of the locale.</param>
        /// <returns></returns>
        private static Dictionary<string, LocaleTemplate> FetchLocaleTemplatesByTemplateIds(string[] templateIds, string localeName)
        {
            string[] templateIdParameters = GetTemplateIdParameterNames(templateIds);
            // An empty id list would give "in ()", which is not valid SQL, so the placeholder ''
            // is used instead. With two ids, for example, the clause becomes in
            // (@templateId0,@templateId1).
            string selectTemplateIds = templateIdParameters.Length > 0 ? string.Join(",", templateIdParameters) : "''";

            string query = "select LocaleTemplate_Content, LocaleTemplate_LocaleName, LocaleTemplate_LocaleId, " +
                "LocaleTemplate_Id, LocaleTemplate_TemplateId from LocaleTemplate where LocaleTemplate_LocaleName = @LocaleTemplate_LocaleName and LocaleTemplate_TemplateId in " +
                "(" + selectTemplateIds + ")";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@LocaleTemplate_LocaleName", localeName, database, dbCommand);

            for (int i = 0; i < templateIds.Length; i++)
                DbHelper.AddParameter(templateIdParameters[i], templateIds[i] ?? string.Empty, database, dbCommand);

            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(dbCommand);

                LocaleTemplate localeTemplate = null;

                Dictionary<string, LocaleTemplate> localeTemplateCollection = new Dictionary<string, LocaleTemplate>();
                
                while (dataReader.Read())
                {
                    localeTemplate = GetLocaleTemplateFromReader(selectTemplateIds, dataReader);

                    // Rows are keyed by TemplateId alone, so a second row for the same template
                    // under the same locale name makes Add throw.
                    localeTemplateCollection.Add(localeTemplate.TemplateId, localeTemplate);
                }

                return localeTemplateCollection;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed) 
                    dataReader.Close();
            }
        }

        /// <summary>
        /// Fetches the locale templates by template ids.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <returns></returns>
        private static Dictionary<string, Dictionary<string, LocaleTemplate>> FetchLocaleTemplatesByTemplateIds(string[] templateIds)
        {
            string[] templateIdParameters = GetTemplateIdParameterNames(templateIds);
            // The same placeholder rule applies as in the locale-filtered overload: with no ids
            // the IN list holds '' instead of being empty.
            string selectTemplateIds = templateIdParameters.Length > 0 ? string.Join(",", templateIdParameters) : "''";

            string query = "select LocaleTemplate_Content, LocaleTemplate_LocaleName, LocaleTemplate_LocaleId, " +
                "LocaleTemplate_Id, LocaleTemplate_TemplateId from LocaleTemplate where LocaleTemplate_TemplateId in " +
                "(" + selectTemplateIds + ")";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            for (int i = 0; i < templateIds.Length; i++)
                DbHelper.AddParameter(templateIdParameters[i], templateIds[i] ?? string.Empty, database, dbCommand);
            
            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(dbCommand);

                LocaleTemplate localeTemplate = null;

                Dictionary<string, Dictionary<string, LocaleTemplate>> localeTemplateCollection = new Dictionary<string, Dictionary<string, LocaleTemplate>>();

                while (dataReader.Read())
                {
                    localeTemplate = GetLocaleTemplateFromReader(selectTemplateIds, dataReader);

                    // The first row of a template creates its inner dictionary and later rows are
                    // added to it. A repeated LocaleId within one template makes the inner Add
                    // throw.
                    if (!localeTemplateCollection.ContainsKey(localeTemplate.TemplateId))
                        localeTemplateCollection.Add(localeTemplate.TemplateId, new Dictionary<string, LocaleTemplate> { { localeTemplate.LocaleId, localeTemplate }});
                    else
                        localeTemplateCollection[localeTemplate.TemplateId].Add(localeTemplate.LocaleId, localeTemplate);
                }

                return localeTemplateCollection;
            }
            finally
            {
                // The reader is closed here on both the normal path and the exception path.
                if (dataReader != null && !dataReader.IsClosed)
                    dataReader.Close();
            }
        }

        #endregion
    }
}

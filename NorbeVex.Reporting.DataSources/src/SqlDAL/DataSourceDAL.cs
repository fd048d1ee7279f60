/*
 * Reads and writes tenant-scoped report data sources, each a DataSource row that may point through
 * DataSource_ContentId to a SourceContent row holding its stored content. Each method that builds
 * a command creates its own Database from the same connection name, binds named parameters and
 * runs the text through that wrapper. Read methods turn rows into DataSource objects through one
 * shared row mapper and close their readers in finally blocks. AddSourceContent returns the
 * content id that a source refers to in SourceContentId. Deletes and executes first load the
 * source with GetSource, and execution picks its path from the source's type id: two type ids run
 * stored content through DBHelpers.Execute, and one goes to the query service.
 */
namespace NorbeVex.Reporting.DataSources.SqlDAL
{
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.QueryBuilderLibrary.Model;
    using NorbeVex.QueryBuilderLibrary.ServiceContracts;
    using NorbeVex.Reporting.DataSources.DAL;
    using NorbeVex.Reporting.DataSources.Helpers;
    using NorbeVex.Reporting.DataSources.Model;
    using NorbeVex.Reporting.DataSources.Model.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Data access layer class of DataSource
    /// </summary>
    public class DataSourceDAL : IDataSourceDAL, IDataSource
    {
        /// <summary>
        /// Check the duplicate instance of Source
        /// </summary>
        /// <param name="sourceName">soucce Name</param>
        /// <param name="tenantId">tenant ID</param>
        /// <param name="existingSourceId">source Id</param>
        /// <returns>Returns whether the source already exists</returns>
        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null)
        {
            // Counts sources with the same name in the tenant. @status is bound to true below, so
            // soft-deleted sources, whose status is false, never count as duplicates.
            StringBuilder sQuery = new StringBuilder();

            sQuery.Append("SELECT COUNT(*) FROM DATASOURCE WHERE DATASOURCE_NAME=@name AND DATASOURCE_TENANTID=@tenantid AND " +
                                            "DATASOURCE_STATUS=@status");

            // When an existing id is given, that row is left out of the count, so a source saved
            // again under its own name doesn't clash with itself. Example: source X named 'Sales'
            // re-saved as 'Sales' with existingSourceId X counts 0 and returns false.
            if (!string.IsNullOrEmpty(existingSourceId))
            {
                sQuery.Append(" AND DATASOURCE_ID <> @existingSourceId");
            }

            // A new Database and command are made for this call alone; no connection or command is
            // shared between methods.
            Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();

            dbCommand.CommandType = CommandType.Text;
            dbCommand.CommandText = sQuery.ToString();
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@name", sourceName));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantid", tenantId));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@status", true));

            // The parameter is added under the same test that added the clause, so the SQL text
            // and the bound parameters stay in step.
            if (!string.IsNullOrEmpty(existingSourceId))
            {
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@existingSourceId", existingSourceId));
            }

            IDataReader dataReader = null;

            try
            {
                dataReader = dataBase.ExecuteReader(dbCommand);
                int countStatus = 0;

                // COUNT(*) without grouping yields one row, so the loop reads that single count,
                // taking the value as text and parsing it.
                while (dataReader.Read())
                {
                    countStatus = int.Parse(dataReader[0].ToString());
                }

                // Any count above zero means another active source in the tenant already uses the
                // name.
                return countStatus > 0;
            }
            finally
            {
                // Close runs even when the query or the parse throws.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Save source
        /// </summary>
        /// <param name="dtSource">Datasource</param>
        /// <returns>Returns whether the Source is saved.</returns>
        public string AddSource(IObjectSource dtSource)
        {
            StringBuilder str = new StringBuilder();

            // DataSource_CreatedOn comes from the server clock through GETDATE(), so the object's
            // own CreatedOn is not sent. OUTPUT inserted.DataSource_Id makes the insert return the
            // new id as a single value.
            str.Append("INSERT INTO DataSource(DataSource_Name,DataSource_SourceType,DataSource_ContentId,DataSource_TenantId,DataSource_CreatedBy,DataSource_CreatedOn, ");
            str.Append("DataSource_Status) OUTPUT inserted.DataSource_Id ");
            str.Append("VALUES (@name,@SourceType,@ContentId,@TenantId,@CreatedBy,GETDATE(),@Status) ");
            string insertedId = null;
            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                // The interface is cast to the concrete DataSource to reach its fields; any other
                // IObjectSource implementation throws InvalidCastException here, before the query
                // runs.
                DataSource d = ((DataSource)dtSource);

                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@name", d.Name));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@SourceType", d.SourceTypeId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@ContentId", d.SourceContentId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@TenantId", d.TenantId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@CreatedBy", d.CreatedBy));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Status", d.Status));

                // ExecuteScalar returns the first column of the first row, which here is the
                // OUTPUT id.
                Object dataSourceId = dataBase.ExecuteScalar(dbCommand);

                // A null or empty result leaves insertedId null, so callers get null rather than
                // an empty string when no id comes back.
                if (dataSourceId != null && !string.IsNullOrEmpty(dataSourceId.ToString()))
                {
                    insertedId = dataSourceId.ToString();
                }

                return insertedId;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Save Source Content
        /// </summary>
        /// <param name="dtSource">Source content to be saved</param>
        /// <returns>Returns whether the content is saved</returns>
        public string AddSourceContent(SourceContent dtSource)
        {
            StringBuilder str = new StringBuilder();
            // Only content, creator and status are written; SourceContent_Id is produced by the
            // database and returned through OUTPUT. That id is what DataSource_ContentId refers to
            // in the joins further down.
            str.Append("INSERT INTO SourceContent(SourceContent_Content,SourceContent_CreatedBy,SourceContent_CreatedOn ");
            str.Append(",SourceContent_Status) OUTPUT inserted.SourceContent_Id ");
            str.Append("VALUES (@Content,@CreatedBy,GETDATE(),@Status)");

            string returningId = null;
            Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            try
            {
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Content", dtSource.Content));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@CreatedBy", dtSource.CreatedBy));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Status", dtSource.Status));

                // The scalar is the new SourceContent_Id, turned into a string to match the string
                // ids used throughout this class.
                Object scObj = dataBase.ExecuteScalar(dbCommand);
                if (scObj != null && !string.IsNullOrEmpty(scObj.ToString()))
                {
                    returningId = scObj.ToString();
                }

                return returningId;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Update Source Content.
        /// </summary>
        /// <param name="srcContent">Source content.</param>
        /// <returns>Returns whether the content is updated</returns>
        public int UpdateSourceContent(SourceContent srcContent)
        {
            StringBuilder str = new StringBuilder();
            // Only the content text and the update audit columns change; status and creation
            // columns keep their values. The row is matched by content id alone, with no tenant
            // condition.
            str.Append("UPDATE SourceContent SET SourceContent_Content = @Content,SourceContent_UpdatedBy = @UpdatedBy, ");
            str.Append("SourceContent_UpdatedOn = GETDATE() WHERE SourceContent_Id = @Id");

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Id", srcContent.ContentId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Content", srcContent.Content));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@UpdatedBy", srcContent.UpdatedBy));

                // Returns the affected-row count from the database call, 0 when no content has
                // that id.
                return dataBase.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Update Source
        /// </summary>
        /// <param name="dtSource">The Source</param>
        /// <returns>Returns whether the source needs updation</returns>
        public int UpdateSource(IObjectSource dtSource)
        {
            // Cast as in AddSource and done before anything else, so an argument that isn't a
            // DataSource fails before any database work.
            DataSource d = ((DataSource)dtSource);
            StringBuilder str = new StringBuilder();
            // Name, type, content link and update audit columns are written. DataSource_Status and
            // the creation columns are left alone, so this update doesn't bring back a
            // soft-deleted source.
            str.Append("UPDATE DataSource SET DataSource_Name=@name,DataSource_SourceType = @SourceType,DataSource_ContentId = @ContentId, DataSource_UpdatedBy = @UpdatedBy, ");
            // Matching on both id and tenant means an id that belongs to another tenant updates
            // nothing and returns 0.
            str.Append("DataSource_UpdatedOn = GETDATE() WHERE DataSource_Id = @Id AND DataSource_TenantId = @TenantId");

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@name", d.Name));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@Id", d.Id));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@SourceType", d.SourceTypeId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@ContentId", d.SourceContentId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@TenantId", d.TenantId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@UpdatedBy", d.UpdatedBy));

                return dataBase.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Get Source
        /// </summary>
        /// <param name="dataSourceId">data source id to get datasource</param>
        /// <param name="tenantId">tenant id to filter the data source</param>
        /// <returns>Returns the source of the specified tenant and ID</returns>
        public IObjectSource GetSource(string dataSourceId, string tenantId)
        {
            StringBuilder str = new StringBuilder();
            str.Append("SELECT * FROM DataSource ");
            str.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            str.Append("WHERE DataSource.DataSource_TenantId=@tenantId AND DataSource.DataSource_Id=@sourceId ");
            // A row is admitted when either the source or its content is active, so a source with
            // status false still loads if its joined content is active. Soft delete clears both
            // flags so that neither side keeps the row visible.
            str.Append("AND (DataSource.DataSource_Status=1 OR SourceContent.SourceContent_Status=1)");

            IDataReader dataReader = null;

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantId", tenantId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@sourceId", dataSourceId));
                dataReader = dataBase.ExecuteReader(dbCommand);

                DataSource sourceLine = null;
                // If the join returns more than one row, each one overwrites the previous, and the
                // last row read is the one returned.
                while (dataReader.Read())
                {
                    sourceLine = FillDataSourceFromReader(dataReader);
                }

                // Returns null when no row matches the tenant and id. The delete methods then
                // affect no row; the execute methods need the source to exist.
                return sourceLine;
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
        /// Get list of sources
        /// </summary>
        /// <param name="sourceIds">List of source ids</param>
        /// <param name="tenantId">tenant id to filter data source</param>
        /// <returns>Returns the list of sources</returns>
        public Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            // Each id gets its own numbered parameter. Example: ids ['a','b'] give @sourceId0 =
            // 'a' and @sourceId1 = 'b', and the query text reads IN (@sourceId0,@sourceId1).
            Dictionary<string, object> idParameters = new Dictionary<string, object>();
            if (sourceIds != null)
            {
                for (int i = 0; i < sourceIds.Count; i++)
                {
                    idParameters.Add("@sourceId" + i, sourceIds[i]);
                }
            }

            StringBuilder str = new StringBuilder();
            str.Append("SELECT * FROM DataSource ");
            str.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            // With a null or empty list the clause becomes IN (NULL), which matches no row, so the
            // result is an empty dictionary rather than a syntax error from an empty IN list.
            str.Append(" WHERE DataSource.DataSource_TenantId=@tenantId AND DataSource.DataSource_Id IN (" + (idParameters.Count > 0 ? string.Join(",", idParameters.Keys) : "NULL") + ")");
            str.Append(" AND (DataSource.DataSource_Status=1 OR SourceContent.SourceContent_Status=1)");

            // The numbered parameters go to GetSourcesCollection, which binds them beside
            // @tenantId. A repeated id in the list gets its own parameter, but the result still
            // holds one entry per source id.
            return GetSourcesCollection(tenantId, str, idParameters);
        }

        /// <summary>
        /// Get All sources
        /// </summary>
        /// <param name="tenantId">tenant id to filter data sources</param>
        /// <returns>Returns all the sources of a particular tenant</returns>
        public Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            StringBuilder str = new StringBuilder();
            str.Append("SELECT * FROM DataSource ");
            str.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            str.Append("WHERE DataSource.DataSource_TenantId=@tenantId ");
            str.Append(" AND (DataSource.DataSource_Status=1 OR SourceContent.SourceContent_Status=1)");
            // Rows come back sorted by content id descending before GetSourcesCollection loads
            // them into a dictionary keyed by source id.
            str.Append(" ORDER BY SourceContent.SourceContent_Id DESC ");

            // No extra parameters are passed, so only @tenantId is bound.
            return GetSourcesCollection(tenantId, str);
        }

        /// <summary>
        /// Id and name of each of the tenant's data sources.
        /// </summary>
        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            // Built from full source objects, so each call also loads every source's content.
            // GetAllSources already keys by source id, so the indexer assigns each id once.
            Dictionary<string, string> sources = new Dictionary<string, string>();
            foreach (IObjectSource source in GetAllSources(tenantId).Values)
                sources[source.Id] = source.Name;
            return sources;
        }

        /// <summary>
        /// Soft deletes the datasource
        /// </summary>
        /// <param name="dataSourceId">data source id to get datasource</param>
        /// <param name="tenantId"> tenant id to filter</param>
        /// <returns>Returns whether the source is deleted</returns>
        public int SoftDeleteDataSource(string dataSourceId, string tenantId)
        {
            // The source is loaded first to learn its content id; a missing source, or one from
            // another tenant, returns 0 without running any update.
            var source = GetSource(dataSourceId, tenantId) as DataSource;
            if (source == null)
            {
                return 0;
            }

            // Taken from the source row's DataSource_ContentId column, not from the joined content
            // object.
            var contentSourceId = source.SourceContentId;

            StringBuilder strQuery = new StringBuilder();
            // Both updates run in one batch inside an explicit transaction, so the content and the
            // source are flagged inactive together. Status false is what makes the status filters
            // in the read queries drop the row.
            strQuery.Append("SET TRANSACTION ISOLATION LEVEL Read committed; ");
            strQuery.Append("BEGIN TRANSACTION; ");
            strQuery.Append("UPDATE SourceContent SET SourceContent.SourceContent_Status = @status WHERE SourceContent.SourceContent_Id = @contentSourceid ");
            strQuery.Append("UPDATE DataSource SET DataSource.DataSource_Status = @status WHERE DataSource.DataSource_Id=@dataSourceId AND DataSource.DataSource_TenantId=@tenantId ");
            strQuery.Append("COMMIT TRANSACTION; ");

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dataCommand = dataBase.DbProviderFactory.CreateCommand();
                dataCommand.CommandText = strQuery.ToString();
                dataCommand.CommandType = CommandType.Text;
                // The single @status value false is used by both UPDATE statements.
                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@status", false));
                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@contentSourceid", contentSourceId));
                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@dataSourceId", dataSourceId));
                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantId", tenantId));

                // Returns the affected-row count that the database call reports for the whole
                // batch.
                return dataBase.ExecuteNonQuery(dataCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Delete Source Content
        /// </summary>
        /// <param name="sourceContentId">Source content to be deleted</param>
        /// <param name="tenantId">Tenant ID to which the source belongs</param>
        /// <returns>Returns whether the source is deleted</returns>
        public int DeleteSourceContent(string sourceContentId, string tenantId)
        {
            StringBuilder str = new StringBuilder();
            // Content is deleted only if no source of a different tenant points at it. Example:
            // content 7 used only by tenant T1's sources, called with T1, is deleted; if a T2
            // source also uses 7, nothing is deleted and 0 is returned.
            str.Append("DELETE FROM SourceContent WHERE SourceContent.SourceContent_Id = @contentSourceid ");
            str.Append("AND NOT EXISTS (SELECT 1 FROM DataSource WHERE DataSource.DataSource_ContentId = @contentSourceid ");
            str.Append("AND DataSource.DataSource_TenantId <> @tenantId) ");

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = str.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@contentSourceid", sourceContentId));
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantId", tenantId));

                // Sources of the same tenant that still point at this content do not hold back the
                // delete.
                return dataBase.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Deletes Source
        /// </summary>
        /// <param name="sourceId">Source to be deleted</param>
        /// <param name="tenantId">Tenant to which the source belongs</param>
        /// <returns>Returns whether the source is deleted</returns>
        public int DeleteSource(string sourceId, string tenantId)
        {
            // As in soft delete, a missing or foreign-tenant source returns 0 before anything is
            // removed.
            var source = GetSource(sourceId, tenantId) as DataSource;
            if (source == null)
            {
                return 0;
            }

            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("SET TRANSACTION ISOLATION LEVEL Read committed; ");
            strQuery.Append("BEGIN TRANSACTION; ");
            // The content delete is added only when the loaded source has joined content with an
            // id; a source without content deletes only its own row.
            if (source.DataSourceContent != null && !string.IsNullOrEmpty(source.DataSourceContent.ContentId))
            {
                strQuery.Append("DELETE FROM SourceContent WHERE SourceContent.SourceContent_Id = @contentSourceid ");
            }

            // Content is removed before the source row, both inside the same transaction. This
            // content delete carries no tenant or reference check, unlike DeleteSourceContent.
            strQuery.Append("DELETE FROM DataSource WHERE DataSource.DataSource_Id=@dataSourceId AND DataSource.DataSource_TenantId=@tenantId ");
            strQuery.Append("COMMIT TRANSACTION; ");

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dataCommand = dataBase.DbProviderFactory.CreateCommand();
                dataCommand.CommandText = strQuery.ToString();
                dataCommand.CommandType = CommandType.Text;
                // Bound under the same test as the statement above, since @contentSourceid appears
                // in the text only in that case.
                if (source.DataSourceContent != null && !string.IsNullOrEmpty(source.DataSourceContent.ContentId))
                {
                    dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@contentSourceid", source.DataSourceContent.ContentId));
                }

                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@dataSourceId", sourceId));
                dataCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantId", tenantId));

                // Returns the affected-row count reported for the batch; an unknown source already
                // returned 0 above.
                return dataBase.ExecuteNonQuery(dataCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Executes Source with dynamic variables
        /// </summary>
        /// <param name="sourceId">The source Id</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="dynamicVariables">Dynamic variables</param>
        /// <param name="recordStart">record start</param>
        /// <param name="recordEnd">record end</param>
        /// <returns>Returns the datatable to get results in order</returns>
        public DataTable ExecuteSource(string sourceId, string tenantId, Dictionary<string, string> dynamicVariables, int? recordStart = 0, int? recordEnd = 0)
        {
            // With no dynamic variables the call goes to the other overload, which follows the
            // same type switch and passes no variables.
            if (dynamicVariables == null || dynamicVariables.Count < 1)
            {
                return ExecuteSource(sourceId, tenantId, recordStart, recordEnd);
            }

            // The source is loaded by id and tenant, and its SourceTypeId decides how it runs.
            DataSource source = GetSource(sourceId, tenantId) as DataSource;
            Dictionary<string, object> paramDictionary = null;
            // The first type id breaks out of the switch to the query service below. The next two
            // deserialize the stored content and run it directly. Any other type id returns null.
            switch (source.SourceTypeId)
            {
                case "35782E2D-8FE9-4444-8C8D-D5F77855BE29":
                    break;

                case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                    // The stored content text is deserialized into a SourceContentViewModel whose
                    // SourceContent is run by DBHelpers.Execute with this type id and the stored
                    // parameters; the dynamic variables are not passed on this path.
                    SourceContentViewModel scvm = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(source.DataSourceContent.Content);
                    paramDictionary = GetSourceContentParameters(scvm);
                    return DBHelpers.Execute(scvm.SourceContent, "295CE098-8B9B-454C-B65C-1FEC6F7B69EA", paramDictionary);

                // Same steps as the previous case, with the other type id handed to
                // DBHelpers.Execute.
                case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                    SourceContentViewModel scvm1 = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(source.DataSourceContent.Content);
                    paramDictionary = GetSourceContentParameters(scvm1);
                    return DBHelpers.Execute(scvm1.SourceContent, "56B8A747-C55D-42A8-A801-2C66E9EC2AAC", paramDictionary);

                default:
                    return null;
            }

            // Reached only for the type id that breaks out of the switch. The query service is
            // looked up at call time, and the source's content id names the query to run.
            IQueryDetailsService queryDetailsService = (IQueryDetailsService)ServiceLocator.GetServiceImplementation(typeof(IQueryDetailsService));
            // Both halves of this test need recordEnd to have a value, so it is true exactly when
            // recordEnd is not null. Example: start null and end 50 give RecordStart 0 and
            // RecordEnd 50; the defaults 0 and 0 also build a condition, with RecordEnd 0.
            if ((recordStart != null && recordEnd != null) || (recordStart == null && recordEnd != null))
            {
                var queryConditions = new QuerySearchCondition
                {
                    RecordStart = recordStart == null ? 0 : (int)recordStart,
                    RecordEnd = (int)recordEnd,
                    SetTotalCount = true
                };

                // SetTotalCount is set whenever a paging condition is sent, and the dynamic
                // variables go to the query service along with it.
                return queryDetailsService.ExecuteQuery(source.SourceContentId, tenantId, queryConditions, dynamicVariables);
            }

            // With recordEnd null, a null condition is passed and only the dynamic variables go
            // along.
            return queryDetailsService.ExecuteQuery(source.SourceContentId, tenantId, (QuerySearchCondition)null, dynamicVariables);
        }

        /// <summary>
        /// Executes Source and returns datatable
        /// </summary>
        /// <param name="sourceId">The source Id</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="recordStart">record start</param>
        /// <param name="recordEnd">record end</param>
        /// <returns>Returns the datatable to get results in order</returns>
        public DataTable ExecuteSource(string sourceId, string tenantId, int? recordStart = 0, int? recordEnd = 0)
        {
            // Same steps as the overload above, with no dynamic variables passed on any path.
            var source = GetSource(sourceId, tenantId) as DataSource;
            Dictionary<string, object> paramDictionary = null;

            // The type dispatch matches the other overload case for case.
            switch (source.SourceTypeId)
            {
                case "35782E2D-8FE9-4444-8C8D-D5F77855BE29":
                    break;

                case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                    SourceContentViewModel scvm = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(source.DataSourceContent.Content);
                    paramDictionary = GetSourceContentParameters(scvm);
                    return DBHelpers.Execute(scvm.SourceContent, "295CE098-8B9B-454C-B65C-1FEC6F7B69EA", paramDictionary);

                case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                    SourceContentViewModel scvm1 = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(source.DataSourceContent.Content);
                    paramDictionary = GetSourceContentParameters(scvm1);
                    return DBHelpers.Execute(scvm1.SourceContent, "56B8A747-C55D-42A8-A801-2C66E9EC2AAC", paramDictionary);

                default:
                    return null;
            }

            IQueryDetailsService queryDetailsService = (IQueryDetailsService)ServiceLocator.GetServiceImplementation(typeof(IQueryDetailsService));

            // True exactly when recordEnd has a value, as in the other overload.
            if ((recordStart != null && recordEnd != null) || (recordStart == null && recordEnd != null))
            {
                var queryConditions = new QuerySearchCondition
                {
                    RecordStart = recordStart == null ? 0 : (int)recordStart,
                    RecordEnd = (int)recordEnd,
                    SetTotalCount = true
                };

                return queryDetailsService.ExecuteQuery(source.SourceContentId, tenantId, queryConditions);
            }

            // With no record range, the query runs with a null condition.
            return queryDetailsService.ExecuteQuery(source.SourceContentId, tenantId, (QuerySearchCondition)null);
        }

        /// <summary>
        /// Gets the parameters of the source content as a dictionary
        /// </summary>
        /// <param name="scvm">The source content view model</param>
        /// <returns>Returns the parameter names and values, or null when there are none</returns>
        private static Dictionary<string, object> GetSourceContentParameters(SourceContentViewModel scvm)
        {
            // Stays null when the view model has no parameters; the callers pass this value
            // straight to DBHelpers.Execute.
            Dictionary<string, object> paramDictionary = null;

            if (!NorbeVex.Reporting.DataSources.Helpers.Helpers.IsNullOrEmpty<Parameters>(scvm.parameters))
            {
                paramDictionary = new Dictionary<string, object>();
                // Parameter names become keys, so a repeated ParamName makes Dictionary.Add throw
                // ArgumentException.
                foreach (Parameters param in scvm.parameters)
                {
                    paramDictionary.Add(param.ParamName, param.ParamValue);
                }
            }

            return paramDictionary;
        }

        /// <summary>
        /// Gets source collection based on the query
        /// </summary>
        /// <param name="tenantId">tenant id to filter data sources</param>
        /// <param name="query">The query string builder to retrieve the result</param>
        /// <param name="parameters">Additional query parameters</param>
        /// <returns>Returns the list of sources</returns>
        private static Dictionary<string, IObjectSource> GetSourcesCollection(string tenantId, StringBuilder query, Dictionary<string, object> parameters = null)
        {
            // Shared by GetSources and GetAllSources. The caller supplies the query text and any
            // extra parameters, and @tenantId is always bound here, so every query passed in must
            // use @tenantId.
            IDataReader dataReader = null;

            try
            {
                Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = query.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantId", tenantId));

                // Extra parameters are bound under their own names, such as the numbered
                // @sourceIdN from GetSources.
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, parameter.Key, parameter.Value));
                    }
                }

                dataReader = dataBase.ExecuteReader(dbCommand);

                Dictionary<string, IObjectSource> coll = new Dictionary<string, IObjectSource>();
                // One row per source is expected; a source repeated by the join keeps only the
                // first row read.
                while (dataReader.Read())
                {
                    var d = FillDataSourceFromReader(dataReader);

                    if (!coll.ContainsKey(d.Id))
                    {
                        coll.Add(d.Id, d);
                    }
                }

                return coll;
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
        /// Fills data source from the reader
        /// </summary>
        /// <param name="dataReader">The data Reader instance</param>
        /// <returns>Returns the datasource for the particular index</returns>
        private static DataSource FillDataSourceFromReader(IDataReader dataReader)
        {
            // A null reader yields null. The callers here pass a reader already positioned on a
            // row by Read.
            if (dataReader == null)
            {
                return null;
            }

            // Columns are read by name from SELECT * over the join; the DataSource_ and
            // SourceContent_ prefixes keep the two tables' columns apart. Each value goes through
            // ToString, which gives an empty string for a database null.
            DataSource d = new DataSource
            {
                Id = dataReader["DataSource_Id"].ToString(),
                SourceTypeId = dataReader["DataSource_SourceType"].ToString(),
                Name = dataReader["DataSource_Name"].ToString(),
                SourceContentId = dataReader["DataSource_ContentId"].ToString(),
                TenantId = dataReader["DataSource_TenantId"].ToString(),
                CreatedBy = dataReader["DataSource_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["DataSource_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["DataSource_UpdatedBy"].ToString()) ? null : dataReader["DataSource_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["DataSource_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["DataSource_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["DataSource_Status"].ToString())
            };

            // An empty SourceContent_Id means the left join found no content, so DataSourceContent
            // stays unset; DeleteSource tests it for null before using it.
            if (String.IsNullOrEmpty((dataReader["SourceContent_Id"].ToString())))
            {
                return d;
            }

            // Null update columns become null and DateTime.MinValue, as for the source above, and
            // the status text such as 'True' is parsed back to a bool.
            d.DataSourceContent = new SourceContent
            {
                ContentId = dataReader["SourceContent_Id"].ToString(),
                Content = dataReader["SourceContent_Content"].ToString(),
                CreatedBy = dataReader["SourceContent_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["SourceContent_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["SourceContent_UpdatedBy"].ToString()) ? null : dataReader["SourceContent_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["SourceContent_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["SourceContent_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["SourceContent_Status"].ToString())
            };

            return d;
        }

        /// <summary>
        /// Get sources based on the typeId
        /// </summary>
        /// <param name="typeId">the typeId</param>
        /// <param name="tenantId">tenantId to filter the datasource</param>
        /// <returns>Returns the Dictionary containing all the datasource with the specified type Id</returns>
        public Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId)
        {
            // Unlike the other reads, both the source and its content must be active. A source
            // with no content row has a null content status, fails the equality and is never
            // returned.
            StringBuilder str = new StringBuilder();
            str.Append("SELECT * FROM DataSource ");
            str.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            str.Append("WHERE DataSource.DataSource_SourceType = @typeid AND DataSource.DataSource_TenantId=@tid AND ");
            str.Append("DataSource.DataSource_Status = @status AND SourceContent.SourceContent_Status =@status");

            Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = str.ToString();
            dbCommand.CommandType = CommandType.Text;
            // The single @status value true is used for both status checks.
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tid", tenantId));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@status", true));

            // Every path binds @typeid, because the query text always refers to @typeid.
            switch (typeId)
            {
                case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                    dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@typeid", "295CE098-8B9B-454C-B65C-1FEC6F7B69EA"));
                    break;

                case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                    dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@typeid", "56B8A747-C55D-42A8-A801-2C66E9EC2AAC"));
                    break;

                default:
                    dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@typeid", typeId));
                    break;
            }

            IDataReader dataReader = null;

            try
            {
                // Rows are gathered as in GetSourcesCollection, with the first row read for each
                // source id kept.
                Dictionary<string, IObjectSource> coll = new Dictionary<string, IObjectSource>();
                dataReader = dataBase.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    var d = FillDataSourceFromReader(dataReader);

                    if (!coll.ContainsKey(d.Id))
                    {
                        coll.Add(d.Id, d);
                    }
                }

                return coll;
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
        /// Find source names which contain the partial names
        /// </summary>
        /// <param name="partialName">The partial name to be searched</param>
        /// <param name="tenantId">The tenant id to filter the sources</param>
        /// <returns>Returns the source names which contain the partial name</returns>
        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            // The pattern is built in SQL around the parameter, so the text is matched anywhere in
            // DataSource_Name, and '%' or '_' inside partialName still act as LIKE wildcards.
            // Example: 'ale' matches 'Sales' and 'Resale'.
            String query = "SELECT DataSource_Name FROM DataSource " +
                           "WHERE (DataSource_Name LIKE '%'+@partialvalue+'%') AND DataSource_TenantId=@tid AND DataSource_Status=1 ";

            Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;
            dbCommand.CommandType = CommandType.Text;
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@partialvalue", partialName));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tid", tenantId));

            IDataReader dataReader = null;
            List<string> returnValues = new List<string>();

            try
            {
                dataReader = dataBase.ExecuteReader(dbCommand);
                // One name is added per matching active row, in the order the reader returns them.
                while (dataReader.Read())
                {
                    returnValues.Add(dataReader[0].ToString());
                }

                return returnValues;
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
        /// Gets source based on the contentId
        /// </summary>
        /// <param name="contentId">The content Id</param>
        /// <param name="tenantId">The tenantId to filter the DataSources </param>
        /// <returns>Returns the datasource with the given contentId</returns>
        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            StringBuilder str = new StringBuilder();
            str.Append("select * from DataSource ");
            str.Append(" LEFT OUTER JOIN SourceContent ON DataSource_ContentId = SourceContent_Id ");
            // Only the source's status is filtered; the content's status is not checked, and the
            // left join still returns a source whose content row is missing.
            str.Append(" where DataSource_ContentId=@contentid and DataSource_TenantId=@tenantid and DataSource_Status=@status ");

            Database dataBase = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = str.ToString();
            dbCommand.CommandType = CommandType.Text;
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@contentid", contentId));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@tenantid", tenantId));
            dbCommand.Parameters.Add(DBHelpers.GetParameter(dataBase, "@status", true));
            IDataReader dataReader = null;
            try
            {
                dataReader = dataBase.ExecuteReader(dbCommand);
                Dictionary<string, IObjectSource> dict = new Dictionary<string, IObjectSource>();
                while (dataReader.Read())
                {
                    DataSource source = FillDataSourceFromReader(dataReader);

                    // The null check covers the mapper's null return, and a repeated source id
                    // keeps the first row read.
                    if (source != null && !dict.ContainsKey(source.Id))
                    {
                        dict.Add(source.Id, source);
                    }
                }
                return dict;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }
    }
}

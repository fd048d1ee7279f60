/*
 * Stores and reads table sources and their result-column mappings in a SQL Server database, always
 * scoped by tenant id, and turns a table source into a shaped DataTable. Every method builds SQL
 * text in a StringBuilder, gets a Database from CelloDbFactory using the connection string name in
 * DBHelpers, adds values through DBHelpers.GetParameter, and runs a reader, a scalar or a
 * non-query. Reads map rows to model objects through the three static Fill helpers, and the
 * multi-row lookups share GetTableSourcesFromQuery. Variable-length IN lists become numbered
 * parameters through BuildInClause and are attached by AddParameters. AddSource and
 * UpdateTableSourceColumns both finish in AddResultTableColumns, and ExecuteSource chains
 * GetSource, an IDataSourceDAL run and GetTableSourceColumns before reshaping the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Helpers;

namespace NorbeVex.Reporting.DataSources.SqlDAL
{
    /// <summary>
    /// Has no fields, so calls share no state; each method creates its own Database and command.
    /// </summary>
    public class TableSourceDAL : NorbeVex.Reporting.DataSources.DAL.ITableSourceDAL, IDataSource
    {
        /// <summary>
        /// To check duplicate source name within the tenant.
        /// </summary>
        /// <param name="sourceName">name of the source to be checked</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="existingSourceId">Existing Source Id Incase of update</param>
        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null)
        {
            // Counts active rows with the same name in the same tenant; any count above zero means
            // the name is taken.
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT COUNT(*) FROM TABLESOURCE WHERE TABLESOURCE_NAME=@name AND TABLESOURCE_TENANTID=@tenantid AND TABLESOURCE_STATUS=@status");
            // On update, the source's own row is excluded, so saving a source under its current
            // name does not count as a duplicate.
            if (!string.IsNullOrEmpty(existingSourceId))
            {
                sbQuery.Append(" AND TABLESOURCE_ID <>@existingid");
            }

            Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@name", sourceName));
            dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
            // The status parameter is the boolean true, which matches only active rows.
            dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));
            if (!string.IsNullOrEmpty(existingSourceId))
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@existingid", existingSourceId));

            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(dbCommand);
                int count = 0;
                // COUNT(*) yields exactly one row, so the loop runs once and count ends as that
                // value, parsed from its text.
                while (dataReader.Read())
                {
                    count = int.Parse(dataReader[0].ToString());
                }

                // Example: one other active source with this name gives count 1 and returns true;
                // no match gives 0 and returns false.
                return count > 0;
            }
            finally
            {
                // The reader is closed in finally so it is released even when executing or reading
                // throws.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Table Source detail for the source Id
        /// </summary>
        /// <param name="sourceId">Table Source Id</param>
        /// <param name="tenantId">Tenant Id</param>
        public NorbeVex.Reporting.DataSources.Model.IObjectSource GetSource(string sourceId, string tenantId)
        {
            // Loads one source with its data source and that data source's content, using left
            // joins so a source without a data source still returns a row.
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM TableSource ");
            query.Append("LEFT OUTER JOIN DataSource ON TableSource.TableSource_DataSourceId = DataSource.DataSource_Id ");
            query.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            query.Append("WHERE TableSource.TableSource_TenantId=@tenantid AND TableSource.TableSource_Status = @status ");
            // Because the data-source status test sits in WHERE, a source linked to an inactive
            // data source returns no row, while a source with no joined data source passes through
            // its null status.
            query.Append("AND TableSource.TableSource_Id=@tsid AND (DataSource.DataSource_Status=1 or DataSource.DataSource_Status is null)");

            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tsid", sourceId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));

                TableSource tableSource = null;
                dataReader = database.ExecuteReader(dbCommand);
                // If several rows come back, each overwrites tableSource, so the last row read is
                // returned.
                while (dataReader.Read())
                {
                    tableSource = FillTableSourceFromReader(dataReader);
                    // Data-source fields are read only when the row names a data source; otherwise
                    // the joined columns are DBNull, their text is empty, and the date and boolean
                    // conversions in FillDataSourceFromReader could not parse them.
                    if (!String.IsNullOrEmpty(tableSource.DataSourceId))
                        tableSource.DataSourceValues = FillDataSourceFromReader(dataReader);
                }

                // Returns null when no active source matches the id and tenant; ExecuteSource
                // relies on that null.
                return tableSource;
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
        /// Gets the list of Table sources based on the table source Ids
        /// </summary>
        /// <param name="tblSourceIds">Table Source Ids</param>
        /// <param name="tenantId">Tenant ID</param>
        public Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> GetSources(List<string> tblSourceIds, string tenantId)
        {
            // Collects the numbered IN-clause parameters that BuildInClause creates, so
            // GetTableSourcesFromQuery can attach them.
            Dictionary<string, object> idParameters = new Dictionary<string, object>();
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM TableSource ");
            query.Append("LEFT OUTER JOIN DataSource ON TableSource.TableSource_DataSourceId = DataSource.DataSource_Id ");
            query.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            // For ids ["a","b"] the clause reads IN (@tsid0,@tsid1) with @tsid0="a" and
            // @tsid1="b"; a null or empty list gives IN ('').
            query.Append("WHERE TableSource.TableSource_Id IN (" + BuildInClause("tsid", tblSourceIds, idParameters) + ") AND TableSource.TableSource_TenantId = @tenantid ");
            query.Append("AND TableSource.TableSource_Status=@status AND (DataSource.DataSource_Status=1 or DataSource.DataSource_Status is null)");

            // The shared helper adds @tenantid and @status itself, so only the id parameters are
            // passed along.
            return GetTableSourcesFromQuery(tenantId, query, idParameters);
        }

        /// <summary>
        /// Gets the list of table sources for the tenant
        /// </summary>
        /// <param name="tenantId">Tenant ID</param>
        public Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> GetAllSources(string tenantId)
        {
            // Same query as GetSources without the id filter, returning every active source of the
            // tenant keyed by id.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM TableSource ");
            query.Append("LEFT OUTER JOIN DataSource ON TableSource.TableSource_DataSourceId = DataSource.DataSource_Id ");
            query.Append("LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            query.Append("WHERE TableSource.TableSource_TenantId = @tenantid ");
            query.Append("AND TableSource.TableSource_Status=@status AND (DataSource.DataSource_Status=1 or DataSource.DataSource_Status is null)");

            // No extra parameters are needed, so extraParameters stays null and AddParameters adds
            // nothing.
            return GetTableSourcesFromQuery(tenantId, query);
        }

        /// <summary>
        /// Returns Table column list information by ReportObject Id
        /// </summary>
        /// <param name="reportObjectId">ReportObject Id</param>
        public Dictionary<string, TableResultColumns> GetTableSourceColumns(string reportId, string reportObjectId, string tenantId)
        {
            // Returns the column mappings saved for one report object, joining through
            // ReportObject and Report so that the report id must also match.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT TableResultColumn.* FROM TableResultColumn ");
            query.Append("INNER JOIN TableSource ON TableResultColumn.TableResultColumn_TableSourceId = TableSource.TableSource_Id ");
            query.Append("INNER JOIN ReportObject ON ReportObject_Id=TableResultColumn_ReportObjectId ");
            query.Append("INNER JOIN Report ON Report_Id = ReportObject_ReportId ");
            query.Append("WHERE Report.Report_Id=@reportId AND TableResultColumn.TableResultColumn_TenantId=@tenantid ");
            query.Append(" AND TableResultColumn.TableResultColumn_ReportObjectId=@reportObjId ");
            // One @status parameter serves all four status tests, so the table source, mapping,
            // report object and report must all be active.
            query.Append("AND TableSource.TableSource_Status=@status AND TableResultColumn.TableResultColumn_Status=@status ");
            query.Append("AND ReportObject_Status=@status AND Report_Status=@status ");

            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@reportObjId", reportObjectId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@reportId", reportId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));

                // Keyed by the mapping's own column id.
                Dictionary<string, TableResultColumns> tableSourceColumns = new Dictionary<string, TableResultColumns>();
                dataReader = database.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    TableResultColumns tableResultColumns = FillTableResultColumnsFromReader(dataReader);
                    // A row is added only when it has a column id, and is skipped when either its
                    // table source id or its column id is already a key; the first row wins.
                    if (tableResultColumns != null && !string.IsNullOrEmpty(tableResultColumns.ColumnsId)
                        && !tableSourceColumns.ContainsKey(tableResultColumns.TableSourceId) && !tableSourceColumns.ContainsKey(tableResultColumns.ColumnsId))
                        tableSourceColumns.Add(tableResultColumns.ColumnsId, tableResultColumns);
                }
                // An empty dictionary means no mappings, and ExecuteSource then returns the data
                // unchanged.
                return tableSourceColumns;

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
        /// Returns Table column list information by source Ids
        /// </summary>
        /// <param name="sourceIds">List of Source Ids</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary of Column Info for the input source ids</returns>
        [Obsolete("Will be Removed from Next Version")]
        public Dictionary<string, Dictionary<string, TableResultColumns>> GetTableSourceColumns(string tenantId, List<string> sourceIds)
        {
            // Groups mappings by table source: the outer key is the table source id, the inner key
            // the column id.
            Dictionary<string, object> idParameters = new Dictionary<string, object>();
            StringBuilder query = new StringBuilder();
            query.Append("SELECT TableResultColumn.* FROM TableResultColumn ");
            query.Append("INNER JOIN TableSource ON TableResultColumn.TableResultColumn_TableSourceId = TableSource.TableSource_Id ");
            // Uses the prefix sid, giving @sid0, @sid1 and so on, which do not collide with
            // @tenantid or @status.
            query.Append("WHERE TableResultColumn.TableResultColumn_TableSourceId IN (" + BuildInClause("sid", sourceIds, idParameters) + ")  AND TableResultColumn.TableResultColumn_TenantId=@tenantid ");
            query.Append("AND TableSource.TableSource_Status=@status AND TableResultColumn.TableResultColumn_Status=@status ");

            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));
                // The numbered id parameters are added after the fixed ones; their order does not
                // matter because each is bound by name.
                AddParameters(database, dbCommand, idParameters);

                // The outer dictionary gains an entry the first time a table source id appears
                // with a non-empty column id.
                Dictionary<string, Dictionary<string, TableResultColumns>> tableSourceColumns = new Dictionary<string, Dictionary<string, TableResultColumns>>();
                dataReader = database.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    TableResultColumns tableResultColumns = FillTableResultColumnsFromReader(dataReader);
                    if (tableResultColumns != null && !string.IsNullOrEmpty(tableResultColumns.ColumnsId)
                            && !tableSourceColumns.ContainsKey(tableResultColumns.TableSourceId))
                        tableSourceColumns.Add(tableResultColumns.TableSourceId, new Dictionary<string, TableResultColumns>());
                    // Within one source, a column id seen twice keeps only its first row.
                    if (!tableSourceColumns[tableResultColumns.TableSourceId].ContainsKey(tableResultColumns.ColumnsId))
                        tableSourceColumns[tableResultColumns.TableSourceId].Add(tableResultColumns.ColumnsId, tableResultColumns);
                }
                return tableSourceColumns;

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
        /// Inserts a new source into the db
        /// </summary>
        /// <param name="tblSource">Table Source to be added</param>
        public string AddSource(NorbeVex.Reporting.DataSources.Model.IObjectSource tblSource)
        {
            // The cast needs a TableSource; any other IObjectSource implementation makes the cast
            // throw InvalidCastException.
            TableSource objectSource = (TableSource)tblSource;

            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO TableSource(TableSource_Name,TableSource_Description,TableSource_DataSourceId,TableSource_TenantId,TableSource_CreatedBy,TableSource_CreatedOn, ");
            // OUTPUT inserted.TableSource_Id makes the INSERT return the generated id as a one-row
            // result, which ExecuteScalar reads; the creation time comes from the server's
            // GETDATE().
            query.Append("TableSource_Status) OUTPUT inserted.TableSource_Id ");
            query.Append(" VALUES (@name,@description,@DataSourceId,@TenantId,@CreatedBy,GETDATE(),@Status)");

            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@name", objectSource.Name));
                // An empty or null data-source id is stored as DBNull rather than as an empty
                // string.
                if(!string.IsNullOrEmpty(objectSource.DataSourceId))
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@DataSourceId", objectSource.DataSourceId));
                else
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@DataSourceId", System.DBNull.Value));
                if (!String.IsNullOrEmpty(objectSource.Description))
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@description", objectSource.Description));
                else
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@description", System.DBNull.Value));

                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@TenantId", tblSource.TenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@CreatedBy", tblSource.CreatedBy));
                // Status is taken from the caller's object, so a source can be inserted inactive.
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@Status", tblSource.Status));

                // The new id comes back as text and is the value the method returns.
                string tableSourceId = database.ExecuteScalar(dbCommand).ToString();
                
                // Without mappings, only the source row is written.
                if (objectSource.ReportColumns == null || objectSource.ReportColumns.Count < 1)
                    return tableSourceId;

                // The mappings are linked to the id just generated.
                foreach (KeyValuePair<string, TableResultColumns> kvp in objectSource.ReportColumns)
                    kvp.Value.TableSourceId = tableSourceId;
                // AddResultTableColumns runs a separate command after the source insert, so the
                // mappings can only be written once the new id is known.
                int addedColumns = AddResultTableColumns(objectSource.ReportColumns, tblSource.TenantId);
                // The non-query count is compared with the number of mappings; fewer rows than
                // mappings raises DataSourceException naming the new source id.
                if (addedColumns < objectSource.ReportColumns.Count)
                {
                    throw new DataSourceException(string.Format("Exception Occured while inserting the column mapping details for the table source {0}", tableSourceId));
                }

                return tableSourceId;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Updates a table source detail alone, ignores the columns exists
        /// </summary>
        /// <param name="tblSource">Table Source to Update</param>
        public int UpdateSource(NorbeVex.Reporting.DataSources.Model.IObjectSource tblSource)
        {
            // Writes only name, description, data source and audit fields; status and column
            // mappings are left as they are.
            TableSource objectSource = (TableSource)tblSource;
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE TableSource SET TableSource_Name=@name,TableSource_Description=@description,TableSource_DataSourceId = @DataSourceId,TableSource_UpdatedBy = @UpdatedBy,TableSource_UpdatedOn = GETDATE() ");
            // Matches by id and tenant, without a status test, so an inactive row is updated as
            // well.
            query.Append("WHERE TableSource_Id = @Id AND TableSource_TenantId = @TenantId");

            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@name", tblSource.Name));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@Id", tblSource.Id));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@TenantId", tblSource.TenantId));
                if (!String.IsNullOrEmpty(objectSource.DataSourceId))
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@DataSourceId", objectSource.DataSourceId));
                else
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@DataSourceId", System.DBNull.Value));
                if (!String.IsNullOrEmpty(objectSource.Description))
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@description", objectSource.Description));
                else
                    dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@description", System.DBNull.Value));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@UpdatedBy", tblSource.UpdatedBy));

                // Returns the non-query result, which is zero when no row has this id in this
                // tenant.
                return database.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Merge the result table columns with the input table source columns
        /// Updates already exists, inserts the new mappings
        /// </summary>
        /// <param name="tableSourceColumns">List of Table result columns to be inserted/updated</param>
        /// <param name="tenantId">Tenant Id</param>
        public int UpdateTableSourceColumns(Dictionary<string, TableResultColumns> tableSourceColumns, string tenantId)
        {
            //delete the existing records for updation cases
            StringBuilder cmdDeleteColumns = new StringBuilder();
            // Parameters for the batched DELETE statements, numbered per mapping.
            Dictionary<string, object> deleteParameters = new Dictionary<string, object>();

            int existingColumns = 0;
            foreach (KeyValuePair<string, TableResultColumns> kvp in tableSourceColumns)
            {
                // Only mappings that already carry a column id are deleted; mappings without one
                // are treated as new and are only inserted.
                if (!String.IsNullOrEmpty(kvp.Value.ColumnsId))
                {
                    // Example: of three mappings, if the first two have ids and the third does
                    // not, the batch uses @cid0/@ctid0 and @cid1/@ctid1, and the third gets no
                    // DELETE.
                    string idName = "@cid" + existingColumns;
                    string tenantName = "@ctid" + existingColumns;
                    cmdDeleteColumns.Append("DELETE FROM TableResultColumn WHERE EXISTS (SELECT TableResultColumn_Id FROM TableResultColumn WHERE TableResultColumn_Id=" + idName + " AND TableResultColumn_TenantId=");
                    cmdDeleteColumns.Append(tenantName + " AND TableResultColumn_Status=1) AND TableResultColumn_Id=" + idName + " AND TableResultColumn_TenantId=");
                    cmdDeleteColumns.Append(tenantName + " AND TableResultColumn_Status=1; ");
                    deleteParameters.Add(idName, kvp.Value.ColumnsId);
                    // The DELETE uses each mapping's own TenantId, while the later insert uses the
                    // tenantId argument for every row.
                    deleteParameters.Add(tenantName, (object)kvp.Value.TenantId ?? string.Empty);
                    ++existingColumns;
                }
            }

            // No command is sent when nothing needs deleting.
            if (existingColumns > 0)
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = cmdDeleteColumns.ToString();
                dbCommand.CommandType = CommandType.Text;
                AddParameters(database, dbCommand, deleteParameters);
                database.ExecuteNonQuery(dbCommand);                
            }
            
            // Every mapping, including those just deleted, is inserted anew, so updated rows get
            // new database ids; the result is the insert's count.
            return AddResultTableColumns(tableSourceColumns, tenantId);
        }

        /// <summary>
        /// Replaces the result columns of the given table source: each column is stored under it.
        /// </summary>
        public int UpdateTableResultColumns(Dictionary<string, TableResultColumns> tblResultColumns, string tblSrcId, string tenantId)
        {
            // Sets the given table source id on each mapping object, changing the caller's
            // objects, before the delete-and-insert merge.
            foreach (TableResultColumns column in tblResultColumns.Values)
                column.TableSourceId = tblSrcId;
            return UpdateTableSourceColumns(tblResultColumns, tenantId);
        }

        /// <summary>
        /// Deletes the Table Sources from the input list of Ids
        /// </summary>
        /// <param name="tblSourceIds">List of Table Source Ids</param>
        /// <param name="tenantId">Tenant ID</param>
        public int DeleteSources(List<string> tblSourceIds, string tenantId)
        {
            // Removes the mappings and the rows of several sources in one batch.
            Dictionary<string, object> idParameters = new Dictionary<string, object>();
            StringBuilder query = new StringBuilder();

            // The clause is built once and used in both statements, so each @id parameter is added
            // once and referenced twice.
            string inClause = BuildInClause("id", tblSourceIds, idParameters);
            query.Append("DELETE FROM TableResultColumn ");
            // The mappings of the given sources are removed first, then the sources themselves,
            // both filtered by tenant and the given id list.
            query.Append("WHERE TableResultColumn_TenantId=@tenantid AND TableResultColumn_TableSourceId IN (" + inClause + "); ");
            query.Append("DELETE FROM TableSource WHERE TableSource_TenantId=@tenantid AND TableSource_Id IN (" + inClause + ")");
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = query.ToString();
                dbCommand.CommandType = CommandType.Text;                
                // The same @tenantid limits both statements, so ids belonging to another tenant
                // are left alone.
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                AddParameters(database, dbCommand, idParameters);

                // Returns the non-query result for the whole batch.
                return database.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Deletes a table source and its result columns
        /// </summary>
        /// <param name="sourceId">Table Source Id</param>
        /// <param name="tenantId">Tenant ID</param>
        public int DeleteSource(string sourceId, string tenantId)
        {
            // Deletes one source and its mappings, whatever their status.
            StringBuilder query = new StringBuilder();

            // The mapping rows are deleted before the source row inside one explicit transaction
            // in the SQL text.
            query.Append("SET TRANSACTION ISOLATION LEVEL Read committed; ");
            query.Append("BEGIN TRANSACTION; ");
            query.Append("DELETE FROM TableResultColumn WHERE TableResultColumn_TableSourceId=@tblsrcid AND TableResultColumn_TenantId=@tenantid; ");
            query.Append("DELETE FROM TableSource WHERE TableSource_Id=@tblsrcid AND TableSource_TenantId=@tenantid; ");
            query.Append("COMMIT TRANSACTION; ");

            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();

                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tblsrcid", sourceId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));

                // Returns the non-query result of the batch.
                return database.ExecuteNonQuery(dbCommand);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Execute Source based on the source Type and apply all possible mappings from the TableSource
        /// </summary>
        /// <param name="sourceId">Source Id</param>
        /// <param name="reportId">Report Id</param>
        /// <param name="reportObjectId">Report Object Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="recordStart">Record Start for paging</param>
        /// <param name="recordEnd">Record End for paging</param>
        public DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart = 0, int? recordEnd = 0)
        {
            // Passes null dynamic variables, so the overload below takes its branch without
            // variables.
            return ExecuteSource(sourceId, reportId, reportObjectId, tenantId, null, recordStart, recordEnd);
        }

        /// <summary>
        /// Execute Source based on the source Type and apply all possible mappings from the TableSource
        /// </summary>
        /// <param name="sourceId">Source Id</param>
        /// <param name="reportId">Report Id</param>
        /// <param name="reportObjectId">Report Object Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="dynamicVariables">Dynamic variables for the source</param>
        /// <param name="recordStart">Record Start for paging</param>
        /// <param name="recordEnd">Record End for paging</param>
        public DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, Dictionary<string, string> dynamicVariables, int? recordStart = 0, int? recordEnd = 0)
        {
            // Returns null when no active source matches, or when its data source is inactive, as
            // GetSource filters.
            TableSource source = (TableSource)this.GetSource(sourceId, tenantId);
            if (source == null)
                return null;

            DataTable resultTable = null;
            try
            {
                // The data-source DAL is resolved at run time through DALImplementationFactory by
                // its interface type.
                IDataSourceDAL dataSourceDAL = (IDataSourceDAL)NorbeVex.Library.DataAccessLayer.DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));
                // A source without a linked data source cannot be run, so the method returns null.
                if (source.DataSourceValues != null && !String.IsNullOrEmpty(source.DataSourceValues.Id))
                {
                    // Dynamic variables are passed only when at least one is given; otherwise the
                    // overload without them is used, with the same paging values.
                    if (dynamicVariables != null && dynamicVariables.Count > 0)
                        resultTable = dataSourceDAL.ExecuteSource(source.DataSourceValues.Id, tenantId, dynamicVariables, recordStart, recordEnd);
                    else
                        resultTable = dataSourceDAL.ExecuteSource(source.DataSourceValues.Id, tenantId, recordStart, recordEnd);
                }
                else
                    return null;

            }
            finally
            {
            }

            // A null result from the data-source DAL ends the method with null, before any mapping
            // is read.
            if (resultTable == null)
                return null;

            //Gets the list of result table columns mapping from the UI
            Dictionary<string, TableResultColumns> tableSourceColumns = GetTableSourceColumns(reportId, reportObjectId, tenantId);

            // Mappings are applied one by one in dictionary order, so an earlier SetOrdinal can be
            // shifted by a later one, and an earlier rename changes which name a later mapping can
            // find.
            if (tableSourceColumns != null && tableSourceColumns.Count > 0)
            {
                foreach (KeyValuePair<string, TableResultColumns> colMapping in tableSourceColumns)
                {
                    //skip empty and null columns
                    if (colMapping.Value.Column.IsNullOrEmptyOrWhiteSpace())
                        continue;

                    //update the ordinal for the column based on the UI
                    if (colMapping.Value.Ordinal.HasValue)
                    {
                        // Ordinals are one-based and wrap by the column count. Example: five
                        // columns, ordinal 1 goes to index 0 and ordinal 7 to (7-1)%5 = 1; an
                        // ordinal of 0 is ignored.
                        if (colMapping.Value.Ordinal.Value > 0 && resultTable.Columns.Contains(colMapping.Value.Column))
                            resultTable.Columns[colMapping.Value.Column].SetOrdinal((colMapping.Value.Ordinal.Value - 1) % resultTable.Columns.Count);
                    }


                    // A mapped column with a display name is renamed to it; a mapped column with a
                    // blank display name is removed. Columns without a mapping stay as they are.
                    if (!colMapping.Value.DisplayName.IsNullOrEmptyOrWhiteSpace() && resultTable.Columns.Contains(colMapping.Value.Column))
                        resultTable.Columns[colMapping.Value.Column].ColumnName = colMapping.Value.DisplayName;
                    else if(resultTable.Columns.Contains(colMapping.Value.Column))
                        resultTable.Columns.Remove(colMapping.Value.Column);
                }
            }

            // The same DataTable that came from the data-source DAL, changed in place.
            return resultTable;
        }

        /// <summary>
        /// Returns all table source Ids
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>        
        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            // Returns a lightweight id-to-name list of the tenant's active sources, without joins.
            StringBuilder cmdText = new StringBuilder();
            cmdText.Append("SELECT * FROM TableSource ");
            cmdText.Append("WHERE TableSource_TenantId = @tenantid AND TableSource_Status=@status ");

            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = cmdText.ToString();

                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));

                dataReader = database.ExecuteReader(dbCommand);

                Dictionary<string, string> tblSrcIdList = new Dictionary<string, string>();
                while (dataReader.Read())
                {
                    // A repeated id keeps its first name, so a duplicate row cannot cause Add to
                    // throw.
                    if (!tblSrcIdList.ContainsKey(dataReader["TableSource_Id"].ToString()))
                        tblSrcIdList.Add(dataReader["TableSource_Id"].ToString(), dataReader["TableSource_Name"].ToString());
                }
                return tblSrcIdList;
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
        /// Inserts the input table result columns
        /// </summary>
        /// <param name="tableSourceColumns">List of Table result columns to be inserted</param>
        /// <param name="tenantId">Tenant Id</param>
        public int AddResultTableColumns(Dictionary<string, TableResultColumns> tableSourceColumns, string tenantId)
        {
            // Builds one INSERT per mapping into a single batch and sends it as one command.
            Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
            StringBuilder cmdInsertColumns = new StringBuilder();
            Dictionary<string, object> insertParameters = new Dictionary<string, object>();
            // One shared @tenantid parameter serves every row in the batch.
            insertParameters.Add("@tenantid", (object)tenantId ?? string.Empty);

            int rowIndex = 0;
            foreach (KeyValuePair<string, TableResultColumns> kvp in tableSourceColumns)
            {
                // The loop index gives every row its own parameter names. Example: the second
                // mapping uses @tsid1, @roid1, @col1, @dn1 and @cb1.
                string suffix = rowIndex.ToString();
                cmdInsertColumns.Append("INSERT INTO TableResultColumn(TableResultColumn_TenantId,TableResultColumn_TableSourceId,TableResultColumn_ReportObjectId,TableResultColumn_Column, ");
                cmdInsertColumns.Append("TableResultColumn_DisplayName,TableResultColumn_Ordinal,TableResultColumn_CreatedBy,TableResultColumn_CreatedOn, ");
                cmdInsertColumns.Append("TableResultColumn_Status) VALUES (@tenantid,@tsid" + suffix + ",@roid" + suffix + ",@col" + suffix + ",");
                cmdInsertColumns.Append("@dn" + suffix + ",");
                // The ordinal is written into the SQL text as an integer literal, or the word null
                // when it has no value; because it is an int, only digits and a sign can appear.
                if (kvp.Value.Ordinal.HasValue)
                    cmdInsertColumns.Append(kvp.Value.Ordinal);
                else
                    cmdInsertColumns.Append("null");

                // When the mapping has no creator, the current user id from UserIdentity is
                // stored.
                string userId = kvp.Value.CreatedBy ?? NorbeVex.Library.UserIdentity.UserId;
                cmdInsertColumns.Append(",@cb" + suffix + ",GETDATE(),1); ");

                // Null fields are stored as empty strings rather than DBNull.
                insertParameters.Add("@tsid" + suffix, (object)kvp.Value.TableSourceId ?? string.Empty);
                insertParameters.Add("@roid" + suffix, (object)kvp.Value.ReportObjectId ?? string.Empty);
                insertParameters.Add("@col" + suffix, (object)kvp.Value.Column ?? string.Empty);
                insertParameters.Add("@dn" + suffix, (object)kvp.Value.DisplayName ?? string.Empty);
                insertParameters.Add("@cb" + suffix, (object)userId ?? string.Empty);
                rowIndex++;
            }

            try
            {
                // Rows are inserted with status 1 and the server's GETDATE() time, and the
                // database assigns their ids.
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = cmdInsertColumns.ToString();
                dbCommand.CommandType = CommandType.Text;
                AddParameters(database, dbCommand, insertParameters);

                // Returns the non-query result; AddSource compares it with the mapping count.
                return database.ExecuteNonQuery(dbCommand);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Gets the table sourc based on a data source
        /// </summary>
        /// <param name="dataSourceId">Data Source Id</param>
        /// <param name="tenantId">Tenant Id</param>
        public Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> GetTableSourceByDataSource(string dataSourceId, string tenantId)
        {
            // Finds the active sources that point at one active data source; the inner join drops
            // sources without a data source.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT TABLESOURCE.* FROM TableSource ");
            query.Append("INNER JOIN DataSource ON TableSource_DataSourceId = DataSource_Id ");
            // Status is written as the literal 1 here instead of a parameter, and only TableSource
            // columns are selected.
            query.Append("WHERE TableSource_TenantId = @tenantid AND TableSource_Status = 1 AND DataSource_Status=1 AND TableSource_DataSourceId=@datasourceid");

            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@datasourceid", dataSourceId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));

                dataReader = database.ExecuteReader(dbCommand);

                Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> tableSources = new Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource>();
                while (dataReader.Read())
                {
                    // Only the source fields are mapped; DataSourceValues stays unset because the
                    // data-source columns are not selected.
                    TableSource tableSource = FillTableSourceFromReader(dataReader);
                    if (tableSource != null && !tableSources.ContainsKey(tableSource.Id))
                    {
                        tableSources.Add(tableSource.Id, tableSource);
                    }
                }

                return tableSources;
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
        /// Fills Tablesource object from data reader
        /// </summary>
        /// <param name="dataReader">Data reader</param>
        /// <returns>Tablesource object</returns>
        static TableSource FillTableSourceFromReader(IDataReader dataReader)
        {
            // A null reader yields null, which the callers' null checks skip.
            if (dataReader == null)
                return null;

            // DBNull columns turn into empty strings through ToString, so Description and
            // DataSourceId are empty rather than null; UpdatedBy becomes null and UpdatedOn
            // DateTime.MinValue when empty. Dates and the status go through their text and back.
            return new TableSource()
            {
                Id = dataReader["TableSource_Id"].ToString(),
                Identifier = dataReader["TableSource_Id"].ToString(),
                Name = dataReader["TableSource_Name"].ToString(),
                Description = dataReader["TableSource_Description"].ToString(),
                DataSourceId = dataReader["TableSource_DataSourceId"].ToString(),
                TenantId = dataReader["TableSource_TenantId"].ToString(),
                CreatedBy = dataReader["TableSource_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["TableSource_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["TableSource_UpdatedBy"].ToString()) ? null : dataReader["TableSource_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["TableSource_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["TableSource_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["TableSource_Status"].ToString())
            };
        }

        /// <summary>
        /// Fills Data source object from data reader
        /// </summary>
        /// <param name="dataReader">Data reader</param>
        /// <returns>Data source object</returns>
        static DataSource FillDataSourceFromReader(IDataReader dataReader)
        {
            // Expects the joined DataSource and SourceContent columns in the row, so it only works
            // on the SELECT * join queries.
            if (dataReader == null)
                return null;

            DataSource dataSource = new DataSource
            {
                Id = dataReader["DataSource_Id"].ToString(),
                Name = dataReader["DataSource_Name"].ToString(),
                SourceTypeId = dataReader["DataSource_SourceType"].ToString(),
                SourceContentId = dataReader["DataSource_ContentId"].ToString(),
                TenantId = dataReader["DataSource_TenantId"].ToString(),
                CreatedBy = dataReader["DataSource_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["DataSource_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["DataSource_UpdatedBy"].ToString()) ? null : dataReader["DataSource_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["DataSource_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["DataSource_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["DataSource_Status"].ToString())
            };

            // Content is attached only when the content join found a row; otherwise the data
            // source is returned without it.
            if (string.IsNullOrEmpty(dataReader["SourceContent_Id"].ToString()))
                return dataSource;

            dataSource.DataSourceContent = new NorbeVex.Reporting.DataSources.Model.SourceContent
            {
                ContentId = dataReader["SourceContent_Id"].ToString(),
                Content = dataReader["SourceContent_Content"].ToString(),
                CreatedBy = dataReader["SourceContent_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["SourceContent_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["SourceContent_UpdatedBy"].ToString()) ? null : dataReader["SourceContent_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["SourceContent_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["SourceContent_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["SourceContent_Status"].ToString())
            };

            return dataSource;
        }
        
        /// <summary>
        /// Fills the Table Result column from a data reader
        /// </summary>
        /// <param name="dataReader">Data reader</param>
        static TableResultColumns FillTableResultColumnsFromReader(IDataReader dataReader)
        {
            if (dataReader == null)
                return null;

            // Text columns keep empty strings for DBNull; UpdatedBy and UpdatedOn follow the same
            // empty-to-null and MinValue rules as the source mapping.
            TableResultColumns tableResultColumns = new TableResultColumns()
            {
                ColumnsId = dataReader["TableResultColumn_Id"].ToString(),
                TenantId = dataReader["TableResultColumn_TenantId"].ToString(),
                TableSourceId = dataReader["TableResultColumn_TableSourceId"].ToString(),
                ReportObjectId = dataReader["TableResultColumn_ReportObjectId"].ToString(),
                Column = dataReader["TableResultColumn_Column"].ToString(),
                DisplayName = dataReader["TableResultColumn_DisplayName"].ToString(),

                CreatedBy = dataReader["TableResultColumn_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(dataReader["TableResultColumn_CreatedOn"].ToString()),
                UpdatedBy = string.IsNullOrEmpty(dataReader["TableResultColumn_UpdatedBy"].ToString()) ? null : dataReader["TableResultColumn_UpdatedBy"].ToString(),
                UpdatedOn = string.IsNullOrEmpty(dataReader["TableResultColumn_UpdatedOn"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dataReader["TableResultColumn_UpdatedOn"].ToString()),
                Status = Convert.ToBoolean(dataReader["TableResultColumn_Status"].ToString())
            };

            // The ordinal is set only for a non-empty, non-negative value; int.Parse throws on any
            // text that is not an integer. A stored 0 is kept here but is ignored by
            // ExecuteSource.
            if (!string.IsNullOrEmpty(dataReader["TableResultColumn_Ordinal"].ToString()) && int.Parse(dataReader["TableResultColumn_Ordinal"].ToString()) >= 0)
                tableResultColumns.Ordinal = int.Parse(dataReader["TableResultColumn_Ordinal"].ToString());

            return tableResultColumns;
        }

        /// <summary>
        /// Returns Table sources based on a Query
        /// </summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="query">Query to Execute</param>
        /// <param name="extraParameters">Additional parameters used by the query</param>
        static Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> GetTableSourcesFromQuery(string tenantId, StringBuilder query, Dictionary<string, object> extraParameters = null)
        {
            // Runs a TableSource/DataSource/SourceContent join and maps rows to sources keyed by
            // id. The query text must use @tenantid and @status, which are always added here.
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                // The status parameter is always true, so callers' @status tests match active rows
                // only.
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@status", true));
                AddParameters(database, dbCommand, extraParameters);

                dataReader = database.ExecuteReader(dbCommand);

                Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource> tableSources = new Dictionary<string, NorbeVex.Reporting.DataSources.Model.IObjectSource>();
                while (dataReader.Read())
                {
                    TableSource tableSource = FillTableSourceFromReader(dataReader);
                    // Rows without a source id are skipped.
                    if (tableSource != null && !string.IsNullOrEmpty(tableSource.Id))
                    {
                        if (!String.IsNullOrEmpty(tableSource.DataSourceId))
                        {
                            tableSource.DataSourceValues = FillDataSourceFromReader(dataReader);
                        }
                        // The first row for a given id wins; later duplicates are dropped.
                        if (!tableSources.ContainsKey(tableSource.Id))
                            tableSources.Add(tableSource.Id, tableSource);
                    }
                }
                return tableSources;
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
        /// Builds the parameter names for an IN clause and collects their values
        /// </summary>
        /// <param name="prefix">Prefix of the parameter names</param>
        /// <param name="values">Values of the IN clause</param>
        /// <param name="parameters">Collected parameter names and values</param>
        static string BuildInClause(string prefix, List<string> values, Dictionary<string, object> parameters)
        {
            // Turns a list of values into numbered parameter names joined by commas and records
            // each value under its name.
            List<string> names = new List<string>();
            if (values != null)
            {
                for (int index = 0; index < values.Count; index++)
                {
                    string name = "@" + prefix + index;
                    names.Add(name);
                    // Dictionary.Add throws on a repeated key, so the prefix must differ from
                    // other names already in the dictionary; a null value is stored as an empty
                    // string.
                    parameters.Add(name, (object)values[index] ?? string.Empty);
                }
            }

            // An empty or null list gives '' so the SQL reads IN ('') instead of an empty IN (),
            // which does not parse.
            return names.Count > 0 ? string.Join(",", names) : "''";
        }

        /// <summary>
        /// Adds the collected parameters to the command
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="dbCommand">Command to fill</param>
        /// <param name="parameters">Parameter names and values</param>
        static void AddParameters(Database database, DbCommand dbCommand, Dictionary<string, object> parameters)
        {
            // A null dictionary adds nothing, which lets GetTableSourcesFromQuery pass its
            // optional argument straight through.
            if (parameters == null)
                return;

            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, parameter.Key, parameter.Value));
            }
        }

        /// <summary>
        /// Finds the Table Source Name for the input partial value
        /// </summary>
        /// <param name="partialName">Partial Name of the Table Source Name</param>
        /// <param name="tenantId">Tenant Id</param>
        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            // Returns the names of active sources in the tenant whose name or description contains
            // the given text.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT TableSource_Name FROM TableSource ");
            // The text is concatenated between % signs inside SQL, so any % or _ in the input acts
            // as a LIKE wildcard.
            query.Append("WHERE (TableSource_Name LIKE '%'+@partialvalue+'%' OR TableSource_Description LIKE '%'+@partialvalue+'%') ");
            query.Append("AND TableSource_TenantId=@tid AND TableSource_Status=1 ");

            Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;
            dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@partialvalue", partialName));
            dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tid", tenantId));

            IDataReader dataReader = null;
            List<string> tableSourceNames = new List<string>();
            try
            {
                dataReader = database.ExecuteReader(dbCommand);
                while (dataReader.Read())
                {
                    // Names are added as read, so two sources with the same name appear twice.
                    tableSourceNames.Add(dataReader[0].ToString());
                }

                return tableSourceNames;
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
        /// Finds the active sources whose active data source uses the given content id, keyed by
        /// source id.
        /// </summary>
        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * From TableSource ");
            query.Append(" LEFT OUTER JOIN DataSource ON TableSource.TableSource_DataSourceId = DataSource.DataSource_Id ");
            query.Append(" LEFT OUTER JOIN SourceContent ON DataSource.DataSource_ContentId = SourceContent.SourceContent_Id ");
            // The tenant test is on the data source's tenant column, and the WHERE tests on joined
            // columns drop rows that have no data source.
            query.Append(" where DataSource_ContentId=@contentid and DataSource_TenantId=@tenantid and DataSource_Status=1 and TableSource_Status=1");
            
            IDataReader dataReader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetNorbeVexConnectionStringName);
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.CommandText = query.ToString();
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@contentid", contentId));
                dbCommand.Parameters.Add(NorbeVex.Reporting.DataSources.Helpers.DBHelpers.GetParameter(database, "@tenantid", tenantId));

                dataReader = database.ExecuteReader(dbCommand);
                Dictionary<string, IObjectSource> tableSources = new Dictionary<string, IObjectSource>();
                while (dataReader.Read())
                {
                    // Only the source fields are mapped; the joined data-source and content
                    // columns are not read into the result.
                    TableSource tableSource = FillTableSourceFromReader(dataReader);
                    if (tableSource != null && !tableSources.ContainsKey(tableSource.Id))
                    {
                        tableSources.Add(tableSource.Id, tableSource);
                    }
                }

                return tableSources;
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

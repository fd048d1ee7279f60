/*
 * Service layer for table sources. Each call resolves an ITableSourceDAL from
 * DALImplementationFactory, and the data-source and query-metadata services from ServiceLocator,
 * then hands storage, lookup and execution to them. Most public methods first check their
 * arguments with Guard and rewrap any DbException, while other exceptions pass through unchanged.
 * GetSource and GetTableResultColumns deserialize the linked data source's stored content, ask the
 * metadata service for its column names, and merge in the ones not yet recorded. AddSource and
 * UpdateSource write the linked data source and the table source inside one ReadCommitted
 * TransactionScope, so their writes commit only when Complete is reached.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;

#endregion

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// Holds no fields; every method fetches its DAL and services at call time, so calls share no
    /// state beyond the stores behind them.
    /// </summary>
    public class TableSourceService : ITableSourceService, IDataSource
    {
        #region Public Methods

        /// <summary>
        /// Returns the dynamic variables of the data source that a table source points to, or null
        /// when the table source is missing or has no DataSourceId. It goes through GetSource, so
        /// the lookup also runs the column metadata queries that GetSource performs.
        /// </summary>
        public Dictionary<string, string> GetDynamicVariables(string tableSourceId, string tenantId)
        {
            Guard.NullOrEmpty("tableSourceId", tableSourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSource = GetSource(tableSourceId, tenantId) as TableSource;

                if (tableSource == null || string.IsNullOrEmpty(tableSource.DataSourceId))
                {
                    return null;
                }

                // Resolved only once the table source is known to link a data source, so the null
                // path does no service lookup.
                var dataSourceService = (IDataSourceService)ServiceLocator.GetServiceImplementation(typeof(IDataSourceService));

                return dataSourceService.GetDynamicVariables(tableSource.DataSourceId, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following Exception {0} occured while geting the dynamic variables for the source", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns the DAL's answer on whether the name is already used by a table source in the
        /// tenant. UpdateSource passes the source's own Id as existingSourceId, while AddSource
        /// passes none.
        /// </summary>
        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null)
        {
            Guard.NullOrEmpty("sourceId", sourceName);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                return (DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL).CheckDuplicateSourceName(sourceName, tenantId, existingSourceId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while checking the duplicate table source name", ex.Message), ex);
            }
        }

        /// <summary>
        /// Loads a table source and adds to ReportColumns any result columns its data source
        /// reports that are not yet recorded. A missing source, null or with an empty Id, is
        /// returned as it is, so callers must check both null and Id.
        /// </summary>
        public IObjectSource GetSource(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSource = (DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL).GetSource(sourceId, tenantId) as TableSource;

                if (tableSource == null || string.IsNullOrEmpty(tableSource.Id))
                {
                    return tableSource;
                }

                var queryMetaDataService = (IQueryMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService));

                // Starts empty, so a source with no stored content or with an unrecognised
                // SourceTypeId adds no columns.
                var columns = new List<string>();

                if (tableSource.DataSourceValues != null && tableSource.DataSourceValues.DataSourceContent != null && !string.IsNullOrEmpty(tableSource.DataSourceValues.DataSourceContent.Content))
                {
                    // The stored content carries the content string and its parameters.
                    // GetSourceParameters turns the parameters into a name-to-value map, or null
                    // when there are none.
                    var sourceContentViewModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(tableSource.DataSourceValues.DataSourceContent.Content);
                    var sourceContent = sourceContentViewModel.SourceContent;
                    var sourceContentParameters = GetSourceParameters(sourceContentViewModel);

                    if (!string.IsNullOrEmpty(sourceContent))
                    {
                        // Only these two type ids yield columns: the first goes to
                        // GetColumnMetaDataForQuery and the second to GetColumnMetaDataForSP. Any
                        // other type leaves the list empty.
                        switch (tableSource.DataSourceValues.SourceTypeId)
                        {
                            case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                                columns = queryMetaDataService.GetColumnMetaDataForQuery(sourceContent, string.Empty, sourceContentParameters);
                                break;

                            case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                                columns = queryMetaDataService.GetColumnMetaDataForSP(sourceContent, string.Empty, sourceContentParameters);
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Drops columns that already have a ReportColumns entry, so reading a source again
                // does not duplicate them. Contains and Remove use exact string equality, so a
                // name that differs only in case counts as new.
                if (tableSource.ReportColumns != null && tableSource.ReportColumns.Count > 0)
                {
                    if (columns != null && columns.Count > 0)
                    {
                        foreach (var rc in tableSource.ReportColumns)
                        {
                            if (columns.Contains(rc.Value.Column))
                            {
                                columns.Remove(rc.Value.Column);
                            }
                        }
                    }
                }

                // The remaining columns are appended under fresh GUID keys with Status true and
                // the source's TenantId. Example: metadata returns A, B and C, and ReportColumns
                // already holds B, so A and C are added as two new entries.
                if (columns != null && columns.Count > 0)
                {
                    if (tableSource.ReportColumns == null)
                    {
                        tableSource.ReportColumns = new Dictionary<string, TableResultColumns>();
                    }

                    foreach (var column in columns)
                    {
                        tableSource.ReportColumns.Add(Guid.NewGuid().ToString(), new TableResultColumns { Column = column, Status = true, TenantId = tableSource.TenantId });
                    }
                }

                return tableSource;
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while fetching the table source", ex.Message), ex);
            }
        }

        /// <summary>
        /// Builds a ParamName-to-ParamValue map from the view model's parameters, and returns null
        /// rather than an empty map when there are none. ToDictionary throws ArgumentException if
        /// two parameters share a name. Example: parameters p1=10 and p2=x give {p1: 10, p2: x}.
        /// </summary>
        private static Dictionary<string, string> GetSourceParameters(SourceContentViewModel sourceContentViewModel)
        {
            if (sourceContentViewModel == null || sourceContentViewModel.parameters == null || sourceContentViewModel.parameters.Count < 1)
            {
                return null;
            }

            return sourceContentViewModel.parameters.Select(scvmp => new { scvmp.ParamName, scvmp.ParamValue }).ToDictionary(t => t.ParamName, t => t.ParamValue);
        }

        /// <summary>
        /// Fetches several table sources by id. An empty or null DAL result becomes null, so
        /// callers get null for nothing found rather than an empty dictionary.
        /// </summary>
        public Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            Guard.NullOrEmptyEnumerable("sourceIds", sourceIds);
            Guard.NullOrEmpty("tenantId", tenantId);

            // Resolved outside the try block, so an exception raised here is not rewrapped as
            // TableSourceException.
            var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

            Dictionary<string, IObjectSource> tableSources = null;

            try
            {
                tableSources = tableSourceDAL.GetSources(sourceIds, tenantId);

                if (tableSources.IsNullOrEmpty())
                {
                    return null;
                }
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while fetching the table sources", ex.Message), ex);
            }

            return tableSources;
        }

        /// <summary>
        /// Same contract as GetSources, but covers every table source of the tenant: it returns
        /// null, not an empty dictionary, when there are none.
        /// </summary>
        public Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

            Dictionary<string, IObjectSource> tableSources = null;

            try
            {
                tableSources = tableSourceDAL.GetAllSources(tenantId);

                if (tableSources.IsNullOrEmpty())
                {
                    return null;
                }
            }
            catch (DbException ex)
            {

                throw new TableSourceException(string.Format("{0} exception occured while fetching the table sources", ex.Message), ex);
            }

            return tableSources;
        }

        /// <summary>
        /// Creates a table source, and its linked data source when needed, and returns the new
        /// table source id. DuplicateDataSourceNameException is not a DbException, so it reaches
        /// the caller unwrapped. The cast throws InvalidCastException if newSource is not a
        /// TableSource.
        /// </summary>
        public string AddSource(IObjectSource newSource)
        {
            Guard.Null("newSource", newSource);

            try
            {
                var newTableSrc = (TableSource)newSource;

                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                if (tableSourceDAL.CheckDuplicateSourceName(newTableSrc.Name, newTableSrc.TenantId))
                {
                    throw new DuplicateDataSourceNameException("This Table Source Name already Exists");
                }

                // Rejects an empty name before any write is made.
                Guard.NullOrEmpty("newTableSrc.SourceName", newTableSrc.Name, true);

                string newSourceId = null;

                // ReadCommitted replaces TransactionScope's Serializable default. If anything
                // throws before Complete, disposing the scope rolls back the data source and table
                // source writes together.
                var tranOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };

                using (var tranScope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    if (newTableSrc.DataSourceValues != null)
                    {
                        var dataSourceService = (IDataSourceService)ServiceLocator.GetServiceImplementation(typeof(IDataSourceService));

                        // A data source without an Id is treated as new to this call; one with an
                        // Id is saved through UpdateSource.
                        if (newTableSrc.DataSourceValues.Id.IsNullOrEmptyOrWhiteSpace())
                        {
                            // A new data source is handled only when it carries a SourceContentId.
                            // Otherwise no data source is saved and DataSourceId stays as given.
                            if (!string.IsNullOrEmpty(newTableSrc.DataSourceValues.SourceContentId))
                            {
                                // Reuses a stored data source for the same content instead of
                                // creating a second one. With several matches the first key of the
                                // returned dictionary is taken, and both DataSourceId and
                                // DataSourceValues are replaced by that stored source.
                                var sources = dataSourceService.GetSourcesByContentId(newTableSrc.DataSourceValues.SourceContentId, newTableSrc.TenantId);

                                if (sources != null && sources.Count > 0)
                                {
                                    string typeObj = sources.Keys.ToList()[0];
                                    newTableSrc.DataSourceId = typeObj;
                                    newTableSrc.DataSourceValues = (DataSource)sources[typeObj];
                                }
                                else
                                {
                                    // With no match, the data source is added, and its new id is
                                    // written both to DataSourceId and back onto the same
                                    // DataSource object held in DataSourceValues.
                                    string reporttype = string.Empty;
                                    DataSource source = newTableSrc.DataSourceValues;
                                    newTableSrc.DataSourceId = reporttype = dataSourceService.AddSource(newTableSrc.DataSourceValues);

                                    source.Id = reporttype;
                                }
                            }
                        }
                        else
                        {
                            // For an existing data source its values are saved, but DataSourceId
                            // on the table source is left unchanged.
                            dataSourceService.UpdateSource(newTableSrc.DataSourceValues);
                        }
                    }

                    // Inserted last, after the branches above have settled DataSourceId.
                    newSourceId = tableSourceDAL.AddSource(newTableSrc);

                    // Without this call the scope rolls back on dispose, discarding both the data
                    // source and the table source writes.
                    tranScope.Complete();
                }

                // Checked after the scope has been completed and disposed; an empty id from the
                // DAL is reported as TableSourceException.
                if (string.IsNullOrEmpty(newSourceId))
                {
                    throw new TableSourceException("Exception occured while saving the TableSource");
                }

                return newSourceId;
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while adding the table sources", ex.Message), ex);
            }
        }

        /// <summary>
        /// Saves a table source, its linked data source and its report columns, and returns the
        /// DAL's result. The duplicate-name check passes the source's own Id as existingSourceId. A
        /// DuplicateDataSourceNameException, or an InvalidCastException from a non-TableSource
        /// argument, passes through unwrapped.
        /// </summary>
        public int UpdateSource(IObjectSource updatedSource)
        {
            Guard.Null("updatedSource", updatedSource);

            try
            {
                var tranOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };

                var updatedTableSrc = (TableSource)updatedSource;

                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                if (tableSourceDAL.CheckDuplicateSourceName(updatedTableSrc.Name, updatedTableSrc.TenantId, updatedTableSrc.Id))
                {
                    throw new DuplicateDataSourceNameException("This Data Source Name already Exists");
                }

                // Starts at -1, so a negative result from the DAL ends in the TableSourceException
                // below.
                var updatedSourceId = -1;

                using (var tranScope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    if (updatedTableSrc.DataSourceValues != null)
                    {
                        var dataSourceService = (IDataSourceService)ServiceLocator.GetServiceImplementation(typeof(IDataSourceService));

                        // A data source without an Id is added and takes the returned id; one with
                        // an Id is updated in place. No lookup by SourceContentId is made here.
                        if (updatedTableSrc.DataSourceValues.Id.IsNullOrEmptyOrWhiteSpace())
                        {
                            updatedTableSrc.DataSourceValues.Id = dataSourceService.AddSource(updatedTableSrc.DataSourceValues);
                        }
                        else
                        {
                            dataSourceService.UpdateSource(updatedTableSrc.DataSourceValues);
                        }
                    }

                    updatedSourceId = tableSourceDAL.UpdateSource(updatedTableSrc);

                    // Report columns are split by whether ColumnsId is empty, and both groups go
                    // to UpdateTableResultColumns with the table source Id and tenant. The entries
                    // without a ColumnsId are sent first.
                    if (updatedTableSrc.ReportColumns != null && updatedTableSrc.ReportColumns.Count > 0)
                    {
                        var newReportcolumns = updatedTableSrc.ReportColumns.Where(rc => string.IsNullOrEmpty(rc.Value.ColumnsId)).ToDictionary(t => t.Key, t => t.Value);
                        var updatedReportcolumns = updatedTableSrc.ReportColumns.Where(rc => !string.IsNullOrEmpty(rc.Value.ColumnsId)).ToDictionary(t => t.Key, t => t.Value);

                        if (newReportcolumns.Count() > 0)
                        {
                            //add new table columns, linked to the updated source
                            tableSourceDAL.UpdateTableResultColumns(newReportcolumns, updatedTableSrc.Id, updatedTableSrc.TenantId);
                        }

                        if (updatedReportcolumns.Count > 0)
                        {
                            //update table columns
                            tableSourceDAL.UpdateTableResultColumns(updatedReportcolumns, updatedTableSrc.Id, updatedTableSrc.TenantId);
                        }
                    }

                    // Reached only if every write above succeeded; an exception before this point
                    // leaves the scope uncompleted, so its writes roll back.
                    tranScope.Complete();
                }

                if (updatedSourceId < 0)
                {
                    throw new TableSourceException("Exception occured while updating the table source");
                }

                return updatedSourceId;
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while updating the table sources", ex.Message), ex);
            }
        }

        /// <summary>
        /// Deletes a table source and returns the DAL's result. When no source with that id exists
        /// it returns -1 without calling DeleteSource. The existence check goes through GetSource,
        /// so it also runs the column metadata queries.
        /// </summary>
        public int DeleteSource(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSource = GetSource(sourceId, tenantId) as TableSource;

                if (tableSource == null || string.IsNullOrEmpty(tableSource.Id))
                {
                    return -1;
                }

                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.DeleteSource(sourceId, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while deleting the table sources", ex.Message), ex);
            }
        }

        /// <summary>
        /// Runs the stored table source through the DAL and returns its rows. recordStart and
        /// recordEnd are passed on as given, and both default to 0.
        /// </summary>
        public DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, int? recordStart = 0, int? recordEnd = 0)
        {
            Guard.NullOrEmpty("sourceId", sourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.ExecuteSource(sourceId, reportId, reportObjectId, tenantId, recordStart, recordEnd);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while executing the table source", ex.Message), ex);
            }
        }

        /// <summary>
        /// Same as the overload above, but also hands dynamicVariables to the DAL; reportId and
        /// reportObjectId are not checked here.
        /// </summary>
        public DataTable ExecuteSource(string sourceId, string reportId, string reportObjectId, string tenantId, Dictionary<string, string> dynamicVariables, int? recordStart = 0, int? recordEnd = 0)
        {
            Guard.NullOrEmpty("sourceId", sourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.ExecuteSource(sourceId, reportId, reportObjectId, tenantId, dynamicVariables, recordStart, recordEnd);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("{0} exception occured while executing the table source", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns the DAL's string map of the tenant's table sources. Database errors here surface
        /// as DataSourceException, so a caller catching only TableSourceException does not catch
        /// them.
        /// </summary>
        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.GetShallowSources(tenantId);
            }
            catch (DbException ex)
            {
                throw new DataSourceException(string.Format("{0} exception occured while getting the shallow contents of the table sources",ex.Message), ex);
            }
        }

        #endregion

        #region Result Columns

        /// <summary>
        /// Merges the result columns already stored for a report object with the columns that the
        /// table source's data source reports now. Throws TableSourceException when the source or
        /// its DataSourceValues is missing; the id arguments are not checked by Guard here.
        /// </summary>
        public Dictionary<string, TableResultColumns> GetTableResultColumns(string reportId, string reportObjectId, string tableSourceId, string tenantId)
        {
            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                //get the already added result columns from db
                var existingColumns = tableSourceDAL.GetTableSourceColumns(reportId, reportObjectId, tenantId);

                //get the table source
                var tableSource = GetSource(tableSourceId, tenantId) as TableSource;

                if (tableSource == null || tableSource.DataSourceValues == null)
                {
                    throw new TableSourceException("The TableSource has no Valid DataSource");
                }

                var columns = new List<string>();
                var sourceContent = string.Empty;

                var metaDataService = (IQueryMetaDataService)ServiceLocator.GetServiceImplementation(typeof(IQueryMetaDataService));

                // When stored content exists, the columns come from it, handled the same way as in
                // GetSource.
                if (tableSource.DataSourceValues != null && tableSource.DataSourceValues.DataSourceContent != null && !string.IsNullOrEmpty(tableSource.DataSourceValues.DataSourceContent.Content))
                {
                    var sourceContentViewModel = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(tableSource.DataSourceValues.DataSourceContent.Content);
                    sourceContent = sourceContentViewModel.SourceContent;
                    var sourceContentParameters = GetSourceParameters(sourceContentViewModel);

                    if (!string.IsNullOrEmpty(sourceContent))
                    {
                        switch (tableSource.DataSourceValues.SourceTypeId)
                        {
                            case "295CE098-8B9B-454C-B65C-1FEC6F7B69EA":
                                columns = metaDataService.GetColumnMetaDataForQuery(sourceContent, string.Empty, sourceContentParameters);
                                break;

                            case "56B8A747-C55D-42A8-A801-2C66E9EC2AAC":
                                columns = metaDataService.GetColumnMetaDataForSP(sourceContent, string.Empty, sourceContentParameters);
                                break;
                            default:
                                break;
                        }
                    }
                }

                else if (tableSource.DataSourceValues != null && !string.IsNullOrEmpty(tableSource.DataSourceValues.SourceContentId) && !string.IsNullOrEmpty(tableSource.DataSourceValues.SourceTypeId) && tableSource.DataSourceValues.SourceTypeId.Equals("35782E2D-8FE9-4444-8C8D-D5F77855BE29", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reached only when there is no stored content. For this third type id with a
                    // SourceContentId, the columns come from GetColumnMetaDataForBuiltInQuery,
                    // using a literal connection string name and the tenant.
                    columns = metaDataService.GetColumnMetaDataForBuiltInQuery(tableSource.DataSourceValues.SourceContentId, "ApplicationConnectionString", tenantId);
                }

                // Stored columns are matched case-insensitively here, unlike the exact match in
                // GetSource, and only unmatched columns are added.
                if (columns != null && columns.Count > 0)
                {
                    // Ordinals count only the added columns and start at 1, whatever ordinals are
                    // already stored. Example: with ID and Name stored and Id, Name, Total and Qty
                    // reported, Id matches ID, so Total gets Ordinal 1 and Qty Ordinal 2.
                    int i = 1;

                    foreach (var baseColumn in columns)
                    {
                        var matchingColumns = existingColumns.Where(trc => trc.Value.Column.Equals(baseColumn, StringComparison.InvariantCultureIgnoreCase));

                        if (matchingColumns == null || matchingColumns.Count() < 1)
                        {
                            // New entries get a fresh GUID key, a DisplayName equal to the column
                            // name and Status true; no TenantId is set on them.
                            existingColumns.Add(Guid.NewGuid().ToString(), new TableResultColumns
                            {
                                Column = baseColumn,
                                DisplayName = baseColumn,
                                Ordinal = i++,
                                Status = true
                            });
                        }
                    }
                }

                // Returns the dictionary read from the DAL, with the new entries added to it.
                return existingColumns;
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following exception {0} occured while fetching the table result columns", ex.Message), ex);
            }
        }

        /// <summary>
        /// Saves edited result columns through the DAL. The dictionary must be non-empty and the
        /// tenant set, or Guard rejects the call.
        /// </summary>
        public int UpdateTableSourceColumns(Dictionary<string, TableResultColumns> tableSourceColumns, string tenantId)
        {
            Guard.NullOrEmtpyDictionary<string, TableResultColumns>("tblResultColumns", tableSourceColumns);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.UpdateTableSourceColumns(tableSourceColumns, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following exception {0} occured while updating the table result columns", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns matching table source names. It returns null without a query when the tenant is
        /// empty or partialName has fewer than two characters. Example: "a" gives null, while "ab"
        /// is searched.
        /// </summary>
        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(partialName) || partialName.Length < 2)
            {
                return null;
            }

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.FindSourceNames(partialName, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following exception {0} occured while Finding the Sources by Names", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns the table sources the DAL finds for a content id, passed through unchanged.
        /// </summary>
        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            Guard.NullOrEmpty("contentId", contentId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;

                return tableSourceDAL.GetSourcesByContentId(contentId, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following exception {0} occured while fetching the Sources by content identifier", ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns the table sources the DAL links to a data source id, passed through unchanged,
        /// with database errors wrapped as TableSourceException.
        /// </summary>
        public Dictionary<string, IObjectSource> GetTableSourceByDataSource(string dataSourceId, string tenantId)
        {
            Guard.NullOrEmpty("dataSourceId", dataSourceId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                var tableSourceDAL = DALImplementationFactory.GetDALImplementation(typeof(ITableSourceDAL)) as ITableSourceDAL;
                return tableSourceDAL.GetTableSourceByDataSource(dataSourceId, tenantId);
            }
            catch (DbException ex)
            {
                throw new TableSourceException(string.Format("The following exception {0} occured while fetching the Sources by data source identifier", ex.Message), ex);
            }
        }

        #endregion
    }
}

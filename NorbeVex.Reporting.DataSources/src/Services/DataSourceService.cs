/*
 * Manages a tenant's reporting data sources: lookup, creation, update, soft deletion, execution
 * and content validation. Each method gets its storage work from the IDataSourceDAL implementation
 * that DALImplementationFactory returns at call time. Single and batch lookups read
 * DataSourceCacheService first, fall back to the DAL and write what they load back into the cache;
 * add, update and delete bring that cache into step after the database work. Add and update write
 * the content row and the source row inside one ReadCommitted TransactionScope, so a failed
 * content validation or a database error leaves neither change committed. Database errors reach
 * callers as DataSourceException, with the original DbException kept as the inner exception.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.Model.ViewModel;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;

#endregion

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// Holds no fields: every method resolves its DAL or service when called, so an instance has no
    /// state of its own and shares only the static cache.
    /// </summary>
    public class DataSourceService : IDataSourceService
    {

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetDynamicVariables(string sourceId, string tenantId)
        {
            // Goes through GetSource, so the cache is consulted before the database, and a
            // database load is cached as a side effect.
            var source = (DataSource)GetSource(sourceId, tenantId);
            // A missing source, or one without a type id or content id, yields null, so callers
            // must treat null as meaning there are no variables.
            if (source == null || String.IsNullOrEmpty(source.SourceTypeId) || String.IsNullOrEmpty(source.SourceContentId))
            {
                return null;
            }

            // The content id comes from the attached content object when one is loaded, otherwise
            // from the id stored on the source itself.
            var contentId = source.DataSourceContent == null ? source.SourceContentId : source.DataSourceContent.ContentId;
            var typeId = source.SourceTypeId;

            //if query builder datasource, then query builders getdynamicvariables
            if (typeId == "35782E2D-8FE9-4444-8C8D-D5F77855BE29")
            {
                // Only the one fixed type id is handed to the query details service, which is
                // resolved through ServiceLocator; that service looks its variables up by content
                // id, not by source id.
                var qryd = (IQueryDetailsService)ServiceLocator.GetServiceImplementation(typeof(IQueryDetailsService));
                return qryd.GetDynamicVariables(contentId);
            }

            // Any other source type has no dynamic variables here and yields null, the same value
            // a missing source gives.
            return null;
        }

        /// <summary>
        /// Checks the duplicate source name.
        /// </summary>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="existingSourceId">The existing source id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException">
        /// </exception>
        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("sourceName", sourceName, false);

            try
            {
                IDataSourceDAL dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // The DAL decides what counts as a clash; UpdateSource passes the record's own id
                // as existingSourceId, while AddSource passes none.
                return dataSourceDAO.CheckDuplicateSourceName(sourceName, tenantId, existingSourceId);
            }
            catch (DbException dbExp)
            {
                // Only DbException is wrapped; the DAL's message leads the new message and the
                // original is kept as inner exception, while other exception types pass through
                // unchanged.
                throw new DataSourceException(String.Format("{0} Exception occured while checking the duplicate name for {1} for {2}", dbExp.Message, sourceName, tenantId), dbExp);
            }
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public IObjectSource GetSource(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("sourceId", sourceId, false);

            try
            {
                IObjectSource dataSource = DataSourceCacheService.GetDataSourceFromCache(tenantId, sourceId);

                // A cached entry is used only if it has a non-empty Id; an entry without one falls
                // through to the database.
                if (dataSource != null && !string.IsNullOrEmpty(dataSource.Id))
                {
                    return dataSource;
                }

                IDataSourceDAL dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                dataSource = dataSourceDAO.GetSource(sourceId, tenantId);

                // The DAL result is handed to the cache as it is, so the next call for this id can
                // be answered from the cache.
                DataSourceCacheService.AddDataSourceToCache(tenantId, dataSource);

                return dataSource;

            }
            catch (DbException dbExp)
            {
                // The message names the source id and tenant, so the failing lookup can be
                // identified.
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the {1} for {2}", dbExp.Message, sourceId, tenantId), dbExp);
            }
        }

        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <param name="sourceIds">The source ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmptyEnumerable("sourceIds", sourceIds, false);

            try
            {
                // Dictionary keys are unique, so a request that lists the same id twice, such as
                // ["a","a"], has a Count of 2 while the cache can return at most one entry; such a
                // request always goes to the database.
                Dictionary<string, IObjectSource> dataSource = DataSourceCacheService.GetDataSourcesFromCache(tenantId, sourceIds);

                // The cache result is returned only when it holds an entry for every requested id.
                // Otherwise all of the ids are loaded from the database.
                if (dataSource != null && dataSource.Count > 0 && dataSource.Count >= sourceIds.Count)
                {
                    return dataSource;
                }

                IDataSourceDAL dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                dataSource = dataSourceDAO.GetSources(sourceIds, tenantId);

                // Every source the DAL returned is cached one at a time, so a later GetSource or
                // GetSources for these ids can be served from the cache.
                foreach (KeyValuePair<string, IObjectSource> objectSource in dataSource)
                {
                    DataSourceCacheService.AddDataSourceToCache(tenantId, objectSource.Value);
                }

                return dataSource;
            }
            catch (DbException dbExp)
            {
                // Any DbException raised inside the try, whether by the cache calls or the DAL, is
                // wrapped here.
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the DataSources for {1}", dbExp.Message, tenantId), dbExp);
            }
        }

        /// <summary>
        /// Gets all sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                // The cache is neither read nor written here; the full list always comes from the
                // database.
                IDataSourceDAL dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                return dataSourceDAO.GetAllSources(tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the DataSources for {1}", dbExp.Message, tenantId), dbExp);
            }
        }

        /// <summary>
        /// Id and name of each of the tenant's data sources.
        /// </summary>
        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                IDataSourceDAL dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));
                // This list is also read straight from the database and is not cached.
                return dataSourceDAO.GetShallowSources(tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the DataSources for {1}", dbExp.Message, tenantId), dbExp);
            }
        }

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The new source.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        /// <exception cref="DuplicateDataSourceNameException">This DataSource already exists</exception>
        /// <exception cref="System.ArgumentException">The Query Supplied is Invalid</exception>
        public string AddSource(IObjectSource newSource)
        {
            // The cast comes before the null guard. A null argument casts to null and reaches the
            // guard, but an explicit cast of any other implementation throws InvalidCastException
            // here.
            var dataSourceObj = (DataSource)newSource;

            Guard.Null("newSource", dataSourceObj, false);
            Guard.NullOrEmpty("newSource.SourceTypeId", dataSourceObj.SourceTypeId, true);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // The name check runs before the transaction starts and passes no existing id, so
                // any source in the tenant with the same name blocks the add.
                if (dataSourceDAO.CheckDuplicateSourceName(dataSourceObj.Name, dataSourceObj.TenantId))
                {
                    // This exception is not a DbException, so it reaches the caller unwrapped.
                    throw new DuplicateDataSourceNameException("This DataSource already exists");
                }

                // Because of TransactionScopeOption.Required, the scope joins the caller's ambient
                // transaction if there is one and otherwise starts its own, at ReadCommitted.
                var isoLvl = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };

                string newId = null;

                using (var objTran = new TransactionScope(TransactionScopeOption.Required, isoLvl))
                {
                    //Source content is null in case of ImageSource or CLR sources
                    if (dataSourceObj.DataSourceContent == null)
                    {
                        // A source without content needs only the single source-row insert.
                        newId = dataSourceDAO.AddSource(dataSourceObj);
                    }
                    else
                    {
                        // Validation runs inside the scope. Throwing here means Complete is never
                        // reached, so disposing the scope rolls back whatever was written.
                        if (!ValidateSourceContent(dataSourceObj.SourceTypeId, dataSourceObj.DataSourceContent))
                        {
                            throw new ArgumentException("The Query Supplied is Invalid");
                        }

                        // The content row is inserted first and its new id is written to both the
                        // content object and SourceContentId, so the source row added next points
                        // at it.
                        dataSourceObj.SourceContentId = dataSourceObj.DataSourceContent.ContentId = dataSourceDAO.AddSourceContent(dataSourceObj.DataSourceContent);

                        newId = dataSourceDAO.AddSource(dataSourceObj);
                    }
                    
                    // The generated id is stored on the passed-in object, which is also the object
                    // that goes into the cache.
                    dataSourceObj.Id = newId;

                    // Nothing commits until Complete is called; an exception before this line
                    // undoes both inserts.
                    objTran.Complete();
                }

                // The cache is written only after the scope has been disposed, and only when the
                // DAL returned an id.
                if(!string.IsNullOrEmpty(newId))
                {
                    DataSourceCacheService.AddDataSourceToCache(newSource.TenantId, dataSourceObj);
                }
                
                return newId;
            }
            catch (DbException dbExp)
            {
                // A DbException from the duplicate check or from either insert is wrapped here,
                // while the validation ArgumentException and the duplicate-name exception pass
                // through.
                throw new DataSourceException(String.Format("{0} Exception occured while adding the new DataSource", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Validates the source content.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <param name="sourceContent">Content of the source.</param>
        /// <returns></returns>
        private static bool ValidateSourceContent(string typeId, SourceContent sourceContent)
        {
            // Missing content, or an empty Content string, is invalid without any database call.
            if (sourceContent == null || string.IsNullOrEmpty(sourceContent.Content))
            {
                return false;
            }

            try
            {
                var queryMetaDataDao = (IQueryMetaDataDAL)DALImplementationFactory.GetDALImplementation(typeof(IQueryMetaDataDAL));

                // Content holds a serialized SourceContentViewModel, and the query text and its
                // parameters are read from that object rather than from Content directly.
                var deserializedSourceContent = (SourceContentViewModel)SerializationHelper.DeSerializeObject<SourceContentViewModel>(sourceContent.Content);

                var queryParameters = new Dictionary<string, string>();

                //Query Builder
                if (!Helpers.Helpers.IsNullOrEmpty(deserializedSourceContent.parameters))
                {
                    // Only the first value for each parameter name is kept: the parameters p1="a"
                    // and p1="b" give the map {p1: "a"}.
                    foreach (Parameters parameter in deserializedSourceContent.parameters)
                    {
                        if (!queryParameters.ContainsKey(parameter.ParamName))
                        {
                            queryParameters.Add(parameter.ParamName, parameter.ParamValue);
                        }
                    }
                }

                // Content that names built-in query sources and has no query text of its own is
                // accepted without asking the database.
                if (string.IsNullOrEmpty(deserializedSourceContent.SourceContent) && !string.IsNullOrEmpty(deserializedSourceContent.BuiltInQuerySources))
                {
                    return true;
                }

                // In every other case the DAL checks the query text for this source type, using
                // the collected parameter values.
                return queryMetaDataDao.ValidateSourceConent(typeId, deserializedSourceContent.SourceContent, queryParameters);
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from any step in the try, deserialization included,
                // counts as invalid content; other exception types propagate.
                return false;
            }
        }

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The updated source.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        /// <exception cref="DuplicateDataSourceNameException">This DataSource already exists</exception>
        public int UpdateSource(IObjectSource updatedSource)
        {
            var dataSourceObj = (DataSource)updatedSource;

            Guard.Null("newSource", dataSourceObj, false);
            Guard.NullOrEmpty("newSource.SourceTypeId", dataSourceObj.SourceTypeId, true);
            // Unlike AddSource, an update also requires the existing Id.
            Guard.NullOrEmpty("newSource.SourceId", dataSourceObj.Id, true);

            var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

            // This duplicate check sits outside the try, so a DbException it raises is not wrapped
            // in DataSourceException; the record's own Id goes in as existingSourceId.
            if (dataSourceDAO.CheckDuplicateSourceName(dataSourceObj.Name, dataSourceObj.TenantId, dataSourceObj.Id))
            {
                throw new DuplicateDataSourceNameException("This DataSource already exists");
            }

            try
            {
                var isoLvl = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };

                dataSourceObj = (DataSource)updatedSource;

                // -1 shows that no write has returned yet. Each later write replaces it, so the
                // method returns the count from the last write made.
                var rowsUpdated = -1;

                using (var objTran = new TransactionScope(TransactionScopeOption.Required, isoLvl))
                {
                    //Source content is null in case of ImageSource or CLR sources
                    if (dataSourceObj.DataSourceContent == null)
                    {
                        // Without content, this one source-row update is the whole change.
                        rowsUpdated = dataSourceDAO.UpdateSource(dataSourceObj);
                    }
                    else
                    {
                        // The source row is updated before the content is validated. If validation
                        // then fails, the exception leaves the scope uncompleted and this update
                        // is rolled back.
                        rowsUpdated = dataSourceDAO.UpdateSource(dataSourceObj);

                        if (!ValidateSourceContent(dataSourceObj.SourceTypeId, dataSourceObj.DataSourceContent))
                        {
                            throw new ArgumentException("The Query Supplied is Invalid");
                        }

                        // Content with a blank ContentId is new: it is inserted, its id is written
                        // onto both objects, and the source row is updated a second time so it
                        // points at the new content.
                        if (Helpers.Helpers.IsNullOrEmptyOrWhiteSpace(dataSourceObj.DataSourceContent.ContentId))
                        {
                            dataSourceObj.SourceContentId = dataSourceObj.DataSourceContent.ContentId = dataSourceDAO.AddSourceContent(dataSourceObj.DataSourceContent);
                            rowsUpdated = dataSourceDAO.UpdateSource(dataSourceObj);
                        }
                        else
                        {
                            // Existing content is updated in place, and its row count, not the
                            // count from the source update, becomes the return value.
                            rowsUpdated = dataSourceDAO.UpdateSourceContent(dataSourceObj.DataSourceContent);
                        }

                    }

                    objTran.Complete();
                }

                // The cache refresh depends on the last write's count: if the content update
                // reports 0 rows, the cache stays as it was even though the earlier source-row
                // update was committed.
                if (rowsUpdated > 0)
                {
                    DataSourceCacheService.AddDataSourceToCache(dataSourceObj.TenantId, dataSourceObj);
                }

                return rowsUpdated;
            }
            catch (DbException dbExp)
            {
                // Only DbExceptions raised inside this try, not the duplicate check above it,
                // reach this handler.
                throw new DataSourceException(String.Format("{0} Exception occured while updating the DataSource", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Deletes the source content.
        /// </summary>
        /// <param name="sourceContentId">The source content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public int DeleteSourceContent(string sourceContentId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceContentId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // Only the content row is deleted; this method does not touch the cache.
                return dataSourceDAO.DeleteSourceContent(sourceContentId, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while deleting the DataSource", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public int DeleteSource(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                //hard delete is not the recommended. So, using soft delete
                var rowsAffected = dataSourceDAO.SoftDeleteDataSource(sourceId, tenantId);

                // The cache entry is dropped after the soft delete whatever row count came back;
                // if the DAL throws, the cache is left as it was.
                DataSourceCacheService.DeleteDataSourceFromCache(tenantId, sourceId);

                return rowsAffected;
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while deleting the DataSource", dbExp.Message), dbExp);
            }
            catch (ArgumentException argExp)
            {
                // An ArgumentException is thrown again as a new ArgumentException with context
                // added to its message and the original kept as inner exception.
                throw new ArgumentException(String.Format("{0} Exception occured while deleting the DataSource", argExp.Message), argExp);
            }
        }

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException">
        /// </exception>
        public DataTable ExecuteSource(string sourceId, string tenantId)
        {
            Guard.NullOrEmpty("sourceId", sourceId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // Execution goes straight to the DAL and does not involve the cache.
                return dataSourceDAO.ExecuteSource(sourceId, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while Executing the DataSource", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Executes the source with dynamic variables.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="dynamicVariables">The dynamic variables.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException">
        /// </exception>
        public DataTable ExecuteSource(string sourceId, string tenantId, Dictionary<string, string> dynamicVariables)
        {
            Guard.NullOrEmpty("sourceId", sourceId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            // A null or empty variable map falls back to the plain overload, so both overloads
            // behave alike when there is nothing to substitute.
            if (dynamicVariables == null || dynamicVariables.Count < 1)
            {
                return ExecuteSource(sourceId, tenantId);
            }

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // The map goes to the DAL by name as its dynamicVariables argument.
                return dataSourceDAO.ExecuteSource(sourceId, tenantId, dynamicVariables: dynamicVariables);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while Executing the DataSource", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Gets the sources by type.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public Dictionary<string, IObjectSource> GetSourcesByType(string typeId, string tenantId)
        {
            Guard.NullOrEmpty("typeId", typeId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // Read straight from the database, with no caching.
                return dataSourceDAO.GetSourcesByType(typeId, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while getting the DataSources by type", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Adds the content of the source.
        /// </summary>
        /// <param name="sourceContent">Content of the source.</param>
        /// <returns></returns>
        public string AddSourceContent(SourceContent sourceContent)
        {
            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // No guards and no content validation run here, unlike AddSource; the content goes
                // straight to the DAL.
                return dataSourceDAO.AddSourceContent(sourceContent);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while adding the source content", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Updates the content of the source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public int UpdateSourceContent(SourceContent dataSource)
        {
            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // The cache is not refreshed after this update.
                return dataSourceDAO.UpdateSourceContent(dataSource);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while updating the source content", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Softs the delete data source.
        /// </summary>
        /// <param name="dataSourceId">The data source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public int SoftDeleteDataSource(string dataSourceId, string tenantId)
        {
            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // This is the same soft delete and cache eviction as DeleteSource, but without the
                // argument guards or the ArgumentException handling.
                var rowsAffected = dataSourceDAO.SoftDeleteDataSource(dataSourceId, tenantId);

                DataSourceCacheService.DeleteDataSourceFromCache(tenantId, dataSourceId);

                return rowsAffected;
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while deleting the source content", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Finds the source names.
        /// </summary>
        /// <param name="partialName">Partial name of the source.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            // A missing tenant or a search term shorter than two characters returns null instead
            // of an error: "a" gives null, while "ab" is searched.
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(partialName) || partialName.Length < 2)
            {
                return null;
            }
            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                return dataSourceDAO.FindSourceNames(partialName, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the datasources by name", dbExp.Message), dbExp);
            }
        }

        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceException"></exception>
        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            Guard.NullOrEmpty("contentId", contentId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                var dataSourceDAO = (IDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(IDataSourceDAL));

                // Read straight from the database, with no caching.
                return dataSourceDAO.GetSourcesByContentId(contentId, tenantId);
            }
            catch (DbException dbExp)
            {
                throw new DataSourceException(String.Format("{0} Exception occured while fetching the datasources by content identfier", dbExp.Message), dbExp);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Exceptions;

using NorbeVex.Model;

using NorbeVex.Reporting.DataSources.DAL;
using NorbeVex.Reporting.DataSources.Model;

using NorbeVex.Reporting.DataSources.Services;
using NorbeVex.Reporting.DataSources.ServiceContracts;

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// The text source service implementation
    /// </summary>
    public class TextSourceService : ITextSourceService, IDataSource
    {
        #region ITextSourceService Members
        /// <summary>
        /// Gets the text source
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public IObjectSource GetSource(String sourceId, String tenantId)
        {
            // Only DbException is wrapped; argument and cast exceptions from the data layer pass
            // through unchanged.
            try
            {
                // The data layer is resolved on every call, so each call uses whatever
                // implementation the factory returns at that moment.
                ITextDataSourceDAL textDataSourceDal = (ITextDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(ITextDataSourceDAL));
                // A null result means no row matched this source id within this tenant, not that
                // an error occurred.
                return textDataSourceDal.GetSource(sourceId, tenantId);
            }
            catch (DbException exp)
            {
                // The original DbException is kept as the inner exception so the provider error
                // details survive the wrapping.
                throw new TextSourceException(String.Format("The following Exception {0} occured while geting the source", exp.Message), exp);
            }
        }

        /// <summary>
        /// Gets the sources keyed by SourceId
        /// </summary>
        /// <param name="sourceIds">source ids to fetch</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Table source keyed by SourceId </returns>
        public Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            // Calling this always throws; bulk lookup of text sources is not served by this
            // service.
            throw new NotImplementedException();
        }


        /// <summary>
        /// Gets the list of all text sources
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            // Same wrapping rule as GetSource: only database errors become TextSourceException.
            try
            {
                ITextDataSourceDAL textDALSource = (ITextDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(ITextDataSourceDAL));
                // The result holds only text-type sources of this tenant, keyed by SourceId, and
                // may be empty.
                return textDALSource.GetAllSources(tenantId);
            }
            catch (DbException exp)
            {
                throw new TextSourceException(String.Format("The following exception {0} occured while getting all the text sources", exp.Message), exp);
            }
        }

        /// <summary>
        /// Adds the text source
        /// </summary>
        /// <param name="newSource"></param>
        /// <returns></returns>
        public string AddSource(IObjectSource newSource)
        {
            // The returned id is the one already set on the source object; the data layer does not
            // generate a new one.
            try
            {
                ITextDataSourceDAL textDataSourceDal = (ITextDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(ITextDataSourceDAL));
                // A source without a tenant id fails with ArgumentException, which is not wrapped
                // here.
                return textDataSourceDal.AddSource(newSource);
            }
            catch (DbException exp)
            {
                throw new TextSourceException(String.Format("The following Exception {0} occured while adding the text source", exp.Message), exp);
            }
        }

        /// <summary>
        /// Updates the text source
        /// </summary>
        /// <param name="updatedSource"></param>
        /// <returns></returns>
        public int UpdateSource(IObjectSource updatedSource)
        {
            // The returned count is the number of rows the update statement affected; zero means
            // nothing matched.
            try
            {
                ITextDataSourceDAL textDataSourceDal = (ITextDataSourceDAL)DALImplementationFactory.GetDALImplementation(typeof(ITextDataSourceDAL));
                return textDataSourceDal.UpdateSource(updatedSource);
            }
            catch (DbException exp)
            {
                throw new TextSourceException(String.Format("The following Exception {0} occured while updating the text source", exp.Message), exp);
            }
        }

        /// <summary>
        /// Always throws; text sources cannot be deleted through this service.
        /// </summary>
        public int DeleteSource(string sourceId, string tenantId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always throws; text sources cannot be executed through this service.
        /// </summary>
        public string ExecuteSource(string sourceId, string tenantId)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region ITextSourceService Members


        /// <summary>
        /// Always throws, as do the other members in this region.
        /// </summary>
        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks the duplicate source name.
        /// </summary>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="existingSourceId">The existing source id.</param>
        /// <returns></returns>
        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Finds the name of the source names.
        /// </summary>
        /// <param name="partialName">Name of the partial.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            throw new NotImplementedException();
        }



        #endregion

        #region ITextSourceService Members


        /// <summary>
        /// Gets the sources by content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

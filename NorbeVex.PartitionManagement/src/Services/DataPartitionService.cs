/*
 * Manages data partitions and their mappings of data modules to data servers: it checks input,
 * stamps audit fields and hands storage to a data-access object resolved through
 * DALImplementationFactory in each method. Reads of one partition by id go through a cache keyed
 * by that id. Updating a partition, and adding, updating or deleting a mapping, removes that
 * partition's cache entry afterwards, so the next read reloads it with its current mappings.
 * GetConnectionString builds on that cached read to pick a server connection string by module
 * code. Database failures are rethrown as PartitionManagementException with the original as inner
 * exception, while validation and duplicate errors pass through unchanged.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.PartitionManagement.DAL;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;

namespace NorbeVex.PartitionManagement.Services
{
    /// <summary>
    /// Represents DataPartitionService class
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataPartitionService : IDataPartitionService
    {
        #region Constants
        /// <summary>
        /// Represents CacheKey
        /// </summary>
        private const string CacheKey = "DataPartition";
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the data partition.
        /// </summary>
        /// <param name="dataPartition">DataPartition</param>
        /// <returns>Returns Id</returns>
        public Guid AddDataPartition(DataPartition dataPartition)
        {
            Guard.Null(CacheKey, dataPartition);

            // Validation runs before the try block, so its ArgumentException reaches the caller as
            // it is and no DAL is resolved for bad input.
            ValidateDataPartition(dataPartition);

            try
            {
                IDataPartitionDAL dataPartitionDAL = DALImplementationFactory.Resolve<IDataPartitionDAL>();
                // The add goes ahead only when this check returns true; false is treated as a name
                // already in use and ends in DuplicateDataPartitionNameException. The Id passed
                // here is the caller's value, read before it is replaced below.
                if (dataPartitionDAL.CkeckDataPartitionNameEntered
                    (dataPartition.DataPartitionName, dataPartition.Id))
                {
                    // Any Id the caller set is discarded and the new record always gets a fresh
                    // GUID. CreatedBy comes from parsing the current user id, and Guid.Parse
                    // throws FormatException, which is not wrapped below, if that id is not a
                    // GUID.
                    dataPartition.Id = Guid.NewGuid();
                    dataPartition.CreatedBy = Guid.Parse(UserIdentity.UserId);
                    dataPartition.Status = true;

                    // The first partition ever stored becomes the default; each later one starts
                    // as non-default and has to be promoted through SetDataPartitionDefault.
                    if (dataPartitionDAL.IsFirstEntry())
                    {
                        dataPartition.IsDefault = true;
                    }
                    else
                    {
                        dataPartition.IsDefault = false;
                    }

                    // Returns the id the DAL reports for the stored record. Nothing is cached
                    // here; a partition enters the cache on its first read by id.
                    return dataPartitionDAL.AddDataPartition(dataPartition);
                }
                else
                {
                    throw new DuplicateDataPartitionNameException(
                        string.Format("{0} name is already entered.Please choose a another name",
                       dataPartition.DataPartitionName));
                }
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; the duplicate-name exception thrown above is not a
                // DbException and passes straight out.
                throw new PartitionManagementException(
                    "Error,While adding data partition details.", ex);
            }
        }

        /// <summary>
        /// Validates the data partition.
        /// </summary>
        /// <param name="dataPartition">DataPartition</param>
        private static void ValidateDataPartition(DataPartition dataPartition)
        {
            // Name rules: not null, empty or whitespace only, and at most 100 characters, so a
            // 100-character name passes and one of 101 fails. The length counts the raw string,
            // including any leading or trailing spaces. The description must also contain a
            // non-whitespace character.
            if (string.IsNullOrWhiteSpace(dataPartition.DataPartitionName))
            {
                throw new ArgumentException("Data partition name is empty.Please enter a Data partition Name.");
            }

            if (dataPartition.DataPartitionName.Length > 100)
            {
                throw new ArgumentException("The given name size is too long.Please choose a small name.");
            }

            if (string.IsNullOrWhiteSpace(dataPartition.Description))
            {
                throw new ArgumentException("Description is empty.Please enter a description.");
            }
        }

        /// <summary>
        /// Gets all data partition.
        /// </summary>
        /// <returns>Returns records</returns>
        public Dictionary<Guid, DataPartition> GetAllDataPartition()
        {
            try
            {
                IDataPartitionDAL dataPartitionDAL
                      = DALImplementationFactory.Resolve<IDataPartitionDAL>();
                // Reads from the DAL on every call; this list neither uses nor fills the
                // per-partition cache.
                return dataPartitionDAL.GetAllDataPartition();
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException("Error,While retrieving data partition records from database", dbException);
            }
        }

        /// <summary>
        /// Gets the data partition by id.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        /// <returns>Returns DataPartition</returns>
        public DataPartition GetDataPartitionById(Guid dataPartitionId)
        {
            Guard.NullGuid("dataPartitionId", dataPartitionId);
            try
            {
                // Cache-aside read: the cache is checked first and the DAL is queried only on a
                // miss.
                DataPartition dataPartition =
                    GetFromCache(dataPartitionId);

                if (dataPartition == null)
                {
                    IDataPartitionDAL dataPartitionDAL =
                        DALImplementationFactory.Resolve<IDataPartitionDAL>();

                    dataPartition =
                        dataPartitionDAL.GetDataPartitionById(dataPartitionId);

                    // A null result for an unknown id is not cached, because AddToCache returns
                    // early on null, so repeated lookups of that id reach the database each time.
                    AddToCache(dataPartitionId, dataPartition);
                }

                return dataPartition;
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While retrieving data partition records from database", ex);
            }
        }


        /// <summary>
        /// Updates the data partition.
        /// </summary>
        /// <param name="dataPartition">DataPartition</param>
        public void UpdateDataPartition(DataPartition dataPartition)
        {
            Guard.Null("dataPartition", dataPartition);
            Guard.NullGuid("dataPartition.Id", dataPartition.Id);

            // Update applies the same field rules as add before any database work.
            ValidateDataPartition(dataPartition);

            try
            {
                IDataPartitionDAL dataPartitionDAL
                    = DALImplementationFactory.Resolve<IDataPartitionDAL>();
                // The record's own Id is passed so the check can tell its current name from
                // another record's; true lets the update proceed, false throws the duplicate-name
                // exception.
                if (dataPartitionDAL.CkeckDataPartitionNameEntered(
                    dataPartition.DataPartitionName, dataPartition.Id))
                {
                    dataPartition.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                    // Status is forced to true on every update, whatever the caller sent.
                    dataPartition.Status = true;

                    dataPartitionDAL.UpdateDataPartition(dataPartition);

                    if (dataPartition != null)
                    {
                        // The entry is removed only after the DAL update returns, so a failed
                        // update leaves the cache as it was, and the next GetDataPartitionById
                        // reloads the stored record.
                        RemoveFromCache(dataPartition.Id);
                    }
                }
                else
                {
                    throw new DuplicateDataPartitionNameException(
                        string.Format("{0} name is already entered.Please choose a another name",
                        dataPartition.DataPartitionName));
                }
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While updating data partition details.", ex);
            }
        }

        /// <summary>
        /// Sets the data partition default.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        public void SetDataPartitionDefault(Guid dataPartitionId)
        {
            Guard.NullGuid("dataPartitionId", dataPartitionId);
            try
            {
                IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();

                // This method only passes the id on; how other partitions lose default status is
                // left to the DAL.
                dataPartitionDAL.SetDataPartitionAsDefault(dataPartitionId);
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While Setting is default control.", ex);
            }
        }

        /// <summary>
        /// Gets the default partition id.
        /// </summary>
        /// <returns>Returns Id</returns>
        public Guid GetDefaultPartitionId()
        {
            try
            {
                IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();

                return dataPartitionDAL.GetDefaultPartitionId();
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException(
                    "Error,While retrieving the default DataPartitionId", dbException);
            }
        }

        /// <summary>
        /// Gets the data partition statistics.
        /// </summary>
        /// <returns>Returns records</returns>
        public Dictionary<Guid, List<Guid>> GetDataPartitionStatistics()
        {
            try
            {
                IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();

                // The result maps each data partition id to a list of ids grouped under it, which
                // the error message below calls tenant codes.
                return dataPartitionDAL.GetDataPartitionStatistics();
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While retrieving the all tenant code by data partition", ex);
            }
        }

        /// <summary>
        /// Gets the data partition statistics by data partition id.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        /// <returns>Returns list of values</returns>
        public List<Guid> GetDataPartitionStatisticsByDataPartitionId(Guid dataPartitionId)
        {
            Guard.NullGuid("dataPartitionId", dataPartitionId);
            try
            {
                IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();

                // Same data as GetDataPartitionStatistics, limited to one partition.
                return dataPartitionDAL.GetDataPartitionStatisticsByDataPartitionId(dataPartitionId);
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While retrieving the tenant code by datapartitionId", ex);
            }
        }

        /// <summary>
        /// Adds the data partition mapping.
        /// </summary>
        /// <param name="dataPartitionMap">DataPartitionMapping</param>
        /// <returns>Returns Id</returns>
        public Guid AddDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            Guard.Null("dataPartitionMap", dataPartitionMap);
            Guard.NullGuid("dataPartitionMap.DataPartitionId", dataPartitionMap.DataPartitionId, true);
            Guard.NullGuid("dataPartitionMap.DataModuleId", dataPartitionMap.DataModuleId, true);
            Guard.NullGuid("dataPartitionMap.DataServerId", dataPartitionMap.DataServerId, true);

            try
            {
                IDataPartitionDAL dataPartitionDAL = DALImplementationFactory.Resolve<IDataPartitionDAL>();
                // IsMapped returning true lets the mapping be added; false is treated as a module
                // and server pair already entered and ends in DuplicateMappingException.
                if (dataPartitionDAL.IsMapped(dataPartitionMap))
                {
                    dataPartitionMap.Id = Guid.NewGuid();
                    dataPartitionMap.CreatedBy = Guid.Parse(UserIdentity.UserId);
                    dataPartitionMap.Status = true;

                    Guid mapId = dataPartitionDAL.AddDataPartitionMapping(dataPartitionMap);
                    // The partition's cache entry is dropped because a cached DataPartition
                    // carries its mappings, which GetConnectionString reads; without this the new
                    // mapping would stay invisible to it while the old entry remains cached.
                    RemoveFromCache(dataPartitionMap.DataPartitionId);
                    return mapId;
                }
                else
                {
                    throw new DuplicateMappingException("Sorry,Given mapping details is already entered." +
                    "Please choose a another data module and data server.");
                }
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While adding data partition mapping details.", ex);
            }
        }

        /// <summary>
        /// Updates the data partition mapping.
        /// </summary>
        /// <param name="dataPartitionMap">DataPartitionMapping</param>
        public void UpdateDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            Guard.Null("dataPartitionMap", dataPartitionMap);
            Guard.NullGuid("dataPartitionMap.Id", dataPartitionMap.Id, true);
            Guard.NullGuid("dataPartitionMap.DataPartitionId", dataPartitionMap.DataPartitionId, true);
            Guard.NullGuid("dataPartitionMap.DataModuleId", dataPartitionMap.DataModuleId, true);
            Guard.NullGuid("dataPartitionMap.DataServerId", dataPartitionMap.DataServerId, true);

            try
            {
                IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();

                // Same duplicate check as on add, here with the mapping's existing Id set.
                if (dataPartitionDAL.IsMapped(dataPartitionMap))
                {
                    dataPartitionMap.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                    dataPartitionMap.Status = true;

                    dataPartitionDAL.UpdateDataPartitionMapping(dataPartitionMap);
                    // Drops the cache entry of the partition named in the updated mapping, for the
                    // same reason as on add.
                    RemoveFromCache(dataPartitionMap.DataPartitionId);
                }
                else
                {
                    throw new DuplicateMappingException("Sorry,Given mapping details is already entered." +
                    "Please choose a another data module and data server");
                }
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While updating data partition mapping details.", ex);
            }
        }

        /// <summary>
        /// Deletes the data partition mapping.
        /// </summary>
        /// <param name="dataPartitionMappingId">DataPartitionMappingId</param>
        public void DeleteDataPartitionMapping(Guid dataPartitionMappingId)
        {
            Guard.NullGuid("dataPartitionMappingId", dataPartitionMappingId);
            try
            {
                // The mapping is loaded first only to learn which partition it belongs to, so that
                // partition's cache entry can be removed after the delete. An unknown id gives
                // null and the method does nothing, without error. A database failure in this
                // lookup is already wrapped inside GetDataPartitionMappingById and arrives with
                // that method's message.
                DataPartitionMapping dataPartitionMapping = GetDataPartitionMappingById(dataPartitionMappingId);
                if (dataPartitionMapping != null)
                {
                    IDataPartitionDAL dataPartitionDAL =
                    DALImplementationFactory.Resolve<IDataPartitionDAL>();
                    dataPartitionDAL.DeleteDataPartitionMapping(dataPartitionMapping);
                    RemoveFromCache(dataPartitionMapping.DataPartitionId);
                }
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException(
                    "Error,While deleting data partition mapping records from database", dbException);
            }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        /// <param name="connectionStringName">ConnectionStringName</param>
        /// <returns>Returns ConnectionString</returns>
        public string GetConnectionString(Guid dataPartitionId, string connectionStringName)
        {
            Guard.NullGuid("dataPartitionId", dataPartitionId);
            Guard.NullOrEmpty("connectionStringName", connectionStringName);

            try
            {
                // Goes through the cached read, so once the partition has been loaded this lookup
                // usually needs no database call.
                DataPartition dataPartition =
                    GetDataPartitionById(dataPartitionId);

                // A missing partition, a null mapping list or an empty one all lead to null.
                if (dataPartition != null
                    && dataPartition.DataPartitionMappings != null
                    && dataPartition.DataPartitionMappings.Count > 0)
                {
                    // Picks the first mapping that has a DataServer and whose module code equals
                    // connectionStringName ignoring case, for example "Billing" matching a code of
                    // "BILLING", and returns that server's connection string; FirstOrDefault gives
                    // null when nothing matches. When several mappings match, their order in the
                    // list decides which server is returned.
                    return dataPartition.DataPartitionMappings
                    .Where(c => c.DataServer != null
                        && c.DataModule.DataModuleCode.Equals(connectionStringName,
                        StringComparison.OrdinalIgnoreCase))
                    .Select(c => c.DataServer.ConnectionString)
                    .FirstOrDefault();
                }
                return null;
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error while get connection string", ex);
            }
        }

        /// <summary>
        /// Gets the data partition mapping by id.
        /// </summary>
        /// <param name="dataPartitionMappingId">DataPartitionMappingId</param>
        /// <returns>Returns DataPartitionMapping</returns>
        public DataPartitionMapping GetDataPartitionMappingById(Guid dataPartitionMappingId)
        {
            Guard.NullGuid("dataPartitionMappingId", dataPartitionMappingId);

            try
            {
                IDataPartitionDAL dataPartitionDAL =
                DALImplementationFactory.Resolve<IDataPartitionDAL>();

                return dataPartitionDAL.GetDataPartitionMappingById(dataPartitionMappingId);
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException(
                    "Error,While retrieving data partition mapping records from database", dbException);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds to cache.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        /// <param name="dataPartition">DataPartition</param>
        private static void AddToCache(Guid dataPartitionId, DataPartition dataPartition)
        {
            if (dataPartition == null)
            {
                return;
            }

            // The key is the constant prefix followed by the GUID in its default hyphenated form,
            // that is "DataPartition" plus a 36-character id; GetFromCache and RemoveFromCache
            // build it the same way and must stay in step.
            CelloCacheManager.AddToCache(CacheKey + dataPartitionId.ToString(),
                dataPartition);
        }

        /// <summary>
        /// Gets from cache.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        /// <returns>Returns DataPartition</returns>
        private static DataPartition GetFromCache(Guid dataPartitionId)
        {
            // The as cast yields null both on a miss and when the stored object is not a
            // DataPartition, and either case sends the caller on to the DAL.
            return CelloCacheManager.GetData(CacheKey + dataPartitionId.ToString()) as DataPartition;
        }

        /// <summary>
        /// Removes from cache.
        /// </summary>
        /// <param name="dataPartitionId">DataPartitionId</param>
        private static void RemoveFromCache(Guid dataPartitionId)
        {
            CelloCacheManager.RemoveFromCache(CacheKey + dataPartitionId.ToString());
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.PartitionManagement.ServiceProxies
{

    /// <summary>
    /// Static facade over IDataPartitionService covering partitions, the default partition, tenant
    /// statistics, connection-string lookup and partition-to-module mappings. Each call resolves
    /// the service anew from ServiceLocator and returns its result unchanged.
    /// </summary>
    public static class DataPartitionProxy
    {

        #region Public methods

        /// <summary>
        /// This method is used to  save a data partitions
        /// </summary>
        /// <param name="dataPartition">Instance of DataPartition Entity, DataPartition</param>
        /// <returns>DataPartitionId</returns>
        public static Guid AddDataPartition(DataPartition dataPartition)
        {
            return ServiceLocator.Resolve<IDataPartitionService>().AddDataPartition(dataPartition);
        }

        /// <summary>
        /// This method is used to  retrieve all data partitions
        /// </summary>
        /// <returns>Dictionary of DataPartitionId and instance of DataPartition Entity</returns>
        public static Dictionary<Guid, DataPartition> GetAllDataPartition()
        {
            return ServiceLocator.Resolve<IDataPartitionService>().GetAllDataPartition();
        }

        /// <summary>
        /// This method is used to  retrieve a specific data partition by id
        /// </summary>
        /// <param name="dataPartitionId">Instance of Guid, DataPartitionId</param>
        /// <returns>Instance of DataPartition Entity</returns>
        public static DataPartition GetDataPartitionById(Guid dataPartitionId)
        {
            return ServiceLocator.Resolve<IDataPartitionService>().GetDataPartitionById(dataPartitionId);
        }

        /// <summary>
        /// This method is used to update a data partition
        /// </summary>
        /// <param name="dataPartition">Instance of DataPartition Entity, DataPartition</param>
        public static void UpdateDataPartition(DataPartition dataPartition)
        {
            ServiceLocator.Resolve<IDataPartitionService>().UpdateDataPartition(dataPartition);
        }

        /// <summary>
        /// This method is used to set a data partition as default
        /// </summary>
        /// <param name="dataPartitionId">Instance of Guid, DataPartitionId</param>
        public static void SetDataPartitionDefault(Guid dataPartitionId)
        {
            // Only the id is sent; no partition is loaded or checked here before the service is
            // asked to make it the default.
            ServiceLocator.Resolve<IDataPartitionService>().SetDataPartitionDefault(dataPartitionId);
        }

        /// <summary>
        /// This method is used to retrieve the partitionid of default partition
        /// </summary>
        /// <returns>DefaultPartitionId</returns>
        public static Guid GetDefaultPartitionId()
        {
            return ServiceLocator.Resolve<IDataPartitionService>().GetDefaultPartitionId();
        }

        /// <summary>
        /// This method is used to get statistics of datapartitions
        /// </summary>
        /// <returns>Dictionary of DataPartitionId and List of Tenants</returns>
        public static Dictionary<Guid, List<Guid>> GetDataPartitionStatistics()
        {
            // Keys are partition ids and each value is the list of tenant ids in that partition.
            return ServiceLocator.Resolve<IDataPartitionService>().GetDataPartitionStatistics();
        }

        /// <summary>
        /// This method is used to get statistics for a partition
        /// </summary>
        /// <param name="dataPartitionId">Instance of Guid, DataPartitionId</param>
        /// <returns>List of tenants</returns>
        public static List<Guid> GetDataPartitionStatisticsByDataPartitionId(Guid dataPartitionId)
        {
            // Gives the tenant list for one partition instead of the whole map from
            // GetDataPartitionStatistics.
            return ServiceLocator.Resolve<IDataPartitionService>().GetDataPartitionStatisticsByDataPartitionId(dataPartitionId);
        }

        /// <summary>
        /// This method is used to  retrieve the connection string for a specific datapartition and module
        /// </summary>
        /// <param name="dataPartitionId">Instance of Guid, DataPartitionId</param>
        /// <param name="dataModuleCode">Instance of string, DataModuleCode</param>
        /// <returns>ConnectionString</returns>
        public static string GetConnectionString(Guid dataPartitionId, string dataModuleCode)
        {
            // The module is named by its code string, not by its DataModuleId, so callers holding
            // only a module id must look up its code first.
            return ServiceLocator.Resolve<IDataPartitionService>().GetConnectionString(dataPartitionId, dataModuleCode);
        }

        /// <summary>
        /// This method is used to  save a data partition mapping
        /// </summary>
        /// <param name="dataPartitionMap">Instance of DataPartitionMapping Entity, DataPartitionMapping</param>
        /// <returns>DataPartitionMappingId</returns>
        public static Guid AddDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            // The returned id belongs to the mapping itself and is separate from the partition and
            // module ids; update, delete and lookup of a mapping all go through this mapping id.
            return ServiceLocator.Resolve<IDataPartitionService>().AddDataPartitionMapping(dataPartitionMap);
        }

        /// <summary>
        /// This method is used to update a data partition mapping
        /// </summary>
        /// <param name="dataPartitionMap">Instance of DataPartitionMapping Entity, DataPartitionMapping</param>
        public static void UpdateDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            ServiceLocator.Resolve<IDataPartitionService>().UpdateDataPartitionMapping(dataPartitionMap);
        }

        /// <summary>
        /// This method is used to delete a data partition mapping
        /// </summary>
        /// <param name="dataPartitionMappingId">Instance of Guid, DataPartitionMappingId</param>
        public static void DeleteDataPartitionMapping(Guid dataPartitionMappingId)
        {
            ServiceLocator.Resolve<IDataPartitionService>().DeleteDataPartitionMapping(dataPartitionMappingId);
        }

        /// <summary>
        /// This method is used to retrieves a particular datapartitionmapping
        /// </summary>
        /// <param name="dataPartitionMappingId">Instance of Guid, DataPartitionMappingId</param>
        /// <returns>DataPartitionMapping</returns>
        public static DataPartitionMapping GetDataPartitionMappingById(Guid dataPartitionMappingId)
        {
            return ServiceLocator.Resolve<IDataPartitionService>().GetDataPartitionMappingById(dataPartitionMappingId);
        }

        #endregion
    }
}

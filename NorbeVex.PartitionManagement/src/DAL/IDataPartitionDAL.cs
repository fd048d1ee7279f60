using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.DAL
{
    /// <summary>
    /// This interface declares all the functionalities related to Datapartition.
    /// </summary>
    internal interface IDataPartitionDAL
    {
        /// <summary>
        /// This method is used to add the Datapartition in Database.
        /// </summary>
        Guid AddDataPartition(DataPartition dataPartition);
        /// <summary>
        /// This method is used to retreive all the Datapartition details  from the database.
        /// </summary>
        Dictionary<Guid, DataPartition> GetAllDataPartition();
        /// <summary>
        /// This method is used to retreive the Datapartition details by Id.
        /// </summary>
        DataPartition GetDataPartitionById(Guid dataPartitionId);
        /// <summary>
        /// This method is used to update the details for the corresponding Datapartition.
        /// </summary>
        void UpdateDataPartition(DataPartition dataPartition);
        /// <summary>
        /// this method is used to check ,whether the given dataparition name is present.
        /// </summary>
        bool CkeckDataPartitionNameEntered(string dataPartitionName, Guid dataPartitionId);
        /// <summary>
        /// This method is used to set the given datapartition as default.
        /// </summary>
        void SetDataPartitionAsDefault(Guid dataPartitionId);
        /// <summary>
        /// This method is used to check whether it is first entry.
        /// </summary>
        bool IsFirstEntry();
        /// <summary>
        /// This method is used to get the default dataparition id.
        /// </summary>
        Guid GetDefaultPartitionId();
        /// <summary>
        /// This method is used to get all the datapartition statistics.
        /// </summary>
        Dictionary<Guid, List<Guid>> GetDataPartitionStatistics();
        /// <summary>
        /// This method is used to get the datapartition statistics by dataPartitionId.
        /// </summary>
        List<Guid> GetDataPartitionStatisticsByDataPartitionId(Guid dataPartitionId);
        /// <summary>
        /// This method is used to add the datapartition mapping.
        /// </summary>
        Guid AddDataPartitionMapping(DataPartitionMapping dataPartitionMap);
        /// <summary>
        /// This method is used to update the datapartition mapping.
        /// </summary>
        void UpdateDataPartitionMapping(DataPartitionMapping dataPartitionMap);
        /// <summary>
        /// This method is used to delete the datapartition mapping.
        /// </summary>
        void DeleteDataPartitionMapping(DataPartitionMapping dataPartitionMap);
        /// <summary>
        /// This method is used to check whether the datamodule mapping is already mapped.
        /// </summary>
        bool IsMapped(DataPartitionMapping dataPartitiontMap);
        /// <summary>
        /// This method is used to get the datapartitionmapping detail by dataPartitionMappingId .
        /// </summary>
        DataPartitionMapping GetDataPartitionMappingById(Guid dataPartitionMappingId);
    }
}

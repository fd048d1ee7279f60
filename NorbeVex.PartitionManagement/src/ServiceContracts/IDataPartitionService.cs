using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.ServiceContracts
{
    /// <summary>
    /// This interface declares all the functionalities related to Datapartition.
    /// </summary>
    [ServiceContract]
    public interface IDataPartitionService
    {
        /// <summary>
        /// This method is used to add the Datapartition in Database
        /// </summary>
        [OperationContract]
        Guid AddDataPartition(DataPartition dataPartition);
        /// <summary>
        /// This method is used to retreive all the Datapartition details  from the database.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, DataPartition> GetAllDataPartition();
        /// <summary>
        /// This method is used to retreive the Datapartition details by Id.
        /// </summary>
        [OperationContract]
        DataPartition GetDataPartitionById(Guid dataPartitionId);
        /// <summary>
        /// This method is used to update the details for the corresponding Datapartition.
        /// </summary>
        [OperationContract]
        void UpdateDataPartition(DataPartition dataPartition);
        /// <summary>
        /// This method is used to set the given Datapartition as default
        /// </summary>
        [OperationContract]
        void SetDataPartitionDefault(Guid dataPartitionId);
        /// <summary>
        /// This method is used to Get the default dataparition id.
        /// </summary>
        [OperationContract]
        Guid GetDefaultPartitionId();
        /// <summary>
        /// This method is used to get all the datapartition statistics.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, List<Guid>> GetDataPartitionStatistics();
        /// <summary>
        /// This method is used to get the datapartition statistics by dataPartitionId.
        /// </summary>
        [OperationContract]
        List<Guid> GetDataPartitionStatisticsByDataPartitionId(Guid dataPartitionId);
        /// <summary>
        /// This method is used to add the datapartition mapping.
        /// </summary>
        [OperationContract]
        Guid AddDataPartitionMapping(DataPartitionMapping dataPartitionMap);
        /// <summary>
        /// This method is used to update the datapartition mapping..
        /// </summary>
        [OperationContract]
        void UpdateDataPartitionMapping(DataPartitionMapping dataPartitionMap);
        /// <summary>
        /// This method is used to delete the datapartition mapping.
        /// </summary>
        [OperationContract]
        void DeleteDataPartitionMapping(Guid dataPartitionMappingId);
        /// <summary>
        /// This method is used to get the connection string.
        /// </summary>
        [OperationContract]
        string GetConnectionString(Guid dataPartitionId, string dataModuleCode);
        /// <summary>
        /// This method is used to get the datapartitionmapping detail by dataPartitionMappingId .
        /// </summary>
        [OperationContract]
        DataPartitionMapping GetDataPartitionMappingById(Guid dataPartitionMappingId);
    }
}

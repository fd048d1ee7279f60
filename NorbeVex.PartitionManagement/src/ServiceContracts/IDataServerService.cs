using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.ServiceContracts
{
    /// <summary>
    /// This interface declares all the functionalities related to Dataserver.
    /// </summary>
    [ServiceContract]
    public interface IDataServerService
    {
        /// <summary>
        /// This method is used to add the Dataserver in Database.
        /// </summary>
        [OperationContract]
        Guid AddDataServer(DataServer dataServer);
        /// <summary>
        /// This method is used to retreive all the Dataserver details  from the database.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, DataServer> GetAllDataServer();
        /// <summary>
        /// This method is used to retreive the Dataserver details by Id.
        /// </summary>
        [OperationContract]
        DataServer GetDataServerById(Guid dataServerId);
        /// <summary>
        ///This method is used to update the details  for the corresponding Dataserver.
        /// </summary>
        [OperationContract]
        void UpdateDataServer(DataServer dataServer);
        /// <summary>
        /// This method is used to delete the details for the corresponding Dataserver.
        /// </summary>
        [OperationContract]
        void DeleteDataServer(Guid dataServerId);
    }
}

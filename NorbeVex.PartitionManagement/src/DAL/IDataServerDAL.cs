using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.DAL
{
    /// <summary>
    /// This interface declares all the functionalities related to Dataserver.
    /// </summary>
    internal interface IDataServerDAL
    {
        /// <summary>
        ///This method is used to add the Dataserver in Database.
        /// </summary>
        Guid AddDataServer(DataServer dataServer);
        /// <summary>
        /// This method is used to retreive all the Dataserver details  from the database.
        /// </summary>
        Dictionary<Guid, DataServer> GetAllDataServer();
        /// <summary>
        /// This method is used to retreive the Dataserver details by Id.
        /// </summary>
        DataServer GetDataServerById(Guid dataServerId);
        /// <summary>
        /// This method is used to update the details for the corresponding Dataserver.
        /// </summary>
        void UpdateDataServer(DataServer dataServer);
        /// <summary>
        /// This method is used to delete the details for the corresponding Dataserver.
        /// </summary>
        void DeleteDataServer(Guid dataServerId);
        /// <summary>
        /// This method is used to check whether the dataservername is already exist
        /// </summary>
        bool CheckDataServerNameEntered(string name, Guid dataServerId);
        /// <summary>
        /// This method is used to check whether the dataserver is ReferredIn DataModule
        /// </summary>
        bool CheckDataServerReferred(Guid dataServerId);
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.ServiceContracts
{
    /// <summary>
    /// This interface declares all the functionalities related to Datamodule.
    /// </summary>
    [ServiceContract]
    public interface IDataModuleService
    {
        /// <summary>
        /// This method is used to add the Datamodule in Database.
        /// </summary>
        [OperationContract]
        Guid AddDataModule(DataModule dataModule);
        /// <summary>
        /// This method is used to retreive all the Datamodule details  from the database.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, DataModule> GetAllDataModule();
        /// <summary>
        /// This method is used to retreive the details for the corresponding Datamodule Id.
        /// </summary>
        [OperationContract]
        DataModule GetDataModuleById(Guid dataModuleId);
        /// <summary>
        /// This method is used to update the details for the corresponding Datamodule.
        /// </summary>
        [OperationContract]
        void UpdateDataModule(DataModule dataModule);
        /// <summary>
        /// This method is used to delete the details for the corresponding Datamodule.
        /// </summary>
        [OperationContract]
        void DeleteDataModule(Guid dataModuleId);
    }
}

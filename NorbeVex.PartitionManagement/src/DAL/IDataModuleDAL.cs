using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.DAL
{
    /// <summary>
    /// This interface declares all the functionalities related to Datamodule.
    /// </summary>
    internal interface IDataModuleDAL
    {
        /// <summary>
        /// This method is used to add the Datamodule in Database.
        /// </summary>
        Guid AddDataModule(DataModule dataModule);
        /// <summary>
        /// This method is used to retreive all the Datamodule details  from the database.
        /// </summary>
        Dictionary<Guid, DataModule> GetAllDataModule();
        /// <summary>
        /// This method is used to retreive the details for the corresponding Datamodule Id.
        /// </summary>
        DataModule GetDataModuleById(Guid dataModuleId);
        /// <summary>
        /// This method is used to update the details for the corresponding Datamodule.
        /// </summary>
        void UpdateDataModule(DataModule dataModule);
        /// <summary>
        /// This method is used to delete the details for the corresponding Datamodule.
        /// </summary>
        void DeleteDataModule(Guid dataModuleId);
        /// <summary>
        /// This method is used to check whether the given Datamodule name is already exist.
        /// </summary>
        bool CheckDataModuleNameEntered(string dataModuleName, Guid dataModuleId);
        /// <summary>
        /// This method is used to check whether the Datamodule is referred in DataPartition.
        /// </summary>
        bool CheckDataModuleReferred(Guid dataModuleId);
        /// <summary>
        /// This method is used to check whether the given Datamodule code is already exist.
        /// </summary>
        bool CheckDataModuleCodeEntered(string dataModuleCode, Guid dataModuleId);
    }
}

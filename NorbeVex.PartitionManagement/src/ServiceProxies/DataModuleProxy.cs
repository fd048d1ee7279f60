using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.PartitionManagement.ServiceProxies
{
    /// <summary>
    /// Static facade over IDataModuleService. Each method resolves the service from ServiceLocator
    /// on every call and returns its result unchanged, so this class keeps no state between calls.
    /// </summary>
    public static class DataModuleProxy
    {

        #region Public methods

        /// <summary>
        /// This method is used to add a data module
        /// </summary>
        /// <param name="dataModule">Instance of DataModule Entity, DataModule</param>
        /// <returns>DataModuleId</returns>
        public static Guid AddDataModule(DataModule dataModule)
        {
            // The returned id comes from the service; it is not generated or checked here.
            return ServiceLocator.Resolve<IDataModuleService>().AddDataModule(dataModule);
        }

        /// <summary>
        /// This method is used to  retrieve all data modules
        /// </summary>
        /// <returns>Dictionary of DataModuleId and instance of DataModule Entity</returns>
        public static Dictionary<Guid, DataModule> GetAllDataModule()
        {
            return ServiceLocator.Resolve<IDataModuleService>().GetAllDataModule();
        }

        /// <summary>
        /// This method is used to  retrieve a specific data module by id
        /// </summary>
        /// <param name="dataModuleId">Instance of Guid, DataModuleId</param>
        /// <returns>Instance of DataModule Entity</returns>
        public static DataModule GetDataModuleById(Guid dataModuleId)
        {
            return ServiceLocator.Resolve<IDataModuleService>().GetDataModuleById(dataModuleId);
        }

        /// <summary>
        /// This method is used to update a data module
        /// </summary>
        /// <param name="dataModule">Instance of DataModule Entity, DataModule</param>
        public static void UpdateDataModule(DataModule dataModule)
        {
            // Nothing is validated here; the entity reaches the service exactly as given.
            ServiceLocator.Resolve<IDataModuleService>().UpdateDataModule(dataModule);
        }

        /// <summary>
        /// This method is used to delete a data module
        /// </summary>
        /// <param name="dataModuleId">Instance of Guid, DataModuleId</param>
        public static void DeleteDataModule(Guid dataModuleId)
        {
            ServiceLocator.Resolve<IDataModuleService>().DeleteDataModule(dataModuleId);
        }

        #endregion
    }
}

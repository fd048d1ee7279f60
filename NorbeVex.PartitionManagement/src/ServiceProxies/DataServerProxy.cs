using System;
using System.Collections.Generic;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.PartitionManagement.ServiceProxies
{
    /// <summary>
    /// Static facade over IDataServerService. The service is resolved from ServiceLocator on each
    /// call rather than held in a field, and arguments and results pass through unchanged.
    /// </summary>
    public static class DataServerProxy
    {

        #region Public methods
        /// <summary>
        /// This method is used to add a data server
        /// </summary>
        /// <param name="dataServer">Instance of DataServer Entity, DataServer</param>
        /// <returns>DataServerId</returns>
        public static Guid AddDataServer(DataServer dataServer)
        {
            // No validation happens here; the entity reaches the service exactly as given, and the
            // id returned is the one the service assigns.
            return ServiceLocator.Resolve<IDataServerService>().AddDataServer(dataServer);
        }

        /// <summary>
        /// This method is used to  retrieve all data servers
        /// </summary>
        /// <returns>Dictionary of DataServerId and instance of DataServer Entity</returns>
        public static Dictionary<Guid, DataServer> GetAllDataServer()
        {
            return ServiceLocator.Resolve<IDataServerService>().GetAllDataServer();
        }

        /// <summary>
        /// This method is used to  retrieve a specific data server by id
        /// </summary>
        /// <param name="dataServerId">Instance of Guid, DataServerId</param>
        /// <returns>Instance of DataServer Entity</returns>
        public static DataServer GetDataServerById(Guid dataServerId)
        {
            return ServiceLocator.Resolve<IDataServerService>().GetDataServerById(dataServerId);
        }

        /// <summary>
        /// This method is used to update a data server
        /// </summary>
        /// <param name="dataServer">Instance of DataServer Entity, DataServer</param>
        public static void UpdateDataServer(DataServer dataServer)
        {
            ServiceLocator.Resolve<IDataServerService>().UpdateDataServer(dataServer);
        }

        /// <summary>
        /// This method is used to delete a data server
        /// </summary>
        /// <param name="dataServerId">Instance of Guid, DataServerId</param>
        public static void DeleteDataServer(Guid dataServerId)
        {
            ServiceLocator.Resolve<IDataServerService>().DeleteDataServer(dataServerId);
        }

        #endregion
    }
}

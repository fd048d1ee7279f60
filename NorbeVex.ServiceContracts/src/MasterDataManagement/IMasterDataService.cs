using System.Collections.Generic;
using NorbeVex.Model.MasterDataManagement;
using System.ServiceModel;

namespace NorbeVex.ServiceContracts.MasterDataManagement
{
    /// <summary>
    /// Provide service contract to Master Data Services
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(MasterDataEntity))]
    public interface IMasterDataService<T>
    {
        /// <summary>
        /// To Create Master Data Details
        /// </summary>
        /// <param name="masterDataEntity"></param>
        /// <returns>Unique Id</returns>
        [OperationContract]
        string CreateMasterDataDetails(T masterDataEntity);

        /// <summary>
        /// Fetch Master data Details by reference id
        /// </summary>
        /// <param name="masterDataName"></param>
        /// <param name="referenceId"></param>
        /// <returns>Master Data Entity</returns>
        [OperationContract]
        T FetchMasterDataDetails(string masterDataName, string referenceId, T masterDataEntity);

        /// <summary>
        /// Fetch Master Data List
        /// </summary>
        /// <param name="masterDataName"></param>
        /// <param name="tenantId"></param>
        /// <returns>Dictionary of Master Data Entity</returns>
        [OperationContract]
        Dictionary<string, T> FetchMasterDataList(string masterDataName, string tenantId, T masterDataEntity);

        /// <summary>
        /// To Update Master Data Details
        /// </summary>
        /// <param name="masterDataEntity"></param>
        [OperationContract]
        void UpdateMasterDataDetails(T masterDataEntity);

        /// <summary>
        /// To Delete Master Data Details
        /// </summary>
        /// <param name="masterDataEntity"></param>
        [OperationContract]
        void DeleteMasterDataDetails(T masterDataEntity);

        /// <summary>
        /// Get Child Entity data
        /// </summary>
        /// <param name="masterDataName"></param>
        /// <returns>Child Entity Entities</returns>
        [OperationContract]
        ChildRelationData GetChildRelationData(string masterDataName, string tenantId);
    }
}

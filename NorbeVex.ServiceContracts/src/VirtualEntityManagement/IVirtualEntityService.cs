/*
 * Defines the WCF service contract for virtual entities, covering entity definition, single-record
 * save, fetch and delete, and searches. None of its operations carry WebGet or WebInvoke, so the
 * contract is exposed only through non-web endpoints, not REST URIs.
 */
using System.Collections.Generic;

using NorbeVex.Model.VirtualEntityManagement;
using NorbeVex.Model.DataManagement;
using System.ServiceModel;

namespace NorbeVex.ServiceContracts.VirtualEntityManagement
{
    [ServiceContract]
    public interface IVirtualEntityService
    {
        [OperationContract]
        void CreateVirtualEntity(EntityMetaData metadata, string featureId);
        [OperationContract]
        void DeleteVirtualEntity(string entityId, string tenantId);
        [OperationContract]
        void SaveVirtualEntityData(VirtualEntity entity);
        [OperationContract]
        void DeleteVirtualEntityData(string entityId, string referenceId, string tenantId);
        [OperationContract]
        VirtualEntity GetVirtualEntityData(string entityId, string referenceId, string tenantId);
        [OperationContract]
        VirtualEntitySearchResult SearchVirtualEntityData(VirtualEntitySearchCondition condition);
        [OperationContract]
        string GetEntityData(string primaryKey, string entityId, string tenantId);

        /// <summary>
        /// The keys to look up are passed as an array, and the results come back as a
        /// string-to-string dictionary.
        /// </summary>
        [OperationContract]
        Dictionary<string, string> SearchEntityData(string entityId, string tenantId, string[] ids);

        [OperationContract]
        int CopyVirtualEntity(string tenantId);
    }
}

using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Checks whether the current user has the privileges to access the application, its entities and tenants.
    /// </summary>
    [ServiceContract]
    public interface IAccessControlService
    {
        /// <summary>
        /// Checks whether the user has the privilege.
        /// </summary>
        [OperationContract]
        bool CheckPrivilege(string privilege);

        /// <summary>
        /// Checks each of the privileges; one result per privilege.
        /// </summary>
        [OperationContract]
        bool[] CheckPrivileges(string[] privileges);

        /// <summary>
        /// Checks whether the user has all the privileges.
        /// </summary>
        [OperationContract]
        bool CheckAllPrivileges(string[] privileges);

        /// <summary>
        /// Checks whether the user has the privilege for the entity with the given action.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegeForEntityAction")]
        bool CheckPrivilegeForEntity(BaseEntity entity, EntityAction action);

        /// <summary>
        /// Checks whether the user has the privilege for the entity.
        /// </summary>
        [OperationContract]
        bool CheckPrivilegeForEntity(BaseEntity entity, string privilegeName);

        /// <summary>
        /// Checks the privileges for the entity; keyed by privilege.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegesForEntity")]
        Dictionary<string, bool> CheckPrivilegeForEntity(BaseEntity entity, string[] permissionlist);

        /// <summary>
        /// Checks the privileges for the entity instance with the reference id; keyed by privilege.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegesForEntityReference")]
        Dictionary<string, bool> CheckPrivilegeForEntity(string entityIdentifier, string referenceId, string[] permissionlist);

        /// <summary>
        /// Checks the privilege of the action for the list of entities; keyed as the entities are.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegeForEntityListAction")]
        Dictionary<string, bool> CheckPrivilegeForEntityList(string entityIdentifier, Dictionary<string, BaseEntity> entities, EntityAction action);

        /// <summary>
        /// Checks the privilege for the list of entities; keyed as the entities are.
        /// </summary>
        [OperationContract]
        Dictionary<string, bool> CheckPrivilegeForEntityList(Dictionary<string, BaseEntity> entities, string entityIdentifier, string privilegeName);

        /// <summary>
        /// Checks the field privileges for each reference id.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegeForFieldsOfReferences")]
        Dictionary<string, Dictionary<string, bool>> CheckPrivilegeForFields(string entityIdentifier, string[] referenceIds, string[] permissionlist);

        /// <summary>
        /// Checks the field privileges for the reference id.
        /// </summary>
        [OperationContract(Name = "CheckPrivilegeForFieldsOfReference")]
        Dictionary<string, bool> CheckPrivilegeForFields(string entityIdentifier, string referenceId, string[] permissionlist);

        /// <summary>
        /// Checks the field privileges only, not the data scopes.
        /// </summary>
        [OperationContract]
        Dictionary<string, bool> CheckPrivilegeForFields(string entityIdentifier, string[] permissionlist);

        /// <summary>
        /// Gives the data scope and the entity based data scope of the permission.
        /// </summary>
        [OperationContract]
        void SetDataScopes(string entityIdentifier, string permissionName, out DataScope dataScope, out EntityBasedDataScope entityDataScope);

        /// <summary>
        /// Gives the data scopes and the entity based data scopes of the permissions.
        /// </summary>
        [OperationContract(Name = "SetDataScopesForPermissions")]
        void SetDataScopes(string entityIdentifier, string[] permissionlist, out Dictionary<string, DataScope> dicDataScope, out Dictionary<string, EntityBasedDataScope> dicEntityDataScope);

        /// <summary>
        /// Gets the tenants the current user has each privilege for.
        /// </summary>
        [OperationContract]
        Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string[] privileges);

        /// <summary>
        /// Gets the tenants the user has each privilege for.
        /// </summary>
        [OperationContract(Name = "GetTenantAccessPrivilegesByUserId")]
        Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string userId, string[] privileges);

        /// <summary>
        /// Gets the tenants the user has the privilege for within the entity's tenant scope.
        /// </summary>
        [OperationContract]
        Dictionary<string, TenantDetails> GetTenantAccessWithTenantScope(string userId, string privilege, string entityId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Checks whether the user has the privilege on the tenant.
        /// </summary>
        [OperationContract]
        bool CheckTenantAccessPrivilege(string userId, string privilege, string tenantId);

        /// <summary>
        /// Checks whether the user has the privilege on the tenant within the entity's tenant scope.
        /// </summary>
        [OperationContract]
        bool CheckTenantAccessWithTenantScope(string userId, string privilege, string tenantId, string entityId, FetchType fetchType, string operationalTenantId);
    }
}

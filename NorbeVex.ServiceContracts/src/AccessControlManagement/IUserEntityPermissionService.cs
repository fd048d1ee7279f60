using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Service contract for creating, searching, checking and deleting per-user permissions on
    /// entities, fields and reference ids. Unlike the role and tenant access contracts, none of
    /// these operations carries a WebGet or WebInvoke attribute, so no URI template or HTTP verb is
    /// fixed here. Any REST exposure depends on the hosting endpoint's defaults. Overloads must
    /// keep distinct operation names, because WCF rejects a contract in which two operations share
    /// one. This is why one overload of SaveUserEntityOtherPrivileges and both overloads of
    /// DeletePermissions set Name explicitly. A new overload needs its own Name too. Renaming a
    /// method or changing an existing Name changes the operation's wire identity and breaks clients
    /// built against the current contract. The Check methods that take arrays return one boolean
    /// per requested privilege or operation, and the batch lookups return one entry per requested
    /// entity, field or operation, so callers can answer several checks in one round trip.
    /// </summary>
    [ServiceContract]
    public interface IUserEntityPermissionService
    {
        /// <summary>
        /// Adds the user entity permission.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        /// <returns></returns>
        [OperationContract]
        string AddUserEntityPermission(UserEntityPermission userEntityPermission);

        /// <summary>
        /// Updates the user entity permission.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        /// <exception cref="System.ArgumentNullException">UserEntityPermission</exception>
        [OperationContract]
        void UpdateUserEntityPermission(UserEntityPermission userEntityPermission);

        /// <summary>
        /// Deletes the user entity permission.
        /// </summary>
        /// <param name="id">The id.</param>
        [OperationContract]
        void DeleteUserEntityPermission(string id);

        /// <summary>
        /// Gets the user entity permissions.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, UserEntityPermission> GetUserEntityPermissionsByTenantId(string tenantId);

        /// <summary>
        /// Searches the user entity permission details.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, UserEntityPermission> SearchUserEntityPermissionDetails(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition);

        /// <summary>
        /// Searches the user entity permission details count.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        /// <returns></returns>
        [OperationContract]
        int SearchUserEntityPermissionDetailsCount(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition);

        /// <summary>
        /// Saves the user entity other privileges.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        [OperationContract]
        void SaveUserEntityOtherPrivileges(UserEntityPermission userEntityPermission);

        /// <summary>
        /// Saves the user entity other privileges.
        /// </summary>
        /// <param name="userEntityPermissionId">The user entity permission id.</param>
        /// <param name="privileges">The privileges.</param>
        [OperationContract(Name = "SaveUserEntityOtherPrivilegesById")]
        void SaveUserEntityOtherPrivileges(string userEntityPermissionId, string[] privileges);

        /// <summary>
        /// Gets the reference id by entity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        [OperationContract]
        string[] GetReferenceIdByEntity(string userId, string entityId, EntityOperation operation);

        /// <summary>
        /// Gets the reference id by entities.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, string[]> GetReferenceIdByEntities(string userId, string[] entityIds, EntityOperation operation);

        /// <summary>
        /// Gets the reference id by operations.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, string[]> GetReferenceIdByOperations(string userId, string entityId, EntityOperation[] operation);

        /// <summary>
        /// Gets the reference id by field.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="fieldId">The field id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        [OperationContract]
        string[] GetReferenceIdByField(string userId, string fieldId, EntityOperation operation);

        /// <summary>
        /// Gets the reference id by fields.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="fieldIds">The field ids.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, string[]> GetReferenceIdByFields(string userId, string[] fieldIds, EntityOperation operation);

        /// <summary>
        /// Gets the reference id by privilege.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="privilege">The privilege.</param>
        /// <returns></returns>
        [OperationContract]
        string[] GetReferenceIdByPrivilege(string userId, string entityId, string privilege);

        /// <summary>
        /// Gets the reference id by privileges.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="privileges">The privileges.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, string[]> GetReferenceIdByPrivileges(string userId, string entityId, string[] privileges);

        /// <summary>
        /// Checks the user entity permission by other privilege.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="privilege">The privilege.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        bool CheckUserEntityPermissionByOtherPrivilege(string entityId, string userId, string referenceId, string privilege, string tenantId);

        /// <summary>
        /// Checks the user entity permission by other privileges.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="privileges">The privileges.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, bool> CheckUserEntityPermissionByOtherPrivileges(string entityId, string userId, string referenceId, string[] privileges, string tenantId);

        /// <summary>
        /// Checks the user entity permission.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="entityOperation">The entity operation.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        bool CheckUserEntityPermissionByEntityOperation(string entityId, string userId, string referenceId, EntityOperation entityOperation, string tenantId);

        /// <summary>
        /// Checks the user entity permission.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="entityOperations">The entity operations.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, bool> CheckUserEntityPermissionByEntityOperations(string entityId, string userId, string referenceId, EntityOperation[] entityOperations, string tenantId);

        /// <summary>
        /// Deletes the permissions.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceIds">The reference ids.</param>
        [OperationContract(Name = "DeletePermissionsForEntity")]
        void DeletePermissions(string userId, string tenantId, string entityId, string[] referenceIds);

        /// <summary>
        /// Deletes the permissions.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="entityReferences">The entity references. Key-EntityID Value-ReferenceIDs</param>
        [OperationContract(Name = "DeletePermissionsForEntities")]
        void DeletePermissions(string userId, string tenantId, string[] entityIds, Dictionary<string, List<string>> entityReferences);

        /// <summary>
        /// Get all the users permissions for the given entity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Key: Referenceid, Value: Operations</returns>
        /// <example>
        /// <code>
        /// string tenantId = "eb294b22-3a0d-41ed-980e-9ad2969b9ba8";
        /// BusinessEntityService entityService = new BusinessEntityService();
        /// BusinessEntity entity = entityService.GetBusinessEntity("TestPermission");
        /// UserEntityPermissionService service = new UserEntityPermissionService();
        /// var permission = service.GetPermissionsforUserEntity(handler.UserIdentity.Id, entity.Id, tenantId);
        /// </code></example>
        [OperationContract]
        Dictionary<string, List<string>> GetPermissionsforUserEntity(string userId, string entityId, string tenantId);

        /// <summary>
        /// Get all the users permissions for the given entities
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="tenantId">The tenant id</param>
        /// <returns>Dictionary(entity,Dictionary(referenceid,operations))</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, List<string>>> GetPermissionsforUserEntities(string userId, string[] entityIds, string tenantId);

        /// <summary>
        /// Get all the permissions for the given entities. Previlages are provided as dictionary
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="tenantId">The tenant id</param>
        /// <param name="entityReferences">The entity references. Key-EntityId, Value-ReferenceIDs</param>
        /// <returns>Dictionary&lt;userId,&lt;EntityId,&lt;ReferenceId,privileges&gt;&gt;</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> GetUserPermissionsforEntities(string[] entityIds, string tenantId, Dictionary<string, List<string>> entityReferences);

        /// <summary>
        /// Get user entity permissions count
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// Return the User entity permissions count 
        /// Dictionary(userId, Dictionary(entityId, count))
        /// </returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, int>> GetUserEntityPermissionsCount(string[] entityIds, string tenantId);
        
    }
}

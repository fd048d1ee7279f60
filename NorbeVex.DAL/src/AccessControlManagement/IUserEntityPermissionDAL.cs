using NorbeVex.Library;
using System;
using System.Collections.Generic;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Contract for per-user permissions on entity records and fields. Lookups return reference id
    /// arrays, which are the record identifiers the user may act on. The batch forms return
    /// dictionaries keyed by operation, entity, field or privilege as strings, not by the
    /// EntityOperation enum, so callers convert the enum to its string form before looking up.
    /// DeletePermissions removes permissions per user and tenant, either for one entity with a
    /// reference id array or for several entities with a map from entity id to reference ids.
    /// </summary>
    public interface IUserEntityPermissionDAL
    {
        /// <summary>
        /// To insert the UserEntityPermission for the specific entity type
        /// </summary>
        /// <param name="userEntityPermission">UserEntityPermission</param>
        /// <returns> UserEntityPermissionId</returns>
        string Create(UserEntityPermission userEntityPermission);

        /// <summary>
        /// To Delete a UserEntityPermission
        /// </summary>
        /// <param name="userEntityPermissionId">UserEntityPermissionId</param>
        void Delete(string userEntityPermissionId);

        /// <summary>
        /// To update a UserEntityPermissin for the specific entity type
        /// </summary>
        /// <param name="userEntityPermission">UserEntityPermission</param>
        void Update(UserEntityPermission userEntityPermission);

        /// <summary>
        /// To search UserEntityPermission for the specific an Entity Type
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">userEntityPermissionSearchCondition</param>
        /// <returns>UserEntityPermission search result</returns>
        Dictionary<string, UserEntityPermission> Search(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition);


        /// <summary>
        /// Gets the user entity permission count.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        /// <returns>int</returns>
        int GetUserEntityPermissionCount(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition);

        /// <summary>
        /// To access entity permission of a user on an entity.
        /// </summary>
        /// <param name="userId">user id.</param>
        /// <param name="roleIds">role ids of the user.</param>
        /// <param name="entityId">entity id.</param>
        /// <param name="operation">Entity Operation(CREATE, UPDATE, READ, DELETE).</param>
        /// <returns>ReferenceIdArray</returns>
        string[] GetReferenceIdByEntity(string userId, string[] roleIds, string entityId, EntityOperation operation);

        /// <summary>
        /// To access entity permission of a user on an entity.
        /// </summary>       
        /// <returns>Dict<EntityOperation, string[]> GetReferenceIdByOperations</returns>
        Dictionary<string, string[]> GetReferenceIdByOperations(string userId, string[] roleIds, string entityId, EntityOperation[] operation);

        /// <summary>
        /// To access entity permission of a user on multiple entities.
        /// </summary>
        /// <returns>Dict<EntityId, string[]> GetReferenceIdByEntity(</returns>
        Dictionary<string, string[]> GetReferenceIdByEntities(string userId, string[] roleIds, string[] entityIds, EntityOperation operation);

        /// <summary>
        /// To access the Entity Fields Based on UserEntityFieldMapping Permission
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="fieldId">fieldId</param>        
        /// <param name="operation">Entity Operation(CREATE, UPDATE, READ, DELETE)</param>
        /// <returns>FieldResponce</returns>
        string[] GetReferenceIdByField(string userId, string fieldId, EntityOperation operation);

        /// <summary>
        /// To access multiple Entity Fields Based on UserEntityFieldMapping Permission
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="fieldIds">fieldIds</param>        
        /// <param name="operation">Entity Operation(CREATE, UPDATE, READ, DELETE)</param>
        /// <returns>Dictionary<string, string[]></returns>
        Dictionary<string, string[]> GetReferenceIdByFields(string userId, string[] fieldIds, EntityOperation operation);
        
        /// <summary>
        /// To access entity permission of a user on an entity based on other privilege
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="roleIds">role ids of the user</param>
        /// <param name="entityId">id of the entity to check</param>
        /// <param name="privilege">other privileges defined in the system</param>
        /// <returns>ReferenceIdArray</returns>
        string[] GetReferenceIdByPrivilege(string userId, string[] roleIds, string entityId, string privilege);

        /// <summary>
        /// To access entity permission of a user on an entity based on multiple other privileges
        /// </summary>
        /// <returns>Dictionary<privilege, string[]> GetReferenceIdByPrivileges(</returns>
        Dictionary<string, string[]> GetReferenceIdByPrivileges(string userId, string[] roleIds, string entityId, string[] privileges);

        /// <summary>
        /// Gets the user entity other privileges.
        /// </summary>
        /// <param name="userEntityPermissionIds">The user entity permission ids.</param>
        Dictionary<string, UserEntityOtherPrivilege[]> GetUserEntityOtherPrivileges(string[] userEntityPermissionIds);

        /// <summary>
        /// Inserts the user entity other privileges.
        /// </summary>       
        void InsertUserEntityOtherPrivileges(string userEntityPermissionId, string[] privileges);

        /// <summary>
        /// Deletes the user entity other privilege.
        /// </summary>
        /// <param name="userEntityPermissionId">The user entity permission id.</param>
        void DeleteUserEntityOtherPrivilege(string userEntityPermissionId);

        /// <summary>
        /// To delete the UserEntityPermission
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="entityId">entityId</param>
        /// <param name="referenceIds">referenceIds</param>
        void DeletePermissions(string userId, string tenantId, string entityId, string[] referenceIds);

        /// <summary>
        /// To delete the UserEntityPermissions for multiple entities
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="entityIds">entityIds</param>
        /// <param name="entityReferences">entityId and corresponding referenceIds to delete</param>
        void DeletePermissions(string userId, string tenantId, string[] entityIds, Dictionary<string, List<string>> entityReferences);

        /// <summary>
        /// To get the UserEntityPermission for Specified user and Entity
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Availabe UserEntityPermissions</returns>
        Dictionary<string, List<string>> GetPermissionsforUserEntity(string userId, string entityId, string tenantId);

        /// <summary>
        /// To get the UserEntityPermission for Specified user and multiple Entities
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="entityIds">entityIds</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Availabe UserEntityPermissions</returns>
        Dictionary<string, Dictionary<string, List<string>>> GetPermissionsforUserEntities(string userId, string[] entityIds, string tenantId);

        /// <summary>
        /// To get the UserEntityPermission for multiple Entities
        /// </summary>
        /// <param name="entityIds">entityIds</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Availabe UserEntityPermissions</returns>
        Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> GetUserPermissionsforEntities(string[] entityIds, string tenantId, Dictionary<string, List<string>> entityReferences);
        
        /// <summary>
        /// To get the UserEntityPermission Count for multiple Entities
        /// </summary>
        /// <param name="entityIds">entityIds</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Availabe UserEntityPermission Count</returns>
        Dictionary<string, Dictionary<string, int>> GetUserEntityPermissionsCount(string[] entityIds, string tenantId);        
    }
}

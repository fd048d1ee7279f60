using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// Every member is static and only forwards to whichever ITenantAccessService the
    /// ServiceLocator holds at call time, so swapping the registration changes behaviour without
    /// touching callers. The class itself is not static, although no instance state is ever used.
    /// </summary>
    public class TenantAccessProxy
    {
        public static TenantScope GetTenantScope(string tenantScopeId)
        {
            // The service is looked up again on every call and never cached here. A registration
            // made or replaced after startup therefore takes effect on the next call. If the
            // registered object does not implement ITenantAccessService, the explicit cast throws
            // InvalidCastException. If the locator returns null, the cast passes and the call then
            // throws NullReferenceException.
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetTenantScope(tenantScopeId);
        }

        /// <summary>
        /// The result is handed back as the service built it. The proxy adds no copy, filtering or
        /// null handling, and the same holds for every method below.
        /// </summary>
        public static Dictionary<string, TenantScope> GetAllTenantScope()
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetAllTenantScope();
        }


        /// <summary>
        /// The arguments go to the service in the same order they arrive here: entity first, then
        /// tenant.
        /// </summary>
        public static EntityTenantScope GetEntityTenantScopeByEntity(string entityId, string tenantId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetEntityTenantScopeByEntity(entityId, tenantId);
        }

        /// <summary>
        /// The dictionary keys come from the service, and this proxy does not change them.
        /// </summary>
        public static Dictionary<string, EntityTenantScope> GetAllEntityTenantScope(string tenantId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetAllEntityTenantScope(tenantId);
        }



        public static Dictionary<string, EntityBasedTenantScope> GetAllEntityBasedTenantScope()
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetAllEntityBasedTenantScope();
        }

        /// <summary>
        /// Gets the Default Tenant Scope for an Entity.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns>
        /// An Object of EntityTenantScope.
        /// </returns>
        public static EntityTenantScope GetDefaultEntityTenantScope(string entityId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetDefaultEntityTenantScope(entityId);
        }



        /// <summary>
        /// The whole dictionary is passed in one call, so a partial update depends entirely on how
        /// the service handles it. No validation or transaction is added here.
        /// </summary>
        public static void UpdateEntityTenantScope(string tenantId, Dictionary<string, EntityTenantScope> entityTenantScopeList)
        {
            ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).UpdateEntityTenantScope(tenantId, entityTenantScopeList);
        }

        /// <summary>
        /// Checks for Tenant Level access based on the Tenant Scope.
        /// </summary>
        /// <param name="entityId">The entityId.</param>
        /// <param name="accessTenantId">The Tenant Id under access.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">OperationalTenantId</param>
        /// <returns>
        /// A boolean value if its accessible to the current Tenant.
        /// </returns>
        public static bool CheckTenantAccess(string entityId, string accessTenantId, FetchType fetchType, string operationalTenantId)
        {
            // This overload checks one entity against one tenant and returns a single flag. The
            // two overloads below batch either the tenants or the entities and return one flag per
            // key.
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).CheckTenantAccess(entityId, accessTenantId, fetchType, operationalTenantId);
        }
        /// <summary>
        /// Many tenants for one entity. Each entry in the returned dictionary belongs to one of the
        /// accessTenantIds, as keyed by the service.
        /// </summary>
        public static Dictionary<string, bool> CheckTenantAccess(string entityId, string[] accessTenantIds, FetchType fetchType, string operationalTenantId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).CheckTenantAccess(entityId, accessTenantIds, fetchType, operationalTenantId);
        }

        /// <summary>
        /// Many entities for one tenant. The signature differs from the overload above only in
        /// which parameter is the array, so a bare null argument is ambiguous between them and
        /// needs a cast to compile.
        /// </summary>
        public static Dictionary<string, bool> CheckTenantAccess(string[] entityIds, string accessTenantId, FetchType fetchType, string operationalTenantId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).CheckTenantAccess(entityIds, accessTenantId, fetchType, operationalTenantId);
        }

        /// <summary>
        /// The hierarchy is resolved relative to operationalTenantId, so the same entity can give
        /// different results for different calling tenants.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetTenantHierarchy(string entityId, FetchType fetchType, string operationalTenantId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetTenantHierarchy(entityId, fetchType, operationalTenantId);
        }

        /// <summary>
        /// This and GetParentTenantId take the same parameters but call different service methods.
        /// Pick one by the service member name, not by the argument list.
        /// </summary>
        public static string GetParentTenantForConfigurationSettings(string tenantId, string configurationId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetParentTenantForConfigurationSettings(tenantId, configurationId);
        }

        /// <summary>
        /// This returns the parent tenant id as a string exactly as the service gives it. No null
        /// or empty check is made here.
        /// </summary>
        public static string GetParentTenantId(string tenantId, string configurationId)
        {
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetParentTenantId(tenantId, configurationId);
        }

        /// <summary>
        /// Gets the access tenants.
        /// </summary>
        /// <param name="entityId">The entity.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The Current Tenant Id.</param>
        /// <returns>
        /// List of Tenants that the requested tenant has access to.
        /// </returns>
        public static List<string> GetAccessedTenants(string entityId, FetchType fetchType, string operationalTenantId)
        {
            // The three-argument form passes the operational tenant explicitly.
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetAccessedTenants(entityId, fetchType, operationalTenantId);
        }
        /// <summary>
        /// Gets the access tenants.
        /// </summary>
        /// <param name="entityId">The entity.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <returns>
        /// List of Tenants that the requested tenant has access to.
        /// </returns>
        public static List<string> GetAccessedTenants(string entityId, FetchType fetchType)
        {
            // The two-argument form passes no operational tenant, so the service decides which
            // tenant applies. This overload calls a separate service method, not the
            // three-argument one.
            return ((ITenantAccessService)(ServiceLocator.GetServiceImplementation(typeof(ITenantAccessService)))).GetAccessedTenants(entityId, fetchType);

        }

    }

    /// <summary>
    /// This is a static class. Like TenantAccessProxy, it resolves IUserEntityPermissionService on
    /// every call. Some members use GetServiceImplementation with a cast, and others use
    /// Resolve&lt;T&gt;. Both lead to the registered implementation, but only the cast form throws
    /// InvalidCastException on a wrong registration.
    /// </summary>
    public static class UserEntityPermissionProxy
    {


        /// <summary>
        /// Adds the user entity permission.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        /// <returns></returns>
        public static string AddUserEntityPermission(UserEntityPermission userEntityPermission)
        {
            // The returned string comes straight from the service's AddUserEntityPermission.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).AddUserEntityPermission(userEntityPermission);
        }

        /// <summary>
        /// Updates the user entity permission.
        /// </summary>
        /// <param name="userEntityPermission">The user entity permission.</param>
        public static void UpdateUserEntityPermission(UserEntityPermission userEntityPermission)
        {
            ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).UpdateUserEntityPermission(userEntityPermission);
        }

        /// <summary>
        /// The parameter is capitalised as Id. Callers that use named arguments must write Id: and
        /// not id:.
        /// </summary>
        public static void DeleteUserEntityPermission(string Id)
        {
            ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).DeleteUserEntityPermission(Id);
        }

        /// <summary>
        /// Gets the reference id by entity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        public static string[] GetReferenceIdByEntity(string userId, string entityId, EntityOperation operation)
        {
           // Each GetReferenceId* method returns the reference ids for one user. The plural forms
           // return a dictionary keyed per requested operation, entity, field or privilege instead
           // of one flat array.
           return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByEntity(userId, entityId, operation);
        }

        /// <summary>
        /// Gets the reference id by operations.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        public static Dictionary<string, string[]> GetReferenceIdByOperations(string userId, string entityId, EntityOperation[] operation)
        {
            // The parameter is named operation but holds an array. Each element becomes a separate
            // key in the result as produced by the service.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByOperations(userId, entityId, operation);
        }

        /// <summary>
        /// Gets the reference id by entities.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        public static Dictionary<string, string[]> GetReferenceIdByEntities(string userId, string[] entityIds, EntityOperation operation)
        {
            // This is the batched form of GetReferenceIdByEntity. A single operation is applied
            // across all entityIds.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByEntities(userId, entityIds, operation);
        }

        /// <summary>
        /// Gets the reference id by field access.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="fieldId">The field id.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        public static string[] GetReferenceIdByField(string userId, string fieldId, EntityOperation operation)
        {
            // This works at field level and has no entity argument. The fieldId alone identifies
            // what is checked.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByField(userId, fieldId, operation);
        }

        /// <summary>
        /// Gets the reference id by fields.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="fieldIds">The field ids.</param>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        public static Dictionary<string, string[]> GetReferenceIdByFields(string userId, string[] fieldIds, EntityOperation operation)
        {
            // This is the batched form of GetReferenceIdByField, with one operation for all
            // fieldIds.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByFields(userId, fieldIds, operation);
        }

        /// <summary>
        /// Gets the accessible reference id by entity and privileges.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="privilege">The Privilege.</param>
        /// <returns></returns>
        public static string[] GetReferenceIdByPrivilege(string userId, string entityId, string privilege)
        {
            // Privileges are passed as free strings, unlike operations, which use the
            // EntityOperation enum. No check of the string is made here.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByPrivilege(userId, entityId, privilege);
        }

        /// <summary>
        /// Gets the reference id by privileges.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="privileges">The privileges.</param>
        /// <returns></returns>
        public static Dictionary<string, string[]> GetReferenceIdByPrivileges(string userId, string entityId, string[] privileges)
        {
            // This is the batched form of GetReferenceIdByPrivilege, keyed per privilege.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetReferenceIdByPrivileges(userId, entityId, privileges);
        }



        /// <summary>
        /// Gets the user entity permissions by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, UserEntityPermission> GetUserEntityPermissionsByTenantId(string tenantId)
        {
            // This returns every permission held in the tenant, keyed as the service decides.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).GetUserEntityPermissionsByTenantId(tenantId);
        }

        /// <summary>
        /// Searches the user entity permission details.
        /// </summary>
        /// <param name="userEntityPermissionSearchCondition">The user entity permission search condition.</param>
        /// <returns></returns>
        public static Dictionary<string, UserEntityPermission> SearchUserEntityPermissionDetails(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            // The service receives the same condition object that is passed to
            // SearchUserEntityPermissionDetailsCount. Use one instance for both calls if the count
            // should describe the same search.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).SearchUserEntityPermissionDetails(userEntityPermissionSearchCondition);
        }

        /// <summary>
        /// The count is a separate service call, so it can differ from the size of the Search
        /// result if data changes between the two calls.
        /// </summary>
        public static int SearchUserEntityPermissionDetailsCount(UserEntityPermissionSearchCondition userEntityPermissionSearchCondition)
        {
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).SearchUserEntityPermissionDetailsCount(userEntityPermissionSearchCondition);
        }
        /// <summary>
        ///To Delete/Add entry only ‘other privileges’ in UserEntityPermission.
        /// </summary>
        /// <param name="userEntityPermission">user entity permission object.</param>
        public static void SaveUserEntityOtherPrivileges(UserEntityPermission userEntityPermission)
        {
            ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).SaveUserEntityOtherPrivileges(userEntityPermission);
        }

        public static void SaveUserEntityOtherPrivileges(string userEntityPermissionId, string[] privileges)
        {
            // This overload takes only the permission id and a privilege list, not a full
            // UserEntityPermission. It is resolved through Resolve<T>, unlike the overload above.
            ServiceLocator.Resolve<IUserEntityPermissionService>().SaveUserEntityOtherPrivileges(userEntityPermissionId, privileges);
        }




        /// <summary>
        /// Check whether the user has permission with the specified resource reference by other privilege.
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="referenceId">resource reference.</param>
        /// <param name="privilege">privilege to check.</param>
        /// <param name="tenantId"> The tenant id.</param>
        /// <returns>Authorized/Not authorized</returns>
        public static bool CheckUserEntityPermissionByOtherPermission(string entityId, string userId, string referenceId, string privilege, string tenantId)
        {
            // The public name ends in Permission, but it forwards to the service's
            // CheckUserEntityPermissionByOtherPrivilege. Search by the service name when tracing
            // the call. Note that entityId comes first here, before userId.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).CheckUserEntityPermissionByOtherPrivilege(entityId, userId, referenceId, privilege, tenantId);
        }


        /// <summary>
        /// Checks the user entity permission by other permissions.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="privileges">The privileges.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckUserEntityPermissionByOtherPermissions(string entityId, string userId, string referenceId, string[] privileges, string tenantId)
        {
            // This forwards to CheckUserEntityPermissionByOtherPrivileges and returns one flag per
            // privilege.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).CheckUserEntityPermissionByOtherPrivileges(entityId, userId, referenceId, privileges, tenantId);
        }


        /// <summary>
        /// Check whether the user has permission with the specified resource reference by entity operation.
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="referenceId">resource reference.</param>
        /// <param name="entityOperation">entity operation to check.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Authorized/Not authorized</returns>
        public static bool CheckUserEntityPermissionByEntityOperation(string entityId, string userId, string referenceId, EntityOperation entityOperation, string tenantId)
        {
            // The argument order is entityId, userId, referenceId, operation, tenantId. Every
            // parameter except the operation is a string, so swapped string arguments still
            // compile.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).CheckUserEntityPermissionByEntityOperation(entityId, userId, referenceId, entityOperation, tenantId);
        }


        /// <summary>
        /// Checks the user entity permission by entity operations.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="entityOperation">The entity operation.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckUserEntityPermissionByEntityOperations(string entityId, string userId, string referenceId, EntityOperation[] entityOperation, string tenantId)
        {
            // The parameter entityOperation is an array despite its singular name. The result is
            // keyed per operation by the service.
            return ((IUserEntityPermissionService)(ServiceLocator.GetServiceImplementation(typeof(IUserEntityPermissionService)))).CheckUserEntityPermissionByEntityOperations(entityId, userId, referenceId, entityOperation, tenantId);
        }
        /// <summary>
        /// Method to delete the permissions for a User & Entity based on Reference Ids
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="tenantId">TenantId</param>
        /// <param name="entityId">EntityId</param>
        /// <param name="referenceIds">Reference Ids</param>
        public static void DeletePermissions(string userId, string tenantId, string entityId, string[] referenceIds)
        {
            // This deletes only the listed referenceIds for one user and one entity within the
            // tenant.
            ServiceLocator.Resolve<IUserEntityPermissionService>().DeletePermissions(userId, tenantId, entityId, referenceIds);
        }


        /// <summary>
        /// Method to delete the Entity Permission
        /// </summary>
        /// <param name="userId">UserId</param>
        /// <param name="tenantId">TenantId</param>
        /// <param name="entityIds">EntityIds</param>
        /// <param name="entityReferences">Entity References</param>
        public static void DeletePermissions(string userId, string tenantId, string[] entityIds, Dictionary<string, List<string>> entityReferences)
        {
            // This overload takes entityReferences as a dictionary of lists, presumably keyed by
            // entity. Which ids are removed is decided by the service.
            ServiceLocator.Resolve<IUserEntityPermissionService>().DeletePermissions(userId, tenantId, entityIds, entityReferences);
        }

        /// <summary>
        /// Gets the permissionsfor user entity.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, List<string>> GetPermissionsforUserEntity(string userId, string entityId, string tenantId)
        {
            // The result is a dictionary of string lists for one user, one entity and one tenant.
            return ServiceLocator.Resolve<IUserEntityPermissionService>().GetPermissionsforUserEntity(userId, entityId, tenantId);
        }


        /// <summary>
        /// Gets the permissionsfor user entities.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, List<string>>> GetPermissionsforUserEntities(string userId, string[] entityIds, string tenantId)
        {
            // This adds one level of nesting over GetPermissionsforUserEntity, keyed per entity.
            return ServiceLocator.Resolve<IUserEntityPermissionService>().GetPermissionsforUserEntities(userId, entityIds, tenantId);
        }




        /// <summary>
        /// Gets the permissions for entities.
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityReferences">The entity references.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> GetUserPermissionsforEntities(string[] entityIds, string tenantId, Dictionary<string, List<string>> entityReferences)
        {
            // The result nests three dictionary levels over lists of strings. Its shape comes
            // entirely from the service.
            return ServiceLocator.Resolve<IUserEntityPermissionService>().GetUserPermissionsforEntities(entityIds, tenantId, entityReferences);

        }


        /// <summary>
        /// Gets the Users & Reference Ids count for Permissions assigned for Entities
        /// </summary>
        /// <param name="entityIds">EntityIds</param>
        /// <param name="tenantId">TenantId</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, int>> GetUserEntityPermissionsCount(string[] entityIds, string tenantId)
        {
            // This returns counts, not ids. There are two dictionary levels ending in int values,
            // as computed by the service.
            return ServiceLocator.Resolve<IUserEntityPermissionService>().GetUserEntityPermissionsCount(entityIds, tenantId);
        }
    }
}

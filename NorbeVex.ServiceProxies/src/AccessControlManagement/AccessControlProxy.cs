using System.Collections.Generic;

using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;

using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// To get Access control service object
    /// </summary>
    public static class AccessControlProxy
    {
        /// <summary>
        /// Check the permissions.
        /// </summary>
        /// <param name="permission">permission name</param>
        /// <returns>return the boolean value.</returns>
        public static bool CheckPermission(string permission)
        {
            // The service is resolved even when the permission is empty and the check below is
            // skipped.
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            //if given permission is null then treat it as having permission
            return string.IsNullOrEmpty(permission) || access.CheckPrivilege(permission);
        }

        /// <summary>
        /// Check the permissions.
        /// </summary>
        /// <param name="permissions">permission names</param>
        /// <returns>return the boolean value.</returns>
        public static bool[] CheckPermissions(string[] permissions)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The results come from the service as one bool array with no checks here. This
            // gateway skips the null-or-empty rule that CheckPermission applies.
            return access.CheckPrivileges(permissions);
        }

        /// <summary>
        /// Check the permissions.
        /// </summary>
        /// <param name="permissions">permission names</param>
        /// <returns>return the boolean value.</returns>
        public static bool CheckAllPermissions(string[] permissions)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // This returns a single bool from the service, unlike CheckPermissions above, which
            // returns one bool per entry.
            return access.CheckAllPrivileges(permissions);
        }

        /// <summary>
        /// Checks the permission for the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public static bool CheckPermissionForEntity(NorbeVex.Model.BaseEntity entity, NorbeVex.Model.EntityAction action)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The entity and action are passed through as given.
            return access.CheckPrivilegeForEntity(entity, action);
        }

        /// <summary>
        /// Checks the permission for entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <returns></returns>
        public static bool CheckPermissionForEntity(NorbeVex.Model.BaseEntity entity, string permissionName)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // This is the string-permission variant of the entity check.
            return access.CheckPrivilegeForEntity(entity, permissionName);
        }

        /// <summary>
        /// Checks the privilege for entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="permissionlist">The permission list.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckPrivilegeForEntity(NorbeVex.Model.BaseEntity entity, string[] permissionlist)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // This returns a dictionary from the service for a list of permissions on one entity.
            return access.CheckPrivilegeForEntity(entity, permissionlist);
        }

        /// <summary>
        /// Checks the permission for entity list.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="entities">The entities.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckPermissionForEntityList(string entityIdentifier, Dictionary<string, NorbeVex.Model.BaseEntity> entities, NorbeVex.Model.EntityAction action)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The parameter order differs from the permission-name overload below, which puts the
            // entities first.
            return access.CheckPrivilegeForEntityList(entityIdentifier, entities, action);
        }

        /// <summary>
        /// Checks the permission for entity list.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckPermissionForEntityList(Dictionary<string, NorbeVex.Model.BaseEntity> entities, string entityIdentifier, string permissionName)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Entities come first here, then the identifier and permission name.
            return access.CheckPrivilegeForEntityList(entities, entityIdentifier, permissionName);
        }

        /// <summary>
        /// Gets the tenant access privileges.
        /// </summary>
        /// <param name="privileges">The privileges.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string[] privileges)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // This overload has no user id. The overload below adds one.
            return access.GetTenantAccessPrivileges(privileges);
        }

        /// <summary>
        /// Gets the tenant access privileges.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="privileges">The privileges.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, TenantDetails>> GetTenantAccessPrivileges(string userId, string[] privileges)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The user id goes to the service as given.
            return access.GetTenantAccessPrivileges(userId, privileges);
        }

        /// <summary>
        /// Checks the tenant access privilege.
        /// </summary>
        /// <param name="userId"> </param>
        /// <param name="privilege">The privilege.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static bool CheckTenantAccessPrivilege(string userId, string privilege, string tenantId)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Argument order is user, privilege, tenant. All three are strings, so a swap still
            // compiles.
            return access.CheckTenantAccessPrivilege(userId, privilege, tenantId);
        }

        /// <summary>
        /// Check Tenant Access privilege in the tenant scope.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="privilege"></param>
        /// <param name="tenantId"></param>
        /// <param name="entityId"></param>
        /// <param name="fetchType"></param>
        /// <param name="operationalTenantId"></param>
        /// <returns></returns>
        public static bool CheckTenantAccessWithTenantScope(string userId, string privilege, string tenantId, string entityId, NorbeVex.Model.FetchType fetchType, string operationalTenantId)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Both a tenant id and an operational tenant id are passed. They are separate strings
            // and are easy to swap.
            return access.CheckTenantAccessWithTenantScope(userId, privilege, tenantId, entityId, fetchType, operationalTenantId);
        }

        /// <summary>
        /// Checks the privilege for fields.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="referenceIds">The reference ids.</param>
        /// <param name="permissionlist">The permissionlist.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, bool>> CheckPrivilegeForFields(string entityIdentifier, string[] referenceIds, string[] permissionlist)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The many-reference-id overload returns results nested by string key.
            return access.CheckPrivilegeForFields(entityIdentifier, referenceIds, permissionlist);
        }

        /// <summary>
        /// Checks the privilege for fields.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="permissionlist">The permissionlist.</param>
        /// <returns></returns>
        public static Dictionary<string, bool> CheckPrivilegeForFields(string entityIdentifier, string referenceId, string[] permissionlist)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // The single-reference overload returns a flat dictionary.
            return access.CheckPrivilegeForFields(entityIdentifier, referenceId, permissionlist);
        }
    }
}
